/*
 * Maps a transformation configuration to a runnable transformation and lists the configurations on
 * offer. CreateTransformation picks the class by the configuration's runtime type, and only the
 * LTL transformation receives the indexer. GetAllTransformations builds one LTL and one Strix
 * configuration, and only the LTL one receives the engine.
 */
using Cake.Engine;
using Cake.Indexer;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.Executable.Resources;
using Cake.Transformations.Transformations.Executable.Strix;
using Cake.Transformations.Transformations.LTL;
using Cake.Transformations.Transformations.LTL.Resources;
using System.Collections.Generic;

namespace Cake.Transformations
{
	public static class Factory
	{
		/// <summary>
		/// Creates the transformation.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <returns></returns>
		public static TransformationBase CreateTransformation(TransformationConfigurationBase configuration, Indexer.Indexer indexer)
		{
			// Stays null when the configuration is neither known type, a null configuration
			// included, so callers must check the result.
			TransformationBase result = null;

			if (configuration is LTLTransformationConfiguration ltlTransformationConfiguration)
			{
				result = new LTLTransformation(ltlTransformationConfiguration, indexer);
			}
			else if (configuration is StrixTransformationConfiguration strixTransformationConfiguration)
			{
				result = new StrixTransformation(strixTransformationConfiguration);

			}
			return result;
		}

		public static IEnumerable<TransformationConfigurationBase> GetAllTransformations(CAKEEngine engine)
		{
      List<TransformationConfigurationBase> result = new List<TransformationConfigurationBase>();

      LTLTransformationConfiguration ltl = new LTLTransformationConfiguration(engine, LTLResources.LTLTransformationName, LTLResources.LTLTransformationDescription);
      result.Add(ltl);

      // The Strix constructor takes no engine and passes null to its base.
      StrixTransformationConfiguration strix = new StrixTransformationConfiguration(ExecutableResources.StrixTransformationName, ExecutableResources.StrixTransformationDescription);
			result.Add(strix);

			return result;
		}
	}
}
