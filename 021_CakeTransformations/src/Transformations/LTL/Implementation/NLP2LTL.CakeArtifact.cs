/*
 * Turns a CAKE artifact's requirement sentence, read from its Description, into an LTL formula by
 * calling the string overload of Transform_Private. A non-empty formula is wrapped in a new
 * artifact that carries the formula and its variables, and the input artifact is marked as
 * processed. The list of artifacts made so far is created on the first call and kept across calls.
 * That same list is handed back through allTransformationsSoFar every time, so callers see every
 * artifact produced so far, not only the current one.
 */
using Cake.Transformations.PublicConstants;
using System;
using System.Collections.Generic;

namespace Cake.Transformations.Transformations.LTL.Implementation
{
    internal partial class NLP2LTL
    {
        /// <summary>
        /// Created on the first call and then only appended to. Callers receive this list itself
        /// through the out parameter, not a copy.
        /// </summary>
        private List<Cake.Engine.Artifact> _InternalAllTransformationsSoFarAsCakeArtifact;

        /// <summary>
        /// Wraps the formula for one CAKE artifact as a new artifact, as the SRL form does: the
        /// input artifact's Description is the requirement sentence, the new artifact holds the
        /// formula as Description and the variables as metas, and the input is marked as processed.
        /// </summary>
        private Cake.Engine.Artifact Transform_Private(Cake.Engine.Artifact inputAsCakeArtifact, ref string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
        {
            Cake.Engine.Artifact artifactTransformed = null;
            // Creating the list before the input checks means allTransformationsSoFar is never
            // null, even when the input or the engine is null.
            if (_InternalAllTransformationsSoFarAsCakeArtifact == null)
            {
                _InternalAllTransformationsSoFarAsCakeArtifact = new List<Cake.Engine.Artifact>();
            }
            // With a null input or engine nothing is transformed: the method returns null and the
            // list stays as it was.
            if (inputAsCakeArtifact != null && _Engine != null)
            {
                string inputVariables = string.Empty;
                string outputVariables = string.Empty;
                // The string overload fills in the input and output variable strings and appends
                // to log. Its own list of string results is not used here.
                string ltl = Transform_Private(inputAsCakeArtifact.Description, ref inputVariables, ref outputVariables, ref log, out IEnumerable<string> allTransformationsSoFarAsStrings);
                // An empty or whitespace-only formula creates no artifact and leaves the input
                // unmarked, so the returned value is null for that input.
                if (!string.IsNullOrWhiteSpace(ltl))
                {
                    // Each call adds a new GUID to the name, so two runs on the same input
                    // artifact give artifacts with different names.
                    artifactTransformed = new Cake.Engine.Artifact(_Engine, string.Format(nameArtifactFormat, inputAsCakeArtifact.Name, Guid.NewGuid().ToString()), _Engine.ObjectArtifactType, string.Empty, null, _Engine.WorkingLanguage);
                    artifactTransformed.Description = ltl;
                    new Cake.Engine.Meta(artifactTransformed, true, TransformationsConstants.InputVariablesDataKey, inputVariables);
                    new Cake.Engine.Meta(artifactTransformed, true, TransformationsConstants.OutputVariablesDataKey, outputVariables);
                    // Records the input's InternalCode so the new artifact can be traced back to
                    // the artifact it came from.
                    new Cake.Engine.Meta(artifactTransformed, true, TransformationsConstants.FromArtifactIdsDataKey, inputAsCakeArtifact.InternalCode.ToString());
                    // The input is marked only after a formula was made, so an input that gave
                    // none is not flagged as processed.
                    new Cake.Engine.Meta(inputAsCakeArtifact, true, TransformationsConstants.ArtifactProcessedByTransformation, true.ToString());
                    _InternalAllTransformationsSoFarAsCakeArtifact.Add(artifactTransformed);
                }
            }
            // Hands out the shared list, whether or not this call added an artifact to it.
            allTransformationsSoFar = _InternalAllTransformationsSoFarAsCakeArtifact;
            return artifactTransformed;
        }
    }
}
