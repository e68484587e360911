/*
 * Supplies one public static creator method for each of the parse-result types listed here, all
 * inside the partial class yydl, which derives from YyParser. Each method takes the running
 * Tools.Parser, passes it unchanged to that type's constructor, and returns the new instance typed
 * only as object. The methods share no state, read no fields and never call one another, so they
 * can be called in any order and any number of times. Every one has the same shape, Tools.Parser
 * in and object out, so a single delegate type with that signature fits all of them. Because the
 * class is partial, these members are compiled together with the rest of yydl and its YyParser
 * base.
 */
namespace Maintain.Lordario.CNL.DL {
	using System;
	using Tools;

	public partial class yydl : YyParser {
	/// <summary>
	/// Every call allocates a new error, and nothing is cached or reused. Two calls with the same
	/// parser p therefore give two distinct objects, and (object)a == (object)b is false. The
	/// parser is forwarded without a null check, so how a null yyp is handled depends entirely on
	/// the error constructor.
	/// </summary>
	public static object error_factory(Tools.Parser yyp) {
		return new error(yyp);
	}
	/// <summary>
	/// The result is typed as object rather than Paragraph, so callers must cast it before using
	/// it, for example var para = (Paragraph)Paragraph_factory(p). A cast to an unrelated type
	/// compiles but throws InvalidCastException at run time, so a wrong cast is not caught at build
	/// time.
	/// </summary>
	public static object Paragraph_factory(Tools.Parser yyp) {
		return new Paragraph(yyp);
	}
	/// <summary>
	/// If the Statement constructor throws, the exception passes straight out of this method and
	/// nothing is returned. The factory adds no catch block, fallback or partial result.
	/// </summary>
	public static object Statement_factory(Tools.Parser yyp) {
		return new Statement(yyp);
	}
	/// <summary>
	/// A hex-suffixed name is a different type from the plain Paragraph and has its own
	/// constructor. Each factory names its type in full inside the new expression. Renaming one of
	/// these types therefore also means editing the matching new expression, or the build fails.
	/// </summary>
	public static object Paragraph_46e7020f7cfe41fd814acab84d71785b_factory(Tools.Parser yyp) {
		return new Paragraph_46e7020f7cfe41fd814acab84d71785b(yyp);
	}
	/// <summary>
	/// Which of the two suffixed Paragraph types gets built depends only on which factory the
	/// caller invokes. The factory makes no choice based on the parser's contents; it only forwards
	/// the parser to the constructor.
	/// </summary>
	public static object Paragraph_876e3561600743f49c003a6a7fa88b1a_factory(Tools.Parser yyp) {
		return new Paragraph_876e3561600743f49c003a6a7fa88b1a(yyp);
	}
	/// <summary>
	/// Equivalence has this plain factory and two suffixed ones further down. The three are
	/// independent methods, so changing or removing one does not affect what the others build.
	/// </summary>
	public static object Equivalence_factory(Tools.Parser yyp) {
		return new Equivalence(yyp);
	}
	/// <summary>
	/// HasKey_factory always returns an object whose runtime type is exactly HasKey, never one of
	/// the suffixed HasKey types that have their own factories below.
	/// </summary>
	public static object HasKey_factory(Tools.Parser yyp) {
		return new HasKey(yyp);
	}
	/// <summary>
	/// ExeStatement follows the same pattern as the rest: the parser goes in, and a new
	/// ExeStatement comes out as object. Its suffixed variants near the end of the class are
	/// created only through their own factories.
	/// </summary>
	public static object ExeStatement_factory(Tools.Parser yyp) {
		return new ExeStatement(yyp);
	}
	/// <summary>
	/// No argument other than the parser reaches the Expression constructor. Any further data the
	/// new object needs has to come through yyp or be set after construction.
	/// </summary>
	public static object Expression_factory(Tools.Parser yyp) {
		return new Expression(yyp);
	}
	/// <summary>
	/// Top_factory always returns a plain Top. A caller that needs the suffixed Top type must call
	/// that type's own factory, because this one never chooses between them.
	/// </summary>
	public static object Top_factory(Tools.Parser yyp) {
		return new Top(yyp);
	}
	public static object Top_f02b111355b74f3a912af5264ee27bcc_factory(Tools.Parser yyp) {
		return new Top_f02b111355b74f3a912af5264ee27bcc(yyp);
	}
	/// <summary>
	/// Bottom and its suffixed type follow the same pairing as Top: one factory per type, and no
	/// factory delegates to another.
	/// </summary>
	public static object Bottom_factory(Tools.Parser yyp) {
		return new Bottom(yyp);
	}
	public static object Bottom_bb0e2aa0cee14ea29b75305771a111db_factory(Tools.Parser yyp) {
		return new Bottom_bb0e2aa0cee14ea29b75305771a111db(yyp);
	}
	/// <summary>
	/// Annotation_factory and the suffixed Annotation factory below it each construct only their
	/// own type. Both pass yyp through unchanged.
	/// </summary>
	public static object Annotation_factory(Tools.Parser yyp) {
		return new Annotation(yyp);
	}
	public static object Annotation_3d9ad78be5f840ebae05320cbc944ad1_factory(Tools.Parser yyp) {
		return new Annotation_3d9ad78be5f840ebae05320cbc944ad1(yyp);
	}
	/// <summary>
	/// The modality group is the largest in the class. Some of its types carry one hex suffix and
	/// some carry two. Each factory names its full type directly, so a two-suffix type is built by
	/// its own new expression and not by calling the factory of the matching one-suffix type.
	/// </summary>
	public static object modality_factory(Tools.Parser yyp) {
		return new modality(yyp);
	}
	public static object modality_075ec505cb95400dac3f9ebd2a384a4c_factory(Tools.Parser yyp) {
		return new modality_075ec505cb95400dac3f9ebd2a384a4c(yyp);
	}
	/// <summary>
	/// The two-suffix name here is written out in full on both the method and the constructor call.
	/// The method name is the type name followed by _factory, and a maintainer should keep that
	/// naming rule when adding a type.
	/// </summary>
	public static object modality_075ec505cb95400dac3f9ebd2a384a4c_79d1c055e3c840cba378b7bd2d00b7d0_factory(Tools.Parser yyp) {
		return new modality_075ec505cb95400dac3f9ebd2a384a4c_79d1c055e3c840cba378b7bd2d00b7d0(yyp);
	}
	public static object modality_454d9d6ab0904808a61b2207c46881f6_factory(Tools.Parser yyp) {
		return new modality_454d9d6ab0904808a61b2207c46881f6(yyp);
	}
	public static object modality_454d9d6ab0904808a61b2207c46881f6_eb08446dbfa64201b2e58ef028ad9dad_factory(Tools.Parser yyp) {
		return new modality_454d9d6ab0904808a61b2207c46881f6_eb08446dbfa64201b2e58ef028ad9dad(yyp);
	}
	public static object modality_2d75f7c0ca4c4f94948ce17d406b5368_factory(Tools.Parser yyp) {
		return new modality_2d75f7c0ca4c4f94948ce17d406b5368(yyp);
	}
	public static object modality_2d75f7c0ca4c4f94948ce17d406b5368_20b3be58b5eb486ebe38409875a3a938_factory(Tools.Parser yyp) {
		return new modality_2d75f7c0ca4c4f94948ce17d406b5368_20b3be58b5eb486ebe38409875a3a938(yyp);
	}
	/// <summary>
	/// Like every other factory in the class, this one is static, so no yydl instance is needed to
	/// call it. The only input is the parser argument.
	/// </summary>
	public static object modality_6d4738c2688442e8bf7dc72ca6caaf25_factory(Tools.Parser yyp) {
		return new modality_6d4738c2688442e8bf7dc72ca6caaf25(yyp);
	}
	public static object modality_6d4738c2688442e8bf7dc72ca6caaf25_3bc695d65b4a48d5a4800cbd98c79b42_factory(Tools.Parser yyp) {
		return new modality_6d4738c2688442e8bf7dc72ca6caaf25_3bc695d65b4a48d5a4800cbd98c79b42(yyp);
	}
	public static object modality_61b8c299f24c43a59558eb6595c762b6_e55d2ef2dba649c3bc32f008fdf0843e_factory(Tools.Parser yyp) {
		return new modality_61b8c299f24c43a59558eb6595c762b6_e55d2ef2dba649c3bc32f008fdf0843e(yyp);
	}
	public static object modality_14a764f3af0a400b908dc5e8727ec462_factory(Tools.Parser yyp) {
		return new modality_14a764f3af0a400b908dc5e8727ec462(yyp);
	}
	public static object modality_14a764f3af0a400b908dc5e8727ec462_a4d512956da349f28f2de5d4ba79c4d5_factory(Tools.Parser yyp) {
		return new modality_14a764f3af0a400b908dc5e8727ec462_a4d512956da349f28f2de5d4ba79c4d5(yyp);
	}
	/// <summary>
	/// modality_587c..., modality_339f... and modality_b0a4... are each built by their own one-line
	/// factory. No constructor argument is shared between them apart from the parser passed in on
	/// each call.
	/// </summary>
	public static object modality_587c66d85679409e84b7daa8b15d6737_factory(Tools.Parser yyp) {
		return new modality_587c66d85679409e84b7daa8b15d6737(yyp);
	}
	public static object modality_339f73dc8ff34f92bda54fc55c7a4cf9_factory(Tools.Parser yyp) {
		return new modality_339f73dc8ff34f92bda54fc55c7a4cf9(yyp);
	}
	public static object modality_b0a4394e7802488aa458195a8ac04c10_factory(Tools.Parser yyp) {
		return new modality_b0a4394e7802488aa458195a8ac04c10(yyp);
	}
	public static object modality_b0a4394e7802488aa458195a8ac04c10_65092996aedc4ad5a8ecb575e7377c3a_factory(Tools.Parser yyp) {
		return new modality_b0a4394e7802488aa458195a8ac04c10_65092996aedc4ad5a8ecb575e7377c3a(yyp);
	}
	public static object modality_13d917e0f29a4001a22601351d9806d2_factory(Tools.Parser yyp) {
		return new modality_13d917e0f29a4001a22601351d9806d2(yyp);
	}
	public static object modality_0e4d7c2bcba04edeb8f162c0c87f6ac2_factory(Tools.Parser yyp) {
		return new modality_0e4d7c2bcba04edeb8f162c0c87f6ac2(yyp);
	}
	public static object modality_ce94cbf437824dabaabf5e4c7d7d6cd9_factory(Tools.Parser yyp) {
		return new modality_ce94cbf437824dabaabf5e4c7d7d6cd9(yyp);
	}
	/// <summary>
	/// Disjoint and DisjointUnion share a name prefix but are separate types with separate
	/// factories. A call to DisjointUnion_factory never yields a Disjoint, and the reverse is also
	/// true.
	/// </summary>
	public static object Disjoint_factory(Tools.Parser yyp) {
		return new Disjoint(yyp);
	}
	public static object DisjointUnion_factory(Tools.Parser yyp) {
		return new DisjointUnion(yyp);
	}
	/// <summary>
	/// Subsumption and its two suffixed types are spread across the class. Where a factory sits in
	/// the class has no effect on how it is found or on what it builds.
	/// </summary>
	public static object Subsumption_factory(Tools.Parser yyp) {
		return new Subsumption(yyp);
	}
	public static object Subsumption_7622f65dbea4498f8c4d3cd38ea8a1da_factory(Tools.Parser yyp) {
		return new Subsumption_7622f65dbea4498f8c4d3cd38ea8a1da(yyp);
	}
	public static object Equivalence_00c9ae5b77ed4fb2a166829931800c39_factory(Tools.Parser yyp) {
		return new Equivalence_00c9ae5b77ed4fb2a166829931800c39(yyp);
	}
	public static object Equivalence_a0a1a75cd72c400c974c0f96a9d1555f_factory(Tools.Parser yyp) {
		return new Equivalence_a0a1a75cd72c400c974c0f96a9d1555f(yyp);
	}
	public static object Disjoint_af3c2812b81b46db968c82feda8fe248_factory(Tools.Parser yyp) {
		return new Disjoint_af3c2812b81b46db968c82feda8fe248(yyp);
	}
	/// <summary>
	/// The role-related factories follow the same pass-through rule as the others: one yyp argument
	/// goes in and one new object comes out. The caller supplies nothing else.
	/// </summary>
	public static object ComplexRoleInclusion_factory(Tools.Parser yyp) {
		return new ComplexRoleInclusion(yyp);
	}
	public static object RoleEquivalence_factory(Tools.Parser yyp) {
		return new RoleEquivalence(yyp);
	}
	public static object RoleDisjoint_factory(Tools.Parser yyp) {
		return new RoleDisjoint(yyp);
	}
	public static object RoleInclusion_factory(Tools.Parser yyp) {
		return new RoleInclusion(yyp);
	}
	/// <summary>
	/// Two suffixed HasKey types are created here. Each factory allocates a fresh object on every
	/// call, so the parser can receive as many instances as it asks for.
	/// </summary>
	public static object HasKey_34894f1f0b4f48de9b7bb0093dce5c07_factory(Tools.Parser yyp) {
		return new HasKey_34894f1f0b4f48de9b7bb0093dce5c07(yyp);
	}
	public static object HasKey_1f849c019ce040f1bd528e9f7faa5a2a_factory(Tools.Parser yyp) {
		return new HasKey_1f849c019ce040f1bd528e9f7faa5a2a(yyp);
	}
	public static object DataRoleInclusion_factory(Tools.Parser yyp) {
		return new DataRoleInclusion(yyp);
	}
	/// <summary>
	/// Atomic_factory and the suffixed Atomic factory below it differ only in the type they
	/// construct. Their signatures are identical, so either one can be stored wherever a
	/// Tools.Parser-to-object method is expected.
	/// </summary>
	public static object Atomic_factory(Tools.Parser yyp) {
		return new Atomic(yyp);
	}
	public static object Atomic_af26d49782324a42ad1dd10ba7770c89_factory(Tools.Parser yyp) {
		return new Atomic_af26d49782324a42ad1dd10ba7770c89(yyp);
	}
	public static object Subsumption_001d5168f6ab4de8a8354c96db607170_factory(Tools.Parser yyp) {
		return new Subsumption_001d5168f6ab4de8a8354c96db607170(yyp);
	}
	/// <summary>
	/// The Concept factories come in plain and suffixed pairs. Each method returns only the type it
	/// names, so a ConceptOr is never returned from a ConceptAnd factory.
	/// </summary>
	public static object ConceptAnd_factory(Tools.Parser yyp) {
		return new ConceptAnd(yyp);
	}
	public static object ConceptAnd_b69ef68bf58941db8a26c8203a21b324_factory(Tools.Parser yyp) {
		return new ConceptAnd_b69ef68bf58941db8a26c8203a21b324(yyp);
	}
	public static object ConceptOr_factory(Tools.Parser yyp) {
		return new ConceptOr(yyp);
	}
	public static object ConceptOr_b294d3da86564622934723290ec093ec_factory(Tools.Parser yyp) {
		return new ConceptOr_b294d3da86564622934723290ec093ec(yyp);
	}
	public static object ConceptNot_factory(Tools.Parser yyp) {
		return new ConceptNot(yyp);
	}
	public static object ConceptNot_7cec0f2f13f344288152af8b7ae60b8b_factory(Tools.Parser yyp) {
		return new ConceptNot_7cec0f2f13f344288152af8b7ae60b8b(yyp);
	}
	/// <summary>
	/// The restriction factories below, from value restrictions through self references, all
	/// perform the same single step: construct the named type with yyp and return it as object.
	/// </summary>
	public static object SomeValueRestriction_factory(Tools.Parser yyp) {
		return new SomeValueRestriction(yyp);
	}
	public static object SomeValueRestriction_f14c73de7ccd4445a14adca38f48c7b1_factory(Tools.Parser yyp) {
		return new SomeValueRestriction_f14c73de7ccd4445a14adca38f48c7b1(yyp);
	}
	public static object OnlyValueRestriction_factory(Tools.Parser yyp) {
		return new OnlyValueRestriction(yyp);
	}
	public static object OnlyValueRestriction_abadead0733346639b2c125fc9568fb0_factory(Tools.Parser yyp) {
		return new OnlyValueRestriction_abadead0733346639b2c125fc9568fb0(yyp);
	}
	public static object SomeRestriction_factory(Tools.Parser yyp) {
		return new SomeRestriction(yyp);
	}
	public static object SomeRestriction_c7c0bb94739b4d97a01ab9e0560d7560_factory(Tools.Parser yyp) {
		return new SomeRestriction_c7c0bb94739b4d97a01ab9e0560d7560(yyp);
	}
	/// <summary>
	/// CardinalRestriction_factory constructs exactly CardinalRestriction. Any caller that
	/// downcasts the result should cast to that type or to a type it derives from.
	/// </summary>
	public static object CardinalRestriction_factory(Tools.Parser yyp) {
		return new CardinalRestriction(yyp);
	}
	public static object OnlyRestriction_factory(Tools.Parser yyp) {
		return new OnlyRestriction(yyp);
	}
	public static object OnlyRestriction_720df08db02d47ac9382767f96ccb535_factory(Tools.Parser yyp) {
		return new OnlyRestriction_720df08db02d47ac9382767f96ccb535(yyp);
	}
	/// <summary>
	/// Seven NumberRestriction factories appear in a row: the plain one and six suffixed ones. Each
	/// returns exactly its own type, so adding another variant means adding another factory of the
	/// same shape.
	/// </summary>
	public static object NumberRestriction_factory(Tools.Parser yyp) {
		return new NumberRestriction(yyp);
	}
	public static object NumberRestriction_6cf88c440a334d788890389914255c83_factory(Tools.Parser yyp) {
		return new NumberRestriction_6cf88c440a334d788890389914255c83(yyp);
	}
	public static object NumberRestriction_167e8a85e0584d30b05124dc7d970f93_factory(Tools.Parser yyp) {
		return new NumberRestriction_167e8a85e0584d30b05124dc7d970f93(yyp);
	}
	public static object NumberRestriction_20ad9d8e60de49378d4e125741b7d3f7_factory(Tools.Parser yyp) {
		return new NumberRestriction_20ad9d8e60de49378d4e125741b7d3f7(yyp);
	}
	public static object NumberRestriction_668f27a0b5c449ddb953a3c3e056d37a_factory(Tools.Parser yyp) {
		return new NumberRestriction_668f27a0b5c449ddb953a3c3e056d37a(yyp);
	}
	public static object NumberRestriction_62c40b6081174006b33c89ae9ddc2046_factory(Tools.Parser yyp) {
		return new NumberRestriction_62c40b6081174006b33c89ae9ddc2046(yyp);
	}
	public static object NumberRestriction_7effc5d8b03f47a2b605afd02e932634_factory(Tools.Parser yyp) {
		return new NumberRestriction_7effc5d8b03f47a2b605afd02e932634(yyp);
	}
	public static object SelfReference_factory(Tools.Parser yyp) {
		return new SelfReference(yyp);
	}
	public static object SelfReference_d3cc9e25693e496ab10bcf3357261f1a_factory(Tools.Parser yyp) {
		return new SelfReference_d3cc9e25693e496ab10bcf3357261f1a(yyp);
	}
	public static object DisjointUnion_2d605522d5794405b4ecb0a74a55d1e1_factory(Tools.Parser yyp) {
		return new DisjointUnion_2d605522d5794405b4ecb0a74a55d1e1(yyp);
	}
	/// <summary>
	/// InstanceSet and the RoleInversion and RoleChain factories that follow each build a new
	/// object on every call and keep no reference to it. The returned object belongs to the caller.
	/// </summary>
	public static object InstanceSet_factory(Tools.Parser yyp) {
		return new InstanceSet(yyp);
	}
	public static object InstanceSet_4b5253f7685440ae9f7f370498150a1d_factory(Tools.Parser yyp) {
		return new InstanceSet_4b5253f7685440ae9f7f370498150a1d(yyp);
	}
	public static object RoleInversion_factory(Tools.Parser yyp) {
		return new RoleInversion(yyp);
	}
	public static object RoleInversion_171ae553bafd420f9eca37a8bb5902e4_factory(Tools.Parser yyp) {
		return new RoleInversion_171ae553bafd420f9eca37a8bb5902e4(yyp);
	}
	public static object RoleChain_factory(Tools.Parser yyp) {
		return new RoleChain(yyp);
	}
	public static object RoleChain_baa686c28d2144a8a910abbaf5588726_factory(Tools.Parser yyp) {
		return new RoleChain_baa686c28d2144a8a910abbaf5588726(yyp);
	}
	public static object RoleChain_1078085392d44669a7dc6d83333b16b4_factory(Tools.Parser yyp) {
		return new RoleChain_1078085392d44669a7dc6d83333b16b4(yyp);
	}
	/// <summary>
	/// Here String means a type declared in this namespace or class, not System.String. A name
	/// declared in the enclosing namespace takes precedence over one brought in by using System. If
	/// that local type were moved or renamed, this line could start binding to System.String and
	/// fail to compile, since System.String has no constructor that takes a Tools.Parser.
	/// </summary>
	public static object String_factory(Tools.Parser yyp) {
		return new String(yyp);
	}
	public static object String_4b4adfbea382449db83d001a6df2bb9f_factory(Tools.Parser yyp) {
		return new String_4b4adfbea382449db83d001a6df2bb9f(yyp);
	}
	/// <summary>
	/// AbstractBound has only this plain factory. It is built the same way as the others, with yyp
	/// handed to its constructor.
	/// </summary>
	public static object AbstractBound_factory(Tools.Parser yyp) {
		return new AbstractBound(yyp);
	}
	/// <summary>
	/// Bool, Number, DateTimeVal and Float are the names of types in this parser's code and are
	/// built like the other types. Each suffixed Number type has its own factory.
	/// </summary>
	public static object Bool_factory(Tools.Parser yyp) {
		return new Bool(yyp);
	}
	public static object Bool_5b666db672d145e3b5b01a3471c3bb3a_factory(Tools.Parser yyp) {
		return new Bool_5b666db672d145e3b5b01a3471c3bb3a(yyp);
	}
	public static object Number_factory(Tools.Parser yyp) {
		return new Number(yyp);
	}
	public static object Number_279820233a254a13a1613a50dbc54766_factory(Tools.Parser yyp) {
		return new Number_279820233a254a13a1613a50dbc54766(yyp);
	}
	public static object Number_0c14745920a34e8da227e32d512a4b47_factory(Tools.Parser yyp) {
		return new Number_0c14745920a34e8da227e32d512a4b47(yyp);
	}
	public static object DateTimeVal_factory(Tools.Parser yyp) {
		return new DateTimeVal(yyp);
	}
	public static object DateTimeVal_c20386fdb1504aec8c24656e86948bc3_factory(Tools.Parser yyp) {
		return new DateTimeVal_c20386fdb1504aec8c24656e86948bc3(yyp);
	}
	public static object Float_factory(Tools.Parser yyp) {
		return new Float(yyp);
	}
	/// <summary>
	/// The three ValueList factories each return a separate type. A caller that gets one of them
	/// through a shared object-typed slot must cast to the correct type before reaching its
	/// members.
	/// </summary>
	public static object ValueList_factory(Tools.Parser yyp) {
		return new ValueList(yyp);
	}
	public static object ValueList_6ae20a56a1004af8821eb24308596f65_factory(Tools.Parser yyp) {
		return new ValueList_6ae20a56a1004af8821eb24308596f65(yyp);
	}
	public static object ValueList_54bddb20044743f290703086c5c66059_factory(Tools.Parser yyp) {
		return new ValueList_54bddb20044743f290703086c5c66059(yyp);
	}
	/// <summary>
	/// Value_factory and the suffixed InstanceValue factory after it are independent. Neither
	/// checks yyp or inspects what the other produced.
	/// </summary>
	public static object Value_factory(Tools.Parser yyp) {
		return new Value(yyp);
	}
	public static object InstanceValue_d940067c5bc14b1aacadbae46a836d47_factory(Tools.Parser yyp) {
		return new InstanceValue_d940067c5bc14b1aacadbae46a836d47(yyp);
	}
	/// <summary>
	/// The instance factories return Instance, NamedInstance, UnnamedInstance and their suffixed
	/// types. Each is constructed fresh, so no two calls share an object even when they receive the
	/// same parser.
	/// </summary>
	public static object Instance_factory(Tools.Parser yyp) {
		return new Instance(yyp);
	}
	public static object NamedInstance_factory(Tools.Parser yyp) {
		return new NamedInstance(yyp);
	}
	public static object NamedInstance_3de3cb6ee8244c0db9cb88473bd8aada_factory(Tools.Parser yyp) {
		return new NamedInstance_3de3cb6ee8244c0db9cb88473bd8aada(yyp);
	}
	public static object UnnamedInstance_factory(Tools.Parser yyp) {
		return new UnnamedInstance(yyp);
	}
	public static object UnnamedInstance_836b167d518e476788d3ae6e1e2aa05a_factory(Tools.Parser yyp) {
		return new UnnamedInstance_836b167d518e476788d3ae6e1e2aa05a(yyp);
	}
	public static object UnnamedInstance_4f05b181d64e4b6eb3baaa0f44654318_factory(Tools.Parser yyp) {
		return new UnnamedInstance_4f05b181d64e4b6eb3baaa0f44654318(yyp);
	}
	public static object InstanceList_factory(Tools.Parser yyp) {
		return new InstanceList(yyp);
	}
	public static object InstanceList_7f51b822d9164cdb955c46ff3dda7b6f_factory(Tools.Parser yyp) {
		return new InstanceList_7f51b822d9164cdb955c46ff3dda7b6f(yyp);
	}
	/// <summary>
	/// InstanceOf, RelatedInstances, SameInstances and DifferentInstances are each created through
	/// a plain factory and one or two suffixed ones. The pattern is the same in every case.
	/// </summary>
	public static object InstanceOf_factory(Tools.Parser yyp) {
		return new InstanceOf(yyp);
	}
	public static object InstanceOf_63a2be1d63f849c699007068ab4de27d_factory(Tools.Parser yyp) {
		return new InstanceOf_63a2be1d63f849c699007068ab4de27d(yyp);
	}
	public static object RelatedInstances_factory(Tools.Parser yyp) {
		return new RelatedInstances(yyp);
	}
	public static object RelatedInstances_64c4af209ed7459f9dc17dd01f3d7bf9_factory(Tools.Parser yyp) {
		return new RelatedInstances_64c4af209ed7459f9dc17dd01f3d7bf9(yyp);
	}
	public static object SameInstances_factory(Tools.Parser yyp) {
		return new SameInstances(yyp);
	}
	public static object SameInstances_2d9b7f162b97424f8921a4785fee0336_factory(Tools.Parser yyp) {
		return new SameInstances_2d9b7f162b97424f8921a4785fee0336(yyp);
	}
	public static object SameInstances_47843e8e848b4d3a9d36a36e78f71f4c_factory(Tools.Parser yyp) {
		return new SameInstances_47843e8e848b4d3a9d36a36e78f71f4c(yyp);
	}
	public static object DifferentInstances_factory(Tools.Parser yyp) {
		return new DifferentInstances(yyp);
	}
	public static object DifferentInstances_2636160452a148a3bdc3dcf51403588f_factory(Tools.Parser yyp) {
		return new DifferentInstances_2636160452a148a3bdc3dcf51403588f(yyp);
	}
	public static object DifferentInstances_6b38b79aa7cc41f1b1438749fab54c6c_factory(Tools.Parser yyp) {
		return new DifferentInstances_6b38b79aa7cc41f1b1438749fab54c6c(yyp);
	}
	/// <summary>
	/// This modality factory sits apart from the main modality group. Method order inside a C#
	/// class does not affect lookup, so its position here does not change its behaviour.
	/// </summary>
	public static object modality_7e113462c8c940289af570f65e97453c_factory(Tools.Parser yyp) {
		return new modality_7e113462c8c940289af570f65e97453c(yyp);
	}
	/// <summary>
	/// The Bound factories are interleaved with TopBound and TotalBound. Each method builds only
	/// the type named in its new expression, whichever group it appears in.
	/// </summary>
	public static object Bound_factory(Tools.Parser yyp) {
		return new Bound(yyp);
	}
	public static object Bound_23bd108ac030438d8259d8ad21a096ec_factory(Tools.Parser yyp) {
		return new Bound_23bd108ac030438d8259d8ad21a096ec(yyp);
	}
	public static object Bound_08dbc3c1755d4eb1ad2e4697ad2a6925_factory(Tools.Parser yyp) {
		return new Bound_08dbc3c1755d4eb1ad2e4697ad2a6925(yyp);
	}
	public static object TopBound_factory(Tools.Parser yyp) {
		return new TopBound(yyp);
	}
	public static object TopBound_9d7e67528de94eccb19930a7a31dcce2_factory(Tools.Parser yyp) {
		return new TopBound_9d7e67528de94eccb19930a7a31dcce2(yyp);
	}
	public static object Bound_c8dcbd08627e42e6bc031d37cadcb638_factory(Tools.Parser yyp) {
		return new Bound_c8dcbd08627e42e6bc031d37cadcb638(yyp);
	}
	public static object Bound_e2b2eb0287764e62b0fe48d9da9d6062_factory(Tools.Parser yyp) {
		return new Bound_e2b2eb0287764e62b0fe48d9da9d6062(yyp);
	}
	public static object Bound_894cf147258d40ca818d5794b35e66d6_factory(Tools.Parser yyp) {
		return new Bound_894cf147258d40ca818d5794b35e66d6(yyp);
	}
	public static object Bound_84084fd9ee9c4aa7b2f5dad5fe6785a9_factory(Tools.Parser yyp) {
		return new Bound_84084fd9ee9c4aa7b2f5dad5fe6785a9(yyp);
	}
	public static object TotalBound_factory(Tools.Parser yyp) {
		return new TotalBound(yyp);
	}
	public static object TotalBound_5bf28704fd7d4fb29164979ce7e60cb3_factory(Tools.Parser yyp) {
		return new TotalBound_5bf28704fd7d4fb29164979ce7e60cb3(yyp);
	}
	/// <summary>
	/// Like NumberRestriction, NumberValueRestriction has seven factories: one plain and six
	/// suffixed. All of them forward yyp and return the new object without inspecting it.
	/// </summary>
	public static object NumberValueRestriction_factory(Tools.Parser yyp) {
		return new NumberValueRestriction(yyp);
	}
	public static object NumberValueRestriction_478a71ad37ad450ea2dfd70e5eeb1377_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_478a71ad37ad450ea2dfd70e5eeb1377(yyp);
	}
	public static object NumberValueRestriction_a0eb66af79004b65967f0eba3db3b5b0_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_a0eb66af79004b65967f0eba3db3b5b0(yyp);
	}
	public static object NumberValueRestriction_e5e3a73030e740c8a2c13ec60dd4866c_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_e5e3a73030e740c8a2c13ec60dd4866c(yyp);
	}
	public static object NumberValueRestriction_fbfea6406c374033857033f43ddbdf9f_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_fbfea6406c374033857033f43ddbdf9f(yyp);
	}
	public static object NumberValueRestriction_9f9502cfb8504ba19ed0e4d031641231_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_9f9502cfb8504ba19ed0e4d031641231(yyp);
	}
	public static object NumberValueRestriction_b8654fe7f16a47759dd347b878abb92b_factory(Tools.Parser yyp) {
		return new NumberValueRestriction_b8654fe7f16a47759dd347b878abb92b(yyp);
	}
	/// <summary>
	/// ValueSet and its suffixed type are constructed here. The factory itself has no effect on the
	/// parser beyond passing it to the constructor.
	/// </summary>
	public static object ValueSet_factory(Tools.Parser yyp) {
		return new ValueSet(yyp);
	}
	public static object ValueSet_3ed7a452af6e4138aa1ad1fd80ef30f5_factory(Tools.Parser yyp) {
		return new ValueSet_3ed7a452af6e4138aa1ad1fd80ef30f5(yyp);
	}
	/// <summary>
	/// The suffixed RoleEquivalence, RoleDisjoint and RoleInclusion types each have their own
	/// factory, separate from the plain role factories earlier in the class.
	/// </summary>
	public static object RoleEquivalence_46243200a24243a4b8df0fbbbc131dfd_factory(Tools.Parser yyp) {
		return new RoleEquivalence_46243200a24243a4b8df0fbbbc131dfd(yyp);
	}
	public static object RoleEquivalence_514eab3cb7844f28b0038700f154a46e_factory(Tools.Parser yyp) {
		return new RoleEquivalence_514eab3cb7844f28b0038700f154a46e(yyp);
	}
	public static object RoleDisjoint_675662500cd24f368c7fcfb69ba61ad5_factory(Tools.Parser yyp) {
		return new RoleDisjoint_675662500cd24f368c7fcfb69ba61ad5(yyp);
	}
	public static object RoleDisjoint_2495c90764764c689efd1260904ec288_factory(Tools.Parser yyp) {
		return new RoleDisjoint_2495c90764764c689efd1260904ec288(yyp);
	}
	public static object RoleInclusion_0d7c71a02f65433e8dc8d9542265572a_factory(Tools.Parser yyp) {
		return new RoleInclusion_0d7c71a02f65433e8dc8d9542265572a(yyp);
	}
	public static object RoleInclusion_a625972e88da48bea8fcdebe0ce3db4f_factory(Tools.Parser yyp) {
		return new RoleInclusion_a625972e88da48bea8fcdebe0ce3db4f(yyp);
	}
	/// <summary>
	/// The data-role factories follow the same shape. A failure inside any constructor here
	/// surfaces to the caller as the exception that constructor raises.
	/// </summary>
	public static object DataRoleInclusion_0704faf462804250bb33bc5e56c11c41_factory(Tools.Parser yyp) {
		return new DataRoleInclusion_0704faf462804250bb33bc5e56c11c41(yyp);
	}
	public static object DataRoleEquivalence_dc42581fbf2345e58056668b378edabe_factory(Tools.Parser yyp) {
		return new DataRoleEquivalence_dc42581fbf2345e58056668b378edabe(yyp);
	}
	public static object DataRoleEquivalence_2c8ef98397c2406287b86630c01d1c01_factory(Tools.Parser yyp) {
		return new DataRoleEquivalence_2c8ef98397c2406287b86630c01d1c01(yyp);
	}
	public static object DataRoleDisjoint_factory(Tools.Parser yyp) {
		return new DataRoleDisjoint(yyp);
	}
	public static object DataRoleDisjoint_a62f2565ce334581b588db0516481d8c_factory(Tools.Parser yyp) {
		return new DataRoleDisjoint_a62f2565ce334581b588db0516481d8c(yyp);
	}
	/// <summary>
	/// Identity_7a13... is built only through this factory, using its full suffixed name.
	/// </summary>
	public static object Identity_7a1351cc16e0441eadaafbf3c6b8b968_factory(Tools.Parser yyp) {
		return new Identity_7a1351cc16e0441eadaafbf3c6b8b968(yyp);
	}
	/// <summary>
	/// These two suffixed ComplexRoleInclusion types are independent of the plain
	/// ComplexRoleInclusion factory and of each other.
	/// </summary>
	public static object ComplexRoleInclusion_079ae1ef3a4149e28539db2652718151_factory(Tools.Parser yyp) {
		return new ComplexRoleInclusion_079ae1ef3a4149e28539db2652718151(yyp);
	}
	public static object ComplexRoleInclusion_d52641687c8f4b82beb493f5f6554165_factory(Tools.Parser yyp) {
		return new ComplexRoleInclusion_d52641687c8f4b82beb493f5f6554165(yyp);
	}
	/// <summary>
	/// Each Swrl factory below, from SwrlInstance to SwrlDataProperty, returns its plain or
	/// suffixed type. Every call produces a new object and none of them reads or keeps shared
	/// state.
	/// </summary>
	public static object SwrlInstance_factory(Tools.Parser yyp) {
		return new SwrlInstance(yyp);
	}
	public static object SwrlInstance_c90fba8913974f769abd848120fc28d5_factory(Tools.Parser yyp) {
		return new SwrlInstance_c90fba8913974f769abd848120fc28d5(yyp);
	}
	public static object SwrlDataPropertyVal_factory(Tools.Parser yyp) {
		return new SwrlDataPropertyVal(yyp);
	}
	public static object SwrlDataPropertyVal_edad3338e9c244bdba1ad3a8a8a1cc21_factory(Tools.Parser yyp) {
		return new SwrlDataPropertyVal_edad3338e9c244bdba1ad3a8a8a1cc21(yyp);
	}
	public static object SwrlSameAs_factory(Tools.Parser yyp) {
		return new SwrlSameAs(yyp);
	}
	public static object SwrlSameAs_4630737a18104d419ec648de7ef69fff_factory(Tools.Parser yyp) {
		return new SwrlSameAs_4630737a18104d419ec648de7ef69fff(yyp);
	}
	public static object SwrlDifferentFrom_factory(Tools.Parser yyp) {
		return new SwrlDifferentFrom(yyp);
	}
	public static object SwrlDifferentFrom_8b82644444da46fe81d73f273f783ed3_factory(Tools.Parser yyp) {
		return new SwrlDifferentFrom_8b82644444da46fe81d73f273f783ed3(yyp);
	}
	public static object SwrlRole_factory(Tools.Parser yyp) {
		return new SwrlRole(yyp);
	}
	public static object SwrlRole_b25e31b024d64f69a52645dab4a94511_factory(Tools.Parser yyp) {
		return new SwrlRole_b25e31b024d64f69a52645dab4a94511(yyp);
	}
	public static object SwrlDataRange_factory(Tools.Parser yyp) {
		return new SwrlDataRange(yyp);
	}
	public static object SwrlDataRange_a647398941a047659e4e85be5ab36349_factory(Tools.Parser yyp) {
		return new SwrlDataRange_a647398941a047659e4e85be5ab36349(yyp);
	}
	public static object SwrlDataProperty_factory(Tools.Parser yyp) {
		return new SwrlDataProperty(yyp);
	}
	public static object SwrlDataProperty_913c7f62d2a247b3805288344227560f_factory(Tools.Parser yyp) {
		return new SwrlDataProperty_913c7f62d2a247b3805288344227560f(yyp);
	}
	/// <summary>
	/// These are the suffixed ExeStatement types, built only through the two factories here.
	/// ExeStatement_factory earlier in the class always returns the plain type.
	/// </summary>
	public static object ExeStatement_dc2f73b222964dbbb8f3d8f416670868_factory(Tools.Parser yyp) {
		return new ExeStatement_dc2f73b222964dbbb8f3d8f416670868(yyp);
	}
	public static object ExeStatement_5599c21b219645d999453428273040a6_factory(Tools.Parser yyp) {
		return new ExeStatement_5599c21b219645d999453428273040a6(yyp);
	}
	/// <summary>
	/// SwrlStatement and SwrlItemList are built here like every other type, with yyp as the only
	/// constructor argument.
	/// </summary>
	public static object SwrlStatement_factory(Tools.Parser yyp) {
		return new SwrlStatement(yyp);
	}
	public static object SwrlStatement_4cc54182439f4edaa1687e0d0149eed6_factory(Tools.Parser yyp) {
		return new SwrlStatement_4cc54182439f4edaa1687e0d0149eed6(yyp);
	}
	public static object SwrlItemList_factory(Tools.Parser yyp) {
		return new SwrlItemList(yyp);
	}
	public static object SwrlItemList_cfd39177b8d747fabdcb261ae7efdca5_factory(Tools.Parser yyp) {
		return new SwrlItemList_cfd39177b8d747fabdcb261ae7efdca5(yyp);
	}
	public static object SwrlItemList_b1f9b3792a514e1c9ba26c9a25c10b77_factory(Tools.Parser yyp) {
		return new SwrlItemList_b1f9b3792a514e1c9ba26c9a25c10b77(yyp);
	}
	/// <summary>
	/// Node, NodeList and their suffixed types are each created in a single step, with no
	/// validation in the factory.
	/// </summary>
	public static object Node_factory(Tools.Parser yyp) {
		return new Node(yyp);
	}
	public static object NodeList_factory(Tools.Parser yyp) {
		return new NodeList(yyp);
	}
	public static object NodeList_c63a6a63a2494b85a65f9b11c031b3e9_factory(Tools.Parser yyp) {
		return new NodeList_c63a6a63a2494b85a65f9b11c031b3e9(yyp);
	}
	public static object NodeList_f02bab672f364c3d883bffbe04587eb7_factory(Tools.Parser yyp) {
		return new NodeList_f02bab672f364c3d883bffbe04587eb7(yyp);
	}
	/// <summary>
	/// Each of the three IDList factories returns only its own type, as an object that the caller
	/// must cast.
	/// </summary>
	public static object IDList_factory(Tools.Parser yyp) {
		return new IDList(yyp);
	}
	public static object IDList_720a35648dc94c31b9278759e801a59d_factory(Tools.Parser yyp) {
		return new IDList_720a35648dc94c31b9278759e801a59d(yyp);
	}
	public static object IDList_b86115bc62d241eb85b590eb55de5074_factory(Tools.Parser yyp) {
		return new IDList_b86115bc62d241eb85b590eb55de5074(yyp);
	}
	/// <summary>
	/// Every factory is public, so code outside yydl can call it too. Renaming or removing any of
	/// them can break callers elsewhere, not only code inside this class.
	/// </summary>
	public static object ConceptList_factory(Tools.Parser yyp) {
		return new ConceptList(yyp);
	}
	}
}
