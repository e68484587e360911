/*SampleExendingCAKE*/
using System.Collections.Generic;
using System.Linq;
using SRLV2;
using Cake.Indexer.PatternsTree;
using Cake.Engine;

namespace Cake.Indexer.SampleExtensionLibrary
{
    /// <summary>
    /// Picks a cluster for each input word's candidate term: the only cluster when there is exactly
    /// one, otherwise the last.
    /// </summary>
    public class SemanticDisambiguation
    {
        public static CAKERetrieval RetrievalEngine;
        public static List<InputInfo> Disambiguate(List<InputInfo> Sentence, CAKEEngine CAKEEngine, ref string log)
        {
            if (Sentence != null)
            {
                foreach (InputInfo item in Sentence)
                {
                    // Items missing a selected candidate, an input term or a cluster list are
                    // skipped without a log entry.
                    if (item.SelectedCandidate != null)
                        if (item.SelectedCandidate.InputTerm != null)
                            if (item.SelectedCandidate.InputTerm.Clusters != null)
                            {
                                // With an empty cluster list neither branch runs, so
                                // SelectedCluster keeps its previous value; with three clusters
                                // the third is chosen.
                                if (item.SelectedCandidate.InputTerm.Clusters.Count == 1)
                                    item.SelectedCandidate.InputTerm.SelectedCluster = item.SelectedCandidate.InputTerm.Clusters.First();
                                else if (item.SelectedCandidate.InputTerm.Clusters.Count > 1)
                                    item.SelectedCandidate.InputTerm.SelectedCluster = item.SelectedCandidate.InputTerm.Clusters.Last();
                            }
                }
            }
            else
                log += "\nEmpty indexingInfo\n";

            // Items are changed in place and the same list is returned; null input returns null
            // after the message is logged.
            return Sentence;
        }
    }
}
