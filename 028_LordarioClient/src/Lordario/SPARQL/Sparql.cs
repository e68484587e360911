/*
 * Builds SPARQL SELECT queries as text. Transform builds one from a DL concept, and
 * GenerateSPARQLQueriesForLordarioRules builds one from the body of an ExeStatement. Both rely on
 * SparqlWriter, whose setOWLDataFactory supplies the default namespace, an optional prefix source
 * and an optional name-rewriting function that Name and Prologue read. Concepts become triple
 * patterns over one variable, with a fresh variable for each existential. Each query is a
 * prologue, SELECT DISTINCT, the patterns, then an optional LIMIT and OFFSET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lordario.CNL.DL;

namespace Lordario.SPARQL
{
    /// <summary>Writes SPARQL patterns for DL concepts and rule bodies; names go under the ":" prefix.</summary>
    public abstract class SparqlWriter
    {
        protected string defaultNs;
        protected Func<Dictionary<string, string>> prefixes;
        protected Func<string, string> lex;
        /// <summary>
        /// The counter is never reset, so variable numbers keep rising across queries built by the
        /// same object.
        /// </summary>
        int freshVar;

        public void setOWLDataFactory(string defaultNs, Func<Dictionary<string, string>> prefixes, Func<string, string> lex)
        {
            this.defaultNs = defaultNs;
            this.prefixes = prefixes;
            this.lex = lex;
        }

        protected string Name(string dl)
        {
            var n = lex == null ? dl : lex(dl);
            var pfx = new DlName { id = n }.Split().term;
            if (pfx == null) return ":" + n;
            var local = n.Substring(0, n.IndexOf('['));
            return pfx.StartsWith("<") ? "<" + pfx.Substring(1, pfx.Length - 2) + local + ">" : pfx + ":" + local;
        }

        /// <summary>
        /// Numbering starts at ?x1, so a fresh variable never equals the ?x0 that Transform uses
        /// for its result.
        /// </summary>
        protected string Fresh() { return "?x" + (++freshVar); }

        /// <summary>The triple patterns that hold for the variable v being an instance of c.</summary>
        protected void Concept(StringBuilder sb, string v, Node c)
        {
            // Patterns are added for the variable v. For cat ⊓ ∃likes.mouse on ?x0, the output is
            // "?x0 rdf:type :cat", "?x0 :likes ?x1" and "?x1 rdf:type :mouse". An inverse role
            // swaps the two ends of its triple.
            if (c is Atomic) sb.AppendLine(v + " rdf:type " + Name((c as Atomic).id) + " .");
            else if (c is Top) sb.AppendLine(v + " rdf:type owl:Thing .");
            else if (c is ConceptAnd) foreach (var e in (c as ConceptAnd).Exprs) Concept(sb, v, e);
            else if (c is SomeRestriction)
            {
                var s = c as SomeRestriction;
                var y = Fresh();
                sb.AppendLine(s.R is RoleInversion ? y + " " + Name(((s.R as RoleInversion).R as Atomic).id) + " " + v + " ." : v + " " + Name((s.R as Atomic).id) + " " + y + " .");
                Concept(sb, y, s.C);
            }
            else if (c is InstanceSet && (c as InstanceSet).Instances.Count == 1)
                sb.AppendLine("FILTER(" + v + " = " + Name(((c as InstanceSet).Instances[0] as NamedInstance).name) + ")");
            else throw new NotSupportedException("The concept " + c.GetType().Name + " has no SPARQL pattern here.");
        }

        protected string Prologue()
        {
            var sb = new StringBuilder();
            sb.AppendLine("PREFIX rdf: <http://www.w3.org/1999/02/22-rdf-syntax-ns#>");
            sb.AppendLine("PREFIX owl: <http://www.w3.org/2002/07/owl#>");
            // The default namespace is bound to the empty prefix ":", and this is why supplied
            // prefixes with an empty key are skipped below.
            sb.AppendLine("PREFIX : <" + defaultNs + ">");
            if (prefixes != null)
                foreach (var p in prefixes())
                    if (p.Key != "") sb.AppendLine("PREFIX " + p.Key + ": <" + p.Value + ">");
            return sb.ToString();
        }

        protected static string Page(int offset, int pageSize)
        {
            // Page(20, 10) gives " LIMIT 10 OFFSET 20". A size or offset of zero or less leaves
            // its clause out.
            return (pageSize > 0 ? " LIMIT " + pageSize : "") + (offset > 0 ? " OFFSET " + offset : "");
        }
    }

    /// <summary>The query for the instances of a concept.</summary>
    public class Transform : SparqlWriter
    {
        /// <summary>The standard prefixes a query written for the editor's reasoner starts with.</summary>
        public const string PREAMBLE = "PREFIX rdf: <http://www.w3.org/1999/02/22-rdf-syntax-ns#>\nPREFIX rdfs: <http://www.w3.org/2000/01/rdf-schema#>\nPREFIX owl: <http://www.w3.org/2002/07/owl#>\nPREFIX xsd: <http://www.w3.org/2001/XMLSchema#>\n";

        public string ConvertToGetInstancesOf(Node concept, List<string> generatedProperties, List<string> propertiesWithInverses, out Dictionary<string, string> prefixes, out Dictionary<string, string> invPrefixes, out string variable, int offset, int pageSize)
        {
            // Both out parameters receive the same dictionary object, or a new empty one when no
            // prefix source is set.
            prefixes = invPrefixes = this.prefixes == null ? new Dictionary<string, string>() : this.prefixes();
            variable = "?x0";
            var body = new StringBuilder();
            Concept(body, variable, concept);
            return Prologue() + "SELECT DISTINCT " + variable + " WHERE {\n" + body + "}" + Page(offset, pageSize);
        }
    }

    /// <summary>The query for what fits the body of a rule (SWRL atoms).</summary>
    public class GenerateSPARQLQueriesForLordarioRules : SparqlWriter
    {
        /// <summary>Set: the query selects every variable of the body; else those of the statement's arguments.</summary>
        public bool plainmode;

        string Obj(Node o)
        {
            // Variables become "?name", and instance values become prefixed names through Name.
            if (o is SwrlIVar) return "?" + (o as SwrlIVar).VAR;
            if (o is SwrlIVal) return Name((o as SwrlIVal).I);
            if (o is SwrlDVar) return "?" + (o as SwrlDVar).VAR;
            throw new NotSupportedException("The argument " + o.GetType().Name + " has no SPARQL form here.");
        }

        public string Generate(Paragraph para, int offset, int pageSize)
        {
            // Only the first ExeStatement is read. First throws when the paragraph has none.
            var exe = para.Statements.OfType<ExeStatement>().First();
            var body = new StringBuilder();
            var vars = new List<string>();
            foreach (var item in exe.slp.list)
            {
                if (item is SwrlInstance)
                {
                    var o = Obj((item as SwrlInstance).I);
                    Concept(body, o, (item as SwrlInstance).C);
                    // Only variables are collected for SELECT, not instance names.
                    if (o.StartsWith("?")) vars.Add(o);
                }
                else if (item is SwrlRole)
                {
                    var r = item as SwrlRole;
                    body.AppendLine(Obj(r.I) + " " + Name(r.R) + " " + Obj(r.J) + " .");
                    vars.AddRange(new[] { Obj(r.I), Obj(r.J) }.Where(v => v.StartsWith("?")));
                }
                else if (item is SwrlDataProperty)
                {
                    var d = item as SwrlDataProperty;
                    body.AppendLine(Obj(d.IO) + " " + Name(d.R) + " " + Obj(d.DO) + " .");
                    vars.AddRange(new[] { Obj(d.IO), Obj(d.DO) }.Where(v => v.StartsWith("?")));
                }
                else throw new NotSupportedException("The atom " + item.GetType().Name + " has no SPARQL pattern here.");
            }
            // Unless plainmode is set, non-empty statement arguments replace the variables
            // collected from the body.
            if (!plainmode && exe.args != null && exe.args.list.Count > 0)
                vars = exe.args.list.Select(Obj).ToList();
            // Distinct removes variables that several atoms share, keeping the order in which they
            // first appeared.
            return Prologue() + "SELECT DISTINCT " + string.Join(" ", vars.Distinct()) + " WHERE {\n" + body + "}" + Page(offset, pageSize);
        }
    }
}
