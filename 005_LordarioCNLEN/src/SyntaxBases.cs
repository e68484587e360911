// Syntax node bases of the current English grammar, as the generated classes in oobject.cs
// and SYMBOLS.cs derive from them: one constructor per form the derived classes call, and no rule
// logic of their own.
using Tools;

namespace Lordario.CNL.EN
{
    /// <summary>
    /// These literal symbols each take the parser and the literal's text. The DL namespace has
    /// types named Bool, Float, Number and Duration too, so code that imports both namespaces must
    /// qualify these names.
    /// </summary>
    public class Bool : dataval
    {
        public Bool(Parser yyp, string text) : base(yyp) { }
    }
    public class DateTimeData : dataval
    {
        public DateTimeData(Parser yyp, string text) : base(yyp) { }
    }
    public class Duration : dataval
    {
        public Duration(Parser yyp, string text) : base(yyp) { }
    }
    public class Float : dataval
    {
        public Float(Parser yyp, string text) : base(yyp) { }
    }
    public class Number : dataval
    {
        public Number(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// StrData is the string literal of this grammar, named apart from System.String.
    /// </summary>
    public class StrData : dataval
    {
        public StrData(Parser yyp, string text) : base(yyp) { }
    }
    /// <summary>
    /// abstractbound is the root of the bound symbols. Its subclasses below take the shapes of the
    /// DL bounds: two operands for and/or, one for not and ident, and a text for a datatype or
    /// total.
    /// </summary>
    public class abstractbound : SYMBOL
    {
        public abstractbound(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// andloop has two constructor shapes, a first objectRoleExpr alone or an earlier andloop plus
    /// one more objectRoleExpr. So three items nest as andloop(andloop(andloop(a), b), c).
    /// </summary>
    public class andloop : SYMBOL
    {
        public andloop(Parser yyp, andloop andloop, objectRoleExpr objectRoleExpr) : base(yyp) { }
        public andloop(Parser yyp, objectRoleExpr objectRoleExpr) : base(yyp) { }
    }
    public class boundAnd : abstractbound
    {
        public boundAnd(Parser yyp, abstractbound abstractbound1, abstractbound abstractbound2) : base(yyp) { }
    }
    public class boundDataType : abstractbound
    {
        public boundDataType(Parser yyp, string text) : base(yyp) { }
    }
    public class boundFacets : abstractbound
    {
        public boundFacets(Parser yyp, facetList facetList) : base(yyp) { }
    }
    /// <summary>
    /// boundIdent wraps exactly one other bound.
    /// </summary>
    public class boundIdent : abstractbound
    {
        public boundIdent(Parser yyp, abstractbound abstractbound) : base(yyp) { }
    }
    public class boundNot : abstractbound
    {
        public boundNot(Parser yyp, abstractbound abstractbound) : base(yyp) { }
    }
    /// <summary>
    /// boundOneOf takes its values as a datavalList.
    /// </summary>
    public class boundOneOf : abstractbound
    {
        public boundOneOf(Parser yyp, datavalList datavalList) : base(yyp) { }
    }
    public class boundOr : abstractbound
    {
        public boundOr(Parser yyp, abstractbound abstractbound1, abstractbound abstractbound2) : base(yyp) { }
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
    /// boundVal takes a comparison text with its dataval, the same pair a DL BoundVal holds as Kind
    /// and V.
    /// </summary>
    public class boundVal : abstractbound
    {
        public boundVal(Parser yyp, string text, dataval dataval) : base(yyp) { }
    }
    public class comparer : SYMBOL
    {
        public comparer(Parser yyp) : base(yyp) { }
    }
    public class dataval : SYMBOL
    {
        public dataval(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// The first form takes two datavals and the second appends one to an earlier list, so every
    /// datavalList has at least two values. Three values nest as datavalList(datavalList(v1, v2),
    /// v3).
    /// </summary>
    public class datavalList : SYMBOL
    {
        public datavalList(Parser yyp, dataval dataval1, dataval dataval2) : base(yyp) { }
        public datavalList(Parser yyp, datavalList datavalList, dataval dataval) : base(yyp) { }
    }
    /// <summary>
    /// A facet is either a text with a dataval or two texts.
    /// </summary>
    public class facet : SYMBOL
    {
        public facet(Parser yyp, string text, dataval dataval) : base(yyp) { }
        public facet(Parser yyp, string text1, string text2) : base(yyp) { }
    }
    /// <summary>
    /// The first form starts the list with one facet and the second appends one, so a facetList is
    /// never empty.
    /// </summary>
    public class facetList : SYMBOL
    {
        public facetList(Parser yyp, facet facet) : base(yyp) { }
        public facetList(Parser yyp, facetList facetList, facet facet) : base(yyp) { }
    }
    public class instance : SYMBOL
    {
        public instance(Parser yyp) : base(yyp) { }
    }
    public class instanceList : SYMBOL
    {
        public instanceList(Parser yyp) : base(yyp) { }
    }
    public class objectRoleExpr : SYMBOL
    {
        public objectRoleExpr(Parser yyp) : base(yyp) { }
    }
    /// <summary>
    /// oobject is the root of the role-object forms. The Cmp forms take two texts before their
    /// target, the Only forms take a target alone, and Self, Something and Nothing take nothing but
    /// the parser.
    /// </summary>
    public class oobject : SYMBOL
    {
        public oobject(Parser yyp) : base(yyp) { }
    }
    public class oobjectBnd : oobject
    {
        public oobjectBnd(Parser yyp, abstractbound abstractbound) : base(yyp) { }
    }
    public class oobjectCmp : oobject
    {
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
    /// <summary>
    /// orloop is built the same way as andloop, one level up: a first andloop, or an earlier orloop
    /// plus one more andloop.
    /// </summary>
    public class orloop : SYMBOL
    {
        public orloop(Parser yyp, andloop andloop) : base(yyp) { }
        public orloop(Parser yyp, orloop orloop, andloop andloop) : base(yyp) { }
    }
    /// <summary>
    /// single is the root of the forms naming one thing: a name, a name with a that-clause, a
    /// one-of list, or thing with or without a that-clause.
    /// </summary>
    public class single : SYMBOL
    {
        public single(Parser yyp) : base(yyp) { }
    }
    public class singleName : single
    {
        public singleName(Parser yyp, string text) : base(yyp) { }
    }
    public class singleNameThat : single
    {
        public singleNameThat(Parser yyp, string text, that that) : base(yyp) { }
    }
    public class singleOneOf : single
    {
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
    /// that is the root of relative clauses, and thatOrLoop's only argument is an orloop.
    /// </summary>
    public class that : SYMBOL
    {
        public that(Parser yyp) : base(yyp) { }
    }
    public class thatOrLoop : that
    {
        public thatOrLoop(Parser yyp, orloop orloop) : base(yyp) { }
    }
    public class word_number : SYMBOL
    {
        public word_number(Parser yyp) : base(yyp) { }
    }

    /// <summary>
    /// Phrase symbol whose parser-side name and number (yyname_endl, yynum_endl) come from its
    /// subclass.
    /// </summary>
    public class PartialSymbol : SYMBOL
    {
        public PartialSymbol(Parser yyp) : base(yyp) { }
        /// <summary>
        /// These properties default to SYMBOL's own yyname and yynum, so a subclass that does not
        /// override them reports its ordinary parser name and number.
        /// </summary>
        public virtual string yyname_endl { get { return yyname; } }
        public virtual int yynum_endl { get { return yynum; } }
    }

    /// <summary>
    /// IVisitor declares no members, so any type can implement it.
    /// </summary>
    public interface IVisitor
    {
    }

    public interface iaccept
    {
        /// <summary>
        /// accept takes the member-less IVisitor, so what it returns is up to each implementer.
        /// </summary>
        object accept(IVisitor v);
    }

    /// <summary>
    /// iexevar declares no members, so implementing it only marks a type.
    /// </summary>
    public interface iexevar
    {
    }
}
