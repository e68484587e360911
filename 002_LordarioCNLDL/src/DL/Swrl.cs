/*
 * Node types for SWRL rules as parsed. A rule side is a SwrlItemList of SwrlItem atoms. Atoms
 * point at individuals through SwrlIObject (a named SwrlIVal or a variable SwrlIVar) and at data
 * through SwrlDObject (a SwrlDVal wrapping a Value, or a SwrlDVar). Every concrete class overrides
 * accept to call the visitor overload for its own type, and that is how visitors such as
 * Serializer reach the right Visit. Constructors take only the parser and set no fields, so
 * whoever builds a node fills the public fields afterwards.
 */
using System.Collections.Generic;
using Tools;

namespace Lordario.CNL.DL
{
    /// <summary>The atoms of a rule body (or head), in the order written.</summary>
    public class SwrlItemList : Node
    {
        /// <summary>
        /// The list starts empty rather than null, so visitors can join it without a null check.
        /// </summary>
        public List<SwrlItem> list = new List<SwrlItem>();

        public SwrlItemList(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>The variables an executed rule returns, each a SwrlIVar or a SwrlDVar.</summary>
    public class SwrlVarList : Node
    {
        /// <summary>
        /// The element type is typed as Node because the list mixes individual variables and data
        /// variables.
        /// </summary>
        public List<Node> list = new List<Node>();

        public SwrlVarList(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// SwrlItem is a common base for rule atoms and adds no accept of its own.
    /// </summary>
    public class SwrlItem : Node
    {
        public SwrlItem(Parser yyp) : base(yyp) { }
    }

    public class SwrlInstance : SwrlItem
    {
        /// <summary>
        /// C holds a concept node. The serializer brackets it unless it is Atomic.
        /// </summary>
        public Node C;
        public SwrlIObject I;

        public SwrlInstance(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class SwrlRole : SwrlItem
    {
        /// <summary>
        /// R is a bare role name rather than a node, so visitors see no child to visit for it.
        /// </summary>
        public string R;
        public SwrlIObject I, J;

        public SwrlRole(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// A data property atom links an individual (IO) to a data value or variable (DO).
    /// </summary>
    public class SwrlDataProperty : SwrlItem
    {
        public string R;
        public SwrlIObject IO;
        public SwrlDObject DO;

        public SwrlDataProperty(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class SwrlDataRange : SwrlItem
    {
        /// <summary>
        /// B is the data range that DO is tested against, written before it as B(DO).
        /// </summary>
        public AbstractBound B;
        public SwrlDObject DO;

        public SwrlDataRange(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class SwrlSameAs : SwrlItem
    {
        public SwrlIObject I, J;

        public SwrlSameAs(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class SwrlDifferentFrom : SwrlItem
    {
        public SwrlIObject I, J;

        public SwrlDifferentFrom(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class SwrlBuiltIn : SwrlItem
    {
        public string builtInName;
        /// <summary>
        /// The built-in's arguments, kept in order as nodes, are serialized comma-separated.
        /// </summary>
        public List<Node> Values = new List<Node>();

        public SwrlBuiltIn(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// SwrlIObject is a base for individual arguments of atoms, with no accept of its own.
    /// </summary>
    public class SwrlIObject : Node
    {
        public SwrlIObject(Parser yyp) : base(yyp) { }
    }

    /// <summary>A named instance in a rule.</summary>
    public class SwrlIVal : SwrlIObject
    {
        public string I;

        public SwrlIVal(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>An instance variable in a rule.</summary>
    public class SwrlIVar : SwrlIObject
    {
        /// <summary>
        /// VAR holds the variable's name without the "?" prefix that the serializer adds.
        /// </summary>
        public string VAR;

        public SwrlIVar(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// SwrlDObject is a base for data arguments of atoms, with no accept of its own.
    /// </summary>
    public class SwrlDObject : Node
    {
        public SwrlDObject(Parser yyp) : base(yyp) { }
    }

    /// <summary>A data value in a rule.</summary>
    public class SwrlDVal : SwrlDObject
    {
        /// <summary>
        /// Val is the wrapped literal. Its text and type tag come from the Value itself.
        /// </summary>
        public Value Val;

        public SwrlDVal(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>A data variable in a rule.</summary>
    public class SwrlDVar : SwrlDObject
    {
        /// <summary>
        /// VAR holds the data variable's name without the "?" prefix.
        /// </summary>
        public string VAR;

        public SwrlDVar(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }
}
