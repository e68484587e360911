/*
 * Reads identifier and marker values from SRL artifacts. Each identifier lookup first tries a
 * GeneralData property keyed "Identifier" and falls back to the artifact's own Identifier. The
 * single-artifact and multi-artifact lookups repeat this rule, so a change to one must be copied
 * to the other. The other two helpers read the "fromArtifactIds" and "ProcessedByTransformation"
 * properties.
 */
using Cake.Indexer;
using SRL.ResourceShape;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cake.Transformations.Utils
{
    public static class UtilsForTransformations
    {
        /// <summary>
        /// Gets the identifier from artifact
        /// </summary>
        /// <param name="artifact"></param>
        /// <returns></returns>
        public static string GetIdentifierFromArtifact(SRL.ResourceShape.Artifact artifact)
        {
            // This stays empty only for a null artifact; when both sources are blank, the
            // property's value is returned, which may be null.
            string result = string.Empty;
            if (artifact != null)
            {
                // An explicit cast of a null property gives null, which the null-conditional turns
                // into a null value, but a property of another type throws InvalidCastException.
                result = ((SRL.ResourceShape.GeneralData)artifact.GetPropertyByKey("Identifier"))?.Value;
                if (string.IsNullOrWhiteSpace(result))
                {
                    if (!string.IsNullOrWhiteSpace(artifact.Identifier))
                    {
                        result = artifact.Identifier;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the identifiers from artifacts
        /// </summary>
        /// <param name="artifacts"></param>
        /// <returns></returns>
        public static string GetIdentifiersFromArtifacts(IEnumerable<SRL.ResourceShape.Artifact> artifacts)
        {
            string result = string.Empty;
            if (artifacts != null && artifacts.Count() > 0)
            {
                string identifier;
                foreach (Artifact artifact in artifacts)
                {
                    identifier = ((SRL.ResourceShape.GeneralData)artifact.GetPropertyByKey("Identifier"))?.Value;

                    if (string.IsNullOrWhiteSpace(identifier))
                    {
                        if (!string.IsNullOrWhiteSpace(artifact.Identifier))
                        {
                            identifier = artifact.Identifier;
                        }
                    }

                    // Blank identifiers are skipped, so no separator is ever doubled or trailing.
                    if (!string.IsNullOrWhiteSpace(identifier))
                    {
                        // For identifiers "A", a blank one and "B", the result is
                        // "A(##$$##&&##$$##)B".
                        result = string.IsNullOrEmpty(result) ? identifier : string.Join("(##$$##&&##$$##)", result, identifier);
                    }
                }
            }
        
            return result;
        }

        public static string GetValueOfFromArtifactIdsPropertyFromWorkproduct(Artifact workproduct)
        {
            string value = string.Empty;
            if (workproduct != null)
            {
                // Without properties the result is empty; a missing key instead yields null.
                if (workproduct.Properties?.Count > 0)
                {
                    value = ((SRL.ResourceShape.GeneralData)workproduct.GetPropertyByKey("fromArtifactIds"))?.Value;
                }
            }
            return value;
        }

        public static bool IsProcessedByTransformation(Artifact workproduct)
        {
            bool result = false;
            if (workproduct != null)
            {
                // TryParse ignores case, so "True" gives true; a missing property, null or text
                // such as "yes" leaves false.
                Boolean.TryParse(((SRL.ResourceShape.GeneralData)workproduct.GetPropertyByKey("ProcessedByTransformation"))?.Value, out result);
            }
            return result;
        }
	}
}
