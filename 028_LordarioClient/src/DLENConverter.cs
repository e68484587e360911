using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.CNL.EN;
using Lordario.XmlCommand;
using WordKind = Lordario.CNL.EN.endict.WordKind;

namespace Lordario.Client
{
    /// <summary>
    /// Turns the names of one database between English and DL. DL names of the database's default
    /// namespace carry no prefix, others carry theirs in brackets ("cat[zoo]"); English writes the
    /// same names, concepts with or without their article.
    /// </summary>
    public class DLENConverter
    {
        CNLTools tools;
        Func<string, string, string> ns2pfx;
        Func<string, Func<string, string>> pfx2NsSource;
        Func<string, string> defaultNamespace;

        public DLENConverter(CNLTools tools, Func<string, string, string> ns2pfx, Func<string, Func<string, string>> pfx2NsSource, Func<string, string> defaultNamespace)
        {
            this.tools = tools;
            this.ns2pfx = ns2pfx;
            this.pfx2NsSource = pfx2NsSource;
            this.defaultNamespace = defaultNamespace;
        }

        /// <summary>A name whose prefix stands for the default namespace of the database loses it.</summary>
        string DropDefaultPfx(string dbName, string name)
        {
            var pfx = new DlName { id = name }.Split().term;
            if (pfx == null)
                return name;
            var ns = pfx.StartsWith("<") ? pfx.Substring(1, pfx.Length - 2) : pfx2NsSource(dbName)(pfx);
            if (CNLTools.GetCanonicalNs(ns) == CNLTools.GetCanonicalNs(defaultNamespace(dbName)))
                return name.Substring(0, name.IndexOf('['));
            return name.Substring(0, name.IndexOf('[')) + "[" + ns2pfx(dbName, ns) + "]";
        }

        public string EN(string dbName, string dl, bool isInstance = false, WordKind kind = WordKind.Normal)
        {
            if (dl == "⊤") return "thing";
            if (dl == "⊥") return "nothing";
            return ENNameingConvention.FromDL(new DlName { id = DropDefaultPfx(dbName, dl) }, kind, isInstance).id;
        }

        public string DL(string dbName, string en, WordKind kind = WordKind.Normal)
        {
            var id = ENNameingConvention.ToDL(new EnName { id = en }, kind).id;
            if (id == "thing") return "⊤";
            return DropDefaultPfx(dbName, id);
        }

        /// <summary>The canonical DL name of an English name.</summary>
        public string EngToCanon(string dbName, string en)
        {
            return DL(dbName, en, WordKind.NormalForm);
        }

        /// <summary>
        /// The DL concept of an English description: a name ("a cat", "cat", "thing"), or a name
        /// with one relation ("a cat that likes a mouse", "a cat that likes Jerry").
        /// </summary>
        public string CNLQueryToDL(string dbName, string query)
        {
            var q = query.Trim().TrimEnd('?', '.').Trim();
            var w = q.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (w.Count > 0 && (w[0] == "a" || w[0] == "an")) w.RemoveAt(0);
            if (w.Count == 0) throw new ArgumentException("The query is empty.");
            var c = DL(dbName, w[0]);
            if (w.Count == 1)
                return c;
            if (w.Count >= 4 && w[1] == "that")
            {
                var r = DL(dbName, w[2]);
                var last = w[w.Count - 1];
                var d = w[3] == "a" || w[3] == "an" ? DL(dbName, last) : "{" + DL(dbName, last) + "}";
                return (c == "⊤" ? "" : c + " ⊓ ") + "∃" + r + "." + d;
            }
            throw new ArgumentException("The query '" + query + "' is not a description this server reads.");
        }

        public QueryGraphRow ToEnRow(string dbName, QueryGraphRow row)
        {
            return new QueryGraphRow
            {
                Instance = EN(dbName, row.Instance, true),
                entKind = row.entKind,
                AttributeValues = (row.AttributeValues ?? new Dictionary<string, object>()).ToDictionary(k => EN(dbName, k.Key), k => k.Value),
                RelatedInstances = (row.RelatedInstances ?? new Dictionary<string, string>()).ToDictionary(k => EN(dbName, k.Key), k => EN(dbName, k.Value, true))
            };
        }

        public AnnotationResult ToENAnnotation(string dbName, string subject, string subjectType, string annotationName, string annotation, string language)
        {
            return new AnnotationResult
            {
                Subject = EN(dbName, subject, subjectType == "Instance"),
                SubjectType = subjectType,
                Property = EN(dbName, annotationName),
                Value = annotation,
                Language = language
            };
        }

        /// <summary>A name as the user writes it: the default namespace's names without a prefix.</summary>
        public string ENNamespaceToPrefix(string dbName, string realname)
        {
            return DropDefaultPfx(dbName, realname);
        }
    }
}
