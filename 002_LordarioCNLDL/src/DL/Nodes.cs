/*
 * Defines the DL syntax tree that the DL parser builds and GenericVisitor walks: a Paragraph holds
 * Statements, statements hold concept and role expressions, and assertions hold Instance nodes.
 * Each concrete node repeats the same one-line accept. Overload resolution happens at compile time
 * on the static type of this, so only that repetition picks the matching Visit overload. List
 * fields start empty; single child fields stay null until the parser or a caller sets them.
 */
using System.Collections.Generic;
using Tools;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// Base of every DL node. Nodes are parser symbols, so the DL parser's reductions build them
    /// from a Parser; code that builds them by hand passes null.
    /// </summary>
    public class Node : SYMBOL
    {
        public Node(Parser yyp) : base(yyp) { }

        /// <summary>
        /// Subclasses that do not override this are dispatched to Visit(Node), so none of their
        /// children are walked. Deleting an override from any node below has the same quiet effect.
        /// </summary>
        public virtual object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class Paragraph : Node
    {
        public List<Statement> Statements = new List<Statement>();

        /// <summary>
        /// Same as passing a null Parser, which ScriptLine does to wrap a single statement for
        /// serializing.
        /// </summary>
        public Paragraph() : base(null) { }
        public Paragraph(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #region statements

    public class Statement : Node
    {
        /// <summary>
        /// IS states a plain fact; the others are the modal operators □ (NEC), ◊ (PROB), ◊◊ (POS)
        /// and their negations ~□, ~◊, ~◊◊.
        /// </summary>
        public enum Modality { IS, NEC, PROB, POS, NOTNEC, NOTPROB, NOTPOS, NONE = IS }

        /// <summary>
        /// Every statement starts as a plain fact. NONE is an alias of IS, so the two compare
        /// equal. ScriptLine counts any other value as a constraint.
        /// </summary>
        public Modality modality = Modality.IS;

        public Statement(Parser yyp) : base(yyp) { }
    }

    [StatementAttr(StatementType.ConceptDescription)]
    public class Subsumption : Statement
    {
        public Node C, D;

        public Subsumption(Parser yyp) : base(yyp) { }
        /// <summary>
        /// For building a subsumption by hand. ModalityVisitor reads C as the constrained concept
        /// and D, possibly wrapped in one ConceptNot, as the restriction.
        /// </summary>
        public Subsumption(Parser yyp, Node c, Node d, Modality modality) : base(yyp) { C = c; D = d; this.modality = modality; }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.ConceptDescription)]
    public class Equivalence : Statement
    {
        public List<Node> Equivalents = new List<Node>();

        public Equivalence(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.ConceptDescription)]
    public class Disjoint : Statement
    {
        /// <summary>
        /// ScriptLine's ⊥-locality test checks every pair of entries, so n concepts give n(n-1)/2
        /// pairs; three concepts give 3.
        /// </summary>
        public List<Node> Disjoints = new List<Node>();

        public Disjoint(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.ConceptDescription)]
    public class DisjointUnion : Statement
    {
        /// <summary>
        /// The default visit walks only Union; name is a plain string and is not visited.
        /// </summary>
        public string name;
        public List<Node> Union = new List<Node>();

        public DisjointUnion(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.Axiom)]
    public class HasKey : Statement
    {
        public Node C;
        public List<Node> Roles = new List<Node>();

        public HasKey(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.MemberList)]
    public class InstanceOf : Statement
    {
        public Node C;
        public Instance I;

        public InstanceOf(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.MemberList)]
    public class RelatedInstances : Statement
    {
        /// <summary>
        /// R may be an Atomic or a RoleInversion. ScriptLine records it under "R:" once the
        /// inversions are stripped.
        /// </summary>
        public Node R;
        public Instance I, J;

        public RelatedInstances(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>A data value of an instance: R(I, V).</summary>
    [StatementAttr(StatementType.MemberList)]
    public class InstanceValue : Statement
    {
        public Node R;
        public Instance I;
        /// <summary>
        /// The default visit walks V, but ScriptLine's signature collector skips it and records
        /// only R and I.
        /// </summary>
        public Value V;

        public InstanceValue(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.MemberList)]
    public class SameInstances : Statement
    {
        public InstanceList Instances;

        public SameInstances(Parser yyp) : base(yyp) { }

        public SameInstances(Parser yyp, InstanceList instances, Modality modality) : base(yyp)
        {
            Instances = instances;
            this.modality = modality;
        }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    [StatementAttr(StatementType.Rule)]
    public class SwrlStatement : Statement
    {
        /// <summary>
        /// The default visit walks slp, then slc. ScriptLine reports this statement as "RU".
        /// </summary>
        public SwrlItemList slp, slc;

        public SwrlStatement(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// Tagged Rule like SwrlStatement, but ScriptLine reports it as "AR".
    /// </summary>
    [StatementAttr(StatementType.Rule)]
    public class ExeStatement : Statement
    {
        public SwrlItemList slp;
        public SwrlVarList args;

        public ExeStatement(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #endregion

    #region concepts and roles

    /// <summary>A named concept or role.</summary>
    public class Atomic : Node
    {
        /// <summary>
        /// The same class names concepts and roles; only its position tells them apart. ScriptLine
        /// prefixes the id with "C:", "R:" or "D:" to match.
        /// </summary>
        public string id;

        public Atomic(Parser yyp) : base(yyp) { }
        public Atomic(Parser yyp, string id) : base(yyp) { this.id = id; }
        public Atomic(Parser yyp, TOKEN id) : base(yyp) { this.id = id.yytext; }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class Top : Node
    {
        public Top(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class Bottom : Node
    {
        public Bottom(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class ConceptNot : Node
    {
        public Node C;

        public ConceptNot(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class ConceptAnd : Node
    {
        /// <summary>
        /// ScriptLine folds the operands with And, starting from an always-met condition. An empty
        /// ConceptAnd therefore counts as never empty.
        /// </summary>
        public List<Node> Exprs = new List<Node>();

        public ConceptAnd(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class ConceptOr : Node
    {
        /// <summary>
        /// ScriptLine's ⊥ check folds these with Or, starting from null. An empty ConceptOr on the
        /// left of a subsumption yields null, so the statement counts as local and joins no module.
        /// </summary>
        public List<Node> Exprs = new List<Node>();

        public ConceptOr(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>∃R.C: related by R to at least one C.</summary>
    public class SomeRestriction : Node
    {
        public Node R, C;

        public SomeRestriction(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>∀R.C: related by R to nothing but C.</summary>
    public class OnlyRestriction : Node
    {
        public Node R, C;

        public OnlyRestriction(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>∃R.B: has a value of data role R within the bound B.</summary>
    public class SomeValueRestriction : Node
    {
        public Node R;
        public AbstractBound B;

        public SomeValueRestriction(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class RoleInversion : Node
    {
        /// <summary>
        /// May wrap another RoleInversion. ScriptLine strips every level when naming the role, so R
        /// and its inverse share one symbol.
        /// </summary>
        public Node R;

        public RoleInversion(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>A concept given by its instances: {a, b}.</summary>
    public class InstanceSet : Node
    {
        public List<Instance> Instances = new List<Instance>();

        public InstanceSet(Parser yyp) : base(yyp) { }
        /// <summary>
        /// Copies the items of list.List into this node's own list, so items added to the
        /// InstanceList later are not seen here. A null list throws.
        /// </summary>
        public InstanceSet(Parser yyp, InstanceList list) : base(yyp) { Instances.AddRange(list.List); }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #endregion

    #region instances

    public class Instance : Node
    {
        public Instance(Parser yyp) : base(yyp) { }
    }

    public class NamedInstance : Instance
    {
        /// <summary>
        /// ScriptLine records this as "I:" plus the name. Assertions join the modules of these
        /// symbols.
        /// </summary>
        public string name;

        public NamedInstance(Parser yyp) : base(yyp) { }
        public NamedInstance(Parser yyp, string name) : base(yyp) { this.name = name; }
        public NamedInstance(Parser yyp, TOKEN id) : base(yyp) { this.name = id.yytext; }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class InstanceList : Node
    {
        public List<Instance> List = new List<Instance>();

        public InstanceList(Parser yyp) : base(yyp) { }
        public InstanceList(Parser yyp, Instance i) : base(yyp) { List.Add(i); }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #endregion
}
