using System.Collections.Generic;

using Cake.Engine;

using knowledgeMANAGER.Services.Core.DataModel;

using SRL.Mappings.Statistics.Enums;

namespace knowledgeMANAGER.Services.Services
{
    /// <summary>
    /// Interface of statistic service
    /// </summary>
    public interface IStatisticService
    {
        /// <summary>
        /// Get the available (calculated) statistic elements
        /// </summary>
        /// <param name="engine">the engine</param>
        /// <returns>Statistic element</returns>
        IEnumerable<StatisticElementDto> GetStatisticElements(CAKEEngine engine);

        /// <summary>
        /// Get the calculated statistic by type
        /// </summary>
        /// <param name="engine"> the engine </param>
        /// <param name="calculationStrategyType"> the statistic type</param>
        /// <returns>the available SpecificStatistic</returns>
        IEnumerable<StatisticElementDto> GetStatisticElements(CAKEEngine engine, CalculationStrategyType calculationStrategyType);

        /// <summary>
        /// Calculates and saves the available statistics
        /// </summary>
        /// <param name="engine">the engine</param>
        /// <returns>true if the calculation is successful otherwise false</returns>
        bool CalculateAllOntologyStats(CAKEEngine engine, out string errorMessage);

        /// <summary>
        /// Calculate statistic for the given type
        /// </summary>
        /// <param name="engine">the engine</param>
        /// <param name="calculationStrategyType"> the type of statistic to be calculated</param>
        /// <returns>true if the calculation is successful otherwise false</returns>
        bool CalculateStat(CAKEEngine engine, CalculationStrategyType calculationStrategyType, out string errorMessage);

        /// <summary>
        /// Calculate some stats
        /// </summary>
        /// <param name="engine">The engine</param>
        /// <param name="calculationStrategyTypes">List of the types of statistic to be calculated</param>
        /// <param name="errorMessage">error message to be returned if there is any</param>
        /// <returns>true if the calculation is successful otherwise false</returns>
        bool CalculateStats(CAKEEngine engine, HashSet<CalculationStrategyType> calculationStrategyTypes, out string errorMessage);
    }
}
