// Stand-in for the thesaurus reports of the CAKE thesaurus library (Cake.ThesaurusLibrary.BLL, in
// assembly Cake.DomainReuser.BLL): alphabetical (plain and hyperlinked), SKOS RDF/XML, glossaries,
// hierarchies and statistics, written to a file from the engine's terms and relationships. Only
// the members the web service calls; written from the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Cake.Engine;

namespace Cake.ThesaurusLibrary.BLL
{
    public partial class ThesaurusRepository
    {
        private const string SkosUri = "http://www.w3.org/2004/02/skos/core#";
        private const string RdfUri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private const string TermUri = "urn:cake:term:";

        /// <summary>The language's terms by name (the pivot's when no language is given).</summary>
        private List<Term> TermsOf(Language language)
        {
            return (language ?? Engine.PivotLanguage).Terms().OrderBy(t => t.NormalizedNameFormat, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// The thesaurus references of a term: USE/UF for synonymy (A the main term), BT/NT for the
        /// hierarchies (A the broader term), RT for any other relationship; translations are left out.
        /// </summary>
        private List<Tuple<string, Term>> References(Term term)
        {
            var references = new List<Tuple<string, Term>>();
            foreach (RSHP rshp in term.GetRSHPsWhereInvolved(null).Values.Where(r => r.Semantic != Engine.Semantics_Translation))
            {
                bool isA = rshp.A.Term == term;
                string label;
                if (rshp.Semantic == Engine.Semantics_EquivalenceType)
                    label = isA ? "UF" : "USE";
                else if (rshp.Semantic == Engine.Semantics_GeneralizationSpecialization || rshp.Semantic == Engine.Semantics_Thesaurus)
                    label = isA ? "NT" : "BT";
                else
                    label = "RT";
                references.Add(Tuple.Create(label, isA ? rshp.B.Term : rshp.A.Term));
            }
            string[] order = { "USE", "UF", "BT", "NT", "RT" };
            return references.OrderBy(r => Array.IndexOf(order, r.Item1)).ThenBy(r => r.Item2.NormalizedNameFormat).ToList();
        }

        public bool Export_Alphabetical(string savePath, Language language)
        {
            var text = new StringBuilder();
            foreach (Term term in TermsOf(language))
            {
                text.AppendLine(term.NormalizedName);
                if (term.ScopeNoteAsPlain.Length > 0)
                    text.AppendLine("\tSN " + term.ScopeNoteAsPlain);
                foreach (var reference in References(term))
                    text.AppendLine("\t" + reference.Item1 + " " + reference.Item2.NormalizedName);
                text.AppendLine();
            }
            File.WriteAllText(savePath, text.ToString(), Encoding.UTF8);
            return true;
        }

        /// <summary>The alphabetical report as an HTML page: each reference links to its term's entry.</summary>
        public bool Export_AlphabeticalHyperlinked(string savePath, Language language)
        {
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode((language ?? Engine.PivotLanguage).NameFormat) + "</title></head><body>\n");
            foreach (Term term in TermsOf(language))
            {
                html.Append("<p id=\"t" + term.InternalCode + "\"><b>" + WebUtility.HtmlEncode(term.NormalizedName) + "</b>");
                if (term.ScopeNoteAsPlain.Length > 0)
                    html.Append("<br/>SN " + WebUtility.HtmlEncode(term.ScopeNoteAsPlain));
                foreach (var reference in References(term))
                    html.Append("<br/>" + reference.Item1 + " <a href=\"#t" + reference.Item2.InternalCode + "\">" + WebUtility.HtmlEncode(reference.Item2.NormalizedName) + "</a>");
                html.Append("</p>\n");
            }
            File.WriteAllText(savePath, html.Append("</body></html>\n").ToString(), Encoding.UTF8);
            return true;
        }

        /// <summary>The terms (the language's when none are given) as SKOS concepts in RDF/XML.</summary>
        public bool Export_SkosRdfXml(string savePath, Language language, IEnumerable<Term> terms, ref string errorMessage)
        {
            string lang = (language ?? Engine.PivotLanguage).TwoLetterLanguage;
            using (XmlWriter writer = XmlWriter.Create(savePath, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("rdf", "RDF", RdfUri);
                writer.WriteAttributeString("xmlns", "skos", null, SkosUri);
                foreach (Term term in terms ?? TermsOf(language))
                {
                    writer.WriteStartElement("skos", "Concept", SkosUri);
                    writer.WriteAttributeString("rdf", "about", RdfUri, TermUri + term.InternalCode);
                    Literal(writer, "prefLabel", lang, term.NormalizedName);
                    if (term.ScopeNoteAsPlain.Length > 0)
                        Literal(writer, "scopeNote", lang, term.ScopeNoteAsPlain);
                    foreach (var reference in References(term))
                    {
                        if (reference.Item1 == "UF")
                        {
                            Literal(writer, "altLabel", lang, reference.Item2.NormalizedName);
                            continue;
                        }
                        string property = reference.Item1 == "BT" ? "broader" : reference.Item1 == "NT" ? "narrower" : reference.Item1 == "USE" ? "exactMatch" : "related";
                        writer.WriteStartElement("skos", property, SkosUri);
                        writer.WriteAttributeString("rdf", "resource", RdfUri, TermUri + reference.Item2.InternalCode);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return true;
        }

        private static void Literal(XmlWriter writer, string property, string lang, string text)
        {
            writer.WriteStartElement("skos", property, SkosUri);
            if (!string.IsNullOrEmpty(lang))
                writer.WriteAttributeString("xml", "lang", null, lang);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>Each term with its scope notes (its own and the English one).</summary>
        public bool Export_Glossary(string savePath, Language language)
        {
            var text = new StringBuilder();
            foreach (Term term in TermsOf(language))
            {
                text.AppendLine(term.NormalizedName);
                foreach (string note in new[] { term.ScopeNoteAsPlain, term.ScopeNoteBAsPlain }.Where(n => n.Length > 0))
                    text.AppendLine("\t" + note);
                text.AppendLine();
            }
            File.WriteAllText(savePath, text.ToString(), Encoding.UTF8);
            return true;
        }

        /// <summary>One line per term with a scope note: the term and the note's first sentence.</summary>
        public bool Export_SummarizedGlossary(string savePath, Language language)
        {
            var text = new StringBuilder();
            foreach (Term term in TermsOf(language).Where(t => t.ScopeNoteAsPlain.Length > 0))
            {
                string note = term.ScopeNoteAsPlain;
                int stop = note.IndexOf(". ", StringComparison.Ordinal);
                text.AppendLine(term.NormalizedName + ": " + (stop >= 0 ? note.Substring(0, stop + 1) : note));
            }
            File.WriteAllText(savePath, text.ToString(), Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// The tree under the term (under every root of the semantic when no term is given), one
        /// term a line indented by its depth; indexed, each line starts with its number (1.2.1).
        /// </summary>
        public bool Export_Hierarchy(string savePath, Term root, bool indexed, SemanticItem semantic)
        {
            var text = new StringBuilder();
            var roots = root != null ? new List<Term> { root } : Engine.SCM_RootTermsForRelationship_Type(semantic).OrderBy(t => t.NormalizedNameFormat).ToList();
            for (int i = 0; i < roots.Count; i++)
                WriteBranch(text, roots[i], semantic, indexed ? (i + 1).ToString() : null, 0, new HashSet<Term>());
            File.WriteAllText(savePath, text.ToString(), Encoding.UTF8);
            return true;
        }

        private void WriteBranch(StringBuilder text, Term term, SemanticItem semantic, string number, int depth, HashSet<Term> path)
        {
            text.AppendLine(new string('\t', depth) + (number != null ? number + " " : string.Empty) + term.NormalizedName);
            if (!path.Add(term))
                return;
            var children = Engine.SCM_GetDescendantsForTermAndRelationship_Type(term, semantic)?.Select(ke => ke.Term).OrderBy(t => t.NormalizedNameFormat).ToList() ?? new List<Term>();
            for (int i = 0; i < children.Count; i++)
                WriteBranch(text, children[i], semantic, number != null ? number + "." + (i + 1) : null, depth + 1, path);
            path.Remove(term);
        }

        /// <summary>The hierarchy (generalization) under the term, numbered when indexed.</summary>
        public bool Export_IndexedHierarchy(string savePath, Term root, bool indexed, ref string errorMessage)
        {
            return Export_Hierarchy(savePath, root, indexed, Engine.Semantics_Hierarchy);
        }

        /// <summary>Counts of terms by language and of relationships by semantic.</summary>
        public bool Export_StatisticReport(ref string savePath)
        {
            var text = new StringBuilder();
            text.AppendLine("Terms: " + Engine.Terms.Values.Count(t => t.State != Cake.Engine.Enums.CAKEElementState.Deleted));
            foreach (Language language in Engine.Languages.Values.OrderBy(l => l.WordLanguage))
                text.AppendLine("Terms in " + language.NameFormat + ": " + language.TermsCount);
            text.AppendLine("Relationships: " + Engine.TotalNumOfRSHPsInEngine());
            foreach (SemanticItem semantic in Engine.Semantics.Values.OrderBy(s => s.Name))
            {
                int count = Engine.RSHPs(semantic).Count();
                if (count > 0)
                    text.AppendLine("Relationships " + semantic.Name + ": " + count);
            }
            File.WriteAllText(savePath, text.ToString(), Encoding.UTF8);
            return true;
        }
    }
}
