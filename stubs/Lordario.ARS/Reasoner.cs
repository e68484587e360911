// Stand-in for the Lordario reasoner (Lordario.ARS), which can't be had here: a plain in-memory
// reasoner over the stored DL statements of a database. It computes the subsumption closure of
// the named concepts (told subsumptions and equivalences), the types of each instance along that
// closure (instances merged by sameness share them), the related instances, the instances of a
// concept expression (names, ⊤, ⊓, ∃R.C, {a}) and its named super- and subconcepts (by the told
// subsumptions and ∃R.C restrictions of the names), and answers basic SPARQL graph patterns (ASK and
// SELECT) over the triples that follow. Modal statements are constraints, not knowledge: they are
// kept apart. It builds on the library's own DL classes, so Lordario.csproj compiles these files
// by path (see README, stand-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.CNL.DL;

namespace Lordario.ARS
{
    public class Reasoner
    {
        readonly Dictionary<string, HashSet<string>> toldSupers = new Dictionary<string, HashSet<string>>();
        readonly Dictionary<string, HashSet<Node>> toldSomes = new Dictionary<string, HashSet<Node>>();
        readonly Dictionary<string, HashSet<string>> toldTypes = new Dictionary<string, HashSet<string>>();
        readonly HashSet<Tuple<string, string, string>> related = new HashSet<Tuple<string, string, string>>();
        readonly Dictionary<string, string> sameRoot = new Dictionary<string, string>();
        readonly Dictionary<string, HashSet<string>> supersCache = new Dictionary<string, HashSet<string>>();

        public readonly HashSet<string> Concepts = new HashSet<string>();
        public readonly HashSet<string> Instances = new HashSet<string>();
        public readonly HashSet<string> Roles = new HashSet<string>();
        /// <summary>The modal statements (constraints), as given.</summary>
        public readonly List<Statement> Constraints = new List<Statement>();

        static void Add<T>(Dictionary<string, HashSet<T>> d, string k, T v)
        {
            HashSet<T> s;
            if (!d.TryGetValue(k, out s)) d[k] = s = new HashSet<T>();
            s.Add(v);
        }

        public Reasoner(IEnumerable<Statement> statements)
        {
            foreach (var s in statements)
            {
                new NameCollector(this).Visit(new Paragraph(null) { Statements = { s } });
                if (s.modality != Statement.Modality.IS) { Constraints.Add(s); continue; }
                if (s is Subsumption)
                {
                    var sub = s as Subsumption;
                    if (sub.C is Atomic)
                        foreach (var e in sub.D is ConceptAnd ? (sub.D as ConceptAnd).Exprs : new List<Node> { sub.D })
                            if (e is Atomic) Add(toldSupers, Id(sub.C), Id(e));
                            else if (e is SomeRestriction) Add(toldSomes, Id(sub.C), e);
                }
                else if (s is Equivalence)
                {
                    var eq = (s as Equivalence).Equivalents.OfType<Atomic>().Select(a => a.id).ToList();
                    foreach (var a in eq) foreach (var b in eq) if (a != b) Add(toldSupers, a, b);
                }
                else if (s is InstanceOf && (s as InstanceOf).C is Atomic && (s as InstanceOf).I is NamedInstance)
                    Add(toldTypes, ((s as InstanceOf).I as NamedInstance).name, Id((s as InstanceOf).C));
                else if (s is RelatedInstances && (s as RelatedInstances).R is Atomic)
                {
                    var ri = s as RelatedInstances;
                    related.Add(Tuple.Create((ri.I as NamedInstance).name, Id(ri.R), (ri.J as NamedInstance).name));
                }
                else if (s is SameInstances)
                {
                    var names = (s as SameInstances).Instances.List.OfType<NamedInstance>().Select(i => Root(i.name)).ToList();
                    foreach (var n in names.Skip(1)) if (n != names[0]) sameRoot[n] = names[0];
                }
            }
        }

        static string Id(Node n) { return (n as Atomic).id; }

        class NameCollector : GenericVisitor
        {
            Reasoner r;
            public NameCollector(Reasoner r) { this.r = r; }
            public override object Visit(Atomic e) { r.Concepts.Add(e.id); return e; }
            public override object Visit(NamedInstance e) { r.Instances.Add(e.name); return e; }
            public override object Visit(SomeRestriction e) { Role(e.R); VisitOne(e.C); return e; }
            public override object Visit(OnlyRestriction e) { Role(e.R); VisitOne(e.C); return e; }
            public override object Visit(RelatedInstances e) { Role(e.R); VisitOne(e.I); VisitOne(e.J); return e; }
            void Role(Node n) { while (n is RoleInversion) n = (n as RoleInversion).R; if (n is Atomic) r.Roles.Add((n as Atomic).id); }
        }

        string Root(string i)
        {
            string p;
            while (sameRoot.TryGetValue(i, out p)) i = p;
            return i;
        }

        /// <summary>The instances the same as i (i included).</summary>
        public IEnumerable<string> SameAs(string i)
        {
            var r = Root(i);
            return Instances.Where(x => Root(x) == r);
        }

        /// <summary>All the named superconcepts of c (c itself not).</summary>
        public HashSet<string> Supers(string c)
        {
            HashSet<string> res;
            if (supersCache.TryGetValue(c, out res)) return res;
            res = new HashSet<string>();
            var todo = new Stack<string>(new[] { c });
            while (todo.Count > 0)
            {
                HashSet<string> t;
                if (toldSupers.TryGetValue(todo.Pop(), out t))
                    foreach (var d in t) if (res.Add(d)) todo.Push(d);
            }
            res.Remove(c);
            return supersCache[c] = res;
        }

        /// <summary>The most specific of the names: those no other of them lies under (equivalents kept).</summary>
        IEnumerable<string> MostSpecific(ICollection<string> names)
        {
            return names.Where(d => !names.Any(e => e != d && Supers(e).Contains(d) && !Supers(d).Contains(e)));
        }

        IEnumerable<string> MostGeneral(ICollection<string> names)
        {
            return names.Where(d => !names.Any(e => e != d && Supers(d).Contains(e) && !Supers(e).Contains(d)));
        }

        static Node Named(string c) { return new Atomic(null, c); }

        static string RoleId(Node r) { return r is RoleInversion ? "-" + Id((r as RoleInversion).R) : Id(r); }

        /// <summary>Whether the concept expression c lies under d: by the told subsumptions and ∃R.C
        /// restrictions of the names, ⊓ and ⊔ by their parts, {a} by its instances.</summary>
        public bool Under(Node c, Node d)
        {
            if (d is Top || c is Bottom) return true;
            if (d is ConceptAnd) return (d as ConceptAnd).Exprs.All(e => Under(c, e));
            if (c is ConceptOr) return (c as ConceptOr).Exprs.All(e => Under(e, d));
            if (c is ConceptAnd && (c as ConceptAnd).Exprs.Any(e => Under(e, d))) return true;
            if (d is ConceptOr && (d as ConceptOr).Exprs.Any(e => Under(c, e))) return true;
            if (c is InstanceSet) return (c as InstanceSet).Instances.OfType<NamedInstance>().All(i => InstancesOf(d).Contains(i.name));
            if (c is Atomic)
            {
                var names = new[] { Id(c) }.Concat(Supers(Id(c)));
                HashSet<Node> somes;
                return d is Atomic ? names.Contains(Id(d)) : names.Any(n => toldSomes.TryGetValue(n, out somes) && somes.Any(s => Under(s, d)));
            }
            var cs = c as SomeRestriction;
            var ds = d as SomeRestriction;
            return cs != null && ds != null && RoleId(cs.R) == RoleId(ds.R) && Under(cs.C, ds.C);
        }

        /// <summary>The superconcepts of c; direct: the most specific of those not equivalent to c.</summary>
        public IEnumerable<string> SuperConcepts(Node c, bool direct)
        {
            var all = Concepts.Where(d => !(c is Atomic && Id(c) == d) && Under(c, Named(d))).ToList();
            if (direct)
                all = MostSpecific(all.Where(d => !Under(Named(d), c)).ToList()).ToList();
            return all.OrderBy(x => x).ToList();
        }

        public IEnumerable<string> SuperConcepts(string c, bool direct) { return SuperConcepts(Named(c), direct); }

        public IEnumerable<string> SubConcepts(Node c, bool direct)
        {
            var all = Concepts.Where(x => !(c is Atomic && Id(c) == x) && Under(Named(x), c)).ToList();
            if (direct)
                all = MostGeneral(all.Where(x => !Under(c, Named(x))).ToList()).ToList();
            return all.OrderBy(x => x).ToList();
        }

        public IEnumerable<string> SubConcepts(string c, bool direct) { return SubConcepts(Named(c), direct); }

        /// <summary>The named types of an instance: its told types, those of the same instances, and their superconcepts.</summary>
        public HashSet<string> Types(string i)
        {
            var res = new HashSet<string>();
            foreach (var s in SameAs(i))
            {
                HashSet<string> t;
                if (toldTypes.TryGetValue(s, out t))
                    foreach (var c in t) { res.Add(c); res.UnionWith(Supers(c)); }
            }
            return res;
        }

        public IEnumerable<string> DirectTypes(string i)
        {
            return MostSpecific(Types(i).ToList()).OrderBy(x => x).ToList();
        }

        /// <summary>The (role, instance) pairs an instance is related by, the same instances' included.</summary>
        public IEnumerable<Tuple<string, string>> Related(string i)
        {
            var same = new HashSet<string>(SameAs(i));
            return related.Where(r => same.Contains(r.Item1)).Select(r => Tuple.Create(r.Item2, r.Item3)).Distinct().ToList();
        }

        /// <summary>The instances of a concept expression; direct: those whose most specific types name it.</summary>
        public IEnumerable<string> InstancesOf(Node c, bool direct = false)
        {
            IEnumerable<string> res;
            if (c is Top) res = Instances;
            else if (c is Bottom) res = new string[0];
            else if (c is Atomic) res = Instances.Where(i => direct ? DirectTypes(i).Contains(Id(c)) : Types(i).Contains(Id(c)));
            else if (c is ConceptAnd) res = (c as ConceptAnd).Exprs.Select(e => InstancesOf(e)).Aggregate((a, b) => a.Intersect(b).ToList());
            else if (c is ConceptOr) res = (c as ConceptOr).Exprs.SelectMany(e => InstancesOf(e)).Distinct();
            else if (c is InstanceSet) res = (c as InstanceSet).Instances.OfType<NamedInstance>().SelectMany(i => SameAs(i.name));
            else if (c is SomeRestriction)
            {
                var some = c as SomeRestriction;
                bool inverse = some.R is RoleInversion;
                var r = Id(inverse ? (some.R as RoleInversion).R : some.R);
                var fillers = new HashSet<string>(InstancesOf(some.C));
                res = Instances.Where(i => related.Any(t => t.Item2 == r && (inverse ? SameAs(i).Contains(t.Item3) && fillers.Contains(t.Item1) : SameAs(i).Contains(t.Item1) && fillers.Contains(t.Item3))));
            }
            else throw new NotSupportedException("The reasoner does not answer for " + c.GetType().Name + ".");
            return res.Distinct().OrderBy(x => x).ToList();
        }

        public const string RdfType = "http://www.w3.org/1999/02/22-rdf-syntax-ns#type";
        public const string SubClassOf = "http://www.w3.org/2000/01/rdf-schema#subClassOf";
        public const string SameAsIri = "http://www.w3.org/2002/07/owl#sameAs";

        /// <summary>The triples that follow from the knowledge, names turned into IRIs by iri.</summary>
        public IEnumerable<string[]> Triples(Func<string, string> iri)
        {
            foreach (var i in Instances)
            {
                foreach (var c in Types(i)) yield return new[] { iri(i), RdfType, iri(c) };
                foreach (var r in Related(i)) yield return new[] { iri(i), iri(r.Item1), iri(r.Item2) };
                foreach (var s in SameAs(i)) if (s != i) yield return new[] { iri(i), SameAsIri, iri(s) };
            }
            foreach (var c in Concepts)
                foreach (var d in Supers(c)) yield return new[] { iri(c), SubClassOf, iri(d) };
        }
    }
}
