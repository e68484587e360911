// Stand-in for the CNL engine's morphology (part of the CNLTools stand-in, see CNLTools.cs): the
// engine's dictionary is not in the sources, so the forms of a name are made by the regular rules
// of English. Names keep the form they are written in (see CoreGrammar.cs), so the normal form of
// a name is the name itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordario.CNL
{
    public partial class CNLTools
    {
        /// <summary>
        /// The given names in the asked form ("NormalForm", "PluralFormNoun", "PluralFormVerb",
        /// "SimplePast", "PastParticiple") that start with <paramref name="start"/> (any case).
        /// Instances have no other form than their name.
        /// </summary>
        public IEnumerable<string> Morphology(IEnumerable<string> names, string start, string form, bool isInstance = false)
        {
            return names.Select(n => isInstance ? n : Inflect(n, form))
                .Where(w => w != null && w.StartsWith(start ?? "", StringComparison.OrdinalIgnoreCase))
                .Distinct().ToList();
        }

        /// <summary>Every form of a name, the name first.</summary>
        public IEnumerable<string> GetForms(string name)
        {
            return new[] { "NormalForm", "PluralFormNoun", "PluralFormVerb", "SimplePast", "PastParticiple" }
                .Select(f => Inflect(name, f)).Distinct().ToList();
        }

        static bool IsVowel(char c) { return "aeiou".IndexOf(char.ToLower(c)) >= 0; }

        internal static string Inflect(string name, string form)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            switch (form)
            {
                case "PluralFormNoun":
                    // cat: cats, box: boxes, city: cities
                    if (name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("z") || name.EndsWith("ch") || name.EndsWith("sh"))
                        return name + "es";
                    if (name.Length > 1 && name.EndsWith("y") && !IsVowel(name[name.Length - 2]))
                        return name.Substring(0, name.Length - 1) + "ies";
                    return name + "s";
                case "PluralFormVerb":
                    // the verb as written after a singular subject: likes: like, carries: carry, has: have
                    if (name == "has") return "have";
                    if (name == "is") return "are";
                    if (name.EndsWith("ies") && name.Length > 3) return name.Substring(0, name.Length - 3) + "y";
                    if (name.EndsWith("ches") || name.EndsWith("shes") || name.EndsWith("sses") || name.EndsWith("xes")) return name.Substring(0, name.Length - 2);
                    if (name.EndsWith("s") && !name.EndsWith("ss")) return name.Substring(0, name.Length - 1);
                    return name;
                case "SimplePast":
                case "PastParticiple":
                    // likes: liked, carries: carried (regular rules only)
                    var verb = Inflect(name, "PluralFormVerb");
                    if (verb == "have") return "had";
                    if (verb == "are") return form == "SimplePast" ? "was" : "been";
                    if (verb.EndsWith("e")) return verb + "d";
                    if (verb.Length > 1 && verb.EndsWith("y") && !IsVowel(verb[verb.Length - 2])) return verb.Substring(0, verb.Length - 1) + "ied";
                    return verb + "ed";
                default:
                    return name;
            }
        }
    }
}
