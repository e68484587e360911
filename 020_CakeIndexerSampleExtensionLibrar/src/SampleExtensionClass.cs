/*SampleExendingCAKE*/
using System.Linq;
using SRLV2;
using Cake.Indexer.PatternsTree;
using Cake.Engine;

namespace Cake.Indexer.SampleExtensionLibrary
{
    /// <summary>
    /// Two demo entry points that each link the engine's first two terms through its first semantic
    /// and report the result in log.
    /// </summary>
    public class SampleExtensionClass
    {
        public static Artifact SampleExtensionMethod(AuthoringInfo indexingInfo, Artifact artifactToUse, ref string log)
        {
            if (indexingInfo != null)
            {
                if (artifactToUse != null)
                {
                    // Uses the first entry of Semantics and the first two of Terms; with no
                    // semantics or fewer than two terms, First throws InvalidOperationException.
                    RSHP rshp = new RSHP(artifactToUse, artifactToUse.Engine.Semantics.Values.First());

                    Term term1 = artifactToUse.Engine.Terms.Values.First();
                    Term term2 = artifactToUse.Engine.Terms.Values.Skip(1).First();

                    KE ke1 = new KE(rshp, term1);
                    KE ke2 = new KE(rshp, term2);

                    // Plain assignment, so on success any earlier log text is replaced, while the
                    // error branches append instead.
                    log = string.Format("Created new '{0}' rshp between '{1}' and '{2}'", rshp.Kind.Name.GetFormattedSemantic(), term1.GetFormattedNormalizedName(), term2.GetFormattedNormalizedName());
                }
                else
                    log += "\nEmpty artifact to use\n";
            }
            else
                log += "\nEmpty indexingInfo\n";

            return artifactToUse;
        }

        /// <summary>
        /// Same body as SampleExtensionMethod, except that it takes an array of AuthoringInfo and
        /// checks only that the array itself is not null.
        /// </summary>
        public static Artifact SampleExtensionMethod2(AuthoringInfo [] indexingInfos, Artifact artifactToUse, ref string log)
        {
            if (indexingInfos != null)
            {
                if (artifactToUse != null)
                {
                    RSHP rshp = new RSHP(artifactToUse, artifactToUse.Engine.Semantics.Values.First());

                    Term term1 = artifactToUse.Engine.Terms.Values.First();
                    Term term2 = artifactToUse.Engine.Terms.Values.Skip(1).First();

                    KE ke1 = new KE(rshp, term1);
                    KE ke2 = new KE(rshp, term2);

                    log = string.Format("Created new '{0}' rshp between '{1}' and '{2}'", rshp.Kind.Name.GetFormattedSemantic(), term1.GetFormattedNormalizedName(), term2.GetFormattedNormalizedName());
                }
                else
                    log += "\nEmpty artifact to use\n";
            }
            else
                log += "\nEmpty indexingInfo\n";

            // Returns the same artifact whether or not a relationship was added.
            return artifactToUse;
        }

    }
}
