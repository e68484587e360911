// Stand-in for Nova, the maker's dialogue engine (assembly Nova.Core), with the members the
// integrity tests (009) call: it reads a human line, finds the engine's terms in it through the
// indexer's patterns and answers what the engine holds about each (its parent in the
// organizational hierarchy, its scope note). Written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Nova.Core.Comunication.Models;
using Nova.Core.Lumina.Models;

namespace Nova.Core.Comunication.Models
{
    /// <summary>One line a user says to the engine.</summary>
    public class JarvisInput
    {
        public JarvisInput(string text, User user)
        {
            Text = text;
            User = user;
        }

        public string Text { get; }

        public User User { get; }
    }
}

namespace Nova.Core.Lumina.Models
{
    /// <summary>What the engine answers to one input; Success when it had something to say.</summary>
    public class TextGenerationResult
    {
        public bool Success { get; set; }

        public List<string> SentencesGenerated { get; set; } = new List<string>();
    }
}

namespace Nova.Core
{
    public class Nova : IDisposable
    {
        private CAKEEngine engine;
        private Cake.Indexer.Indexer indexer;

        public Nova(CAKEEngine engine, Cake.Indexer.Indexer indexer)
            : this(engine, indexer, null)
        {
        }

        /// <summary>With an artifact the dialogue runs in its context (it is kept as Context).</summary>
        public Nova(CAKEEngine engine, Cake.Indexer.Indexer indexer, Artifact context)
        {
            this.engine = engine;
            this.indexer = indexer;
            Context = context;
        }

        public Artifact Context { get; private set; }

        /// <summary>One result per input: a sentence for each fact known about each term named in it, longest names first.</summary>
        public List<TextGenerationResult> AnalyzeAndGenerate(JarvisInput input)
        {
            if (engine == null)
                throw new ObjectDisposedException(nameof(Nova));
            var result = new TextGenerationResult();
            string[] words = (input?.Text ?? string.Empty).Split(new[] { ' ', '\t', '?', '!', '.', ',', ';', ':' }, StringSplitOptions.RemoveEmptyEntries);
            var found = new List<Term>();
            for (int start = 0; start < words.Length; start++)
            {
                for (int end = words.Length; end > start; end--)
                {
                    if (indexer != null && indexer.IndexablePatterns.TryGetValue(string.Join(" ", words, start, end - start), out Term term))
                    {
                        if (!found.Contains(term))
                            found.Add(term);
                        start = end - 1;
                        break;
                    }
                }
            }
            foreach (Term term in found)
            {
                KE parent = engine.SCM_GetAscendantsForTermAndRelationshipType(term, engine.Semantics_GeneralizationSpecialization)?.LastOrDefault();
                if (parent != null)
                    result.SentencesGenerated.Add(term.Name + " is a " + parent.Term.Name + ".");
                if (!string.IsNullOrWhiteSpace(term.ScopeNote))
                    result.SentencesGenerated.Add(term.Name + ": " + term.ScopeNote);
            }
            result.Success = result.SentencesGenerated.Count > 0;
            return new List<TextGenerationResult> { result };
        }

        public void Dispose()
        {
            engine = null;
            indexer = null;
            Context = null;
        }
    }
}
