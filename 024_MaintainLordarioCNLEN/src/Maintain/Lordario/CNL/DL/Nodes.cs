// Syntax nodes of the legacy DL grammar, as yydl's factories build them: each node carries the
// constructor its factory calls.
using Tools;

namespace Maintain.Lordario.CNL.DL
{
    /// <summary>
    /// AbstractBound derives straight from Node and has no subclass in this file. Like every class
    /// here, it only forwards the parser to its base constructor.
    /// </summary>
    public class AbstractBound : Node
    {
        /// <summary>
        /// The constructor takes the parser and hands it to the base unchanged. It sets nothing of
        /// its own.
        /// </summary>
        public AbstractBound(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Annotation is the base of one suffixed subclass, so a type test for Annotation matches both
    /// of them.
    /// </summary>
    public class Annotation : Node
    {
        public Annotation(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// The suffixed subclasses add no members. Only the type itself sets one apart from its base
    /// and from its sibling subclasses.
    /// </summary>
    public class Annotation_3d9ad78be5f840ebae05320cbc944ad1 : Annotation
    {
        public Annotation_3d9ad78be5f840ebae05320cbc944ad1(Parser yyp) : base(yyp) { }
    }
    public class Atomic : Node
    {
        public Atomic(Parser yyp) : base(yyp) { }
    }
    public class Atomic_af26d49782324a42ad1dd10ba7770c89 : Atomic
    {
        public Atomic_af26d49782324a42ad1dd10ba7770c89(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Bool is one of five classes here derived from Value rather than directly from Node. A test
    /// for Value therefore matches Bool, DateTimeVal, Float, Number and String, together with their
    /// subclasses.
    /// </summary>
    public class Bool : Value
    {
        public Bool(Parser yyp) : base(yyp) { }
    }
    public class Bool_5b666db672d145e3b5b01a3471c3bb3a : Bool
    {
        public Bool_5b666db672d145e3b5b01a3471c3bb3a(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Bottom and its one subclass stand apart from Top, which is a separate base also derived from
    /// Node.
    /// </summary>
    public class Bottom : Node
    {
        public Bottom(Parser yyp) : base(yyp) { }
    }
    public class Bottom_bb0e2aa0cee14ea29b75305771a111db : Bottom
    {
        public Bottom_bb0e2aa0cee14ea29b75305771a111db(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Bound has six suffixed subclasses. It is unrelated to AbstractBound, TopBound and
    /// TotalBound, which each derive from Node on their own.
    /// </summary>
    public class Bound : Node
    {
        public Bound(Parser yyp) : base(yyp) { }
    }
    public class Bound_08dbc3c1755d4eb1ad2e4697ad2a6925 : Bound
    {
        public Bound_08dbc3c1755d4eb1ad2e4697ad2a6925(Parser yyp) : base(yyp) { }
    }
    public class Bound_23bd108ac030438d8259d8ad21a096ec : Bound
    {
        public Bound_23bd108ac030438d8259d8ad21a096ec(Parser yyp) : base(yyp) { }
    }
    public class Bound_84084fd9ee9c4aa7b2f5dad5fe6785a9 : Bound
    {
        public Bound_84084fd9ee9c4aa7b2f5dad5fe6785a9(Parser yyp) : base(yyp) { }
    }
    public class Bound_894cf147258d40ca818d5794b35e66d6 : Bound
    {
        public Bound_894cf147258d40ca818d5794b35e66d6(Parser yyp) : base(yyp) { }
    }
    public class Bound_c8dcbd08627e42e6bc031d37cadcb638 : Bound
    {
        public Bound_c8dcbd08627e42e6bc031d37cadcb638(Parser yyp) : base(yyp) { }
    }
    public class Bound_e2b2eb0287764e62b0fe48d9da9d6062 : Bound
    {
        public Bound_e2b2eb0287764e62b0fe48d9da9d6062(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// CardinalRestriction has no subclass in this file. It is not a base of NumberRestriction or
    /// of the other restriction classes.
    /// </summary>
    public class CardinalRestriction : Node
    {
        public CardinalRestriction(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// ComplexRoleInclusion has two suffixed subclasses and does not derive from RoleInclusion.
    /// </summary>
    public class ComplexRoleInclusion : Node
    {
        public ComplexRoleInclusion(Parser yyp) : base(yyp) { }
    }
    public class ComplexRoleInclusion_079ae1ef3a4149e28539db2652718151 : ComplexRoleInclusion
    {
        public ComplexRoleInclusion_079ae1ef3a4149e28539db2652718151(Parser yyp) : base(yyp) { }
    }
    public class ComplexRoleInclusion_d52641687c8f4b82beb493f5f6554165 : ComplexRoleInclusion
    {
        public ComplexRoleInclusion_d52641687c8f4b82beb493f5f6554165(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// ConceptAnd, ConceptNot and ConceptOr each have exactly one suffixed subclass and share no
    /// base other than Node.
    /// </summary>
    public class ConceptAnd : Node
    {
        public ConceptAnd(Parser yyp) : base(yyp) { }
    }
    public class ConceptAnd_b69ef68bf58941db8a26c8203a21b324 : ConceptAnd
    {
        public ConceptAnd_b69ef68bf58941db8a26c8203a21b324(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// ConceptList has no subclass here, unlike the three concept operator classes next to it.
    /// </summary>
    public class ConceptList : Node
    {
        public ConceptList(Parser yyp) : base(yyp) { }
    }
    public class ConceptNot : Node
    {
        public ConceptNot(Parser yyp) : base(yyp) { }
    }
    public class ConceptNot_7cec0f2f13f344288152af8b7ae60b8b : ConceptNot
    {
        public ConceptNot_7cec0f2f13f344288152af8b7ae60b8b(Parser yyp) : base(yyp) { }
    }
    public class ConceptOr : Node
    {
        public ConceptOr(Parser yyp) : base(yyp) { }
    }
    public class ConceptOr_b294d3da86564622934723290ec093ec : ConceptOr
    {
        public ConceptOr_b294d3da86564622934723290ec093ec(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// The DataRole classes derive from Node, not from their Role counterparts. A test for
    /// RoleDisjoint therefore does not match DataRoleDisjoint.
    /// </summary>
    public class DataRoleDisjoint : Node
    {
        public DataRoleDisjoint(Parser yyp) : base(yyp) { }
    }
    public class DataRoleDisjoint_a62f2565ce334581b588db0516481d8c : DataRoleDisjoint
    {
        public DataRoleDisjoint_a62f2565ce334581b588db0516481d8c(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// DataRoleEquivalence has two suffixed subclasses.
    /// </summary>
    public class DataRoleEquivalence : Node
    {
        public DataRoleEquivalence(Parser yyp) : base(yyp) { }
    }
    public class DataRoleEquivalence_2c8ef98397c2406287b86630c01d1c01 : DataRoleEquivalence
    {
        public DataRoleEquivalence_2c8ef98397c2406287b86630c01d1c01(Parser yyp) : base(yyp) { }
    }
    public class DataRoleEquivalence_dc42581fbf2345e58056668b378edabe : DataRoleEquivalence
    {
        public DataRoleEquivalence_dc42581fbf2345e58056668b378edabe(Parser yyp) : base(yyp) { }
    }
    public class DataRoleInclusion : Node
    {
        public DataRoleInclusion(Parser yyp) : base(yyp) { }
    }
    public class DataRoleInclusion_0704faf462804250bb33bc5e56c11c41 : DataRoleInclusion
    {
        public DataRoleInclusion_0704faf462804250bb33bc5e56c11c41(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// DateTimeVal derives from Value, so it is handled wherever a Value is accepted.
    /// </summary>
    public class DateTimeVal : Value
    {
        public DateTimeVal(Parser yyp) : base(yyp) { }
    }
    public class DateTimeVal_c20386fdb1504aec8c24656e86948bc3 : DateTimeVal
    {
        public DateTimeVal_c20386fdb1504aec8c24656e86948bc3(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// DifferentInstances and SameInstances each have two suffixed subclasses and share no base
    /// other than Node.
    /// </summary>
    public class DifferentInstances : Node
    {
        public DifferentInstances(Parser yyp) : base(yyp) { }
    }
    public class DifferentInstances_2636160452a148a3bdc3dcf51403588f : DifferentInstances
    {
        public DifferentInstances_2636160452a148a3bdc3dcf51403588f(Parser yyp) : base(yyp) { }
    }
    public class DifferentInstances_6b38b79aa7cc41f1b1438749fab54c6c : DifferentInstances
    {
        public DifferentInstances_6b38b79aa7cc41f1b1438749fab54c6c(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Disjoint and DisjointUnion are separate bases, neither derived from the other.
    /// </summary>
    public class Disjoint : Node
    {
        public Disjoint(Parser yyp) : base(yyp) { }
    }
    public class Disjoint_af3c2812b81b46db968c82feda8fe248 : Disjoint
    {
        public Disjoint_af3c2812b81b46db968c82feda8fe248(Parser yyp) : base(yyp) { }
    }
    public class DisjointUnion : Node
    {
        public DisjointUnion(Parser yyp) : base(yyp) { }
    }
    public class DisjointUnion_2d605522d5794405b4ecb0a74a55d1e1 : DisjointUnion
    {
        public DisjointUnion_2d605522d5794405b4ecb0a74a55d1e1(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Equivalence has two suffixed subclasses and is unrelated to RoleEquivalence and
    /// DataRoleEquivalence.
    /// </summary>
    public class Equivalence : Node
    {
        public Equivalence(Parser yyp) : base(yyp) { }
    }
    public class Equivalence_00c9ae5b77ed4fb2a166829931800c39 : Equivalence
    {
        public Equivalence_00c9ae5b77ed4fb2a166829931800c39(Parser yyp) : base(yyp) { }
    }
    public class Equivalence_a0a1a75cd72c400c974c0f96a9d1555f : Equivalence
    {
        public Equivalence_a0a1a75cd72c400c974c0f96a9d1555f(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// ExeStatement derives from Node, not from Statement, so a test for Statement does not match
    /// it.
    /// </summary>
    public class ExeStatement : Node
    {
        public ExeStatement(Parser yyp) : base(yyp) { }
    }
    public class ExeStatement_5599c21b219645d999453428273040a6 : ExeStatement
    {
        public ExeStatement_5599c21b219645d999453428273040a6(Parser yyp) : base(yyp) { }
    }
    public class ExeStatement_dc2f73b222964dbbb8f3d8f416670868 : ExeStatement
    {
        public ExeStatement_dc2f73b222964dbbb8f3d8f416670868(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Expression has no subclass in this file.
    /// </summary>
    public class Expression : Node
    {
        public Expression(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Float derives from Value and, unlike the other four Value classes, has no suffixed subclass
    /// here.
    /// </summary>
    public class Float : Value
    {
        public Float(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// HasKey has two suffixed subclasses.
    /// </summary>
    public class HasKey : Node
    {
        public HasKey(Parser yyp) : base(yyp) { }
    }
    public class HasKey_1f849c019ce040f1bd528e9f7faa5a2a : HasKey
    {
        public HasKey_1f849c019ce040f1bd528e9f7faa5a2a(Parser yyp) : base(yyp) { }
    }
    public class HasKey_34894f1f0b4f48de9b7bb0093dce5c07 : HasKey
    {
        public HasKey_34894f1f0b4f48de9b7bb0093dce5c07(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// IDList has two suffixed subclasses, while InstanceList and ValueList are separate bases.
    /// </summary>
    public class IDList : Node
    {
        public IDList(Parser yyp) : base(yyp) { }
    }
    public class IDList_720a35648dc94c31b9278759e801a59d : IDList
    {
        public IDList_720a35648dc94c31b9278759e801a59d(Parser yyp) : base(yyp) { }
    }
    public class IDList_b86115bc62d241eb85b590eb55de5074 : IDList
    {
        public IDList_b86115bc62d241eb85b590eb55de5074(Parser yyp) : base(yyp) { }
    }
    public class Identity : Node
    {
        public Identity(Parser yyp) : base(yyp) { }
    }
    public class Identity_7a1351cc16e0441eadaafbf3c6b8b968 : Identity
    {
        public Identity_7a1351cc16e0441eadaafbf3c6b8b968(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Instance has no subclass in this file. InstanceList, InstanceOf, InstanceSet, InstanceValue,
    /// NamedInstance and UnnamedInstance all derive from Node instead, so a test for Instance
    /// matches none of them.
    /// </summary>
    public class Instance : Node
    {
        public Instance(Parser yyp) : base(yyp) { }
    }
    public class InstanceList : Node
    {
        public InstanceList(Parser yyp) : base(yyp) { }
    }
    public class InstanceList_7f51b822d9164cdb955c46ff3dda7b6f : InstanceList
    {
        public InstanceList_7f51b822d9164cdb955c46ff3dda7b6f(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// InstanceOf has one suffixed subclass.
    /// </summary>
    public class InstanceOf : Node
    {
        public InstanceOf(Parser yyp) : base(yyp) { }
    }
    public class InstanceOf_63a2be1d63f849c699007068ab4de27d : InstanceOf
    {
        public InstanceOf_63a2be1d63f849c699007068ab4de27d(Parser yyp) : base(yyp) { }
    }
    public class InstanceSet : Node
    {
        public InstanceSet(Parser yyp) : base(yyp) { }
    }
    public class InstanceSet_4b5253f7685440ae9f7f370498150a1d : InstanceSet
    {
        public InstanceSet_4b5253f7685440ae9f7f370498150a1d(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// InstanceValue derives from Node, not from Value or Instance.
    /// </summary>
    public class InstanceValue : Node
    {
        public InstanceValue(Parser yyp) : base(yyp) { }
    }
    public class InstanceValue_d940067c5bc14b1aacadbae46a836d47 : InstanceValue
    {
        public InstanceValue_d940067c5bc14b1aacadbae46a836d47(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// NamedInstance has one suffixed subclass, and UnnamedInstance further below has two. Neither
    /// derives from Instance.
    /// </summary>
    public class NamedInstance : Node
    {
        public NamedInstance(Parser yyp) : base(yyp) { }
    }
    public class NamedInstance_3de3cb6ee8244c0db9cb88473bd8aada : NamedInstance
    {
        public NamedInstance_3de3cb6ee8244c0db9cb88473bd8aada(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Node is the root of every class here and derives from SYMBOL. Every constructor in this file
    /// chains up to it. For example, Bool_5b666db672d145e3b5b01a3471c3bb3a goes to Bool, then
    /// Value, then Node, then SYMBOL, each passing the same parser on.
    /// </summary>
    public class Node : SYMBOL
    {
        /// <summary>
        /// The parser reaches SYMBOL unchanged through every level of the chain.
        /// </summary>
        public Node(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// NodeList has two suffixed subclasses.
    /// </summary>
    public class NodeList : Node
    {
        public NodeList(Parser yyp) : base(yyp) { }
    }
    public class NodeList_c63a6a63a2494b85a65f9b11c031b3e9 : NodeList
    {
        public NodeList_c63a6a63a2494b85a65f9b11c031b3e9(Parser yyp) : base(yyp) { }
    }
    public class NodeList_f02bab672f364c3d883bffbe04587eb7 : NodeList
    {
        public NodeList_f02bab672f364c3d883bffbe04587eb7(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Number derives from Value and has two suffixed subclasses.
    /// </summary>
    public class Number : Value
    {
        public Number(Parser yyp) : base(yyp) { }
    }
    public class Number_0c14745920a34e8da227e32d512a4b47 : Number
    {
        public Number_0c14745920a34e8da227e32d512a4b47(Parser yyp) : base(yyp) { }
    }
    public class Number_279820233a254a13a1613a50dbc54766 : Number
    {
        public Number_279820233a254a13a1613a50dbc54766(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// NumberRestriction has six suffixed subclasses.
    /// </summary>
    public class NumberRestriction : Node
    {
        public NumberRestriction(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_167e8a85e0584d30b05124dc7d970f93 : NumberRestriction
    {
        public NumberRestriction_167e8a85e0584d30b05124dc7d970f93(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_20ad9d8e60de49378d4e125741b7d3f7 : NumberRestriction
    {
        public NumberRestriction_20ad9d8e60de49378d4e125741b7d3f7(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_62c40b6081174006b33c89ae9ddc2046 : NumberRestriction
    {
        public NumberRestriction_62c40b6081174006b33c89ae9ddc2046(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_668f27a0b5c449ddb953a3c3e056d37a : NumberRestriction
    {
        public NumberRestriction_668f27a0b5c449ddb953a3c3e056d37a(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_6cf88c440a334d788890389914255c83 : NumberRestriction
    {
        public NumberRestriction_6cf88c440a334d788890389914255c83(Parser yyp) : base(yyp) { }
    }
    public class NumberRestriction_7effc5d8b03f47a2b605afd02e932634 : NumberRestriction
    {
        public NumberRestriction_7effc5d8b03f47a2b605afd02e932634(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// NumberValueRestriction has six suffixed subclasses and derives from Node, not from
    /// NumberRestriction. The two kinds are therefore matched by separate type tests.
    /// </summary>
    public class NumberValueRestriction : Node
    {
        public NumberValueRestriction(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_478a71ad37ad450ea2dfd70e5eeb1377 : NumberValueRestriction
    {
        public NumberValueRestriction_478a71ad37ad450ea2dfd70e5eeb1377(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_9f9502cfb8504ba19ed0e4d031641231 : NumberValueRestriction
    {
        public NumberValueRestriction_9f9502cfb8504ba19ed0e4d031641231(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_a0eb66af79004b65967f0eba3db3b5b0 : NumberValueRestriction
    {
        public NumberValueRestriction_a0eb66af79004b65967f0eba3db3b5b0(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_b8654fe7f16a47759dd347b878abb92b : NumberValueRestriction
    {
        public NumberValueRestriction_b8654fe7f16a47759dd347b878abb92b(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_e5e3a73030e740c8a2c13ec60dd4866c : NumberValueRestriction
    {
        public NumberValueRestriction_e5e3a73030e740c8a2c13ec60dd4866c(Parser yyp) : base(yyp) { }
    }
    public class NumberValueRestriction_fbfea6406c374033857033f43ddbdf9f : NumberValueRestriction
    {
        public NumberValueRestriction_fbfea6406c374033857033f43ddbdf9f(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// OnlyRestriction and OnlyValueRestriction each have one suffixed subclass and share no base
    /// other than Node. The same split holds for SomeRestriction and SomeValueRestriction.
    /// </summary>
    public class OnlyRestriction : Node
    {
        public OnlyRestriction(Parser yyp) : base(yyp) { }
    }
    public class OnlyRestriction_720df08db02d47ac9382767f96ccb535 : OnlyRestriction
    {
        public OnlyRestriction_720df08db02d47ac9382767f96ccb535(Parser yyp) : base(yyp) { }
    }
    public class OnlyValueRestriction : Node
    {
        public OnlyValueRestriction(Parser yyp) : base(yyp) { }
    }
    public class OnlyValueRestriction_abadead0733346639b2c125fc9568fb0 : OnlyValueRestriction
    {
        public OnlyValueRestriction_abadead0733346639b2c125fc9568fb0(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Paragraph has two suffixed subclasses.
    /// </summary>
    public class Paragraph : Node
    {
        public Paragraph(Parser yyp) : base(yyp) { }
    }
    public class Paragraph_46e7020f7cfe41fd814acab84d71785b : Paragraph
    {
        public Paragraph_46e7020f7cfe41fd814acab84d71785b(Parser yyp) : base(yyp) { }
    }
    public class Paragraph_876e3561600743f49c003a6a7fa88b1a : Paragraph
    {
        public Paragraph_876e3561600743f49c003a6a7fa88b1a(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// RelatedInstances has one suffixed subclass.
    /// </summary>
    public class RelatedInstances : Node
    {
        public RelatedInstances(Parser yyp) : base(yyp) { }
    }
    public class RelatedInstances_64c4af209ed7459f9dc17dd01f3d7bf9 : RelatedInstances
    {
        public RelatedInstances_64c4af209ed7459f9dc17dd01f3d7bf9(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// RoleChain has two suffixed subclasses and is not a base of ComplexRoleInclusion.
    /// </summary>
    public class RoleChain : Node
    {
        public RoleChain(Parser yyp) : base(yyp) { }
    }
    public class RoleChain_1078085392d44669a7dc6d83333b16b4 : RoleChain
    {
        public RoleChain_1078085392d44669a7dc6d83333b16b4(Parser yyp) : base(yyp) { }
    }
    public class RoleChain_baa686c28d2144a8a910abbaf5588726 : RoleChain
    {
        public RoleChain_baa686c28d2144a8a910abbaf5588726(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// The Role classes below each derive from Node, with one or two suffixed subclasses apiece.
    /// RoleInversion has one, and the others have two.
    /// </summary>
    public class RoleDisjoint : Node
    {
        public RoleDisjoint(Parser yyp) : base(yyp) { }
    }
    public class RoleDisjoint_2495c90764764c689efd1260904ec288 : RoleDisjoint
    {
        public RoleDisjoint_2495c90764764c689efd1260904ec288(Parser yyp) : base(yyp) { }
    }
    public class RoleDisjoint_675662500cd24f368c7fcfb69ba61ad5 : RoleDisjoint
    {
        public RoleDisjoint_675662500cd24f368c7fcfb69ba61ad5(Parser yyp) : base(yyp) { }
    }
    public class RoleEquivalence : Node
    {
        public RoleEquivalence(Parser yyp) : base(yyp) { }
    }
    public class RoleEquivalence_46243200a24243a4b8df0fbbbc131dfd : RoleEquivalence
    {
        public RoleEquivalence_46243200a24243a4b8df0fbbbc131dfd(Parser yyp) : base(yyp) { }
    }
    public class RoleEquivalence_514eab3cb7844f28b0038700f154a46e : RoleEquivalence
    {
        public RoleEquivalence_514eab3cb7844f28b0038700f154a46e(Parser yyp) : base(yyp) { }
    }
    public class RoleInclusion : Node
    {
        public RoleInclusion(Parser yyp) : base(yyp) { }
    }
    public class RoleInclusion_0d7c71a02f65433e8dc8d9542265572a : RoleInclusion
    {
        public RoleInclusion_0d7c71a02f65433e8dc8d9542265572a(Parser yyp) : base(yyp) { }
    }
    public class RoleInclusion_a625972e88da48bea8fcdebe0ce3db4f : RoleInclusion
    {
        public RoleInclusion_a625972e88da48bea8fcdebe0ce3db4f(Parser yyp) : base(yyp) { }
    }
    public class RoleInversion : Node
    {
        public RoleInversion(Parser yyp) : base(yyp) { }
    }
    public class RoleInversion_171ae553bafd420f9eca37a8bb5902e4 : RoleInversion
    {
        public RoleInversion_171ae553bafd420f9eca37a8bb5902e4(Parser yyp) : base(yyp) { }
    }
    public class SameInstances : Node
    {
        public SameInstances(Parser yyp) : base(yyp) { }
    }
    public class SameInstances_2d9b7f162b97424f8921a4785fee0336 : SameInstances
    {
        public SameInstances_2d9b7f162b97424f8921a4785fee0336(Parser yyp) : base(yyp) { }
    }
    public class SameInstances_47843e8e848b4d3a9d36a36e78f71f4c : SameInstances
    {
        public SameInstances_47843e8e848b4d3a9d36a36e78f71f4c(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// SelfReference has one suffixed subclass.
    /// </summary>
    public class SelfReference : Node
    {
        public SelfReference(Parser yyp) : base(yyp) { }
    }
    public class SelfReference_d3cc9e25693e496ab10bcf3357261f1a : SelfReference
    {
        public SelfReference_d3cc9e25693e496ab10bcf3357261f1a(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// SomeRestriction derives from Node, not from OnlyRestriction or CardinalRestriction.
    /// </summary>
    public class SomeRestriction : Node
    {
        public SomeRestriction(Parser yyp) : base(yyp) { }
    }
    public class SomeRestriction_c7c0bb94739b4d97a01ab9e0560d7560 : SomeRestriction
    {
        public SomeRestriction_c7c0bb94739b4d97a01ab9e0560d7560(Parser yyp) : base(yyp) { }
    }
    public class SomeValueRestriction : Node
    {
        public SomeValueRestriction(Parser yyp) : base(yyp) { }
    }
    public class SomeValueRestriction_f14c73de7ccd4445a14adca38f48c7b1 : SomeValueRestriction
    {
        public SomeValueRestriction_f14c73de7ccd4445a14adca38f48c7b1(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Statement has no subclass in this file. ExeStatement and SwrlStatement derive from Node, not
    /// from it.
    /// </summary>
    public class Statement : Node
    {
        public Statement(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Within this namespace the simple name String refers to this class. Code in the namespace
    /// that means text must therefore write string or System.String.
    /// </summary>
    public class String : Value
    {
        public String(Parser yyp) : base(yyp) { }
    }
    public class String_4b4adfbea382449db83d001a6df2bb9f : String
    {
        public String_4b4adfbea382449db83d001a6df2bb9f(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Subsumption has two suffixed subclasses.
    /// </summary>
    public class Subsumption : Node
    {
        public Subsumption(Parser yyp) : base(yyp) { }
    }
    public class Subsumption_001d5168f6ab4de8a8354c96db607170 : Subsumption
    {
        public Subsumption_001d5168f6ab4de8a8354c96db607170(Parser yyp) : base(yyp) { }
    }
    public class Subsumption_7622f65dbea4498f8c4d3cd38ea8a1da : Subsumption
    {
        public Subsumption_7622f65dbea4498f8c4d3cd38ea8a1da(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Each Swrl class derives directly from Node, and they share no common Swrl base. SwrlItemList
    /// has two suffixed subclasses, and the others have one each.
    /// </summary>
    public class SwrlDataProperty : Node
    {
        public SwrlDataProperty(Parser yyp) : base(yyp) { }
    }
    public class SwrlDataProperty_913c7f62d2a247b3805288344227560f : SwrlDataProperty
    {
        public SwrlDataProperty_913c7f62d2a247b3805288344227560f(Parser yyp) : base(yyp) { }
    }
    public class SwrlDataPropertyVal : Node
    {
        public SwrlDataPropertyVal(Parser yyp) : base(yyp) { }
    }
    public class SwrlDataPropertyVal_edad3338e9c244bdba1ad3a8a8a1cc21 : SwrlDataPropertyVal
    {
        public SwrlDataPropertyVal_edad3338e9c244bdba1ad3a8a8a1cc21(Parser yyp) : base(yyp) { }
    }
    public class SwrlDataRange : Node
    {
        public SwrlDataRange(Parser yyp) : base(yyp) { }
    }
    public class SwrlDataRange_a647398941a047659e4e85be5ab36349 : SwrlDataRange
    {
        public SwrlDataRange_a647398941a047659e4e85be5ab36349(Parser yyp) : base(yyp) { }
    }
    public class SwrlDifferentFrom : Node
    {
        public SwrlDifferentFrom(Parser yyp) : base(yyp) { }
    }
    public class SwrlDifferentFrom_8b82644444da46fe81d73f273f783ed3 : SwrlDifferentFrom
    {
        public SwrlDifferentFrom_8b82644444da46fe81d73f273f783ed3(Parser yyp) : base(yyp) { }
    }
    public class SwrlInstance : Node
    {
        public SwrlInstance(Parser yyp) : base(yyp) { }
    }
    public class SwrlInstance_c90fba8913974f769abd848120fc28d5 : SwrlInstance
    {
        public SwrlInstance_c90fba8913974f769abd848120fc28d5(Parser yyp) : base(yyp) { }
    }
    public class SwrlItemList : Node
    {
        public SwrlItemList(Parser yyp) : base(yyp) { }
    }
    public class SwrlItemList_b1f9b3792a514e1c9ba26c9a25c10b77 : SwrlItemList
    {
        public SwrlItemList_b1f9b3792a514e1c9ba26c9a25c10b77(Parser yyp) : base(yyp) { }
    }
    public class SwrlItemList_cfd39177b8d747fabdcb261ae7efdca5 : SwrlItemList
    {
        public SwrlItemList_cfd39177b8d747fabdcb261ae7efdca5(Parser yyp) : base(yyp) { }
    }
    public class SwrlRole : Node
    {
        public SwrlRole(Parser yyp) : base(yyp) { }
    }
    public class SwrlRole_b25e31b024d64f69a52645dab4a94511 : SwrlRole
    {
        public SwrlRole_b25e31b024d64f69a52645dab4a94511(Parser yyp) : base(yyp) { }
    }
    public class SwrlSameAs : Node
    {
        public SwrlSameAs(Parser yyp) : base(yyp) { }
    }
    public class SwrlSameAs_4630737a18104d419ec648de7ef69fff : SwrlSameAs
    {
        public SwrlSameAs_4630737a18104d419ec648de7ef69fff(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// SwrlStatement derives from Node, not from Statement.
    /// </summary>
    public class SwrlStatement : Node
    {
        public SwrlStatement(Parser yyp) : base(yyp) { }
    }
    public class SwrlStatement_4cc54182439f4edaa1687e0d0149eed6 : SwrlStatement
    {
        public SwrlStatement_4cc54182439f4edaa1687e0d0149eed6(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Top has one suffixed subclass and is unrelated to TopBound, which derives from Node on its
    /// own.
    /// </summary>
    public class Top : Node
    {
        public Top(Parser yyp) : base(yyp) { }
    }
    public class Top_f02b111355b74f3a912af5264ee27bcc : Top
    {
        public Top_f02b111355b74f3a912af5264ee27bcc(Parser yyp) : base(yyp) { }
    }
    public class TopBound : Node
    {
        public TopBound(Parser yyp) : base(yyp) { }
    }
    public class TopBound_9d7e67528de94eccb19930a7a31dcce2 : TopBound
    {
        public TopBound_9d7e67528de94eccb19930a7a31dcce2(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// TotalBound has one suffixed subclass.
    /// </summary>
    public class TotalBound : Node
    {
        public TotalBound(Parser yyp) : base(yyp) { }
    }
    public class TotalBound_5bf28704fd7d4fb29164979ce7e60cb3 : TotalBound
    {
        public TotalBound_5bf28704fd7d4fb29164979ce7e60cb3(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// UnnamedInstance has two suffixed subclasses.
    /// </summary>
    public class UnnamedInstance : Node
    {
        public UnnamedInstance(Parser yyp) : base(yyp) { }
    }
    public class UnnamedInstance_4f05b181d64e4b6eb3baaa0f44654318 : UnnamedInstance
    {
        public UnnamedInstance_4f05b181d64e4b6eb3baaa0f44654318(Parser yyp) : base(yyp) { }
    }
    public class UnnamedInstance_836b167d518e476788d3ae6e1e2aa05a : UnnamedInstance
    {
        public UnnamedInstance_836b167d518e476788d3ae6e1e2aa05a(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Value adds nothing to Node. In this file it is the shared base of Bool, DateTimeVal, Float,
    /// Number and String.
    /// </summary>
    public class Value : Node
    {
        public Value(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// ValueList and ValueSet derive from Node, not from Value, so a test for Value does not match
    /// them.
    /// </summary>
    public class ValueList : Node
    {
        public ValueList(Parser yyp) : base(yyp) { }
    }
    public class ValueList_54bddb20044743f290703086c5c66059 : ValueList
    {
        public ValueList_54bddb20044743f290703086c5c66059(Parser yyp) : base(yyp) { }
    }
    public class ValueList_6ae20a56a1004af8821eb24308596f65 : ValueList
    {
        public ValueList_6ae20a56a1004af8821eb24308596f65(Parser yyp) : base(yyp) { }
    }
    public class ValueSet : Node
    {
        public ValueSet(Parser yyp) : base(yyp) { }
    }
    public class ValueSet_3ed7a452af6e4138aa1ad1fd80ef30f5 : ValueSet
    {
        public ValueSet_3ed7a452af6e4138aa1ad1fd80ef30f5(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// modality has thirteen direct suffixed subclasses, seven of which have a further subclass of
    /// their own.
    /// </summary>
    public class modality : Node
    {
        public modality(Parser yyp) : base(yyp) { }
    }
    public class modality_075ec505cb95400dac3f9ebd2a384a4c : modality
    {
        public modality_075ec505cb95400dac3f9ebd2a384a4c(Parser yyp) : base(yyp) { }
    }
    public class modality_0e4d7c2bcba04edeb8f162c0c87f6ac2 : modality
    {
        public modality_0e4d7c2bcba04edeb8f162c0c87f6ac2(Parser yyp) : base(yyp) { }
    }
    public class modality_13d917e0f29a4001a22601351d9806d2 : modality
    {
        public modality_13d917e0f29a4001a22601351d9806d2(Parser yyp) : base(yyp) { }
    }
    public class modality_14a764f3af0a400b908dc5e8727ec462 : modality
    {
        public modality_14a764f3af0a400b908dc5e8727ec462(Parser yyp) : base(yyp) { }
    }
    public class modality_2d75f7c0ca4c4f94948ce17d406b5368 : modality
    {
        public modality_2d75f7c0ca4c4f94948ce17d406b5368(Parser yyp) : base(yyp) { }
    }
    public class modality_339f73dc8ff34f92bda54fc55c7a4cf9 : modality
    {
        public modality_339f73dc8ff34f92bda54fc55c7a4cf9(Parser yyp) : base(yyp) { }
    }
    public class modality_454d9d6ab0904808a61b2207c46881f6 : modality
    {
        public modality_454d9d6ab0904808a61b2207c46881f6(Parser yyp) : base(yyp) { }
    }
    public class modality_587c66d85679409e84b7daa8b15d6737 : modality
    {
        public modality_587c66d85679409e84b7daa8b15d6737(Parser yyp) : base(yyp) { }
    }
    public class modality_61b8c299f24c43a59558eb6595c762b6 : modality
    {
        public modality_61b8c299f24c43a59558eb6595c762b6(Parser yyp) : base(yyp) { }
    }
    public class modality_6d4738c2688442e8bf7dc72ca6caaf25 : modality
    {
        public modality_6d4738c2688442e8bf7dc72ca6caaf25(Parser yyp) : base(yyp) { }
    }
    public class modality_7e113462c8c940289af570f65e97453c : modality
    {
        public modality_7e113462c8c940289af570f65e97453c(Parser yyp) : base(yyp) { }
    }
    public class modality_b0a4394e7802488aa458195a8ac04c10 : modality
    {
        public modality_b0a4394e7802488aa458195a8ac04c10(Parser yyp) : base(yyp) { }
    }
    public class modality_ce94cbf437824dabaabf5e4c7d7d6cd9 : modality
    {
        public modality_ce94cbf437824dabaabf5e4c7d7d6cd9(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// This class sits two levels below modality. Its chain runs to
    /// modality_075ec505cb95400dac3f9ebd2a384a4c, then modality, then Node, then SYMBOL. A test for
    /// its parent therefore matches this class as well.
    /// </summary>
    public class modality_075ec505cb95400dac3f9ebd2a384a4c_79d1c055e3c840cba378b7bd2d00b7d0 : modality_075ec505cb95400dac3f9ebd2a384a4c
    {
        public modality_075ec505cb95400dac3f9ebd2a384a4c_79d1c055e3c840cba378b7bd2d00b7d0(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Like the class above, this one adds no members; it differs from its parent only by type.
    /// </summary>
    public class modality_14a764f3af0a400b908dc5e8727ec462_a4d512956da349f28f2de5d4ba79c4d5 : modality_14a764f3af0a400b908dc5e8727ec462
    {
        public modality_14a764f3af0a400b908dc5e8727ec462_a4d512956da349f28f2de5d4ba79c4d5(Parser yyp) : base(yyp) { }
    }
    public class modality_2d75f7c0ca4c4f94948ce17d406b5368_20b3be58b5eb486ebe38409875a3a938 : modality_2d75f7c0ca4c4f94948ce17d406b5368
    {
        public modality_2d75f7c0ca4c4f94948ce17d406b5368_20b3be58b5eb486ebe38409875a3a938(Parser yyp) : base(yyp) { }
    }
    public class modality_454d9d6ab0904808a61b2207c46881f6_eb08446dbfa64201b2e58ef028ad9dad : modality_454d9d6ab0904808a61b2207c46881f6
    {
        public modality_454d9d6ab0904808a61b2207c46881f6_eb08446dbfa64201b2e58ef028ad9dad(Parser yyp) : base(yyp) { }
    }
    public class modality_61b8c299f24c43a59558eb6595c762b6_e55d2ef2dba649c3bc32f008fdf0843e : modality_61b8c299f24c43a59558eb6595c762b6
    {
        public modality_61b8c299f24c43a59558eb6595c762b6_e55d2ef2dba649c3bc32f008fdf0843e(Parser yyp) : base(yyp) { }
    }
    public class modality_6d4738c2688442e8bf7dc72ca6caaf25_3bc695d65b4a48d5a4800cbd98c79b42 : modality_6d4738c2688442e8bf7dc72ca6caaf25
    {
        public modality_6d4738c2688442e8bf7dc72ca6caaf25_3bc695d65b4a48d5a4800cbd98c79b42(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// This is the seventh of the two-level modality subclasses. Each has a different parent, so no
    /// suffixed modality has more than one subclass.
    /// </summary>
    public class modality_b0a4394e7802488aa458195a8ac04c10_65092996aedc4ad5a8ecb575e7377c3a : modality_b0a4394e7802488aa458195a8ac04c10
    {
        public modality_b0a4394e7802488aa458195a8ac04c10_65092996aedc4ad5a8ecb575e7377c3a(Parser yyp) : base(yyp) { }
    }
}
