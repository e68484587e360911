// Stand-in for the CNL engine's editor support (part of the CNLTools stand-in, see CNLTools.cs):
// what may come next in a half-typed sentence of the core forms (keywords and the kinds of names),
// autocompletion through a Populator that looks the names up, and the annotation manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lordario.ARS;
using Lordario.CNL.DL;

namespace Lordario.CNL
{
    public partial class CNLTools
    {
        public AnnotationManager annotMan = new AnnotationManager();

        /// <summary>
        /// The kinds of word that may follow the given words: "Keyword" with the keyword, or
        /// "concept", "role", "instance" with the form a name takes there.
        /// </summary>
        public bool TryGetTypeOfNextWord(string sentenceBeginning, string lastWord, out HashSet<string> keywords, out HashSet<string> kinds, out List<KeyValuePair<string, string>> result)
        {
            keywords = new HashSet<string>();
            kinds = new HashSet<string>();
            result = new List<KeyValuePair<string, string>>();
            foreach (var slot in CoreGrammar.NextSlots(sentenceBeginning))
            {
                KeyValuePair<string, string> r;
                if (slot == "<C>") r = new KeyValuePair<string, string>("concept", "NormalForm");
                else if (slot == "<V>") r = new KeyValuePair<string, string>("role", "NormalForm");
                else if (slot == "<P>") r = new KeyValuePair<string, string>("instance", "NormalForm");
                else
                {
                    foreach (var k in slot == "<A>" ? new[] { "a", "an" } : new[] { slot })
                        if (k.StartsWith(lastWord ?? "") && keywords.Add(k))
                            result.Add(new KeyValuePair<string, string>("Keyword", k));
                    continue;
                }
                if (kinds.Add(r.Key)) result.Add(r);
            }
            return result.Count > 0;
        }

        /// <summary>
        /// Completions of the last word of a half-typed sentence: keywords that fit, then the names
        /// the populator finds for the kinds of name that fit. dict gets the kind of each name.
        /// </summary>
        public List<string> AutoComplete(Populator populator, string text, ref List<KeyValuePair<string, string>> dict, int max)
        {
            return AutoComplete2(populator, text, ref dict, max, new List<string>());
        }

        public List<string> AutoComplete2(Populator populator, string text, ref List<KeyValuePair<string, string>> dict, int max, List<string> additionalKeywords)
        {
            var parts = GetSentenceWitoutLastWord(text);
            HashSet<string> keywords, kinds;
            List<KeyValuePair<string, string>> next;
            TryGetTypeOfNextWord(parts.Key, parts.Value, out keywords, out kinds, out next);
            var res = keywords.OrderBy(k => k).ToList();
            dict = new List<KeyValuePair<string, string>>();
            var forms = next.Where(n => n.Key != "Keyword").Select(n => n.Key + ":" + n.Value).ToList();
            if (forms.Count > 0 && populator != null)
                foreach (var found in populator.Populate(parts.Key, parts.Value, forms, max))
                    if (!res.Contains(found.Value))
                    {
                        res.Add(found.Value);
                        dict.Add(found);
                    }
            return res.Take(max).ToList();
        }

        /// <summary>As GetSentenceWitoutLastWord, with the last word trimmed.</summary>
        public KeyValuePair<string, string> GetSentenceWitoutLastWord2(string text)
        {
            var r = GetSentenceWitoutLastWord(text);
            return new KeyValuePair<string, string>(r.Key, r.Value.Trim());
        }
    }

    /// <summary>One annotation value: its property (Type), value and language.</summary>
    public class W3CAnnotation
    {
        public bool External;
        public string Language;
        public string Type;
        public object Value;

        public W3CAnnotation(bool isDL) { }
        public W3CAnnotation() { }

        /// <summary>The value as the editor shows it: quoted, with its language.</summary>
        public object FormattedValue
        {
            get { return "'" + Convert.ToString(Value).Replace("'", "''") + "'" + (string.IsNullOrEmpty(Language) ? "" : "@" + Language); }
        }
    }

    /// <summary>
    /// Annotations by subject: the text form is the line "Annotations:" followed by lines
    /// "subject kind: property 'value'@language." (a "pfx: namespace" property line declares a
    /// prefix).
    /// </summary>
    public partial class AnnotationManager
    {
        public const string ANNOTATION_START = "Annotations:";

        static readonly Regex lineRg = new Regex(@"^\s*(?<subj>\S+)\s+(?<kind>[A-Za-z]+)\s*:\s*(?<prop>\S+)\s+'(?<val>(?:[^']|'')*)'(?:@(?<lang>[A-Za-z-]+))?\s*\.?\s*$", RegexOptions.Multiline);
        static readonly Regex pfxRg = new Regex(@"^\s*Prefix\s*:\s*(?<pfx>[A-Za-z0-9_-]+)\s*:\s*'(?<ns>[^']+)'\s*\.?\s*$", RegexOptions.Multiline);

        readonly List<Tuple<string, string, W3CAnnotation>> entries = new List<Tuple<string, string, W3CAnnotation>>();
        readonly Dictionary<string, Tuple<string, string>> pfx2ns = new Dictionary<string, Tuple<string, string>>();

        public void loadW3CAnnotationsFromText(string text, bool withoutValidation = false, Func<string, string> transformSubjectId = null)
        {
            foreach (Match m in pfxRg.Matches(text))
                pfx2ns[m.Groups["pfx"].Value] = Tuple.Create(m.Groups["ns"].Value, "");
            foreach (Match m in lineRg.Matches(text))
            {
                var subj = transformSubjectId == null ? m.Groups["subj"].Value : transformSubjectId(m.Groups["subj"].Value);
                Add(subj, m.Groups["kind"].Value, new List<W3CAnnotation> { new W3CAnnotation(false) { Type = m.Groups["prop"].Value, Value = m.Groups["val"].Value.Replace("''", "'"), Language = m.Groups["lang"].Value } });
            }
        }

        public void Add(string subject, string kind, List<W3CAnnotation> annotations)
        {
            foreach (var a in annotations)
                entries.Add(Tuple.Create(subject, kind, a));
        }

        public void appendAnnotations(AnnotationManager other)
        {
            entries.AddRange(other.entries);
            foreach (var p in other.pfx2ns) pfx2ns[p.Key] = p.Value;
        }

        /// <summary>Namespace → (prefix, namespace) for each prefix the loaded text declares.</summary>
        public IEnumerable<KeyValuePair<string, Tuple<string, string>>> getPfx2NsDefinedInLoadedAnnotations()
        {
            return pfx2ns.ToList();
        }

        /// <summary>The prefixes the annotation properties use that the loaded text does not declare.</summary>
        public IEnumerable<string> getUnknownPrefixesInAnnotations()
        {
            var known = new HashSet<string>(pfx2ns.Keys);
            return entries.Select(e => e.Item3.Type).Where(t => t != null && t.Contains(':'))
                .Select(t => t.Substring(0, t.IndexOf(':'))).Where(p => !known.Contains(p)).Distinct().ToList();
        }

        public Dictionary<EntityKind, List<DLAnnotationAxiom>> getDLAnnotationAxioms(Func<string, string> pfx2ns = null)
        {
            var res = new Dictionary<EntityKind, List<DLAnnotationAxiom>>();
            foreach (var e in entries)
            {
                EntityKind kind;
                if (!Enum.TryParse(e.Item2, true, out kind)) kind = EntityKind.Concept;
                if (!res.ContainsKey(kind)) res[kind] = new List<DLAnnotationAxiom>();
                res[kind].Add(new DLAnnotationAxiom(null) { subject = e.Item1, subjKind = e.Item2, annotName = e.Item3.Type, value = Convert.ToString(e.Item3.Value), language = e.Item3.Language });
            }
            return res;
        }
    }
}

namespace Lordario.CNL
{
    /// <summary>The parse of an English sentence: its text and its DL statements.</summary>
    public class EnAst
    {
        public string Text;
        public Paragraph DL;
    }

    public partial class CNLTools
    {
        /// <summary>The parse of a text: a paragraph of its sentences (null when it does not parse).</summary>
        public EnAst GetENAst(string en, bool throwOnError = false)
        {
            var dl = GetEN2DLAst(en, throwOnError);
            if (dl == null) return null;
            var p = new Lordario.CNL.EN.paragraph { Text = en, DL = dl };
            foreach (var line in splitSentences(en).Where(l => !l.isAnnotation && !l.isReference))
            {
                var s = GetEN2DLAst(line.text, throwOnError);
                if (s != null) p.sentences.Add(new Lordario.CNL.EN.sentence { Text = line.text, DL = s });
            }
            return p;
        }

        public Paragraph GetDLAstFromEnAst(EnAst ast, bool throwOnError = false, bool useFullUri = false, Func<string, string> pfx2Ns = null)
        {
            return ast == null ? null : ast.DL;
        }

        public string GetENFromAstSentence(EnAst ast, bool useFullUri = false, bool withDot = true)
        {
            var en = GetENDLFromAst(ast.DL, useFullUri);
            return en ?? ast.Text;
        }

        /// <summary>The annotations of annotMan as DL annotation axioms, one paragraph per kind of subject.</summary>
        public IEnumerable<KeyValuePair<EntityKind, Paragraph>> GetENAnnotations2DLAst(bool useFullUri = false, Func<string, string> pfx2Ns = null)
        {
            return annotMan.getDLAnnotationAxioms(pfx2Ns).Select(kv => new KeyValuePair<EntityKind, Paragraph>(kv.Key, new Paragraph(null) { Statements = kv.Value.Cast<Statement>().ToList() })).ToList();
        }
    }

    public partial class AnnotationManager
    {
        public List<string> GetAnnotationSubjects()
        {
            return entries.Select(e => e.Item1).Distinct().ToList();
        }
    }
}
