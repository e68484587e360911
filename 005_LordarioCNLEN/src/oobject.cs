/*
 * Builds the syntax tree for English controlled-natural-language sentences. Each class here is a
 * parser reduction node for one grammar alternative. Its constructor receives the running
 * Tools.Parser and reads the matched symbols with StackAt, where index 0 is the last symbol of the
 * rule and higher indices reach further back. It casts each symbol's m_value to the node type it
 * expects and hands the values to the base class. A few constructors also rewrite token text into
 * a compact form: comparer words become symbols, number words become digits, and datatype names
 * become codes. The nodes built here, such as comparer and word_number, are later read back off
 * the stack by other constructors in the same file.
 */
namespace Lordario.CNL.EN
{
/// <summary>
/// Takes no stack values; the rule contributes nothing beyond its own presence, so only the parser
/// is passed on.
/// </summary>
public class oobjectSomething_887dee54e03f4140ad68e9bec03646c0 : oobjectSomething {
   public oobjectSomething_887dee54e03f4140ad68e9bec03646c0(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class oobjectNothing_ed4e43c45bf7463180827fbd6464d073 : oobjectNothing {
   public oobjectNothing_ed4e43c45bf7463180827fbd6464d073(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

/// <summary>
/// The top stack symbol must hold a that node; any other type makes the cast throw
/// InvalidCastException during the reduction.
/// </summary>
public class oobjectSomethingThat_340cccea5a6242858b07b057ad900a2e : oobjectSomethingThat {
   public oobjectSomethingThat_340cccea5a6242858b07b057ad900a2e(global::Tools.Parser yyq)
      : base(yyq, (that)yyq.StackAt(0).m_value) {
   }
}

public class oobjectInstance_03dd8027e2d04e8b916ba654237d6539 : oobjectInstance {
   public oobjectInstance_03dd8027e2d04e8b916ba654237d6539(global::Tools.Parser yyq)
      : base(yyq, (instance)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Passes the single node from the top of the stack, the same position the instance and that
/// variants read.
/// </summary>
public class oobjectOnly_c8ea9073b595490597b79032d38aed58 : oobjectOnly {
   public oobjectOnly_c8ea9073b595490597b79032d38aed58(global::Tools.Parser yyq)
      : base(yyq, (single)yyq.StackAt(0).m_value) {
   }
}

public class oobjectOnlyInstance_51244e13bf28456d829f900df894f9a1 : oobjectOnlyInstance {
   public oobjectOnlyInstance_51244e13bf28456d829f900df894f9a1(global::Tools.Parser yyq)
      : base(yyq, (instance)yyq.StackAt(0).m_value) {
   }
}

public class oobjectOnlyNothing_2f0b09a04213401ab123e76e8f0a59b5 : oobjectOnlyNothing {
   public oobjectOnlyNothing_2f0b09a04213401ab123e76e8f0a59b5(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class oobjectOnlySomethingThat_d29e0e4464724caebd83176699d7a7b3 : oobjectOnlySomethingThat {
   public oobjectOnlySomethingThat_d29e0e4464724caebd83176699d7a7b3(global::Tools.Parser yyq)
      : base(yyq, (that)yyq.StackAt(0).m_value) {
   }
}

public class oobjectSelf_e704fa0236e64d32bdf3c08c386c61bf : oobjectSelf {
   public oobjectSelf_e704fa0236e64d32bdf3c08c386c61bf(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

/// <summary>
/// Wraps a data-range bound (abstractbound) from the top of the stack as the object.
/// </summary>
public class oobjectBnd_1845fb21464d49c380c4c7e07854d9c2 : oobjectBnd {
   public oobjectBnd_1845fb21464d49c380c4c7e07854d9c2(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

public class oobjectOnlyBnd_e13e712ede664db184c68d221ab0bd8c : oobjectOnlyBnd {
   public oobjectOnlyBnd_e13e712ede664db184c68d221ab0bd8c(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Reads three symbols. The comparer is at depth 2, the word_number at depth 1 and the single at
/// the top. Only the text of the first two is used, and the constructors below have already
/// normalised it, so "at-most three" arrives here as "≤" and "3".
/// </summary>
public class oobjectCmp_dec06f5e54414c459c880f1f7ff79209 : oobjectCmp {
   public oobjectCmp_dec06f5e54414c459c880f1f7ff79209(global::Tools.Parser yyq)
      : base(yyq, ((comparer)yyq.StackAt(2).m_value).yytext, ((word_number)yyq.StackAt(1).m_value).yytext, (single)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Same three-symbol layout as oobjectCmp, but the last symbol is an instance node.
/// </summary>
public class oobjectCmpInstance_a1c6da995c2a405daaef50baa60d402b : oobjectCmpInstance {
   public oobjectCmpInstance_a1c6da995c2a405daaef50baa60d402b(global::Tools.Parser yyq)
      : base(yyq, ((comparer)yyq.StackAt(2).m_value).yytext, ((word_number)yyq.StackAt(1).m_value).yytext, (instance)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Same layout again, with a data bound in place of the single or instance.
/// </summary>
public class oobjectCmpBnd_01e26146017043cf8aa244ec9502458a : oobjectCmpBnd {
   public oobjectCmpBnd_01e26146017043cf8aa244ec9502458a(global::Tools.Parser yyq)
      : base(yyq, ((comparer)yyq.StackAt(2).m_value).yytext, ((word_number)yyq.StackAt(1).m_value).yytext, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Keeps only the NAME token's raw text; the token object itself is not stored.
/// </summary>
public class singleName_0f9434a405af4d44953c66327c9aa85d : singleName {
   public singleName_0f9434a405af4d44953c66327c9aa85d(global::Tools.Parser yyq)
      : base(yyq, ((NAME)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// This class and the next two share an identical body. Each exists only so that a separate grammar
/// alternative has its own node class.
/// </summary>
public class singleThing_3f357fb6419c43699b76427eff2b59d1 : singleThing {
   public singleThing_3f357fb6419c43699b76427eff2b59d1(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class singleThing_453b53c5abc64179901d0f3daccff766 : singleThing {
   public singleThing_453b53c5abc64179901d0f3daccff766(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class singleThing_8260a8a3fc8948e4a82f522e5f70c1ea : singleThing {
   public singleThing_8260a8a3fc8948e4a82f522e5f70c1ea(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

/// <summary>
/// NAME sits one below the top and the that clause is on top, so the name precedes the clause in
/// the rule.
/// </summary>
public class singleNameThat_4004278d8ce04ad9b86e18897cba8045 : singleNameThat {
   public singleNameThat_4004278d8ce04ad9b86e18897cba8045(global::Tools.Parser yyq)
      : base(yyq, ((NAME)yyq.StackAt(1).m_value).yytext, (that)yyq.StackAt(0).m_value) {
   }
}

public class singleThingThat_c9353161c6da4d03afc7a81ebdb1d4e0 : singleThingThat {
   public singleThingThat_c9353161c6da4d03afc7a81ebdb1d4e0(global::Tools.Parser yyq)
      : base(yyq, (that)yyq.StackAt(0).m_value) {
   }
}

public class singleThingThat_9755bcfe1a954eff9d7430d596865444 : singleThingThat {
   public singleThingThat_9755bcfe1a954eff9d7430d596865444(global::Tools.Parser yyq)
      : base(yyq, (that)yyq.StackAt(0).m_value) {
   }
}

public class singleThingThat_655e103680764fa990b49d8120366a45 : singleThingThat {
   public singleThingThat_655e103680764fa990b49d8120366a45(global::Tools.Parser yyq)
      : base(yyq, (that)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Takes the instance list from the top of the stack.
/// </summary>
public class singleOneOf_45d804f946e94726a6bf9ac9cfddda04 : singleOneOf {
   public singleOneOf_45d804f946e94726a6bf9ac9cfddda04(global::Tools.Parser yyq)
      : base(yyq, (instanceList)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Here the list sits at depth 1, so this rule ends with one more symbol after the list, which is
/// discarded.
/// </summary>
public class singleOneOf_fba0e4a075094887b48f3e5fc446402d : singleOneOf {
   public singleOneOf_fba0e4a075094887b48f3e5fc446402d(global::Tools.Parser yyq)
      : base(yyq, (instanceList)yyq.StackAt(1).m_value) {
   }
}

/// <summary>
/// Passes the orloop from the top of the stack.
/// </summary>
public class thatOrLoop_b8615a69d245472a8c74d287eb5a7cc1 : thatOrLoop {
   public thatOrLoop_b8615a69d245472a8c74d287eb5a7cc1(global::Tools.Parser yyq)
      : base(yyq, (orloop)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Here the orloop is read from depth 1, skipping one trailing symbol.
/// </summary>
public class thatOrLoop_6ff800fcdb95432e854803805fa621c6 : thatOrLoop {
   public thatOrLoop_6ff800fcdb95432e854803805fa621c6(global::Tools.Parser yyq)
      : base(yyq, (orloop)yyq.StackAt(1).m_value) {
   }
}

/// <summary>
/// Starts an and-list with its first element.
/// </summary>
public class andloop_0f13c20a6ab24f89a9ff26da65fca482 : andloop {
   public andloop_0f13c20a6ab24f89a9ff26da65fca482(global::Tools.Parser yyq)
      : base(yyq, (objectRoleExpr)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Left-recursive extension: the list built so far is at depth 2 and the new element is on top. The
/// separator at depth 1 is skipped. For "A and B and C", this runs once for B and once for C.
/// </summary>
public class andloop_d35be92bf355407fa1ad6e4a20a29b7b : andloop {
   public andloop_d35be92bf355407fa1ad6e4a20a29b7b(global::Tools.Parser yyq)
      : base(yyq, (andloop)yyq.StackAt(2).m_value, (objectRoleExpr)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Starts an or-list from a single and-list, so "and" groups more tightly than "or".
/// </summary>
public class orloop_127128f1c09c4d758be8eb6b40d5a1bf : orloop {
   public orloop_127128f1c09c4d758be8eb6b40d5a1bf(global::Tools.Parser yyq)
      : base(yyq, (andloop)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Appends an and-list to the or-list at depth 2, skipping the separator at depth 1.
/// </summary>
public class orloop_c96e5237c52b46b8ab012457d7d87279 : orloop {
   public orloop_c96e5237c52b46b8ab012457d7d87279(global::Tools.Parser yyq)
      : base(yyq, (orloop)yyq.StackAt(2).m_value, (andloop)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// These comparer constructors set no yytext, so the text is whatever the base constructor leaves.
/// </summary>
public class comparer_49ece3dad86e46069e15a483c46649bf : comparer {
   public comparer_49ece3dad86e46069e15a483c46649bf(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class comparer_d91294ebf184478b9f6cb4fca3eb6358 : comparer {
   public comparer_d91294ebf184478b9f6cb4fca3eb6358(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class comparer_d91294ebf184478b9f6cb4fca3eb6358_e1a7761c39b84c6bbc1fd8ae94fe4880 : comparer_d91294ebf184478b9f6cb4fca3eb6358 {
   public comparer_d91294ebf184478b9f6cb4fca3eb6358_e1a7761c39b84c6bbc1fd8ae94fe4880(global::Tools.Parser yyq)
      : base(yyq) {
      // Runs after the base constructor, so this value replaces anything the base assigned;
      // oobjectCmp then receives "=".
      yytext = "=";
   }
}

public class comparer_89e6b2a95b604867b5ef09ef1e81a8c6 : comparer {
   public comparer_89e6b2a95b604867b5ef09ef1e81a8c6(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class comparer_636b65e74f86490f8e400fe289029d96 : comparer {
   public comparer_636b65e74f86490f8e400fe289029d96(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class comparer_636b65e74f86490f8e400fe289029d96_affb625c80d146d3a88fe800366d476a : comparer_636b65e74f86490f8e400fe289029d96 {
   public comparer_636b65e74f86490f8e400fe289029d96_affb625c80d146d3a88fe800366d476a(global::Tools.Parser yyq)
      : base(yyq) {
      // Maps the COMPARER token's hyphenated word to a one-character symbol, for example
      // "less-than" becomes "<". Each case returns at once so control never reaches the throw.
      switch (((COMPARER)yyq.StackAt(0).m_value).yytext) {
         case "at-most":
            yytext = "≤";
            return;
         case "at-least":
            yytext = "≥";
            return;
         case "less-than":
            yytext = "<";
            return;
         case "more-than":
            yytext = ">";
            return;
         case "different-than":
            yytext = "≠";
            return;
      }
      // Any token text missing from the cases ends the reduction with InvalidOperationException,
      // so the case list must match every word the COMPARER token can produce.
      throw new global::System.InvalidOperationException();
   }
}

public class word_number_a043fb48ddcd45b6910f81351d19c1a5 : word_number {
   public word_number_a043fb48ddcd45b6910f81351d19c1a5(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class word_number_32055cf0721d4e738c1eb3219576a471 : word_number {
   public word_number_32055cf0721d4e738c1eb3219576a471(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class word_number_32055cf0721d4e738c1eb3219576a471_f4468496ad714898bef976c5b1f2817d : word_number_32055cf0721d4e738c1eb3219576a471 {
   public word_number_32055cf0721d4e738c1eb3219576a471_f4468496ad714898bef976c5b1f2817d(global::Tools.Parser yyq)
      : base(yyq) {
      // Converts spelled-out numbers from zero to twenty into decimal strings, for example
      // "seventeen" becomes "17", so later code sees digits whether or not the number was written
      // out.
      switch (((WORDNUM)yyq.StackAt(0).m_value).yytext) {
         case "zero":
            yytext = "0";
            return;
         case "one":
            yytext = "1";
            return;
         case "two":
            yytext = "2";
            return;
         case "three":
            yytext = "3";
            return;
         case "four":
            yytext = "4";
            return;
         case "five":
            yytext = "5";
            return;
         case "six":
            yytext = "6";
            return;
         case "seven":
            yytext = "7";
            return;
         case "eight":
            yytext = "8";
            return;
         case "nine":
            yytext = "9";
            return;
         case "ten":
            yytext = "10";
            return;
         case "eleven":
            yytext = "11";
            return;
         case "twelve":
            yytext = "12";
            return;
         case "thirteen":
            yytext = "13";
            return;
         case "fourteen":
            yytext = "14";
            return;
         case "fifteen":
            yytext = "15";
            return;
         case "sixteen":
            yytext = "16";
            return;
         case "seventeen":
            yytext = "17";
            return;
         case "eighteen":
            yytext = "18";
            return;
         case "nineteen":
            yytext = "19";
            return;
         case "twenty":
            yytext = "20";
            return;
      }
      // A word outside zero to twenty throws InvalidOperationException, so these cases must cover
      // every word the WORDNUM token accepts.
      throw new global::System.InvalidOperationException();
   }
}

public class word_number_61fc6d5ab8cc44bd86b899dfb61d565f : word_number {
   public word_number_61fc6d5ab8cc44bd86b899dfb61d565f(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class word_number_df34c1bf26014389bdbc656f2315b24e : word_number {
   public word_number_df34c1bf26014389bdbc656f2315b24e(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

public class word_number_df34c1bf26014389bdbc656f2315b24e_62f60e50718e44c8a7ea440c48920789 : word_number_df34c1bf26014389bdbc656f2315b24e {
   public word_number_df34c1bf26014389bdbc656f2315b24e_62f60e50718e44c8a7ea440c48920789(global::Tools.Parser yyq)
      : base(yyq) {
      // Digits pass through unchanged; together with the word mapping above, word_number text
      // always ends up as a digit string on these two paths.
      yytext = ((NAT)yyq.StackAt(0).m_value).yytext;
   }
}

/// <summary>
/// Chained conditional on the COMPARER2 text: "lower-or-equal-to" gives "≤", "greater-or-equal-to"
/// gives "≥" and "lower-than" gives "&lt;". Any other text falls through to "&gt;", so unlike
/// comparer this never throws. The compared value is on top of the stack.
/// </summary>
public class facet_17aa4ade349c42a3a0cc8a274162eeb9 : facet {
   public facet_17aa4ade349c42a3a0cc8a274162eeb9(global::Tools.Parser yyq)
      : base(yyq, (((COMPARER2)yyq.StackAt(1).m_value).yytext=="lower-or-equal-to" ? "≤" : ((COMPARER2)yyq.StackAt(1).m_value).yytext=="greater-or-equal-to" ? "≥" : ((COMPARER2)yyq.StackAt(1).m_value).yytext=="lower-than" ? "<" : ">"), (dataval)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Pairs the fixed operator "#" with the raw text of the STR token on top.
/// </summary>
public class facet_77a1bf68bbe44923947f7079b58209fd : facet {
   public facet_77a1bf68bbe44923947f7079b58209fd(global::Tools.Parser yyq)
      : base(yyq, "#", ((STR)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// Pairs the fixed operator "&lt;-&gt;" with the NAT token's text.
/// </summary>
public class facet_52af4a23acdd475493e14fbde99f3cce : facet {
   public facet_52af4a23acdd475493e14fbde99f3cce(global::Tools.Parser yyq)
      : base(yyq, "<->", ((NAT)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// Builds the operator by prefixing "&lt;-&gt; " to the same comparison mapping used above, so
/// "lower-than" with NAT text "5" yields operator "&lt;-&gt; &lt;" and value "5".
/// </summary>
public class facet_31b9cd9a2cb545068883e0416f86fe71 : facet {
   public facet_31b9cd9a2cb545068883e0416f86fe71(global::Tools.Parser yyq)
      : base(yyq, ("<-> "+(((COMPARER2)yyq.StackAt(1).m_value).yytext=="lower-or-equal-to" ? "≤" : ((COMPARER2)yyq.StackAt(1).m_value).yytext=="greater-or-equal-to" ? "≥" : ((COMPARER2)yyq.StackAt(1).m_value).yytext=="lower-than" ? "<" : ">")), ((NAT)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// Starts a facet list with one facet.
/// </summary>
public class facetList_9c64bacd8d414d428779bdd9bae95e96 : facetList {
   public facetList_9c64bacd8d414d428779bdd9bae95e96(global::Tools.Parser yyq)
      : base(yyq, (facet)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Appends the top facet to the list at depth 2, skipping the separator at depth 1.
/// </summary>
public class facetList_a19204ed48ef4475928831b23bb90d6c : facetList {
   public facetList_a19204ed48ef4475928831b23bb90d6c(global::Tools.Parser yyq)
      : base(yyq, (facetList)yyq.StackAt(2).m_value, (facet)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Wraps a completed facet list as a single bound.
/// </summary>
public class boundFacets_023080678e7c47d695720d50a9b86118 : boundFacets {
   public boundFacets_023080678e7c47d695720d50a9b86118(global::Tools.Parser yyq)
      : base(yyq, (facetList)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Equality bound on the data value at the top of the stack.
/// </summary>
public class boundVal_d5f1176ae53641c1be777afe441ab77b : boundVal {
   public boundVal_d5f1176ae53641c1be777afe441ab77b(global::Tools.Parser yyq)
      : base(yyq, "=", (dataval)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Inequality counterpart of the rule above, with the data value taken from the same position.
/// </summary>
public class boundVal_313ed39c07954e2fb3eeb10cbb0d6835 : boundVal {
   public boundVal_313ed39c07954e2fb3eeb10cbb0d6835(global::Tools.Parser yyq)
      : base(yyq, "≠", (dataval)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// The value list is at depth 1, between an opening and a closing symbol that are not stored.
/// </summary>
public class boundOneOf_7326aeb2ee0a4f0bab168d5c69180038 : boundOneOf {
   public boundOneOf_7326aeb2ee0a4f0bab168d5c69180038(global::Tools.Parser yyq)
      : base(yyq, (datavalList)yyq.StackAt(1).m_value) {
   }
}

/// <summary>
/// The base constructor receives nothing beyond the parser.
/// </summary>
public class boundTop_0262ab231dec4c799389e6b15290e77f : boundTop {
   public boundTop_0262ab231dec4c799389e6b15290e77f(global::Tools.Parser yyq)
      : base(yyq) {
   }
}

/// <summary>
/// Maps the datatype name at depth 2 to a three-letter code, for example "real" gives "DBL". A name
/// not matched by the first five tests falls through to "BOL", so no input fails here.
/// </summary>
public class boundTotal_c8211c4014f546d0ac75cb22cf29dc06 : boundTotal {
   public boundTotal_c8211c4014f546d0ac75cb22cf29dc06(global::Tools.Parser yyq)
      : base(yyq, ((DATATYPENAME)yyq.StackAt(2).m_value).yytext=="integer" ? "NUM" : ((DATATYPENAME)yyq.StackAt(2).m_value).yytext=="string" ? "STR" : ((DATATYPENAME)yyq.StackAt(2).m_value).yytext=="real" ? "DBL" : ((DATATYPENAME)yyq.StackAt(2).m_value).yytext=="duration" ? "DUR" : ((DATATYPENAME)yyq.StackAt(2).m_value).yytext=="datetime" ? "DTM" : "BOL") {
   }
}

/// <summary>
/// Keeps the NAME text found two below the top; the two symbols above it are not used.
/// </summary>
public class boundDataType_719d01436d8d4cd1852ad358268c1350 : boundDataType {
   public boundDataType_719d01436d8d4cd1852ad358268c1350(global::Tools.Parser yyq)
      : base(yyq, ((NAME)yyq.StackAt(2).m_value).yytext) {
   }
}

/// <summary>
/// Takes the bound enclosed between the symbols at depths 2 and 0, which are not stored.
/// </summary>
public class boundIdent_4a58357e17674ceebb870a1a474f854d : boundIdent {
   public boundIdent_4a58357e17674ceebb870a1a474f854d(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(1).m_value) {
   }
}

/// <summary>
/// Binary node: the left operand is at depth 2, the right is on top and the operator token sits at
/// depth 1.
/// </summary>
public class boundAnd_f75dbc155f3d4a52b3b721b0f6d66594 : boundAnd {
   public boundAnd_f75dbc155f3d4a52b3b721b0f6d66594(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(2).m_value, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Same operand layout as boundAnd.
/// </summary>
public class boundOr_3d9258a7d47444f99be8491fe2d3f935 : boundOr {
   public boundOr_3d9258a7d47444f99be8491fe2d3f935(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(2).m_value, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Unary node over the bound on top of the stack.
/// </summary>
public class boundNot_7e4958b138b7477e9ca78b03857c1d19 : boundNot {
   public boundNot_7e4958b138b7477e9ca78b03857c1d19(global::Tools.Parser yyq)
      : base(yyq, (abstractbound)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// NAT and NUM tokens both reach the same Number base as plain text, so parsing of the digits is
/// left to that base.
/// </summary>
public class Number_0d95de08977c443caed280137a2e0c9d : Number {
   public Number_0d95de08977c443caed280137a2e0c9d(global::Tools.Parser yyq)
      : base(yyq, ((NAT)yyq.StackAt(0).m_value).yytext) {
   }
}

public class Number_0789c358af2f4a5a8bab4060f54fd480 : Number {
   public Number_0789c358af2f4a5a8bab4060f54fd480(global::Tools.Parser yyq)
      : base(yyq, ((NUM)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// These literal nodes pass their token's text through unchanged, with any conversion happening in
/// the base types.
/// </summary>
public class StrData_de51a0654101476eb54373caacfa7075 : StrData {
   public StrData_de51a0654101476eb54373caacfa7075(global::Tools.Parser yyq)
      : base(yyq, ((STR)yyq.StackAt(0).m_value).yytext) {
   }
}

public class DateTimeData_0808e64912d54230881821206c512e8f : DateTimeData {
   public DateTimeData_0808e64912d54230881821206c512e8f(global::Tools.Parser yyq)
      : base(yyq, ((DTM)yyq.StackAt(0).m_value).yytext) {
   }
}

public class Duration_5254aae0fcc74afab80f05538782ae77 : Duration {
   public Duration_5254aae0fcc74afab80f05538782ae77(global::Tools.Parser yyq)
      : base(yyq, ((DUR)yyq.StackAt(0).m_value).yytext) {
   }
}

public class Float_dd02f6ec775f4e7199256cf9115671f1 : Float {
   public Float_dd02f6ec775f4e7199256cf9115671f1(global::Tools.Parser yyq)
      : base(yyq, ((DBL)yyq.StackAt(0).m_value).yytext) {
   }
}

public class Bool_50c0b968e4b54a45b76eeca73361da03 : Bool {
   public Bool_50c0b968e4b54a45b76eeca73361da03(global::Tools.Parser yyq)
      : base(yyq, ((BOL)yyq.StackAt(0).m_value).yytext) {
   }
}

/// <summary>
/// A list begins with two values, at depths 2 and 0, so a list built by these rules holds at least
/// two values.
/// </summary>
public class datavalList_20f8fea951d24bb494bf1508b005b6dd : datavalList {
   public datavalList_20f8fea951d24bb494bf1508b005b6dd(global::Tools.Parser yyq)
      : base(yyq, (dataval)yyq.StackAt(2).m_value, (dataval)yyq.StackAt(0).m_value) {
   }
}

/// <summary>
/// Extends an existing list at depth 2 with the value on top, skipping the separator at depth 1.
/// </summary>
public class datavalList_c8830ea6abdf4165a65d5ebe946bdb34 : datavalList {
   public datavalList_c8830ea6abdf4165a65d5ebe946bdb34(global::Tools.Parser yyq)
      : base(yyq, (datavalList)yyq.StackAt(2).m_value, (dataval)yyq.StackAt(0).m_value) {
   }
}

}
