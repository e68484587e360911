/*
 * Provides the default walk over the DL node tree for visitors such as ModalityVisitor and the
 * signature collector in ScriptLine. Children are reached only through VisitOne and VisitAll,
 * which skip nulls and throw away what the child's visit returns. A visitor must therefore gather
 * results in its own fields, not through return values. Children are walked in field order, left
 * to right. A node whose accept is not overridden, such as a bare Statement or Instance, lands in
 * Visit(Node), and nothing below it is visited.
 */
using System.Collections.Generic;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// Walks a DL tree: each node's accept calls the Visit overload of its own type. By default a
    /// Visit walks the node's children and returns the node itself, so a subclass overrides only
    /// the nodes it cares about.
    /// </summary>
    public abstract class GenericVisitor
    {
        /// <summary>
        /// The T : Node constraint lets lists of Statement, Instance or Node be passed as they are.
        /// A null list and null items are skipped, so nodes whose lists or items are unset can be
        /// walked without a check.
        /// </summary>
        protected void VisitAll<T>(IEnumerable<T> nodes) where T : Node
        {
            if (nodes == null) return;
            foreach (var n in nodes)
                if (n != null) n.accept(this);
        }

        protected void VisitOne(Node n)
        {
            if (n != null) n.accept(this);
        }

        /// <summary>
        /// Fallback for nodes that keep Node's own accept, including Statement, Instance and the
        /// annotation statements. It treats them as leaves, so their contents are never walked.
        /// </summary>
        public virtual object Visit(Node e) { return e; }

        public virtual object Visit(Paragraph e) { VisitAll(e.Statements); return e; }

        /// <summary>
        /// C is visited before D. ModalityVisitor overrides this and serializes both sides itself.
        /// </summary>
        public virtual object Visit(Subsumption e) { VisitOne(e.C); VisitOne(e.D); return e; }
        public virtual object Visit(Equivalence e) { VisitAll(e.Equivalents); return e; }
        public virtual object Visit(Disjoint e) { VisitAll(e.Disjoints); return e; }
        public virtual object Visit(DisjointUnion e) { VisitAll(e.Union); return e; }
        public virtual object Visit(HasKey e) { VisitOne(e.C); VisitAll(e.Roles); return e; }
        public virtual object Visit(InstanceOf e) { VisitOne(e.C); VisitOne(e.I); return e; }
        public virtual object Visit(RelatedInstances e) { VisitOne(e.R); VisitOne(e.I); VisitOne(e.J); return e; }
        public virtual object Visit(InstanceValue e) { VisitOne(e.R); VisitOne(e.I); VisitOne(e.V); return e; }
        /// <summary>
        /// Goes through the InstanceList node, whose own Visit walks the items. Overriding
        /// Visit(InstanceList) therefore also changes how SameInstances is walked.
        /// </summary>
        public virtual object Visit(SameInstances e) { VisitOne(e.Instances); return e; }
        public virtual object Visit(SwrlStatement e) { VisitOne(e.slp); VisitOne(e.slc); return e; }
        public virtual object Visit(ExeStatement e) { VisitOne(e.slp); VisitOne(e.args); return e; }

        /// <summary>
        /// Atomic stands for both concepts and roles, and the restriction and role visits below
        /// pass R to VisitOne. An override of Visit(Atomic) therefore also sees role names, unless
        /// it overrides those visits as well, as ScriptLine's signature collector does.
        /// </summary>
        public virtual object Visit(Atomic e) { return e; }
        public virtual object Visit(Top e) { return e; }
        public virtual object Visit(Bottom e) { return e; }
        public virtual object Visit(ConceptNot e) { VisitOne(e.C); return e; }
        public virtual object Visit(ConceptAnd e) { VisitAll(e.Exprs); return e; }
        public virtual object Visit(ConceptOr e) { VisitAll(e.Exprs); return e; }
        public virtual object Visit(SomeRestriction e) { VisitOne(e.R); VisitOne(e.C); return e; }
        public virtual object Visit(OnlyRestriction e) { VisitOne(e.R); VisitOne(e.C); return e; }
        public virtual object Visit(SomeValueRestriction e) { VisitOne(e.R); VisitOne(e.B); return e; }
        public virtual object Visit(RoleInversion e) { VisitOne(e.R); return e; }
        public virtual object Visit(InstanceSet e) { VisitAll(e.Instances); return e; }
        public virtual object Visit(NamedInstance e) { return e; }
        public virtual object Visit(InstanceList e) { VisitAll(e.List); return e; }

        public virtual object Visit(Value e) { return e; }
        public virtual object Visit(Facet e) { VisitOne(e.V); return e; }
        /// <summary>
        /// The only visit that checks a member before walking it. FL may be null, and its List is
        /// walked directly, so the Visit for FL's own type is not called.
        /// </summary>
        public virtual object Visit(BoundFacets e) { if (e.FL != null) VisitAll(e.FL.List); return e; }
        public virtual object Visit(BoundVal e) { VisitOne(e.V); return e; }
        public virtual object Visit(BoundOr e) { VisitAll(e.List); return e; }
        public virtual object Visit(BoundAnd e) { VisitAll(e.List); return e; }
        public virtual object Visit(BoundNot e) { VisitOne(e.B); return e; }
        public virtual object Visit(TotalBound e) { return e; }
        public virtual object Visit(DTBound e) { return e; }
        public virtual object Visit(TopBound e) { return e; }
        public virtual object Visit(ValueSet e) { VisitAll(e.Values); return e; }

        public virtual object Visit(SwrlItemList e) { VisitAll(e.list); return e; }
        public virtual object Visit(SwrlVarList e) { VisitAll(e.list); return e; }
        public virtual object Visit(SwrlInstance e) { VisitOne(e.C); VisitOne(e.I); return e; }
        public virtual object Visit(SwrlRole e) { VisitOne(e.I); VisitOne(e.J); return e; }
        public virtual object Visit(SwrlDataProperty e) { VisitOne(e.IO); VisitOne(e.DO); return e; }
        public virtual object Visit(SwrlDataRange e) { VisitOne(e.B); VisitOne(e.DO); return e; }
        public virtual object Visit(SwrlSameAs e) { VisitOne(e.I); VisitOne(e.J); return e; }
        public virtual object Visit(SwrlDifferentFrom e) { VisitOne(e.I); VisitOne(e.J); return e; }
        public virtual object Visit(SwrlBuiltIn e) { VisitAll(e.Values); return e; }
        public virtual object Visit(SwrlIVal e) { return e; }
        public virtual object Visit(SwrlIVar e) { return e; }
        public virtual object Visit(SwrlDVal e) { VisitOne(e.Val); return e; }
        public virtual object Visit(SwrlDVar e) { return e; }
    }
}
