// Stand-in for the Lordario reasoner's SPARQL endpoint (part of the Lordario.ARS stand-in, see
// Reasoner.cs): ASK and SELECT queries made of basic graph patterns (triples of IRIs, prefixed
// names, 'a', variables and quoted literals, joined by '.'), with DISTINCT and LIMIT/OFFSET,
// answered over a list of triples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lordario.ARS
{
    public class SparqlQuery
    {
        public bool IsAsk;
        public List<string> Variables = new List<string>();
        List<string[]> patterns = new List<string[]>();
        int limit = -1, offset;

        static readonly Regex prefixRg = new Regex(@"PREFIX\s+([A-Za-z0-9_-]*):\s*<([^>]*)>", RegexOptions.IgnoreCase);
        static readonly Regex termRg = new Regex(@"<[^>]*>|'[^']*'|""[^""]*""|[^\s{}]+");

        public SparqlQuery(string query)
        {
            // rdf, rdfs and owl work here without a PREFIX declaration, whereas standard SPARQL
            // rejects an undeclared prefix. A PREFIX line in the query overrides them.
            var prefixes = new Dictionary<string, string>
            {
                { "rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#" },
                { "rdfs", "http://www.w3.org/2000/01/rdf-schema#" },
                { "owl", "http://www.w3.org/2002/07/owl#" },
            };
            foreach (Match m in prefixRg.Matches(query)) prefixes[m.Groups[1].Value] = m.Groups[2].Value;
            var body = prefixRg.Replace(query, "").Trim();
            int open = body.IndexOf('{'), close = body.LastIndexOf('}');
            if (open < 0 || close < open) throw new FormatException("The query has no WHERE { ... } part.");
            var head = body.Substring(0, open).Trim();
            var tail = body.Substring(close + 1);
            IsAsk = head.StartsWith("ASK", StringComparison.OrdinalIgnoreCase);
            if (!IsAsk)
            {
                if (!head.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase)) throw new FormatException("Only ASK and SELECT queries are answered.");
                Variables = Regex.Matches(head, @"\?(\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            }
            var lm = Regex.Match(tail, @"LIMIT\s+(\d+)", RegexOptions.IgnoreCase);
            if (lm.Success) limit = int.Parse(lm.Groups[1].Value);
            var om = Regex.Match(tail, @"OFFSET\s+(\d+)", RegexOptions.IgnoreCase);
            if (om.Success) offset = int.Parse(om.Groups[1].Value);

            var terms = termRg.Matches(body.Substring(open + 1, close - open - 1)).Cast<Match>().Select(m => m.Value).ToList();
            var cur = new List<string>();
            foreach (var t in terms)
            {
                var term = t;
                bool end = false;
                if (term == ".") { end = true; term = null; }
                else if (term.EndsWith(".") && !term.StartsWith("<") && !term.StartsWith("'") && !term.StartsWith("\"")) { end = true; term = term.Substring(0, term.Length - 1); }
                if (!string.IsNullOrEmpty(term)) cur.Add(Resolve(term, prefixes));
                if (end || cur.Count == 3)
                {
                    if (cur.Count == 3) patterns.Add(cur.ToArray());
                    else if (cur.Count != 0) throw new FormatException("A triple pattern needs three terms.");
                    cur = new List<string>();
                }
            }
            if (cur.Count != 0) throw new FormatException("A triple pattern needs three terms.");
            if (!IsAsk && Variables.Count == 0)
                Variables = patterns.SelectMany(p => p).Where(x => x.StartsWith("?")).Select(x => x.Substring(1)).Distinct().ToList();
        }

        static string Resolve(string term, Dictionary<string, string> prefixes)
        {
            if (term.StartsWith("?")) return term;
            if (term == "a") return Reasoner.RdfType;
            if (term.StartsWith("<")) return term.Substring(1, term.Length - 2);
            // The quotes are stripped, so a literal becomes the same bare string as an IRI with
            // that text and matches it. In SPARQL, literals and IRIs are distinct terms.
            if (term.StartsWith("'") || term.StartsWith("\"")) return term.Substring(1, term.Length - 2);
            int i = term.IndexOf(':');
            string ns;
            if (i < 0 || !prefixes.TryGetValue(term.Substring(0, i), out ns)) throw new FormatException("Unknown prefix in " + term + ".");
            return ns + term.Substring(i + 1);
        }

        /// <summary>The bindings of the variables that make every pattern a triple of the data.</summary>
        public IEnumerable<Dictionary<string, string>> Solutions(IEnumerable<string[]> triples)
        {
            var data = triples.ToList();
            IEnumerable<Dictionary<string, string>> sols = new[] { new Dictionary<string, string>() };
            foreach (var p in patterns)
            {
                var pat = p;
                sols = sols.SelectMany(b => data.Select(t => Match(pat, t, b)).Where(x => x != null)).ToList();
            }
            // Duplicate rows are always dropped here, with or without DISTINCT, and OFFSET and
            // LIMIT then count only the remaining rows. In standard SPARQL, a SELECT without
            // DISTINCT keeps duplicates.
            var res = sols.Select(b => Variables.ToDictionary(v => v, v => b.ContainsKey(v) ? b[v] : null))
                .GroupBy(b => string.Join("\u0001", Variables.Select(v => b[v]))).Select(g => g.First()).Skip(offset);
            return limit >= 0 ? res.Take(limit).ToList() : res.ToList();
        }

        static Dictionary<string, string> Match(string[] pat, string[] t, Dictionary<string, string> b)
        {
            var r = new Dictionary<string, string>(b);
            for (int k = 0; k < 3; k++)
            {
                if (pat[k].StartsWith("?"))
                {
                    var v = pat[k].Substring(1);
                    string bound;
                    if (r.TryGetValue(v, out bound)) { if (bound != t[k]) return null; }
                    else r[v] = t[k];
                }
                else if (pat[k] != t[k]) return null;
            }
            return r;
        }

        public bool Ask(IEnumerable<string[]> triples)
        {
            return Solutions(triples).Any();
        }
    }
}
