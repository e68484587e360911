/*
 * Reads a CNL text sentence by sentence, either from a .encnl/.encdl file or, for WhatToLoad.Body,
 * from the text passed as source. Reference sentences fill AllReferences, DirectImports and the
 * per-source reference list, a Namespace line sets DefaultNamespace, and the other non-annotation
 * sentences of a file become DL statements that Loaded records with their names. Any other file is
 * refused, with the reason kept by source for GetExceptionsOnImports. The reference maps build up
 * across loads, while DefaultNamespace is reset at each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;

namespace Lordario
{
    /// <summary>
    /// Loads the references of a CNL text ("[pfx] 'namespace' ('location')") and, from a CNL file,
    /// its sentences. OWL files are read through the OWL API, which can't be had here: loading one
    /// fails, with the reason kept for GetExceptionsOnImports.
    /// </summary>
    public partial class ReferenceManager
    {
        public enum WhatToLoad { File, Body, CNL, CompleteOntology, LocalTBox, ExplicitRulesOnly }
        public enum OWLMissingOntologyReferencesStrategy { Fail, Ignore, LoadFromGraph, SkipReference, OntoLoad_IgnoreConvertOnto, AllReferencedOntologyLoadable }

        Func<string, IEnumerable<string>> wordForms;
        Dictionary<string, List<Exception>> exceptions = new Dictionary<string, List<Exception>>();

        public string CurrentFilePath { get; set; }
        /// <summary>Prefix → namespace of every reference read.</summary>
        public SortedDictionary<string, string> AllReferences { get; private set; }
        /// <summary>Namespace → location of the references that name a location.</summary>
        public Dictionary<string, string> DirectImports { get; private set; }
        public string DefaultNamespace { get; private set; }

        public ReferenceManager(Func<string, IEnumerable<string>> wordForms)
        {
            this.wordForms = wordForms;
            AllReferences = new SortedDictionary<string, string>();
            DirectImports = new Dictionary<string, string>();
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            // Trims, strips one enclosing pair of single quotes and undoubles inner quotes:
            // "'it''s'" gives "it's". A lone "'" or unquoted text comes back only trimmed.
            return s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'") ? s.Substring(1, s.Length - 2).Replace("''", "'") : s;
        }

        public bool LoadOntology(WhatToLoad what, CNLTools tools, string source, out HashSet<string> alreadyImported, out ReferenceTags refsTag, out Paragraph statements,
            object renamingManager = null, NameingConventionKind onConvRelativeNameingConvention = NameingConventionKind.Parent, string defaultNamespaceOverride = null,
            bool onlyOntologyName = false, bool allowLocalReferences = false, OWLMissingOntologyReferencesStrategy missingReferencesStrategy = OWLMissingOntologyReferencesStrategy.Fail,
            bool ignoreImportsinOntology = false, bool ignoreOWLImproperKeyEntities = false, bool failOnMissingOntologies = false)
        {
            alreadyImported = new HashSet<string>();
            refsTag = new ReferenceTags { ontologyLocation = source };
            statements = new Paragraph(null);
            // Reset on every load so an earlier source's namespace doesn't carry over. Because of
            // the ?? below, an override makes Namespace lines be ignored; without one, the first
            // such line wins.
            DefaultNamespace = defaultNamespaceOverride;
            string text = source;
            // For Body the source string is the text itself, so only its references and namespace
            // are read, and Loaded reads no annotation file for it.
            bool fromFile = what != WhatToLoad.Body;
            if (fromFile)
            {
                if (!source.EndsWith(".encnl") && !source.EndsWith(".encdl"))
                {
                    // The load stops here, so this source adds no names or DL.
                    exceptions[source] = new List<Exception> { new NotSupportedException("Reading OWL files needs the OWL API, which this server lacks: " + source) };
                    return false;
                }
                text = File.ReadAllText(source);
            }
            foreach (var line in tools.splitSentences(text))
            {
                if (line.isReference)
                {
                    // The references follow the first colon; with no colon IndexOf gives -1 and
                    // the whole sentence is parsed.
                    foreach (Match m in CNLTools.ParseReferences(line.text.Substring(line.text.IndexOf(':') + 1)))
                    {
                        string pfx = null, ont = null, ns = null;
                        CNLTools.GetReferencePieces(m, ref pfx, ref ont, ref ns);
                        ont = Unquote(ont);
                        // A reference without a namespace takes its location as namespace: [a] 'L'
                        // gives a → L, and [a] 'L' ('N') gives a → N.
                        ns = string.IsNullOrEmpty(ns) ? ont : Unquote(ns);
                        // The first value seen for a prefix or namespace is kept against later
                        // references and loads. An import is recorded only when location and
                        // namespace differ, so [a] 'L' adds none and [a] 'L' ('N') adds N → L.
                        if (!AllReferences.ContainsKey(pfx)) AllReferences.Add(pfx, ns);
                        if (ont != ns && !DirectImports.ContainsKey(ns)) DirectImports.Add(ns, ont);
                        Referenced(source, ont);
                    }
                }
                else if (line.text.TrimStart().StartsWith("Namespace:"))
                    DefaultNamespace = DefaultNamespace ?? tools.GetNamespaceFromNamespaceLine(line.text);
                else if (fromFile && !line.isAnnotation)
                {
                    var p = tools.GetEN2DLAst(line.text, true);
                    statements.Statements.AddRange(p.Statements);
                }
            }
            // Null when there was no override and no Namespace line.
            refsTag.baseNamespace = refsTag.FENamespace = DefaultNamespace;
            Loaded(what, source, refsTag, statements);
            return true;
        }

        public IEnumerable<Exception> GetExceptionsOnImports(string source)
        {
            List<Exception> ex;
            // A source with no recorded failure gives an empty list, not null.
            return exceptions.TryGetValue(source, out ex) ? ex : new List<Exception>();
        }

        public IEnumerable<string> GetErrorsOnImports(string name)
        {
            return GetExceptionsOnImports(name).Select(e => e.Message);
        }
    }
}
