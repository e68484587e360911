// The members of ReferenceManager that the ontology editor (023/025) calls besides loading: each
// loaded ontology's DL, the names it defines (its tags), its references and the annotations of its
// entities; the naming conventions of an import.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;

namespace Lordario.ARS
{
    /// <summary>How OWL names are turned into controlled-English names on import.</summary>
    public enum NameingConventionKind { Parent, Smart, Clear, Default, SmartImport, FreeEnglish }
}

namespace Lordario
{
    public partial class ReferenceManager
    {
        /// <summary>What an ontology brings: its namespaces, location, defined names and the ontologies it references.</summary>
        public class ReferenceTags
        {
            public string baseNamespace;
            public string FENamespace;
            public string ontologyLocation;
            public bool fullyUploaded;
            public HashSet<string> concepts = new HashSet<string>();
            public HashSet<string> roles = new HashSet<string>();
            public HashSet<string> dataroles = new HashSet<string>();
            public HashSet<string> instances = new HashSet<string>();
            public HashSet<string> datatypes = new HashSet<string>();
            public List<ReferenceTags> referencedTags = new List<ReferenceTags>();
        }

        /// <summary>True once an ontology failed to load.</summary>
        public bool OWLReferencesProblem { get { return exceptions.Count > 0; } }
        /// <summary>The DL of each loaded ontology, by its location.</summary>
        public Dictionary<string, Paragraph> LoadedDlAsts { get; } = new Dictionary<string, Paragraph>();
        readonly Dictionary<string, List<W3CAnnotation>> annotations = new Dictionary<string, List<W3CAnnotation>>();

        /// <summary>Keeps what a load brought: the names it defines, its DL and its annotations.</summary>
        void Loaded(WhatToLoad what, string source, ReferenceTags tags, Paragraph statements)
        {
            if (what == WhatToLoad.ExplicitRulesOnly)
                statements.Statements = statements.Statements.Where(s => s is SwrlStatement).ToList();
            foreach (var s in statements.Statements) AddNames(tags, s);
            LoadedDlAsts[source] = statements;
            if (what != WhatToLoad.Body)
            {
                var annotMan = new AnnotationManager();
                annotMan.loadW3CAnnotationsFromText(File.ReadAllText(source), true);
                foreach (var kv in annotMan.AnnotatedElements)
                    annotations[kv.Key] = kv.Value.Select(a => { a.External = true; return a; }).ToList();
            }
        }

        static void AddNames(ReferenceTags tags, Statement s)
        {
            var sub = s as Subsumption;
            if (sub != null)
            {
                foreach (var n in new[] { sub.C, sub.D })
                {
                    var a = n as Atomic;
                    if (a != null) tags.concepts.Add(a.id);
                    var set = n as InstanceSet;
                    if (set != null) foreach (var i in set.Instances.OfType<NamedInstance>()) tags.instances.Add(i.name);
                }
            }
            var ia = s as InstanceOf;
            if (ia != null)
            {
                var ni = ia.I as NamedInstance;
                if (ni != null) tags.instances.Add(ni.name);
                var a = ia.C as Atomic;
                if (a != null) tags.concepts.Add(a.id);
            }
            var rel = s as RelatedInstances;
            if (rel != null)
            {
                var r = rel.R as Atomic;
                if (r != null) tags.roles.Add(r.id);
                foreach (var i in new[] { rel.I, rel.J }.OfType<NamedInstance>()) tags.instances.Add(i.name);
            }
        }

        readonly Dictionary<string, List<Tuple<string, bool>>> referencesOf = new Dictionary<string, List<Tuple<string, bool>>>();

        void Referenced(string source, string ontology)
        {
            List<Tuple<string, bool>> l;
            if (!referencesOf.TryGetValue(source, out l)) referencesOf[source] = l = new List<Tuple<string, bool>>();
            l.Add(Tuple.Create(ontology, ontology.EndsWith(".encnl")));
        }

        /// <summary>The ontologies a loaded ontology references (location, whether it is a CNL file).</summary>
        public IEnumerable<Tuple<string, bool>> GetReferencedOntologies(string source, bool isCnl)
        {
            List<Tuple<string, bool>> l;
            return referencesOf.TryGetValue(source, out l) ? l : new List<Tuple<string, bool>>();
        }

        public void ForgetOntology(string source, bool withImports)
        {
            LoadedDlAsts.Remove(source);
            exceptions.Remove(source);
        }

        public void ForgetAllOntologies()
        {
            LoadedDlAsts.Clear();
            exceptions.Clear();
            annotations.Clear();
            AllReferences.Clear();
            DirectImports.Clear();
        }

        /// <summary>The annotations the loaded ontologies give the entity.</summary>
        public List<W3CAnnotation> getAnnotationForEntity(Lordario.CNL.DL.DlName dlName, EntityKind kind, Func<string, string> pfx2ns)
        {
            List<W3CAnnotation> l;
            return annotations.TryGetValue(dlName.id, out l) ? l : new List<W3CAnnotation>();
        }
    }
}
