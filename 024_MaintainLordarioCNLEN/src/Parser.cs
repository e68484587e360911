using System;
using Tools;


using RULE = System.Func<Tools.Parser, bool>; // a parsing rule has an argument of type Parser 
													// and returns true (successfully parsed) or false (could not be parsed)

namespace Maintain.Lordario.CNL.EN {
public class oobjectA_c457c404714840a8b4f6d73483027030: oobjectA { // A( NAT )
	/// <summary>
	/// Each cast fails at run time if the symbol at that slot is not of the expected type. The slot
	/// indices and the casts must follow the rule's symbol order.
	/// </summary>
	public oobjectA_c457c404714840a8b4f6d73483027030(Parser yyq): base(yyq
		,(single)yyq.StackAt(0).m_value // NAT
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class oobjectA_2fc9b2e025194910a2c99f859cbbc60b: oobjectA { // A NAME
	/// <summary>
	/// Only the token text is stored, not the NAME token itself.
	/// </summary>
	public oobjectA_2fc9b2e025194910a2c99f859cbbc60b(Parser yyq): base(yyq
		,((NAME)yyq.StackAt(0).m_value).yytext // NAME
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class oobjectA_459d453b41c54652b3a624c9f74fc172: oobjectA { // A NAME that
	/// <summary>
	/// StackAt counts back from the end of the matched rule, so "that" is at 0 and NAME at 1. If
	/// symbols are reordered, these indices must be swapped too.
	/// </summary>
	public oobjectA_459d453b41c54652b3a624c9f74fc172(Parser yyq): base(yyq
		,((NAME)yyq.StackAt(1).m_value).yytext // NAME
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class oobjectSomething_a6d99e6f4330491a84b09466b8c89c41: oobjectSomething { // something
	/// <summary>
	/// The keyword carries no value, so only the parser is passed to the base class.
	/// </summary>
	public oobjectSomething_a6d99e6f4330491a84b09466b8c89c41(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectNothing_7db8f2af8ead42dfa25572759ab39b2e: oobjectNothing { // nothing
	public oobjectNothing_7db8f2af8ead42dfa25572759ab39b2e(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectSomethingThat_ea3f18b53f534df481792c2e7516e33e: oobjectSomethingThat { // something that
	public oobjectSomethingThat_ea3f18b53f534df481792c2e7516e33e(Parser yyq): base(yyq
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectInstance_b331daef6fb14fe0987778934e58c7e4: oobjectInstance { // instance
	public oobjectInstance_b331daef6fb14fe0987778934e58c7e4(Parser yyq): base(yyq
		,(instance)yyq.StackAt(0).m_value // instance
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectOnly_e2f88e8ac61b4cc4bec0c5315abd7ddc: oobjectOnly { // only NAT
	/// <summary>
	/// The "only" keyword is not stored. Its meaning is carried by the node's type, not by a field.
	/// </summary>
	public oobjectOnly_e2f88e8ac61b4cc4bec0c5315abd7ddc(Parser yyq): base(yyq
		,(single)yyq.StackAt(0).m_value // NAT
		) // of field descriptor parameters	// parse type : un combiner 146
	{} 
} // class

public class oobjectOnlyInstance_74fa26d5072846239c62b38b47aabc5b: oobjectOnlyInstance { // only instance
	public oobjectOnlyInstance_74fa26d5072846239c62b38b47aabc5b(Parser yyq): base(yyq
		,(instance)yyq.StackAt(0).m_value // instance
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectOnlyNothing_4f7a383f8f85421caa57703dcc41a264: oobjectOnlyNothing { // only nothing
	public oobjectOnlyNothing_4f7a383f8f85421caa57703dcc41a264(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectOnlySomethingThat_f9ec88f15e4d4188a3206c600e5c59e4: oobjectOnlySomethingThat { // only something that
	public oobjectOnlySomethingThat_f9ec88f15e4d4188a3206c600e5c59e4(Parser yyq): base(yyq
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectSelf_935f7950d1844d4abdc28947a44a71eb: oobjectSelf { // Self
	public oobjectSelf_935f7950d1844d4abdc28947a44a71eb(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectBnd_a8808e70738546c49703575b1dd81bc9: oobjectBnd { // BND
	public oobjectBnd_a8808e70738546c49703575b1dd81bc9(Parser yyq): base(yyq
		,(abstractbound)yyq.StackAt(0).m_value // BND
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectOnlyBnd_4840dac50df147df9376686b9b531dd1: oobjectOnlyBnd { // only BND
	public oobjectOnlyBnd_4840dac50df147df9376686b9b531dd1(Parser yyq): base(yyq
		,(abstractbound)yyq.StackAt(0).m_value // BND
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectCmp_e43fbf44318d4894a48792fdc2bbb200: oobjectCmp { // CMP NAT
	public oobjectCmp_e43fbf44318d4894a48792fdc2bbb200(Parser yyq): base(yyq
		,((comparer)yyq.StackAt(2).m_value).yytext // comparer
		,((word_number)yyq.StackAt(1).m_value).yytext // word_number
		,(single)yyq.StackAt(0).m_value // NAT
		) // of field descriptor parameters	// parse type : un combiner 146
	{} 
} // class

public class oobjectCmpInstance_0bfe336d2c0e4b74ae716981e64402e2: oobjectCmpInstance { // CMP instance
	/// <summary>
	/// Same three-slot layout as the NAT form, with an instance in slot 0 in place of a NAT.
	/// </summary>
	public oobjectCmpInstance_0bfe336d2c0e4b74ae716981e64402e2(Parser yyq): base(yyq
		,((comparer)yyq.StackAt(2).m_value).yytext // comparer
		,((word_number)yyq.StackAt(1).m_value).yytext // word_number
		,(instance)yyq.StackAt(0).m_value // instance
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class oobjectCmpBnd_1192edb230d44e5a9f8cbab6a24a0984: oobjectCmpBnd { // CMP BND
	/// <summary>
	/// Same three-slot layout as the NAT form, with a bound in slot 0 in place of a NAT.
	/// </summary>
	public oobjectCmpBnd_1192edb230d44e5a9f8cbab6a24a0984(Parser yyq): base(yyq
		,((comparer)yyq.StackAt(2).m_value).yytext // comparer
		,((word_number)yyq.StackAt(1).m_value).yytext // word_number
		,(abstractbound)yyq.StackAt(0).m_value // BND
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleName_0f99e76002d84ac295d02b035d5549d4: singleName { // NAME
	public singleName_0f99e76002d84ac295d02b035d5549d4(Parser yyq): base(yyq
		,((NAME)yyq.StackAt(0).m_value).yytext // NAME
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class singleThing_bc3222e4406d4495b874d88576ec0e5b: singleThing { // thing
	public singleThing_bc3222e4406d4495b874d88576ec0e5b(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleThing_7293186d35b24fd2a2b0dc5d444c3e52: singleThing { // something
	/// <summary>
	/// "thing", "something" and "instance" all build the same singleThing with no arguments, so
	/// later code cannot tell these words apart.
	/// </summary>
	public singleThing_7293186d35b24fd2a2b0dc5d444c3e52(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleThing_c181c3e72bf1480b8b8760c50466ab93: singleThing { // instance
	public singleThing_c181c3e72bf1480b8b8760c50466ab93(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleNameThat_a177d3365e0b48c1bbb88d2638b39fbc: singleNameThat { // NAME that
	/// <summary>
	/// NAME is one slot before "that", so it is at index 1, not 0.
	/// </summary>
	public singleNameThat_a177d3365e0b48c1bbb88d2638b39fbc(Parser yyq): base(yyq
		,((NAME)yyq.StackAt(1).m_value).yytext // NAME
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class singleThingThat_ba3d0247d25d4174b93db5cc1558841d: singleThingThat { // thing that
	/// <summary>
	/// These three forms all give a singleThingThat. Only the "that" clause in slot 0 is kept.
	/// </summary>
	public singleThingThat_ba3d0247d25d4174b93db5cc1558841d(Parser yyq): base(yyq
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleThingThat_5d08441925924af48d0c78d9e3715c7b: singleThingThat { // something that
	public singleThingThat_5d08441925924af48d0c78d9e3715c7b(Parser yyq): base(yyq
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleThingThat_7ef17c8793d24039bcd9b65a1da02090: singleThingThat { // instance that
	public singleThingThat_7ef17c8793d24039bcd9b65a1da02090(Parser yyq): base(yyq
		,(that)yyq.StackAt(0).m_value // that
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleOneOf_92522cecc8fc430a84f4da301e60b810: singleOneOf { // one_of instanceList
	public singleOneOf_92522cecc8fc430a84f4da301e60b810(Parser yyq): base(yyq
		,(instanceList)yyq.StackAt(0).m_value // instanceList
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class singleOneOf_05f120590930448c82d9bc2f437025d9: singleOneOf { // one_of lp instanceList rp
	/// <summary>
	/// The closing rp is at 0, so the list is at 1 and lp at 2 is skipped. Without the brackets the
	/// list would be at 0, as in the form above.
	/// </summary>
	public singleOneOf_05f120590930448c82d9bc2f437025d9(Parser yyq): base(yyq
		,(instanceList)yyq.StackAt(1).m_value // instanceList
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class thatOrLoop_19420f04016746a8be8773d011994226: thatOrLoop { // orloop
	public thatOrLoop_19420f04016746a8be8773d011994226(Parser yyq): base(yyq
		,(orloop)yyq.StackAt(0).m_value // orloop
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class thatOrLoop_1422a42acd644d1581a4f9259feb47f8: thatOrLoop { // lp orloop rp
	/// <summary>
	/// The closing rp is at 0 and the orloop at 1. The parentheses only group, so they add no node
	/// of their own.
	/// </summary>
	public thatOrLoop_1422a42acd644d1581a4f9259feb47f8(Parser yyq): base(yyq
		,(orloop)yyq.StackAt(1).m_value // orloop
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class andloop_ab9183bccedf495381bebaa4254c180b: andloop { // objectRoleExpr
	/// <summary>
	/// Base case of the and-chain. It holds a single expression, so it is never empty.
	/// </summary>
	public andloop_ab9183bccedf495381bebaa4254c180b(Parser yyq): base(yyq
		,(objectRoleExpr)yyq.StackAt(0).m_value // objectRoleExpr
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class andloop_681d4d14ecf941fa91cb4399a80b637a: andloop { // andloop and objectRoleExpr
	/// <summary>
	/// Left recursion: the earlier chain is at 2, the "and" keyword at 1 and the new expression at
	/// 0. "a and b and c" becomes ((a and b) and c), so the first expression is nested deepest.
	/// </summary>
	public andloop_681d4d14ecf941fa91cb4399a80b637a(Parser yyq): base(yyq
		,(andloop)yyq.StackAt(2).m_value // andloop
		,(objectRoleExpr)yyq.StackAt(0).m_value // objectRoleExpr
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class orloop_ac69db4df8cd47f8b8f8b699bbf2a5fe: orloop { // andloop
	/// <summary>
	/// A single and-chain is the base case. Every orloop has at least one branch, so an empty
	/// or-chain cannot be built.
	/// </summary>
	public orloop_ac69db4df8cd47f8b8f8b699bbf2a5fe(Parser yyq): base(yyq
		,(andloop)yyq.StackAt(0).m_value // andloop
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class orloop_332d661f47634af490e74b8f575ad350: orloop { // orloop or andloop
	/// <summary>
	/// Slot 1 holds the "or" keyword and is not stored. Chains nest to the left like andloop, and
	/// each or-branch holds a whole and-chain, so "and" binds tighter than "or".
	/// </summary>
	public orloop_332d661f47634af490e74b8f575ad350(Parser yyq): base(yyq
		,(orloop)yyq.StackAt(2).m_value // orloop
		,(andloop)yyq.StackAt(0).m_value // andloop
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class comparer_e3c2b1ae4f38454490cec2960744f6e2: comparer { // at_least
	public comparer_e3c2b1ae4f38454490cec2960744f6e2(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_70a1efd58b814823beb1d3279c2ad819: comparer { // "ôeq"
	public comparer_70a1efd58b814823beb1d3279c2ad819(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
/// <summary>
/// yytext is set after the base constructor has run, so from that point it is the fixed symbol "=",
/// not the text that was matched. Other code that compares comparers can then rely on one spelling.
/// </summary>
public class comparer_70a1efd58b814823beb1d3279c2ad819_ebbf2b90c0f94688a1d727b98c626c1e: comparer_70a1efd58b814823beb1d3279c2ad819 { // "ôeq"
	public comparer_70a1efd58b814823beb1d3279c2ad819_ebbf2b90c0f94688a1d727b98c626c1e(Parser yyq): base(yyq
		){ yytext = "=" ; } // of string leaves
} // class

public class comparer_ccd96e98c60245b9b4349d7991665f89: comparer { // at_least_as_much_as
	public comparer_ccd96e98c60245b9b4349d7991665f89(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_655584c2fbf944de94c6e88878c0ad78: comparer { // "ôleq"
	public comparer_655584c2fbf944de94c6e88878c0ad78(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class comparer_655584c2fbf944de94c6e88878c0ad78_a0be88924169473a8edc753d2ce6e02a: comparer_655584c2fbf944de94c6e88878c0ad78 { // "ôleq"
	/// <summary>
	/// Sets the symbol "≤" after the base constructor has run, in the same way as "=" above.
	/// </summary>
	public comparer_655584c2fbf944de94c6e88878c0ad78_a0be88924169473a8edc753d2ce6e02a(Parser yyq): base(yyq
		){ yytext = "≤" ; } // of string leaves
} // class

public class comparer_8f0a1163a98f4c4082075cdc92eb39a2: comparer { // more_than_or_as_much_as
	public comparer_8f0a1163a98f4c4082075cdc92eb39a2(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_6ad8209b7671426e8fd6b9d5cb0400fe: comparer { // "ôgeq"
	public comparer_6ad8209b7671426e8fd6b9d5cb0400fe(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class comparer_6ad8209b7671426e8fd6b9d5cb0400fe_ac6c7aaaead64125b2d1ea25acec70f6: comparer_6ad8209b7671426e8fd6b9d5cb0400fe { // "ôgeq"
	/// <summary>
	/// Sets the symbol "≥" after the base constructor has run.
	/// </summary>
	public comparer_6ad8209b7671426e8fd6b9d5cb0400fe_ac6c7aaaead64125b2d1ea25acec70f6(Parser yyq): base(yyq
		){ yytext = "≥" ; } // of string leaves
} // class

public class comparer_0f1dd7d534bb47c694d8f6905a51f2ec: comparer { // less_than
	public comparer_0f1dd7d534bb47c694d8f6905a51f2ec(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_c83934d476f84d07b5a21a505db2d9d4: comparer { // "lt"
	public comparer_c83934d476f84d07b5a21a505db2d9d4(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class comparer_c83934d476f84d07b5a21a505db2d9d4_26e80a3ce12848da987567142101dd0c: comparer_c83934d476f84d07b5a21a505db2d9d4 { // "lt"
	/// <summary>
	/// Sets the symbol "&lt;" after the base constructor has run.
	/// </summary>
	public comparer_c83934d476f84d07b5a21a505db2d9d4_26e80a3ce12848da987567142101dd0c(Parser yyq): base(yyq
		){ yytext = "<" ; } // of string leaves
} // class

public class comparer_047bc24af1af4c8b8d2f639d9a9bc13f: comparer { // more_than
	public comparer_047bc24af1af4c8b8d2f639d9a9bc13f(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_f00609f5923248079e358356d10f1f0b: comparer { // "gt"
	public comparer_f00609f5923248079e358356d10f1f0b(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class comparer_f00609f5923248079e358356d10f1f0b_4987757dc5774940811a7ec44555f0d3: comparer_f00609f5923248079e358356d10f1f0b { // "gt"
	/// <summary>
	/// Sets the symbol "&gt;" after the base constructor has run.
	/// </summary>
	public comparer_f00609f5923248079e358356d10f1f0b_4987757dc5774940811a7ec44555f0d3(Parser yyq): base(yyq
		){ yytext = ">" ; } // of string leaves
} // class

public class comparer_3c1b41c7c90a43ad963a380f1c13c702: comparer { // not_equal
	public comparer_3c1b41c7c90a43ad963a380f1c13c702(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class comparer_aabf9e6956824a0c8a26e1549d179d79: comparer { // "ôneq"
	public comparer_aabf9e6956824a0c8a26e1549d179d79(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class comparer_aabf9e6956824a0c8a26e1549d179d79_1efa29132d28424c8f48f4d131c9f9e5: comparer_aabf9e6956824a0c8a26e1549d179d79 { // "ôneq"
	/// <summary>
	/// Sets the symbol "≠" after the base constructor has run.
	/// </summary>
	public comparer_aabf9e6956824a0c8a26e1549d179d79_1efa29132d28424c8f48f4d131c9f9e5(Parser yyq): base(yyq
		){ yytext = "≠" ; } // of string leaves
} // class

public class word_number_981da2da7e174ae5abe93ce7a6810650: word_number { // zero
	public word_number_981da2da7e174ae5abe93ce7a6810650(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_016dd8bdaabf4a41ace44dd1418be9e1: word_number { // "0"
	public word_number_016dd8bdaabf4a41ace44dd1418be9e1(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_016dd8bdaabf4a41ace44dd1418be9e1_ee94e11b8a364ed0a0147ebb8440a344: word_number_016dd8bdaabf4a41ace44dd1418be9e1 { // "0"
	/// <summary>
	/// Each number word is turned into its digit string. For example, "zero" gives "0", so later
	/// code only ever sees digit text.
	/// </summary>
	public word_number_016dd8bdaabf4a41ace44dd1418be9e1_ee94e11b8a364ed0a0147ebb8440a344(Parser yyq): base(yyq
		){ yytext = "0" ; } // of string leaves
} // class

public class word_number_464b62efc2cb4964a1013f30ed56c5a8: word_number { // one
	public word_number_464b62efc2cb4964a1013f30ed56c5a8(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_a91f1703bf1e4334b7e4419810cdc0b4: word_number { // "1"
	public word_number_a91f1703bf1e4334b7e4419810cdc0b4(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_a91f1703bf1e4334b7e4419810cdc0b4_037aa543cf164010a99c917938375068: word_number_a91f1703bf1e4334b7e4419810cdc0b4 { // "1"
	public word_number_a91f1703bf1e4334b7e4419810cdc0b4_037aa543cf164010a99c917938375068(Parser yyq): base(yyq
		){ yytext = "1" ; } // of string leaves
} // class

public class word_number_d58e6001a8e040a09bcdd911e4252fc3: word_number { // two
	public word_number_d58e6001a8e040a09bcdd911e4252fc3(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_aa68e6b57219477886722665d0b8d5a6: word_number { // "2"
	public word_number_aa68e6b57219477886722665d0b8d5a6(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_aa68e6b57219477886722665d0b8d5a6_88610c8b3d1e4f358f47feff607fa0ae: word_number_aa68e6b57219477886722665d0b8d5a6 { // "2"
	public word_number_aa68e6b57219477886722665d0b8d5a6_88610c8b3d1e4f358f47feff607fa0ae(Parser yyq): base(yyq
		){ yytext = "2" ; } // of string leaves
} // class

public class word_number_95598e039e3545a6b7d59d3125c69ad0: word_number { // three
	public word_number_95598e039e3545a6b7d59d3125c69ad0(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_b26043e014cb4c29afbe9cc661f9282b: word_number { // "3"
	public word_number_b26043e014cb4c29afbe9cc661f9282b(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_b26043e014cb4c29afbe9cc661f9282b_c8bff7b720694262a52fd2c74aed9454: word_number_b26043e014cb4c29afbe9cc661f9282b { // "3"
	public word_number_b26043e014cb4c29afbe9cc661f9282b_c8bff7b720694262a52fd2c74aed9454(Parser yyq): base(yyq
		){ yytext = "3" ; } // of string leaves
} // class

public class word_number_dc676f57051f44909a5654224426a230: word_number { // four
	public word_number_dc676f57051f44909a5654224426a230(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_96e013344c79424fb6a06c36888fdfdf: word_number { // "4"
	public word_number_96e013344c79424fb6a06c36888fdfdf(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_96e013344c79424fb6a06c36888fdfdf_cf1d0ea290d54dd6aec6f9a31875fae5: word_number_96e013344c79424fb6a06c36888fdfdf { // "4"
	public word_number_96e013344c79424fb6a06c36888fdfdf_cf1d0ea290d54dd6aec6f9a31875fae5(Parser yyq): base(yyq
		){ yytext = "4" ; } // of string leaves
} // class

public class word_number_75f2321ead0a4cfc83ea0d3773bc314d: word_number { // five
	public word_number_75f2321ead0a4cfc83ea0d3773bc314d(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_dcc8a5a62d704cc280a0eef9ab08c94c: word_number { // "5"
	public word_number_dcc8a5a62d704cc280a0eef9ab08c94c(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_dcc8a5a62d704cc280a0eef9ab08c94c_31ade3ebb58442dc9a8b7b05a3d8b252: word_number_dcc8a5a62d704cc280a0eef9ab08c94c { // "5"
	public word_number_dcc8a5a62d704cc280a0eef9ab08c94c_31ade3ebb58442dc9a8b7b05a3d8b252(Parser yyq): base(yyq
		){ yytext = "5" ; } // of string leaves
} // class

public class word_number_d39edf05f34242459ed223b567b85aa4: word_number { // six
	public word_number_d39edf05f34242459ed223b567b85aa4(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_5750727f421341289218fab2e2c0db7c: word_number { // "6"
	public word_number_5750727f421341289218fab2e2c0db7c(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_5750727f421341289218fab2e2c0db7c_6713f596ed094fb0bde471836eb41d64: word_number_5750727f421341289218fab2e2c0db7c { // "6"
	public word_number_5750727f421341289218fab2e2c0db7c_6713f596ed094fb0bde471836eb41d64(Parser yyq): base(yyq
		){ yytext = "6" ; } // of string leaves
} // class

public class word_number_40e766f9ed6a4c2a94f8bf4f1a4509aa: word_number { // seven
	public word_number_40e766f9ed6a4c2a94f8bf4f1a4509aa(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_1f6454b1ad964e5a85b9d82b9f30e42e: word_number { // "7"
	public word_number_1f6454b1ad964e5a85b9d82b9f30e42e(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_1f6454b1ad964e5a85b9d82b9f30e42e_d5c21329cb8542c2af21beee47b990b9: word_number_1f6454b1ad964e5a85b9d82b9f30e42e { // "7"
	public word_number_1f6454b1ad964e5a85b9d82b9f30e42e_d5c21329cb8542c2af21beee47b990b9(Parser yyq): base(yyq
		){ yytext = "7" ; } // of string leaves
} // class

public class word_number_3c0774bc8012465cb4ea4264fe47759c: word_number { // eight
	public word_number_3c0774bc8012465cb4ea4264fe47759c(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_31c5435319ee430f9946354dcdaef364: word_number { // "8"
	public word_number_31c5435319ee430f9946354dcdaef364(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_31c5435319ee430f9946354dcdaef364_a352fad4d8a64f5eb1cfa98ae276c005: word_number_31c5435319ee430f9946354dcdaef364 { // "8"
	public word_number_31c5435319ee430f9946354dcdaef364_a352fad4d8a64f5eb1cfa98ae276c005(Parser yyq): base(yyq
		){ yytext = "8" ; } // of string leaves
} // class

public class word_number_ec970740411e4509b5142f4bd05b6fa1: word_number { // nine
	public word_number_ec970740411e4509b5142f4bd05b6fa1(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_e529de3e55844935b1e728a80d66aeb4: word_number { // "9"
	public word_number_e529de3e55844935b1e728a80d66aeb4(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_e529de3e55844935b1e728a80d66aeb4_cc6a3dbf09334b4f903fc94fb26e6512: word_number_e529de3e55844935b1e728a80d66aeb4 { // "9"
	public word_number_e529de3e55844935b1e728a80d66aeb4_cc6a3dbf09334b4f903fc94fb26e6512(Parser yyq): base(yyq
		){ yytext = "9" ; } // of string leaves
} // class

public class word_number_072e1b0e4ff649ebb4315c73836c82c9: word_number { // ten
	public word_number_072e1b0e4ff649ebb4315c73836c82c9(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_441821f4f1354258b9bf66525e6426b1: word_number { // "10"
	public word_number_441821f4f1354258b9bf66525e6426b1(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_441821f4f1354258b9bf66525e6426b1_c784f028e5a14ddd9cf854fdbf412c2e: word_number_441821f4f1354258b9bf66525e6426b1 { // "10"
	/// <summary>
	/// "ten" gives "10". It is the largest number word. Larger counts must use the numeral form.
	/// </summary>
	public word_number_441821f4f1354258b9bf66525e6426b1_c784f028e5a14ddd9cf854fdbf412c2e(Parser yyq): base(yyq
		){ yytext = "10" ; } // of string leaves
} // class

public class word_number_a6116089e3f8439598bcd7b6cad9b455: word_number { // numeral NAT
	public word_number_a6116089e3f8439598bcd7b6cad9b455(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class word_number_465e4a08e82b40e6a330fcc62925f430: word_number { // "NAT"
	public word_number_465e4a08e82b40e6a330fcc62925f430(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class
public class word_number_465e4a08e82b40e6a330fcc62925f430_60894216bf6c40a4b3d9ecc4c52f2174: word_number_465e4a08e82b40e6a330fcc62925f430 { // "NAT"
	/// <summary>
	/// A numeral takes the text of the NAT token at slot 0 as it was written. For example, "numeral
	/// 12" gives "12". Unlike the fixed digit forms, this does not check the range.
	/// </summary>
	public word_number_465e4a08e82b40e6a330fcc62925f430_60894216bf6c40a4b3d9ecc4c52f2174(Parser yyq): base(yyq
		){ yytext = ((NAT)yyq.StackAt(0).m_value).yytext ; } // of string leaves
} // class

public class bound_c1a8b17953bd46129c2e97556ef46e92: bound { // less_than_or_as_much_as dataval
	/// <summary>
	/// The operator is passed as a fixed symbol, not taken from the stack. It must stay the same as
	/// the symbol used by the comparer leaf for the same relation.
	/// </summary>
	public bound_c1a8b17953bd46129c2e97556ef46e92(Parser yyq): base(yyq
		,"≤"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_eab3dd26d1784f33ba1edb6c2e0df197: bound { // more_than_or_as_much_as dataval
	/// <summary>
	/// The fixed "≥" must match the symbol of the comparer leaf for the same relation.
	/// </summary>
	public bound_eab3dd26d1784f33ba1edb6c2e0df197(Parser yyq): base(yyq
		,"≥"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_607de4df00ac471b8b514db374ca92f6: bound { // less_than dataval
	/// <summary>
	/// The fixed "&lt;" must match the symbol of the comparer leaf for the same relation.
	/// </summary>
	public bound_607de4df00ac471b8b514db374ca92f6(Parser yyq): base(yyq
		,"<"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_01a956f0f47542d88b466463764d242b: bound { // more_than dataval
	/// <summary>
	/// The fixed "&gt;" must match the symbol of the comparer leaf for the same relation.
	/// </summary>
	public bound_01a956f0f47542d88b466463764d242b(Parser yyq): base(yyq
		,">"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_5b22531510784f1ab78fdcae1dee4857: bound { // equal dataval
	/// <summary>
	/// The fixed "=" must match the symbol of the comparer leaf for the same relation.
	/// </summary>
	public bound_5b22531510784f1ab78fdcae1dee4857(Parser yyq): base(yyq
		,"="
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_23ac6319644044e8a8cb7aa1582a22f0: bound { // not_equal dataval
	/// <summary>
	/// The fixed "≠" must match the symbol of the comparer leaf for the same relation.
	/// </summary>
	public bound_23ac6319644044e8a8cb7aa1582a22f0(Parser yyq): base(yyq
		,"≠"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class bound_e0e7dfcf0054442eaaa1b02a8af8c971: bound { // "#" dataval
	/// <summary>
	/// "#" is passed as written. It has no comparer leaf to match.
	/// </summary>
	public bound_e0e7dfcf0054442eaaa1b02a8af8c971(Parser yyq): base(yyq
		,"#"
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class boundOneOf_0a8af315540a4d19885baf249bb05829: boundOneOf { // one_of lp datavalList rp
	/// <summary>
	/// The rp is at 0 and the list at 1. The list is built by the rules above, so it always holds
	/// at least two values.
	/// </summary>
	public boundOneOf_0a8af315540a4d19885baf249bb05829(Parser yyq): base(yyq
		,(datavalList)yyq.StackAt(1).m_value // datavalList
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

public class boundTop_a3cc5377520e42aabb83a6a978601cc4: boundTop { // any DAT
	public boundTop_a3cc5377520e42aabb83a6a978601cc4(Parser yyq): base(yyq
		) // of field descriptor parameters	// parse type : un combiner 151
	{} 
} // class

/// <summary>
/// The type tag is a fixed string. It must be one of NUM, STR, DBL, BOL or DTM, the token names
/// used by the literal nodes below.
/// </summary>
public class boundTotal_f3541c42338b4707a150995049a5d841: boundTotal { // total_NUM
	public boundTotal_f3541c42338b4707a150995049a5d841(Parser yyq): base(yyq
		,"NUM"
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class

public class boundTotal_32cf33b8b925411ba854d04dea4987b7: boundTotal { // total_STR
	public boundTotal_32cf33b8b925411ba854d04dea4987b7(Parser yyq): base(yyq
		,"STR"
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class

public class boundTotal_fe3a4de9a3b14e82b4b653f679441ea8: boundTotal { // total_DBL
	public boundTotal_fe3a4de9a3b14e82b4b653f679441ea8(Parser yyq): base(yyq
		,"DBL"
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class

public class boundTotal_4908c02ef96944b198b2b7a6761eadb3: boundTotal { // total_BOL
	public boundTotal_4908c02ef96944b198b2b7a6761eadb3(Parser yyq): base(yyq
		,"BOL"
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class

public class boundTotal_a58c57bd1d584db5b6f845a24b2a8f2f: boundTotal { // total_DTM
	public boundTotal_a58c57bd1d584db5b6f845a24b2a8f2f(Parser yyq): base(yyq
		,"DTM"
		) // of field descriptor parameters	// parse type : singleton 150
	{} 
} // class

public class Number_1ca94b42b28d47459151f58f29340336: Number { // NAT
	/// <summary>
	/// Both integer tokens, NAT and NUM, become a Number. The text is passed on as written and is
	/// not parsed here.
	/// </summary>
	public Number_1ca94b42b28d47459151f58f29340336(Parser yyq): base(yyq
		,((NAT)yyq.StackAt(0).m_value).yytext // NAT
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class Number_334025091d0b44359b12f09203509ba3: Number { // NUM
	public Number_334025091d0b44359b12f09203509ba3(Parser yyq): base(yyq
		,((NUM)yyq.StackAt(0).m_value).yytext // NUM
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class StrData_9dc0dc7d48e847d1bc4eecc2e66396e9: StrData { // STR
	public StrData_9dc0dc7d48e847d1bc4eecc2e66396e9(Parser yyq): base(yyq
		,((STR)yyq.StackAt(0).m_value).yytext // STR
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class DateTimeData_dff80614e4244ee58e9f53468c721721: DateTimeData { // DTM
	/// <summary>
	/// The date text is passed on as written. Parsing and format errors are left to later code.
	/// </summary>
	public DateTimeData_dff80614e4244ee58e9f53468c721721(Parser yyq): base(yyq
		,((DTM)yyq.StackAt(0).m_value).yytext // DTM
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class Float_a501ff64de8d485e8647eaa5de4ad83f: Float { // DBL
	/// <summary>
	/// The text is passed on unparsed, so any format check or overflow check happens later, not in
	/// this constructor.
	/// </summary>
	public Float_a501ff64de8d485e8647eaa5de4ad83f(Parser yyq): base(yyq
		,((DBL)yyq.StackAt(0).m_value).yytext // DBL
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class Bool_15714aa25dac4a4fb7987bffbf23025d: Bool { // BOL
	public Bool_15714aa25dac4a4fb7987bffbf23025d(Parser yyq): base(yyq
		,((BOL)yyq.StackAt(0).m_value).yytext // BOL
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class datavalList_dc702e9b1ca942cb89a99643673350ca: datavalList { // dataval comma dataval
	/// <summary>
	/// A list starts with two values: the first at 2, the separator at 1 and the second at 0. A
	/// list of one value cannot be built by these rules.
	/// </summary>
	public datavalList_dc702e9b1ca942cb89a99643673350ca(Parser yyq): base(yyq
		,(dataval)yyq.StackAt(2).m_value // dataval
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

public class datavalList_d29511fe81f142b2a892c6d247442671: datavalList { // datavalList then dataval
	/// <summary>
	/// Adds one value to an existing list. The separator at 1 is dropped, and the values keep the
	/// order they were written in.
	/// </summary>
	public datavalList_d29511fe81f142b2a892c6d247442671(Parser yyq): base(yyq
		,(datavalList)yyq.StackAt(2).m_value // datavalList
		,(dataval)yyq.StackAt(0).m_value // dataval
		) // of field descriptor parameters	// parse type : un combiner 142
	{} 
} // class

} // namespace
