// Stand-in for the CNL engine's CNLTools (namespace Lordario.CNL): the full controlled-English
// grammar and its tables are not in the sources, so this is a small hand-written parser of the
// core sentence forms (see CoreGrammar.cs) that builds the project's own DL classes and turns
// them back into English and DL text. It is not an assembly of its own: it builds Lordario.CNL.DL
// nodes, so Lordario.csproj compiles these files by path (see README, stand-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lordario.CNL.DL;

namespace Lordario.CNL
{
    public partial class CNLTools
    {
        static readonly Dictionary<string, Type> factories = new Dictionary<string, Type>();

        /// <summary>Names the grammar factory of a language; CNLTools made for that language take it.</summary>
        public static void RegisterCNLFactory(string lang, Type factoryType)
        {
            lock (factories)
                factories[lang.ToLower()] = factoryType;
        }

        public string currentLang { get; private set; }

        /// <summary>The grammar factory this instance was made with (null if none was registered).</summary>
        Type factory;

        public CNLTools(string lang) : this(lang, null) { }

        public CNLTools(string lang, Type factory)
        {
            currentLang = lang.ToLower();
            if (factory == null)
                lock (factories)
                    factories.TryGetValue(currentLang, out factory);
            this.factory = factory;
        }

        public CNLTools(Type factory) : this("en", factory) { }

        #region sentences and lines

        /// <summary>One sentence of a text with the whitespace around it.</summary>
        public class CacheLine
        {
            /// <summary>A reference line: "References: [pfx] 'location' ('namespace') ...".</summary>
            public static readonly Regex refsRg = new Regex(@"\[(?<pfx>[^\]]*)\]\s*(?<ont>'(?:[^']|'')*'|[^\s()'\[\]]+)(?:\s*\((?<ns>'(?:[^']|'')*'|[^)\s]*)\))?");

            public string text;
            public string wsBefore;
            public string wsAfter;
            /// <summary>The whitespace before the sentence followed by the sentence.</summary>
            public string line;

            public bool isAnnotation { get { return CheckIfAnnotation(text); } }
            public bool isReference { get { return text.TrimStart().StartsWith("References:"); } }

            /// <summary>True for the lines that are no statements: references, namespace and annotation lines.</summary>
            public static bool CheckIfAnnotation(string line)
            {
                return Regex.IsMatch(line, @"^\s*(References|Namespace|Annotations)\s*:");
            }
        }

        /// <summary>
        /// Splits a text into sentences: a sentence ends at a full stop followed by whitespace or
        /// the end of the text, never inside a quoted string ('...', with '' for a quote).
        /// </summary>
        public IEnumerable<CacheLine> splitSentences(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i == text.Length) yield break;
                int sentStart = i;
                bool quoted = false;
                for (; i < text.Length; i++)
                {
                    if (text[i] == '\'') quoted = !quoted;
                    else if (!quoted && text[i] == '.' && (i + 1 == text.Length || char.IsWhiteSpace(text[i + 1]))) { i++; break; }
                }
                int sentEnd = i;
                while (i < text.Length && (text[i] == ' ' || text[i] == '\t')) i++;
                if (i < text.Length && text[i] == '\r') i++;
                if (i < text.Length && text[i] == '\n') i++;
                var wsBefore = text.Substring(start, sentStart - start);
                var sentence = text.Substring(sentStart, sentEnd - sentStart);
                yield return new CacheLine { text = sentence, wsBefore = wsBefore, wsAfter = text.Substring(sentEnd, i - sentEnd), line = wsBefore + sentence };
            }
        }

        public IEnumerable<string> SplitENIntoLines(string text)
        {
            return splitSentences(text).Select(l => l.text);
        }

        /// <summary>"Namespace: 'http://example.org/zoo#'." gives http://example.org/zoo#.</summary>
        public string GetNamespaceFromNamespaceLine(string line)
        {
            var ns = line.Substring(line.IndexOf(':') + 1).Trim();
            if (ns.EndsWith(".")) ns = ns.Substring(0, ns.Length - 1).Trim();
            if (ns.Length >= 2 && ns.StartsWith("'") && ns.EndsWith("'"))
                ns = ns.Substring(1, ns.Length - 2).Replace("''", "'");
            return ns;
        }

        /// <summary>The prefixes named in a CNL text, as in "cat[zoo]".</summary>
        public IEnumerable<string> getPrefixFromCNL(string cnl)
        {
            return Regex.Matches(cnl, @"\[([^\]\s]+)\]").Cast<Match>().Select(m => m.Groups[1].Value).Distinct();
        }

        #endregion

        #region references and namespaces

        public static MatchCollection ParseReferences(string refs)
        {
            return CacheLine.refsRg.Matches(refs);
        }

        /// <summary>The prefix, location and namespace of one reference (empty when not given, quotes kept).</summary>
        public static void GetReferencePieces(Match m, ref string pfx, ref string ont, ref string ns)
        {
            pfx = m.Groups["pfx"].Value;
            ont = m.Groups["ont"].Value;
            ns = m.Groups["ns"].Value;
        }

        /// <summary>A namespace ends with '#' or '/'; one that does not gets a '#'.</summary>
        public static string GetCanonicalNs(string ns)
        {
            ns = ns.Trim();
            return ns.EndsWith("#") || ns.EndsWith("/") ? ns : ns + "#";
        }

        #endregion

        #region English and DL

        /// <summary>The DL text of an English text, or null (or a ParseException) when it is not CNL.</summary>
        public string GetDL(string en, bool throwOnError, bool useFullUri)
        {
            var para = GetEN2DLAst(en, throwOnError, useFullUri);
            return para == null ? null : SerializeDLAst(para, false);
        }

        /// <summary>
        /// Parses the sentences of an English text into one DL paragraph; reference, namespace and
        /// annotation lines are skipped. A sentence that is not CNL gives null, or throws a
        /// ParseException when throwOnError is set. Names keep the form they are written in, so
        /// useFullUri and pfx2Ns leave them as they are.
        /// </summary>
        public Paragraph GetEN2DLAst(string en, bool throwOnError = false, bool useFullUri = false, Func<string, string> pfx2Ns = null)
        {
            var para = new Paragraph(null);
            foreach (var line in splitSentences(en))
            {
                if (line.isAnnotation) continue;
                var s = CoreGrammar.ParseSentence(line.text, throwOnError);
                if (s == null) return null;
                para.Statements.Add(s);
            }
            return para;
        }

        /// <summary>The DL node of a single English name: "thing" is ⊤, any other word an atomic concept.</summary>
        public Node GetEN2DLNode(string en, bool throwOnError = false, bool useFullUri = false, Func<string, string> pfx2Ns = null)
        {
            var w = en.Trim();
            if (w == "thing" || w == "things" || w == "something") return new Top(null);
            return new Atomic(null, w);
        }

        /// <summary>Parses DL text as SerializeDLAst writes it; null (or a ParseException) when it is not.</summary>
        public Paragraph GetDLAst(string dl, bool throwOnError = false)
        {
            return CoreGrammar.ParseDL(dl, throwOnError);
        }

        public string SerializeDLAst(Paragraph para, bool lineEnds = true)
        {
            return new Serializer().Serialize(para, lineEnds);
        }

        /// <summary>The English sentence of a DL statement, or null when the core forms can't say it.</summary>
        public string GetENDLFromAst(Statement stmt, bool useFullUri = false, Func<string, string> ns2Pfx = null)
        {
            return CoreGrammar.ToEnglish(stmt);
        }

        public string GetENDLFromAst(Paragraph para, bool useFullUri = false, Func<string, string> ns2Pfx = null)
        {
            var sentences = para.Statements.Select(s => CoreGrammar.ToEnglish(s)).ToList();
            return sentences.Contains(null) ? null : string.Join("\r\n", sentences);
        }

        #endregion

        #region words

        public IEnumerable<string> GetAllKeywords()
        {
            return CoreGrammar.Keywords;
        }

        public bool IsKeyword(string word)
        {
            return CoreGrammar.Keywords.Contains(word.ToLower());
        }

        /// <summary>Splits a text at its last space: the text before it and the last word.</summary>
        public KeyValuePair<string, string> GetSentenceWitoutLastWord(string text)
        {
            int i = text.LastIndexOf(' ');
            return i < 0 ? new KeyValuePair<string, string>("", text) : new KeyValuePair<string, string>(text.Substring(0, i + 1), text.Substring(i + 1));
        }

        /// <summary>The shortest core sentence starting with the given words, e.g. "every" gives "Every thing is a thing.".</summary>
        public string ExampleSmallestSentenceStartigWith(string start)
        {
            return CoreGrammar.Example(start);
        }

        #endregion
    }
}
