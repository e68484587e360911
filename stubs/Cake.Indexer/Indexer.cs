// Stand-in for the CAKE indexer, the maker's NLP engine (assembly Cake.Indexer): here only what
// the integrity tests (009, 010) call, the tree of indexable patterns built from the terms of the
// engine it indexes for. Written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Engine.Enums;

namespace Cake.Indexer
{
    public partial class Indexer : IDisposable
    {
        private Dictionary<string, Term> indexablePatterns;

        public Indexer(CAKEEngine repository)
        {
            Repository = repository;
        }

        /// <summary>The engine whose terms are indexed.</summary>
        public CAKEEngine Repository { get; private set; }

        /// <summary>The indexable patterns of the last refresh (built on first use): each term's name to the term.</summary>
        public IReadOnlyDictionary<string, Term> IndexablePatterns
        {
            get
            {
                if (indexablePatterns == null)
                    RefreshPatternsTreeWithAllIndexablePatterns();
                return indexablePatterns;
            }
        }

        /// <summary>Rebuilds the patterns from every term of the engine that is not deleted; a pivot term wins over a translation of the same name.</summary>
        public void RefreshPatternsTreeWithAllIndexablePatterns()
        {
            var patterns = new Dictionary<string, Term>(StringComparer.OrdinalIgnoreCase);
            foreach (Term term in Repository?.Terms.Values.Where(t => t.State != CAKEElementState.Deleted && !string.IsNullOrWhiteSpace(t.Name)).OrderBy(t => t.IsPivotLanguage() ? 0 : 1) ?? Enumerable.Empty<Term>())
            {
                string pattern = string.Join(" ", term.Name.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                if (!patterns.ContainsKey(pattern))
                    patterns[pattern] = term;
            }
            indexablePatterns = patterns;
        }

        /// <summary>Releases the patterns; the next use builds them again.</summary>
        public void Dispose()
        {
            indexablePatterns = null;
        }
    }
}
