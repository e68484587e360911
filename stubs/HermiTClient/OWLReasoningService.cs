// Stand-in for the editor's OWL reasoning service (HermiT over the OWL API, Lordario.Executing.HermiTClient),
// which can't be had here: it reasons over the editor's DL knowledge through the Lordario reasoner
// stand-in (Lordario.ARS.Reasoner): sub-, super- and equivalent concepts, instances, consistency
// (no instance of a concept declared empty), SPARQL over the knowledge as OWL triples, modal
// statements checked against what follows; materialization keeps the inferred types. Explanations,
// SWRL built-ins and rule debugging need HermiT: there are none.
using System;
using System.Collections.Generic;
using System.Linq;
using Drasatro.OwlApi.Net;
using Lordario.ARS;
using Lordario.CNL.DL;
using Lordario.Configuration;

namespace Lordario.Executing.HermiTClient
{
    public enum ProfileValidationOptions { None, ShortCircuit, RLStrict, ELStrict, OWL_EL, OWL_RL, OWL_RL_PLUS }

    public class ReasoningServiceException : Exception
    {
        public ReasoningServiceException(string message) : base(message) { }
    }

    public class OWLReasoningService
    {
        public enum ModalityCheckResult { Ok, Hint, Warning, Error }

        public class ProgressEventArgs : EventArgs
        {
            public int Maximum;
            public int Value;
            public string Message;
        }

        public class DebugTraceEventArgs : EventArgs
        {
            public string TraceMessage;
            public object Binding;
        }

        /// <summary>The answer of a SELECT query: its variables and rows.</summary>
        public class SparqlRowset
        {
            readonly List<string> cols;
            readonly List<object[]> rows;

            public SparqlRowset(List<string> cols, List<object[]> rows)
            {
                this.cols = cols;
                this.rows = rows;
            }

            public IEnumerable<string> GetCols() { return cols; }

            public IEnumerable<object[]> GetRows(bool fullUris = false) { return rows; }
        }

        /// <summary>The SPARQL writer of the service, named as the service names entities.</summary>
        public class Transform : Lordario.SPARQL.Transform
        {
            public string ConvertToGetInstancesOf(Node concept, List<string> roles, List<string> attributes, out Dictionary<string, string> roleBinding,
                out Dictionary<string, string> attributeBinding, out string defaultInstance, int offset, int pageSize, bool useTypeOf, bool direct, string mode)
            {
                return ConvertToGetInstancesOf(concept, roles, attributes, out roleBinding, out attributeBinding, out defaultInstance, offset, pageSize);
            }

            public string ToOwlName(string dlName, EntityKind kind)
            {
                return Name(dlName);
            }
        }

        readonly Paragraph kb;
        readonly string defaultNs;
        readonly NetReasonerFactory factory;
        Reasoner reasoner;

        public bool debugSWRL, debugExeRules, runExeRules;
        public bool IsMaterializedTbox { get; set; }
        public bool IsMaterializedAbox { get; set; }
        /// <summary>The object the active rules (exe statements) are given to run on.</summary>
        public object TheAccessObject { get; set; }
        public EventHandler<ProgressEventArgs> Progress;
        public EventHandler<DebugTraceEventArgs> DebugTrace;
        public readonly Transform SparqlTransform = new Transform();

        public OWLReasoningService(Paragraph kb, bool modalChecker, NetReasonerFactory reasonerFactory, IOwlNameingConvention nameingConvention,
            string defaultNamespace, Dictionary<string, string> owlMapping, Dictionary<string, string> invOwlMapping,
            Dictionary<string, Tuple<string, string>> pfx2ns, bool debugModeOn)
        {
            this.kb = kb;
            this.factory = reasonerFactory;
            defaultNs = string.IsNullOrEmpty(defaultNamespace) ? "http://www.ontology.example/ontology.owl#" : defaultNamespace;
            debugSWRL = debugModeOn;
            SparqlTransform.setOWLDataFactory(defaultNs, () => pfx2ns == null ? new Dictionary<string, string>() : pfx2ns.ToDictionary(p => p.Key, p => p.Value.Item1), null);
        }

        Reasoner R
        {
            get
            {
                if (reasoner == null)
                {
                    Report(0, 0, "Reasoning with " + (factory == null ? "the reasoner" : factory.getReasonerName()) + "...");
                    reasoner = new Reasoner(kb.Statements.Where(s => !(s is SwrlStatement)));
                }
                return reasoner;
            }
        }

        void Report(int max, int value, string message)
        {
            var h = Progress;
            if (h != null) h(this, new ProgressEventArgs { Maximum = max, Value = value, Message = message });
        }

        static string Id(Node n)
        {
            var a = n as Atomic;
            if (a == null) throw new ReasoningServiceException("Only a concept name can be asked for here.");
            return a.id;
        }

        /// <summary>Groups of equal names (here one name each), sorted.</summary>
        static IEnumerable<IEnumerable<string>> Groups(IEnumerable<string> names)
        {
            return names.OrderBy(n => n).Select(n => (IEnumerable<string>)new[] { n }).ToList();
        }

        public IEnumerable<IEnumerable<string>> GetSubConcepts(Node c, bool direct)
        {
            return Groups(R.SubConcepts(Id(c), direct).Where(x => !R.Supers(Id(c)).Contains(x)));
        }

        public IEnumerable<IEnumerable<string>> GetSuperConcepts(Node c, bool direct)
        {
            return Groups(R.SuperConcepts(Id(c), direct).Where(x => !R.Supers(x).Contains(Id(c))));
        }

        /// <summary>The concepts that subsume c and that c subsumes.</summary>
        public IEnumerable<string> GetEquivalentConcepts(Node c)
        {
            var id = Id(c);
            return R.Supers(id).Where(x => x != id && R.Supers(x).Contains(id)).OrderBy(x => x).ToList();
        }

        public IEnumerable<IEnumerable<string>> GetInstancesOf(Node c, bool direct)
        {
            return Groups(R.InstancesOf(c, direct));
        }

        /// <summary>False when an instance falls under a concept the knowledge declares empty ("No X is a Y": X ⊑ ¬Y, or X ⊑ ⊥).</summary>
        public bool IsConsistent
        {
            get
            {
                foreach (var s in kb.Statements.OfType<Subsumption>())
                {
                    if (s.modality != Statement.Modality.IS) continue;
                    Node empty = s.D is Bottom ? s.C : (s.D is ConceptNot ? new ConceptAnd(null) { Exprs = new List<Node> { s.C, ((ConceptNot)s.D).C } } : null);
                    if (empty == null) continue;
                    if (empty is ConceptAnd && ((ConceptAnd)empty).Exprs.Any(e => !(e is Atomic))) continue;
                    if (R.InstancesOf(empty).Any()) return false;
                }
                return true;
            }
        }

        public bool ContainsSWRLBuiltIns
        {
            get { return kb.Statements.OfType<SwrlStatement>().Any(s => s.slp != null && s.slp.list.Any(a => a.GetType().Name.Contains("BuiltIn"))); }
        }

        /// <summary>The knowledge as OWL triples (with the declarations of individuals and classes).</summary>
        IEnumerable<string[]> Triples()
        {
            Func<string, string> iri = n => n.StartsWith("http") ? n : defaultNs + n;
            foreach (var t in R.Triples(iri)) yield return t;
            foreach (var i in R.Instances) yield return new[] { iri(i), Reasoner.RdfType, "http://www.w3.org/2002/07/owl#NamedIndividual" };
            foreach (var c in R.Concepts) yield return new[] { iri(c), Reasoner.RdfType, "http://www.w3.org/2002/07/owl#Class" };
        }

        public SparqlRowset SparqlQuery(string query, Dictionary<string, Tuple<string, string>> pfx2ns)
        {
            var pre = "PREFIX : <" + defaultNs + ">\n";
            if (pfx2ns != null)
                foreach (var p in pfx2ns) if (!string.IsNullOrEmpty(p.Key)) pre += "PREFIX " + p.Key + ": <" + p.Value.Item1 + ">\n";
            var q = new SparqlQuery(pre + query);
            var triples = Triples().ToList();
            if (q.IsAsk)
                return new SparqlRowset(new List<string> { "ask" }, new List<object[]> { new object[] { q.Ask(triples) } });
            var rows = q.Solutions(triples).Select(s => q.Variables.Select(v => { string x; return (object)(s.TryGetValue(v, out x) ? x : null); }).ToArray()).ToList();
            return new SparqlRowset(q.Variables, rows);
        }

        /// <summary>Keeps the inferred types and subsumptions as known (the reasoner holds them).</summary>
        public void Materialization(ReasoningMode tboxMode, ReasoningMode aboxMode, bool cleanUp)
        {
            var r = R;
            Report(r.Instances.Count, r.Instances.Count, "Materialized " + r.Instances.Count + " individuals.");
            IsMaterializedTbox = true;
            IsMaterializedAbox = true;
        }

        /// <summary>
        /// A modal statement ("Every X must ...") over what follows: each instance of its subject
        /// that is not known to satisfy it is a reason; Error for "must", Warning for "should", Hint else.
        /// </summary>
        public ModalityCheckResult CheckModality(Statement stmt, ref List<List<string>> ok, ref List<List<string>> reason)
        {
            var s = stmt as Subsumption;
            if (s == null) return ModalityCheckResult.Ok;
            var all = R.InstancesOf(s.C).ToList();
            List<string> good;
            try { good = R.InstancesOf(s.D).ToList(); }
            catch (NotSupportedException) { good = new List<string>(); }
            foreach (var i in all.Intersect(good)) ok.Add(new List<string> { i });
            var bad = all.Except(good).ToList();
            foreach (var i in bad) reason.Add(new List<string> { i });
            if (bad.Count == 0) return ModalityCheckResult.Ok;
            switch (s.modality)
            {
                case Statement.Modality.NEC: return ModalityCheckResult.Error;
                case Statement.Modality.PROB: return ModalityCheckResult.Warning;
                default: return ModalityCheckResult.Hint;
            }
        }

        /// <summary>Explanations need HermiT's justification finder, which can't be had here: none are found.</summary>
        public void GetExplanations(Action<Paragraph> onExplanation, Func<bool> aborted, NetReasonerFactory reasonerFactory)
        {
        }

        public string renderEntityFromUri(string uri, EntityKind kind)
        {
            if (uri == null) return null;
            if (uri.StartsWith(defaultNs)) return uri.Substring(defaultNs.Length);
            int i = Math.Max(uri.LastIndexOf('#'), uri.LastIndexOf('/'));
            return i < 0 ? uri : uri.Substring(i + 1);
        }

        public bool IsStandardNamespace(string uri)
        {
            return uri != null && (uri.StartsWith("http://www.w3.org/1999/02/22-rdf-syntax-ns#") || uri.StartsWith("http://www.w3.org/2000/01/rdf-schema#")
                || uri.StartsWith("http://www.w3.org/2002/07/owl#") || uri.StartsWith("http://www.w3.org/2001/XMLSchema#"));
        }

        public string GetOntologyID()
        {
            return defaultNs.TrimEnd('#');
        }

        /// <summary>OWL-RL+ takes statements without disjunction on the superconcept side.</summary>
        public bool StatementIsValidInRLPlus(Statement stmt)
        {
            var s = stmt as Subsumption;
            return s == null || !(s.D is ConceptOr);
        }

        /// <summary>The paragraph as the reasoner takes it (its modal statements apart).</summary>
        public static Paragraph SimplifyDL(Paragraph par)
        {
            return new Paragraph(null) { Statements = par.Statements.Where(s => !(s is Subsumption) || ((Subsumption)s).modality == Statement.Modality.IS).ToList() };
        }
    }
}

namespace Lordario.Executing.HermiTClient
{
    /// <summary>
    /// The OWL 2 profile checks (the OWL API's, which can't be had here), over the DL statements of
    /// an ontology: OWL RL takes no existential restriction or union on the superclass side and no
    /// universal restriction on the subclass side; OWL EL takes no universal restriction, union or
    /// negation. Item1 is the violation ("" when none), Item2 the profile checked.
    /// </summary>
    public static class ProfileChecker
    {
        static bool Has<T>(Node n) where T : Node
        {
            if (n == null) return false;
            if (n is T) return true;
            if (n is ConceptAnd) return ((ConceptAnd)n).Exprs.Any(Has<T>);
            if (n is ConceptOr) return ((ConceptOr)n).Exprs.Any(Has<T>);
            if (n is ConceptNot) return Has<T>(((ConceptNot)n).C);
            if (n is SomeRestriction) return Has<T>(((SomeRestriction)n).C);
            if (n is OnlyRestriction) return Has<T>(((OnlyRestriction)n).C);
            return false;
        }

        public static Tuple<string, string> validateRl(Paragraph ontology)
        {
            foreach (var s in ontology.Statements.OfType<Subsumption>())
            {
                if (Has<SomeRestriction>(s.D)) return Tuple.Create("An existential restriction as a superclass is not in OWL RL.", "rl");
                if (Has<ConceptOr>(s.D)) return Tuple.Create("A union as a superclass is not in OWL RL.", "rl");
                if (Has<OnlyRestriction>(s.C)) return Tuple.Create("A universal restriction as a subclass is not in OWL RL.", "rl");
            }
            return Tuple.Create("", "rl");
        }

        public static Tuple<string, string> validateEl(Paragraph ontology)
        {
            foreach (var s in ontology.Statements.OfType<Subsumption>())
            {
                if (Has<OnlyRestriction>(s.C) || Has<OnlyRestriction>(s.D)) return Tuple.Create("A universal restriction is not in OWL EL.", "el");
                if (Has<ConceptOr>(s.C) || Has<ConceptOr>(s.D)) return Tuple.Create("A union is not in OWL EL.", "el");
                if (Has<ConceptNot>(s.C) || Has<ConceptNot>(s.D)) return Tuple.Create("A negation is not in OWL EL.", "el");
            }
            return Tuple.Create("", "el");
        }
    }
}
