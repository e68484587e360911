// Stand-in for the Strix LTL synthesis tool, which 021 runs on a remote machine (IPMachine, with
// the RSA key of PublicKeyRSAPath): nothing is contacted. It answers the first line Strix writes,
// REALIZABLE or UNREALIZABLE, by a plain rule over the specification (requirements joined by
// "&&" outside brackets, each "[G] antecedent -> consequent" of literals, the antecedent a
// disjunction "||" of conjunctions): it is unrealizable when a requirement sets an input variable,
// or when two requirements whose antecedents can hold together (a disjunct of each without
// opposite literals) set one output variable to opposite values. A specification naming a
// variable that is not declared gets an empty answer (a syntax error).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Strix
{
    public static class StrixClient
    {
        public const string Realizable = "REALIZABLE";
        public const string Unrealizable = "UNREALIZABLE";

        public static string Run(string machine, string publicKeyPath, string specification, string inputVariables, string outputVariables)
        {
            HashSet<string> inputs = Names(inputVariables);
            HashSet<string> outputs = Names(outputVariables);
            var requirements = new List<Tuple<List<HashSet<string>>, HashSet<string>>>();
            foreach (string requirement in TopLevelParts(specification ?? string.Empty).Where(r => r.Trim().Length > 0))
            {
                string[] sides = requirement.Split(new[] { "->" }, StringSplitOptions.None);
                List<HashSet<string>> antecedent = (sides.Length > 1 ? sides[0] : string.Empty).Split(new[] { "||" }, StringSplitOptions.None).Select(Literals).ToList();
                HashSet<string> consequent = Literals(sides[sides.Length - 1]);
                if (antecedent.SelectMany(d => d).Concat(consequent).Any(l => !inputs.Contains(l.TrimStart('!')) && !outputs.Contains(l.TrimStart('!'))))
                    return string.Empty;
                requirements.Add(Tuple.Create(antecedent, consequent));
            }
            if (requirements.Any(r => r.Item2.Any(l => inputs.Contains(l.TrimStart('!')))))
                return Unrealizable;
            for (int i = 0; i < requirements.Count; i++)
            {
                for (int j = i + 1; j < requirements.Count; j++)
                {
                    bool together = requirements[i].Item1.Any(a => requirements[j].Item1.Any(b => !a.Any(l => b.Contains(Negate(l)))));
                    if (together && requirements[i].Item2.Any(l => requirements[j].Item2.Contains(Negate(l))))
                        return Unrealizable;
                }
            }
            return Realizable;
        }

        /// <summary>The parts of the specification between the "&&" that stand outside brackets.</summary>
        private static IEnumerable<string> TopLevelParts(string specification)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < specification.Length; i++)
            {
                if (specification[i] == '(')
                    depth++;
                else if (specification[i] == ')')
                    depth--;
                else if (depth == 0 && string.CompareOrdinal(specification, i, "&&", 0, 2) == 0)
                {
                    yield return specification.Substring(start, i - start);
                    start = i + 2;
                }
            }
            yield return specification.Substring(start);
        }

        private static HashSet<string> Names(string variables)
        {
            return new HashSet<string>((variables ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
        }

        /// <summary>The literals of a side ("a", "!b"), temporal operators and brackets left out.</summary>
        private static HashSet<string> Literals(string side)
        {
            return new HashSet<string>(Regex.Matches(side, @"!?\s*[A-Za-z_][A-Za-z0-9_]*").Cast<Match>()
                .Select(m => Regex.Replace(m.Value, @"\s", string.Empty))
                .Where(l => !Regex.IsMatch(l.TrimStart('!'), "^[GFXURW]$")));
        }

        private static string Negate(string literal)
        {
            return literal.StartsWith("!") ? literal.Substring(1) : "!" + literal;
        }
    }
}
