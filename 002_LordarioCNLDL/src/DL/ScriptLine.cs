using System.Collections.Generic;
using System.Linq;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// BOT: symbols outside a signature are read as empty (⊥); TOP: as everything (⊤).
    /// </summary>
    public enum LocalityKind { BOT, TOP }

    public static class DLToys
    {
        public static readonly LocalityKind[] LocalityKinds = { LocalityKind.BOT, LocalityKind.TOP };
    }

    /// <summary>
    /// One line of a DL script: a statement in DL text, or an annotation line. Symbols carry their
    /// kind: "C:" concepts, "R:" roles, "D:" data roles, "I:" instances (e.g. "I:_Tom").
    /// </summary>
    public class ScriptLine
    {
        /// <summary>
        /// One row of a statement's locality index: the statement belongs to a module once, for each
        /// of its num_loci loci, some symbol of that locus is in the module's signature.
        /// </summary>
        public class LociNode
        {
            public string symbol;
            public string loci;
            public string expression;
            public int num_loci;
        }

        /// <summary>The symbol under which statements that every module needs are kept.</summary>
        public const string Universal = "∀";

        readonly string line;
        readonly Statement statement;

        public ScriptLine(string line)
        {
            this.line = line.Trim();
            if (!IsAnnotation())
                statement = new CNLTools("en").GetDLAst(this.line, true).Statements.Single();
        }

        public Statement GetStatement()
        {
            return statement;
        }

        public bool IsAnnotation()
        {
            return CNLTools.CacheLine.CheckIfAnnotation(line);
        }

        /// <summary>The statement as Serializer writes it; an annotation line as given.</summary>
        public string Logic()
        {
            if (statement == null) return line;
            var p = new Paragraph(null);
            p.Statements.Add(statement);
            return new Serializer().Serialize(p, false);
        }

        /// <summary>
        /// The kind code the client (028) reads statements by: "C" a constraint (a modal
        /// statement), "SC" a concept statement, "SI" an instance statement, "RU" a rule, "AR" an
        /// executed rule.
        /// </summary>
        public string GetKind()
        {
            if (statement == null) return "Annotation";
            if (statement.modality != Statement.Modality.IS) return "C";
            if (statement is InstanceOf || statement is RelatedInstances || statement is InstanceValue || statement is SameInstances) return "SI";
            if (statement is SwrlStatement) return "RU";
            if (statement is ExeStatement) return "AR";
            return "SC";
        }

        public IEnumerable<string> GetSignature()
        {
            if (statement == null) return new List<string>();
            var v = new SignatureVisitor();
            statement.accept(v);
            return v.Symbols;
        }

        public List<ScriptLine.LociNode> GetLoci(LocalityKind kind)
        {
            var ret = new List<LociNode>();
            if (statement == null) return ret;
            var clauses = kind == LocalityKind.BOT ? BotStatement(statement) : TopStatement(statement);
            // null: the statement is local for any signature and joins no module
            if (clauses == null) return ret;
            var expression = Logic();
            if (clauses.Count == 0)
            {
                ret.Add(new LociNode { symbol = Universal, loci = "0", expression = expression, num_loci = 1 });
                return ret;
            }
            for (int i = 0; i < clauses.Count; i++)
                foreach (var s in clauses[i])
                    ret.Add(new LociNode { symbol = s, loci = i.ToString(), expression = expression, num_loci = clauses.Count });
            return ret;
        }

        #region locality

        // A condition on the signature, as clauses that must each share a symbol with it: null is
        // never met, an empty list always.
        static List<HashSet<string>> Always() { return new List<HashSet<string>>(); }

        static List<HashSet<string>> Sym(string s) { return new List<HashSet<string>> { new HashSet<string> { s } }; }

        static List<HashSet<string>> And(List<HashSet<string>> a, List<HashSet<string>> b)
        {
            if (a == null || b == null) return null;
            return a.Concat(b).ToList();
        }

        static List<HashSet<string>> Or(List<HashSet<string>> a, List<HashSet<string>> b)
        {
            if (a == null) return b;
            if (b == null) return a;
            if (a.Count == 0 || b.Count == 0) return Always();
            return a.SelectMany(x => b.Select(y => new HashSet<string>(x.Union(y)))).ToList();
        }

        static string RoleSym(Node r, string pfx)
        {
            while (r is RoleInversion) r = (r as RoleInversion).R;
            return r is Atomic ? pfx + (r as Atomic).id : null;
        }

        /// <summary>When the concept is not empty, symbols outside the signature being empty.</summary>
        static List<HashSet<string>> NotEmpty(Node c)
        {
            if (c is Atomic) return Sym("C:" + (c as Atomic).id);
            if (c is Bottom) return null;
            if (c is ConceptAnd) return (c as ConceptAnd).Exprs.Select(NotEmpty).Aggregate(Always(), And);
            if (c is ConceptOr) return (c as ConceptOr).Exprs.Select(NotEmpty).Aggregate((List<HashSet<string>>)null, Or);
            if (c is SomeRestriction)
            {
                var r = RoleSym((c as SomeRestriction).R, "R:");
                return And(r == null ? Always() : Sym(r), NotEmpty((c as SomeRestriction).C));
            }
            if (c is SomeValueRestriction)
            {
                var r = RoleSym((c as SomeValueRestriction).R, "D:");
                return r == null ? Always() : Sym(r);
            }
            // ⊤, ¬C, ∀R.C and nominals are taken as never empty
            return Always();
        }

        /// <summary>When the concept is not everything, symbols outside the signature being everything.</summary>
        static List<HashSet<string>> NotAll(Node c)
        {
            if (c is Atomic) return Sym("C:" + (c as Atomic).id);
            if (c is Top) return null;
            if (c is ConceptAnd) return (c as ConceptAnd).Exprs.Select(NotAll).Aggregate((List<HashSet<string>>)null, Or);
            if (c is ConceptOr) return (c as ConceptOr).Exprs.Select(NotAll).Aggregate(Always(), And);
            if (c is SomeRestriction)
            {
                var r = RoleSym((c as SomeRestriction).R, "R:");
                return Or(r == null ? Always() : Sym(r), NotAll((c as SomeRestriction).C));
            }
            if (c is OnlyRestriction) return NotAll((c as OnlyRestriction).C);
            if (c is SomeValueRestriction)
            {
                var r = RoleSym((c as SomeValueRestriction).R, "D:");
                return r == null ? Always() : Sym(r);
            }
            // ⊥, ¬C and nominals are taken as never everything
            return Always();
        }

        /// <summary>
        /// Assertions join the modules of their instances; other statements without a rule of their
        /// own join any module sharing a symbol with them.
        /// </summary>
        List<HashSet<string>> Other(Statement s)
        {
            var sig = new HashSet<string>(GetSignature());
            if (s is InstanceOf || s is RelatedInstances || s is InstanceValue || s is SameInstances)
                sig.RemoveWhere(x => !x.StartsWith("I:"));
            return sig.Count == 0 ? Always() : new List<HashSet<string>> { sig };
        }

        List<HashSet<string>> BotStatement(Statement s)
        {
            if (s is Subsumption) return NotEmpty((s as Subsumption).C);
            if (s is Equivalence) return (s as Equivalence).Equivalents.Select(NotEmpty).Aggregate((List<HashSet<string>>)null, Or);
            if (s is Disjoint)
            {
                // not local once two of the concepts can be non-empty
                var d = (s as Disjoint).Disjoints;
                List<HashSet<string>> ret = null;
                for (int i = 0; i < d.Count; i++)
                    for (int j = i + 1; j < d.Count; j++)
                        ret = Or(ret, And(NotEmpty(d[i]), NotEmpty(d[j])));
                return ret;
            }
            return Other(s);
        }

        List<HashSet<string>> TopStatement(Statement s)
        {
            if (s is Subsumption) return NotAll((s as Subsumption).D);
            if (s is Equivalence) return (s as Equivalence).Equivalents.Select(NotAll).Aggregate((List<HashSet<string>>)null, Or);
            if (s is Disjoint) return Always();
            return Other(s);
        }

        #endregion

        /// <summary>Collects the symbols of a statement, each once, in the order met.</summary>
        class SignatureVisitor : GenericVisitor
        {
            public readonly List<string> Symbols = new List<string>();

            void Add(string s)
            {
                if (s != null && !Symbols.Contains(s)) Symbols.Add(s);
            }

            public override object Visit(Atomic e) { Add("C:" + e.id); return e; }
            public override object Visit(NamedInstance e) { Add("I:" + e.name); return e; }
            public override object Visit(SomeRestriction e) { Add(RoleSym(e.R, "R:")); VisitOne(e.C); return e; }
            public override object Visit(OnlyRestriction e) { Add(RoleSym(e.R, "R:")); VisitOne(e.C); return e; }
            public override object Visit(SomeValueRestriction e) { Add(RoleSym(e.R, "D:")); VisitOne(e.B); return e; }
            public override object Visit(RelatedInstances e) { Add(RoleSym(e.R, "R:")); VisitOne(e.I); VisitOne(e.J); return e; }
            public override object Visit(InstanceValue e) { Add(RoleSym(e.R, "D:")); VisitOne(e.I); return e; }

            public override object Visit(HasKey e)
            {
                VisitOne(e.C);
                foreach (var r in e.Roles) Add(RoleSym(r, "R:"));
                return e;
            }
        }
    }
}
