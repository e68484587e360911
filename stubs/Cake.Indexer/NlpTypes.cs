// Stand-in for the indexing results of the CAKE indexer (the maker's NLP engine): what IndexText
// hands back for each sentence (AuthoringInfo), each token of it (InputInfo) and the terms found
// (InputTerm); the retrieval engine class the sample extensions name. Written from the callers
// (020, 021).
using System.Collections.Generic;
using Cake.Engine;

namespace Cake.Indexer.PatternsTree
{
    /// <summary>The indexing of one sentence: its tokens and the artifact its relationships went to.</summary>
    public class AuthoringInfo
    {
        public string Text { get; set; }

        public Artifact Artifact { get; set; }

        public List<InputInfo> InputPhrase { get; } = new List<InputInfo>();
    }

    /// <summary>One token of a sentence; AbsolutePosition is its index in the sentence.</summary>
    public class InputInfo
    {
        public int AbsolutePosition { get; set; }

        public string Text { get; set; }

        public InputTerm InputTerm { get; set; }

        public Candidate SelectedCandidate { get; set; }
    }

    /// <summary>A reading of a token: the engine's term it matched.</summary>
    public class Candidate
    {
        public InputTerm InputTerm { get; set; }
    }

    /// <summary>The term a token matched, with the clusters (meanings) it belongs to and the one chosen.</summary>
    public class InputTerm
    {
        public Term Term { get; set; }

        public HashSet<SemanticItem> Clusters { get; set; } = new HashSet<SemanticItem>();

        public SemanticItem SelectedCluster { get; set; }
    }
}

namespace SRLV2
{
    /// <summary>The retrieval engine over an indexer's engine.</summary>
    public class CAKERetrieval
    {
        public CAKERetrieval(Cake.Indexer.Indexer indexer)
        {
            Indexer = indexer;
        }

        public Cake.Indexer.Indexer Indexer { get; private set; }
    }
}
