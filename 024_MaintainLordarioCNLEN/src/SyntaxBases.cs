// Syntax node bases, tokens and condition kinds of the legacy English grammar, as the generated
// classes in this folder derive from them and yyendl's factories build them: one constructor per
// form those call, and no rule logic of their own.
using Tools;

namespace Maintain.Lordario.CNL.EN
{
    /// <summary>
    /// Bool derives from dataval, so it fits wherever a dataval is taken, such as bound,
    /// datavalList or a list of them. Its constructor passes only yyp on to the base, and the text
    /// it receives is not kept.
    /// </summary>
    public class Bool : dataval
    {
        public Bool(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// DateTimeData has two forms, one with text and one without. Both pass only yyp to dataval, so
    /// they build the same kind of node whichever one a caller picks.
    /// </summary>
    public class DateTimeData : dataval
    {
        public DateTimeData(Parser yyp) : base(yyp) { }
        public DateTimeData(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// Float, like Bool and Number, takes one string and passes just the parser on. The numeric
    /// text does not reach any field here.
    /// </summary>
    public class Float : dataval
    {
        public Float(Parser yyp, string text) : base(yyp) { }
    }
    public class Number : dataval
    {
        public Number(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// StrData, like DateTimeData, offers a parameterless form next to the text form, so a string
    /// value can be built with no text at all.
    /// </summary>
    public class StrData : dataval
    {
        public StrData(Parser yyp) : base(yyp) { }
        public StrData(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// aAn is a base with a single parser-only constructor. aAn_ddd6b1e342754e9882b9e08dd98d17d0
    /// derives from it and adds nothing but a constructor that forwards the parser, so it can stand
    /// anywhere an aAn is expected.
    /// </summary>
    public class aAn : SYMBOL
    {
        public aAn(Parser yyp) : base(yyp) { }
    }
    public class aAn_ddd6b1e342754e9882b9e08dd98d17d0 : aAn
    {
        public aAn_ddd6b1e342754e9882b9e08dd98d17d0(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// abstractbound is the common type of bound, boundOneOf, boundTop and boundTotal.
    /// condition_data_property, condition_result_data_property, oobjectBnd, oobjectCmpBnd and
    /// oobjectOnlyBnd each take an abstractbound, so any of the four can be passed to them.
    /// </summary>
    public class abstractbound : SYMBOL
    {
        public abstractbound(Parser yyp) : base(yyp) { }
    }
    public class andComma : SYMBOL
    {
        public andComma(Parser yyp) : base(yyp) { }
    }
    public class andComma_3e47746038b340df80ba55ceb73d695f : andComma
    {
        public andComma_3e47746038b340df80ba55ceb73d695f(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// The two forms let a role chain start from one role and flag, then grow by one role per call
    /// when the existing andanyrolechain is passed back in. As with the other nodes here, only yyp
    /// reaches the base.
    /// </summary>
    public class andanyrolechain : SYMBOL
    {
        public andanyrolechain(Parser yyp, andanyrolechain andanyrolechain, role role, bool flag) : base(yyp) { }
        public andanyrolechain(Parser yyp, role role, bool flag) : base(yyp) { }
    }
    /// <summary>
    /// andloop follows the same start-then-append pattern, with objectRoleExpr items. orloop in
    /// turn takes andloop values, so an orloop can nest andloops, which hold objectRoleExprs.
    /// </summary>
    public class andloop : SYMBOL
    {
        public andloop(Parser yyp, andloop andloop, objectRoleExpr objectRoleExpr) : base(yyp) { }
        public andloop(Parser yyp, objectRoleExpr objectRoleExpr) : base(yyp) { }
    }
    public class annotation : SYMBOL
    {
        public annotation(Parser yyp) : base(yyp) { }
    }
    public class annotation_6cf3274121df4cdcbbaac013121046e1 : annotation
    {
        public annotation_6cf3274121df4cdcbbaac013121046e1(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// bound pairs a string with a dataval, so any value node, whether Bool, DateTimeData, Float,
    /// Number or StrData, can serve as its operand.
    /// </summary>
    public class bound : abstractbound
    {
        public bound(Parser yyp, string text, dataval dataval) : base(yyp) { }
    }
    /// <summary>
    /// boundOneOf takes a whole datavalList rather than a single value.
    /// </summary>
    public class boundOneOf : abstractbound
    {
        public boundOneOf(Parser yyp, datavalList datavalList) : base(yyp) { }
    }
    public class boundTop : abstractbound
    {
        public boundTop(Parser yyp) : base(yyp) { }
    }
    public class boundTotal : abstractbound
    {
        public boundTotal(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// The first form needs two roles and the second appends one role to an existing chain. For
    /// roles r1, r2 and r3 that means chain(yyp, r1, r2) and then chain(yyp, thatChain, r3), so
    /// every chain built through these forms holds at least two roles.
    /// </summary>
    public class chain : SYMBOL
    {
        public chain(Parser yyp, chain chain, role role) : base(yyp) { }
        public chain(Parser yyp, role role1, role role2) : base(yyp) { }
    }
    /// <summary>
    /// clause has three forms: empty, a single condition, or an existing clause plus one more
    /// condition. The last form lets conditions be added one per call, and any condition subclass
    /// is accepted.
    /// </summary>
    public class clause : SYMBOL
    {
        public clause(Parser yyp) : base(yyp) { }
        public clause(Parser yyp, clause clause, condition condition) : base(yyp) { }
        public clause(Parser yyp, condition condition) : base(yyp) { }
    }
    /// <summary>
    /// Unlike clause, clause_result has no empty form: it must start from one condition_result and
    /// can then be extended one at a time.
    /// </summary>
    public class clause_result : SYMBOL
    {
        public clause_result(Parser yyp, clause_result clause_result, condition_result condition_result) : base(yyp) { }
        public clause_result(Parser yyp, condition_result condition_result) : base(yyp) { }
    }
    public class comparer : SYMBOL
    {
        public comparer(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// condition is the base of condition_data_property, condition_definition, condition_exists,
    /// condition_is and condition_role. Because of this, clause and its append form accept any of
    /// them.
    /// </summary>
    public class condition : SYMBOL
    {
        public condition(Parser yyp) : base(yyp) { }
    }
    public class condition_data_property : condition
    {
        public condition_data_property(Parser yyp) : base(yyp) { }
        public condition_data_property(Parser yyp, objectr objectr, string text, abstractbound abstractbound) : base(yyp) { }
    }
    public class condition_definition : condition
    {
        public condition_definition(Parser yyp, objectr objectr, oobject oobject) : base(yyp) { }
    }
    public class condition_exists : condition
    {
        public condition_exists(Parser yyp, objectr objectr) : base(yyp) { }
    }
    /// <summary>
    /// condition_is takes two objectr operands and a condition_kind, so the same node can carry a
    /// plain, negated or inverted relation.
    /// </summary>
    public class condition_is : condition
    {
        public condition_is(Parser yyp) : base(yyp) { }
        public condition_is(Parser yyp, objectr objectr1, objectr objectr2, condition_kind kind) : base(yyp) { }
    }
    /// <summary>
    /// condition_result mirrors condition, but its subclasses take identobject operands where the
    /// condition subclasses take objectr.
    /// </summary>
    public class condition_result : SYMBOL
    {
        public condition_result(Parser yyp) : base(yyp) { }
    }
    public class condition_result_data_property : condition_result
    {
        public condition_result_data_property(Parser yyp, identobject identobject, string text, abstractbound abstractbound) : base(yyp) { }
    }
    public class condition_result_is : condition_result
    {
        public condition_result_is(Parser yyp) : base(yyp) { }
        public condition_result_is(Parser yyp, identobject identobject1, identobject identobject2, condition_kind kind) : base(yyp) { }
    }
    public class condition_result_role : condition_result
    {
        /// <summary>
        /// condition_result_role takes its parts in order: subject identobject, role text, object
        /// identobject, then the kind. This matches the order of condition_role, except that the
        /// operand type differs.
        /// </summary>
        public condition_result_role(Parser yyp, identobject identobject1, string text, identobject identobject2, condition_kind kind) : base(yyp) { }
    }
    /// <summary>
    /// condition_result_sub pairs an identobject with a notidentobject. It also has a parameterless
    /// form, as condition_result_is does.
    /// </summary>
    public class condition_result_sub : condition_result
    {
        public condition_result_sub(Parser yyp) : base(yyp) { }
        public condition_result_sub(Parser yyp, identobject identobject, notidentobject notidentobject) : base(yyp) { }
    }
    public class condition_role : condition
    {
        public condition_role(Parser yyp, objectr objectr1, string text, objectr objectr2, condition_kind kind) : base(yyp) { }
    }
    public class datarolesubsumption : SYMBOL
    {
        public datarolesubsumption(Parser yyp) : base(yyp) { }
    }
    public class dataval : SYMBOL
    {
        public dataval(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// A list starts either empty or from two values, and then grows by one value per call of the
    /// third form. For 1, 2 and 3 that means datavalList(yyp, v1, v2) and then datavalList(yyp,
    /// list, v3).
    /// </summary>
    public class datavalList : SYMBOL
    {
        public datavalList(Parser yyp) : base(yyp) { }
        public datavalList(Parser yyp, dataval dataval1, dataval dataval2) : base(yyp) { }
        public datavalList(Parser yyp, datavalList datavalList, dataval dataval) : base(yyp) { }
    }
    /// <summary>
    /// doesNot has two derived classes. Each adds only a parser-forwarding constructor, so either
    /// one is usable where a doesNot is expected.
    /// </summary>
    public class doesNot : SYMBOL
    {
        public doesNot(Parser yyp) : base(yyp) { }
    }
    public class doesNot_67a6a510ed9d4715bc8425db29007dc3 : doesNot
    {
        public doesNot_67a6a510ed9d4715bc8425db29007dc3(Parser yyp) : base(yyp) { }
    }
    public class doesNot_eb78f4814c3f4b87b70d376dc27d80dd : doesNot
    {
        public doesNot_eb78f4814c3f4b87b70d376dc27d80dd(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// doesNotBy has three derived classes, each of which only forwards the parser to this base.
    /// </summary>
    public class doesNotBy : SYMBOL
    {
        public doesNotBy(Parser yyp) : base(yyp) { }
    }
    public class doesNotBy_43fce61aae904d4990c5f1b1fadba106 : doesNotBy
    {
        public doesNotBy_43fce61aae904d4990c5f1b1fadba106(Parser yyp) : base(yyp) { }
    }
    public class doesNotBy_9d7db98f4a6c4fad8d7f841a50648ef5 : doesNotBy
    {
        public doesNotBy_9d7db98f4a6c4fad8d7f841a50648ef5(Parser yyp) : base(yyp) { }
    }
    public class doesNotBy_fa850477d0864203b0c12f6ac34311cf : doesNotBy
    {
        public doesNotBy_fa850477d0864203b0c12f6ac34311cf(Parser yyp) : base(yyp) { }
    }
    public class equivalence2 : SYMBOL
    {
        public equivalence2(Parser yyp) : base(yyp) { }
    }
    public class equivalence2_96e1e1a8002f455fb2b01abde5ee05c6 : equivalence2
    {
        public equivalence2_96e1e1a8002f455fb2b01abde5ee05c6(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// exclusives and exclusiveunion both wrap an orObjectRoleExprChain. The first takes one string
    /// after the chain, while the second takes one string before it and one after it.
    /// </summary>
    public class exclusives : SYMBOL
    {
        public exclusives(Parser yyp, orObjectRoleExprChain orObjectRoleExprChain, string text) : base(yyp) { }
    }
    public class exclusiveunion : SYMBOL
    {
        public exclusiveunion(Parser yyp, string text1, orObjectRoleExprChain orObjectRoleExprChain, string text2) : base(yyp) { }
    }
    /// <summary>
    /// exeargs works like clause: it can be empty, start from one identobject, or append one
    /// identobject to an existing exeargs.
    /// </summary>
    public class exeargs : SYMBOL
    {
        public exeargs(Parser yyp) : base(yyp) { }
        public exeargs(Parser yyp, exeargs exeargs, identobject identobject) : base(yyp) { }
        public exeargs(Parser yyp, identobject identobject) : base(yyp) { }
    }
    /// <summary>
    /// exerule combines a clause, its exeargs and a string, in that argument order. It also has a
    /// parameterless form.
    /// </summary>
    public class exerule : SYMBOL
    {
        public exerule(Parser yyp) : base(yyp) { }
        public exerule(Parser yyp, clause clause, exeargs exeargs, string text) : base(yyp) { }
    }
    /// <summary>
    /// haskey joins one objectRoleExpr with an andanyrolechain, so the roles it lists come through
    /// the chain's append form.
    /// </summary>
    public class haskey : SYMBOL
    {
        public haskey(Parser yyp, objectRoleExpr objectRoleExpr, andanyrolechain andanyrolechain) : base(yyp) { }
    }
    /// <summary>
    /// identobject is the base of identobject_inst, which wraps an instancer, and identobject_name,
    /// which takes two strings. Any of these can go into exeargs, condition_result subclasses or
    /// objectr_io.
    /// </summary>
    public class identobject : SYMBOL
    {
        public identobject(Parser yyp) : base(yyp) { }
    }
    public class identobject_inst : identobject
    {
        public identobject_inst(Parser yyp, instancer instancer) : base(yyp) { }
    }
    public class identobject_name : identobject
    {
        public identobject_name(Parser yyp, string text1, string text2) : base(yyp) { }
    }
    /// <summary>
    /// instance is the base of instanceBigName and instanceThe. It is the item type for
    /// instanceList, oobjectInstance, oobjectCmpInstance and oobjectOnlyInstance.
    /// </summary>
    public class instance : SYMBOL
    {
        public instance(Parser yyp) : base(yyp) { }
    }
    public class instanceBigName : instance
    {
        public instanceBigName(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    /// <summary>
    /// instanceList has no empty form. It starts from two instances and then grows one instance per
    /// call, so singleOneOf always gets a list built from at least two instances unless it uses its
    /// own parameterless form.
    /// </summary>
    public class instanceList : SYMBOL
    {
        public instanceList(Parser yyp, instance instance1, instance instance2) : base(yyp) { }
        public instanceList(Parser yyp, instanceList instanceList, instance instance) : base(yyp) { }
    }
    public class instanceThe : instance
    {
        public instanceThe(Parser yyp, bool flag, single single) : base(yyp) { }
    }
    public class instancer : SYMBOL
    {
        public instancer(Parser yyp) : base(yyp) { }
        public instancer(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    public class isBeAre : SYMBOL
    {
        public isBeAre(Parser yyp) : base(yyp) { }
    }
    public class isBeAre_47a76d818eae4f52bc9c2546871c518c : isBeAre
    {
        public isBeAre_47a76d818eae4f52bc9c2546871c518c(Parser yyp) : base(yyp) { }
    }
    public class modality : SYMBOL
    {
        public modality(Parser yyp) : base(yyp) { }
    }
    public class nosubject : SYMBOL
    {
        public nosubject(Parser yyp) : base(yyp) { }
    }
    public class nosubsumption : SYMBOL
    {
        public nosubsumption(Parser yyp) : base(yyp) { }
    }
    public class nosubsumption_9c6749e260a94220b612422e3584effc : nosubsumption
    {
        public nosubsumption_9c6749e260a94220b612422e3584effc(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// notRoleWithXY derives from SYMBOL, not from role, unlike roleWithXY. It therefore cannot be
    /// passed to chain, andanyrolechain or any other constructor that takes a role.
    /// </summary>
    public class notRoleWithXY : SYMBOL
    {
        public notRoleWithXY(Parser yyp) : base(yyp) { }
        public notRoleWithXY(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    public class notidentobject : SYMBOL
    {
        public notidentobject(Parser yyp) : base(yyp) { }
        public notidentobject(Parser yyp, string text1, string text2, that that) : base(yyp) { }
    }
    /// <summary>
    /// objectRoleExpr1, objectRoleExpr2 and objectRoleExpr3 derive from SYMBOL, not from
    /// objectRoleExpr. None of them can be passed where andloop, haskey or orObjectRoleExprChain
    /// take an objectRoleExpr.
    /// </summary>
    public class objectRoleExpr : SYMBOL
    {
        public objectRoleExpr(Parser yyp) : base(yyp) { }
    }
    public class objectRoleExpr1 : SYMBOL
    {
        public objectRoleExpr1(Parser yyp) : base(yyp) { }
        public objectRoleExpr1(Parser yyp, bool flag, oobject oobject) : base(yyp) { }
    }
    public class objectRoleExpr2 : SYMBOL
    {
        public objectRoleExpr2(Parser yyp) : base(yyp) { }
        public objectRoleExpr2(Parser yyp, bool flag, oobject oobject, role role) : base(yyp) { }
        public objectRoleExpr2(Parser yyp, bool flag1, oobject oobject, string text, bool flag2) : base(yyp) { }
    }
    public class objectRoleExpr3 : SYMBOL
    {
        public objectRoleExpr3(Parser yyp) : base(yyp) { }
        public objectRoleExpr3(Parser yyp, that that, role role) : base(yyp) { }
    }
    /// <summary>
    /// objectr is the operand type of the condition subclasses. objectr_io wraps an identobject and
    /// objectr_nio wraps a notidentobject, so both kinds of object can appear in a condition.
    /// </summary>
    public class objectr : SYMBOL
    {
        public objectr(Parser yyp) : base(yyp) { }
    }
    public class objectr_io : objectr
    {
        public objectr_io(Parser yyp, identobject identobject) : base(yyp) { }
    }
    public class objectr_nio : objectr
    {
        public objectr_nio(Parser yyp, notidentobject notidentobject) : base(yyp) { }
    }
    /// <summary>
    /// oobject is the base of every oobject* class below. condition_definition, objectRoleExpr1 and
    /// objectRoleExpr2 take an oobject, so any of these forms can be passed to them.
    /// </summary>
    public class oobject : SYMBOL
    {
        public oobject(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// oobjectA can be built from a single, from a string, or from a string plus a that clause. All
    /// three forms produce the same class.
    /// </summary>
    public class oobjectA : oobject
    {
        public oobjectA(Parser yyp, single single) : base(yyp) { }
        public oobjectA(Parser yyp, string text) : base(yyp) { }
        public oobjectA(Parser yyp, string text, that that) : base(yyp) { }
    }
    public class oobjectBnd : oobject
    {
        public oobjectBnd(Parser yyp) : base(yyp) { }
        public oobjectBnd(Parser yyp, abstractbound abstractbound) : base(yyp) { }
    }
    public class oobjectCmp : oobject
    {
        public oobjectCmp(Parser yyp) : base(yyp) { }
        public oobjectCmp(Parser yyp, string text1, string text2, single single) : base(yyp) { }
    }
    public class oobjectCmpBnd : oobject
    {
        public oobjectCmpBnd(Parser yyp, string text1, string text2, abstractbound abstractbound) : base(yyp) { }
    }
    public class oobjectCmpInstance : oobject
    {
        public oobjectCmpInstance(Parser yyp, string text1, string text2, instance instance) : base(yyp) { }
    }
    public class oobjectInstance : oobject
    {
        public oobjectInstance(Parser yyp, instance instance) : base(yyp) { }
    }
    public class oobjectNothing : oobject
    {
        public oobjectNothing(Parser yyp) : base(yyp) { }
    }
    public class oobjectOnly : oobject
    {
        public oobjectOnly(Parser yyp) : base(yyp) { }
        public oobjectOnly(Parser yyp, single single) : base(yyp) { }
    }
    public class oobjectOnlyBnd : oobject
    {
        public oobjectOnlyBnd(Parser yyp, abstractbound abstractbound) : base(yyp) { }
    }
    public class oobjectOnlyInstance : oobject
    {
        public oobjectOnlyInstance(Parser yyp, instance instance) : base(yyp) { }
    }
    public class oobjectOnlyNothing : oobject
    {
        public oobjectOnlyNothing(Parser yyp) : base(yyp) { }
    }
    public class oobjectOnlySomethingThat : oobject
    {
        public oobjectOnlySomethingThat(Parser yyp, that that) : base(yyp) { }
    }
    public class oobjectRelated : oobject
    {
        public oobjectRelated(Parser yyp) : base(yyp) { }
    }
    public class oobjectSelf : oobject
    {
        public oobjectSelf(Parser yyp) : base(yyp) { }
    }
    public class oobjectSomething : oobject
    {
        public oobjectSomething(Parser yyp) : base(yyp) { }
    }
    public class oobjectSomethingThat : oobject
    {
        public oobjectSomethingThat(Parser yyp, that that) : base(yyp) { }
    }
    public class orComma : SYMBOL
    {
        public orComma(Parser yyp) : base(yyp) { }
    }
    public class orComma_4ccf037281ea4e4298bc19f81cba3fd5 : orComma
    {
        public orComma_4ccf037281ea4e4298bc19f81cba3fd5(Parser yyp) : base(yyp) { }
    }
    public class orComma_c8af83570f684e7ba3c6fd4206710838 : orComma
    {
        public orComma_c8af83570f684e7ba3c6fd4206710838(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// orObjectRoleExprChain has no empty form: it starts from two expressions and appends one at a
    /// time, the same way datavalList does.
    /// </summary>
    public class orObjectRoleExprChain : SYMBOL
    {
        public orObjectRoleExprChain(Parser yyp, objectRoleExpr objectRoleExpr1, objectRoleExpr objectRoleExpr2) : base(yyp) { }
        public orObjectRoleExprChain(Parser yyp, orObjectRoleExprChain orObjectRoleExprChain, objectRoleExpr objectRoleExpr) : base(yyp) { }
    }
    /// <summary>
    /// orloop can be empty, start from one andloop, or append an andloop to an existing orloop.
    /// Through thatOrLoop, an orloop can end up as a that clause.
    /// </summary>
    public class orloop : SYMBOL
    {
        public orloop(Parser yyp) : base(yyp) { }
        public orloop(Parser yyp, andloop andloop) : base(yyp) { }
        public orloop(Parser yyp, orloop orloop, andloop andloop) : base(yyp) { }
    }
    public class paragraph : SYMBOL
    {
        public paragraph(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// role has a parameterless form and a text-plus-flag form. roleWithXY derives from it, so a
    /// roleWithXY is accepted by every constructor that takes a role.
    /// </summary>
    public class role : SYMBOL
    {
        public role(Parser yyp) : base(yyp) { }
        public role(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    public class roleWithXY : role
    {
        public roleWithXY(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    public class roledisjoint2 : SYMBOL
    {
        public roledisjoint2(Parser yyp) : base(yyp) { }
    }
    public class roledisjoint2_94af29ea774c4c9eae7bd55170e4b9c4 : roledisjoint2
    {
        public roledisjoint2_94af29ea774c4c9eae7bd55170e4b9c4(Parser yyp) : base(yyp) { }
    }
    public class roleequivalence2 : SYMBOL
    {
        public roleequivalence2(Parser yyp) : base(yyp) { }
    }
    public class roleequivalence2_2cf91a73a953441fba4e0c53764ff814 : roleequivalence2
    {
        public roleequivalence2_2cf91a73a953441fba4e0c53764ff814(Parser yyp) : base(yyp) { }
    }
    public class sentence : SYMBOL
    {
        public sentence(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// single is the base of singleName, singleNameThat, singleOneOf, singleThing and
    /// singleThingThat. It is taken by oobjectA, oobjectCmp, oobjectOnly, instanceThe,
    /// subjectEvery, subjectNo and subjectThe.
    /// </summary>
    public class single : SYMBOL
    {
        public single(Parser yyp) : base(yyp) { }
    }
    public class singleName : single
    {
        public singleName(Parser yyp) : base(yyp) { }
        public singleName(Parser yyp, string text) : base(yyp) { }
    }
    public class singleNameThat : single
    {
        public singleNameThat(Parser yyp, string text, that that) : base(yyp) { }
    }
    public class singleOneOf : single
    {
        public singleOneOf(Parser yyp) : base(yyp) { }
        public singleOneOf(Parser yyp, instanceList instanceList) : base(yyp) { }
    }
    public class singleThing : single
    {
        public singleThing(Parser yyp) : base(yyp) { }
    }
    public class singleThingThat : single
    {
        public singleThingThat(Parser yyp, that that) : base(yyp) { }
    }
    /// <summary>
    /// subject is the base of subjectBigName, subjectEvery, subjectEverything, subjectNo,
    /// subjectNothing and subjectThe. Several of these also have a parameterless form.
    /// </summary>
    public class subject : SYMBOL
    {
        public subject(Parser yyp) : base(yyp) { }
    }
    public class subjectBigName : subject
    {
        public subjectBigName(Parser yyp, string text, bool flag) : base(yyp) { }
    }
    public class subjectEvery : subject
    {
        public subjectEvery(Parser yyp) : base(yyp) { }
        public subjectEvery(Parser yyp, single single) : base(yyp) { }
    }
    public class subjectEverything : subject
    {
        public subjectEverything(Parser yyp) : base(yyp) { }
        public subjectEverything(Parser yyp, that that) : base(yyp) { }
    }
    public class subjectNo : subject
    {
        public subjectNo(Parser yyp) : base(yyp) { }
        public subjectNo(Parser yyp, single single) : base(yyp) { }
    }
    public class subjectNothing : subject
    {
        public subjectNothing(Parser yyp) : base(yyp) { }
    }
    public class subjectThe : subject
    {
        public subjectThe(Parser yyp, bool flag, single single) : base(yyp) { }
    }
    public class subsumption : SYMBOL
    {
        public subsumption(Parser yyp) : base(yyp) { }
    }
    public class subsumption_a3bc30181f0a445896cc3c54d15c95fb : subsumption
    {
        public subsumption_a3bc30181f0a445896cc3c54d15c95fb(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// subsumption_if derives from SYMBOL, not from subsumption, so it is not usable where a
    /// subsumption is expected.
    /// </summary>
    public class subsumption_if : SYMBOL
    {
        public subsumption_if(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// swrlrule pairs a clause of conditions with a clause_result, in that order. It also has a
    /// parameterless form.
    /// </summary>
    public class swrlrule : SYMBOL
    {
        public swrlrule(Parser yyp) : base(yyp) { }
        public swrlrule(Parser yyp, clause clause, clause_result clause_result) : base(yyp) { }
    }
    /// <summary>
    /// that is the type taken by oobjectA, oobjectSomethingThat, objectRoleExpr3, singleNameThat
    /// and subjectEverything. thatOrLoop is the subclass here that can carry an orloop.
    /// </summary>
    public class that : SYMBOL
    {
        public that(Parser yyp) : base(yyp) { }
    }
    public class thatOrLoop : that
    {
        public thatOrLoop(Parser yyp) : base(yyp) { }
        public thatOrLoop(Parser yyp, orloop orloop) : base(yyp) { }
    }
    public class word_number : SYMBOL
    {
        public word_number(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// Unlike the symbol classes above, which are built from a Parser, each token class takes a
    /// Lexer and passes it straight to TOKEN.
    /// </summary>
    public class BIGNAME : TOKEN { public BIGNAME(Lexer yyl) : base(yyl) { } }
    public class BOL : TOKEN { public BOL(Lexer yyl) : base(yyl) { } }
    public class CODE : TOKEN { public CODE(Lexer yyl) : base(yyl) { } }
    public class DBL : TOKEN { public DBL(Lexer yyl) : base(yyl) { } }
    public class DTM : TOKEN { public DTM(Lexer yyl) : base(yyl) { } }
    public class NAME : TOKEN { public NAME(Lexer yyl) : base(yyl) { } }
    public class NAT : TOKEN { public NAT(Lexer yyl) : base(yyl) { } }
    public class NUM : TOKEN { public NUM(Lexer yyl) : base(yyl) { } }
    public class STR : TOKEN { public STR(Lexer yyl) : base(yyl) { } }
    public class VERYBIGNAME : TOKEN { public VERYBIGNAME(Lexer yyl) : base(yyl) { } }

    /// <summary>How a condition's relation is taken: as written, negated or inverted.</summary>
    public enum condition_kind
    {
        /// <summary>
        /// None is the first member, so it has the value 0, which is also what an unset
        /// condition_kind field holds.
        /// </summary>
        None,
        Not,
        /// <summary>
        /// The values follow declaration order, so Inv is 2; inserting or reordering members would
        /// change the number behind each kind.
        /// </summary>
        Inv
    }
}
