// Stand-in for the parts of the CNL engine that the ontology editor's auto-completion uses (part of
// the CNLTools stand-in, see CNLTools.cs): the name provider that lists every form of the
// vocabulary's names for completion, its items and the completion session.
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.EN;

namespace Lordario.ARS
{
    /// <summary>A completion entry: a form of a name and the name it is a form of.</summary>
    public class AutoCompletionItem
    {
        public string Text;
        public string DlName;
        public endict.WordKind Kind;
    }
}

namespace CNL.NET.Optimizations
{
    public class NameProvider
    {
        /// <summary>Adds every form of the DL name to the items (keyed by the form) and gives them back.</summary>
        public Dictionary<string, AutoCompletionItem> reformatAllUpTo(string dlName, endict.WordKind kind, Dictionary<string, AutoCompletionItem> items)
        {
            foreach (var f in CNLTools.FormsOf(dlName))
                if (!items.ContainsKey(f)) items.Add(f, new AutoCompletionItem { Text = f, DlName = dlName, Kind = kind });
            return items;
        }
    }

    /// <summary>The state of a completion run; a run that took too long is marked timed out.</summary>
    public class AutoCompletionSession
    {
        public bool timeout_Error;
    }
}

namespace Lordario.CNL
{
    public partial class CNLTools
    {
        internal static IEnumerable<string> FormsOf(string name)
        {
            return new[] { "NormalForm", "PluralFormNoun", "PluralFormVerb", "SimplePast", "PastParticiple" }
                .Select(f => Inflect(name, f)).Distinct().ToList();
        }
    }
}

namespace Lordario.CNL.EN
{
    /// <summary>The keywords of the English CNL.</summary>
    public class KeyWords
    {
        public static readonly KeyWords Me = new KeyWords();

        public bool isKeyword(string word)
        {
            return word != null && CoreGrammar.Keywords.Contains(word.ToLowerInvariant());
        }
    }
}

namespace Lordario.CNL
{
    /// <summary>The annotations one annotation manager has and another has not (by subject and kind).</summary>
    public class AnnotationManagerDiff
    {
        public Dictionary<Tuple<string, string>, List<W3CAnnotation>> AddedAnnotations = new Dictionary<Tuple<string, string>, List<W3CAnnotation>>();
        public Dictionary<Tuple<string, string>, List<W3CAnnotation>> RemovedAnnotations = new Dictionary<Tuple<string, string>, List<W3CAnnotation>>();
    }

    public partial class AnnotationManager
    {
        /// <summary>Whether adding a new subject raises NewAnnotationSubject.</summary>
        public bool FireNewSubjectEvent = true;
        public event Action<object> NewAnnotationSubject;
        bool modified;
        public bool isModified { get { return modified; } }

        public void AssumeNotModifiedNow() { modified = false; }

        public void appendAnnotations(string subject, string kind, List<W3CAnnotation> annotations)
        {
            Add(subject, kind, annotations);
            modified = true;
        }

        /// <summary>The annotation properties the editor offers.</summary>
        public List<string> getPossibleTypes()
        {
            return new List<string> { "rdfs:label", "rdfs:comment", "rdfs:seeAlso", "rdfs:isDefinedBy", "owl:versionInfo", "skos:definition", "skos:prefLabel", "skos:altLabel" }
                .Union(entries.Select(e => e.Item3.Type)).Distinct().ToList();
        }

        public bool ContainsAnnotationSubject(string subject)
        {
            return entries.Any(e => e.Item1 == subject);
        }

        public List<W3CAnnotation> GetAnnotations(string subject)
        {
            return entries.Where(e => e.Item1 == subject).Select(e => e.Item3).ToList();
        }

        public void clearAnnotations()
        {
            if (entries.Count > 0) modified = true;
            entries.Clear();
        }

        /// <summary>Replaces an annotation of the subject (none: adds; no new one: removes). False when nothing changed.</summary>
        public bool UpdateAnnotation(string subject, W3CAnnotation old, W3CAnnotation updated)
        {
            int i = old == null ? -1 : entries.FindIndex(e => e.Item1 == subject && e.Item3 == old);
            string kind = i >= 0 ? entries[i].Item2 : "concept";
            if (i >= 0) entries.RemoveAt(i);
            if (updated != null)
            {
                bool isNew = !ContainsAnnotationSubject(subject);
                entries.Add(Tuple.Create(subject, kind, updated));
                if (isNew && FireNewSubjectEvent && NewAnnotationSubject != null) NewAnnotationSubject(this);
            }
            modified = modified || i >= 0 || updated != null;
            return i >= 0 || updated != null;
        }

        static string Key(W3CAnnotation a) { return a.Type + "\u0001" + Convert.ToString(a.Value) + "\u0001" + a.Language; }

        /// <summary>What the other manager has more (added) and less (removed) than this one.</summary>
        public AnnotationManagerDiff Compare(AnnotationManager other)
        {
            var diff = new AnnotationManagerDiff();
            Action<IEnumerable<Tuple<string, string, W3CAnnotation>>, IEnumerable<Tuple<string, string, W3CAnnotation>>, Dictionary<Tuple<string, string>, List<W3CAnnotation>>> more = (a, b, into) =>
            {
                var keys = new HashSet<string>(b.Select(e => e.Item1 + "\u0002" + e.Item2 + "\u0002" + Key(e.Item3)));
                foreach (var e in a.Where(e => !keys.Contains(e.Item1 + "\u0002" + e.Item2 + "\u0002" + Key(e.Item3))))
                {
                    var k = Tuple.Create(e.Item1, e.Item2);
                    if (!into.ContainsKey(k)) into[k] = new List<W3CAnnotation>();
                    into[k].Add(e.Item3);
                }
            };
            more(other.entries, entries, diff.AddedAnnotations);
            more(entries, other.entries, diff.RemovedAnnotations);
            return diff;
        }

        /// <summary>The annotation lines ("subject kind: property 'value'@language.") of a subject's annotations.</summary>
        public static List<string> SerializeAnnotations(string subject, string kind, List<W3CAnnotation> annotations)
        {
            return annotations.Select(a => subject + " " + kind + ": " + a.Type + " " + a.FormattedValue + ".").ToList();
        }

        /// <summary>The annotations as the end of a CNL file holds them ("Annotations:" and a line each); empty when there are none.</summary>
        public string SerializeAnnotations()
        {
            if (entries.Count == 0) return "";
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(ANNOTATION_START);
            foreach (var p in pfx2ns) sb.AppendLine("Prefix: " + p.Key + ": '" + p.Value.Item1 + "'.");
            foreach (var g in entries.GroupBy(e => Tuple.Create(e.Item1, e.Item2)))
                foreach (var l in SerializeAnnotations(g.Key.Item1, g.Key.Item2, g.Select(e => e.Item3).ToList())) sb.AppendLine(l);
            return sb.ToString();
        }
    }

    public partial class CNLTools
    {
        /// <summary>The names of the vocabulary in use (every language reads the same names here).</summary>
        public IEnumerable<Lordario.CNL.DL.DlName> currentVoc_EN { get { return vocabulary.Select(n => new Lordario.CNL.DL.DlName { id = n }).ToList(); } }
        public IEnumerable<Lordario.CNL.DL.DlName> currentVoc_DE { get { return currentVoc_EN; } }
        public IEnumerable<Lordario.CNL.DL.DlName> currentVoc_IT { get { return currentVoc_EN; } }
        public IEnumerable<Lordario.CNL.DL.DlName> currentVoc_PT { get { return currentVoc_EN; } }
        readonly HashSet<string> vocabulary = new HashSet<string>();

        /// <summary>The names (kind, DL name) a paragraph uses.</summary>
        public List<Tuple<EntityKind, string>> GetDLAstSignature(Lordario.CNL.DL.Paragraph para, bool withPrefixes = false)
        {
            var r = new Lordario.ARS.Reasoner(para.Statements);
            var res = r.Concepts.Select(c => Tuple.Create(EntityKind.Concept, c))
                .Concat(r.Roles.Select(c => Tuple.Create(EntityKind.Role, c)))
                .Concat(r.Instances.Select(c => Tuple.Create(EntityKind.Instance, c))).ToList();
            foreach (var t in res) vocabulary.Add(t.Item2);
            return res;
        }

        /// <summary>
        /// The sentence rewritten in the engine's normal form; null when it is already in it (or does
        /// not parse, with the error in err).
        /// </summary>
        public string RewriteSentence(string sentence, out string err)
        {
            err = null;
            Lordario.CNL.DL.Paragraph p;
            try { p = GetEN2DLAst(sentence, true); }
            catch (Exception ex) { err = ex.Message; return null; }
            if (p == null || p.Statements.Count == 0) return null;
            GetDLAstSignature(p);
            var en = GetENDLFromAst(p);
            return en == null || en.Trim() == sentence.Trim() ? null : en;
        }

        /// <summary>The kind (noun, verb) and the form of the name that may come next after the sentence start.</summary>
        public KeyValuePair<string, string> GetMorphologyAndTypeOfNextName(string sentenceBeginning, string lastWord)
        {
            HashSet<string> keywords, kinds;
            List<KeyValuePair<string, string>> next;
            TryGetTypeOfNextWord(sentenceBeginning, lastWord, out keywords, out kinds, out next);
            return next.FirstOrDefault(n => n.Key != "Keyword");
        }
    }
}

namespace Lordario.CNL.EN
{
    /// <summary>The parse of an English text: its sentences.</summary>
    public class paragraph : EnAst
    {
        public List<sentence> sentences = new List<sentence>();
    }

    /// <summary>The parse of one English sentence.</summary>
    public class sentence : EnAst
    {
    }
}
