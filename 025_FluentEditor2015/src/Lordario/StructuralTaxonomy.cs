// The taxonomy the editor shows (Lordario.OWL.StructuralTaxonomy):
// built from the document's DL statements through the Lordario reasoner: the concepts under
// "thing" by direct subsumption, each instance under its most specific concepts.
using System;
using System.Collections.Generic;
using System.Linq;
using CNL.NET;
using Drasatro.OwlApi.Net;
using Lordario.ARS;
using Lordario.CNL.DL;
using Lordario.Collections;

namespace Lordario.OWL
{
    public class StructuralTaxonomy
    {
        readonly List<Statement> statements = new List<Statement>();
        IInvokable invokable;

        public StructuralTaxonomy(NetReasonerFactory reasoner, IOwlNameingConvention nameingConvention, string defaultNamespace,
            Dictionary<string, string> owlMapping, Dictionary<string, string> invOwlMapping, Dictionary<string, Tuple<string, string>> pfx2ns)
        {
            Children = new SortedObservableCollection<TaxonomyNode>();
            flatListOfNodes = new Dictionary<string, List<TaxonomyNode>>();
        }

        /// <summary>The top of the tree: one "thing" node.</summary>
        public SortedObservableCollection<TaxonomyNode> Children { get; private set; }
        /// <summary>The nodes of each name (a name stands once under each of its parents).</summary>
        public Dictionary<string, List<TaxonomyNode>> flatListOfNodes { get; private set; }

        public void SetInvokable(IInvokable invokable)
        {
            this.invokable = invokable;
        }

        public void Add(Paragraph paragraph)
        {
            statements.AddRange(paragraph.Statements.Where(s => !(s is SwrlStatement)));
        }

        TaxonomyNode Node(string name, EntityKind kind, TaxonomyNode parent)
        {
            var n = new TaxonomyNode { Kind = kind, MyType = kind == EntityKind.Instance ? TaxonomyNode.NodeType.Individual : TaxonomyNode.NodeType.Concept };
            n.SetupName(name);
            parent.SetupChild(n);
            List<TaxonomyNode> l;
            if (!flatListOfNodes.TryGetValue(name, out l)) flatListOfNodes[name] = l = new List<TaxonomyNode>();
            l.Add(n);
            return n;
        }

        /// <summary>Builds the tree (structural or reasoned: the Lordario reasoner gives the same told closure).</summary>
        public void Attach(bool structural)
        {
            var r = new Reasoner(statements);
            Children.Clear();
            flatListOfNodes.Clear();
            var thing = new TaxonomyNode { MyType = TaxonomyNode.NodeType.Root, Kind = EntityKind.Concept };
            thing.SetupName("thing");
            Children.Add(thing);
            var visiting = new HashSet<string>();
            Action<string, TaxonomyNode> addConcept = null;
            addConcept = (c, parent) =>
            {
                if (!visiting.Add(c)) return;
                var n = Node(c, EntityKind.Concept, parent);
                foreach (var sub in r.SubConcepts(c, true).OrderBy(x => x)) addConcept(sub, n);
                foreach (var i in r.Instances.Where(i => r.DirectTypes(i).Contains(c)).OrderBy(x => x)) Node(i, EntityKind.Instance, n);
                visiting.Remove(c);
            };
            foreach (var c in r.Concepts.Where(c => !r.SuperConcepts(c, true).Any()).OrderBy(x => x))
                addConcept(c, thing);
            foreach (var i in r.Instances.Where(i => !r.DirectTypes(i).Any()).OrderBy(x => x))
                Node(i, EntityKind.Instance, thing);
        }

        /// <summary>Takes the tree of a newer taxonomy, keeping this one's collection (the view is bound to it).</summary>
        public void Merge(StructuralTaxonomy newer)
        {
            Children.Clear();
            foreach (var n in newer.Children.ToList()) Children.Add(n);
            flatListOfNodes = newer.flatListOfNodes;
        }
    }
}
