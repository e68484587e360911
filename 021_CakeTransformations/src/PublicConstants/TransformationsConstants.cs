/*
 * Shared keys for input variables, output variables, source artifact ids and processed artifacts,
 * plus a fixed pattern string used with the source artifact ids key.
 */
using System;

namespace Cake.Transformations.PublicConstants
{
  public static class TransformationsConstants
  {
    public const String InputVariablesDataKey = "inputVariables";

    public const String OutputVariablesDataKey = "outputVariables";

    public const String FromArtifactIdsDataKey = "fromArtifactIds";

    public const String FormatFor_FromArtifactIdsDataKey = "(##$$##&&##$$##)";

    public const String ArtifactProcessedByTransformation = "ProcessedByTransformation";
  }
}
