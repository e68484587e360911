/*
 * Computes ontology statistics for a given CAKEEngine by forwarding to the StatisticsManager
 * injected through the constructor. Callers can read statistic elements for one calculation
 * strategy or for all, and can run the calculation for all strategies, one, or a set. The
 * calculate methods report success as a bool and pass the manager's error message back through an
 * out parameter.
 */
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using SRL.Mappings.Statistics.Enums;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Services
{
    /// <summary>
    /// Servicio utilizado para calcular estadisticas de la ontología
    /// </summary>
    public class StatisticService : IStatisticService
    {
        /// <summary>
        /// This is the only state held. It is set once in the constructor.
        /// </summary>
        private readonly StatisticsManager _statisticManager;

        public StatisticService(StatisticsManager statisticsManager)
        {
            _statisticManager = statisticsManager;
        }

        public IEnumerable<StatisticElementDto> GetStatisticElements(CAKEEngine engine, CalculationStrategyType calculationStrategyType)
        {
            return _statisticManager.GetStatisticElementDtos(engine, calculationStrategyType);
        }

        /// <summary>
        /// Without a strategy type, the call goes to the manager's overload that takes only the
        /// engine.
        /// </summary>
        public IEnumerable<StatisticElementDto> GetStatisticElements(CAKEEngine engine)
        {
            return _statisticManager.GetStatisticElementDtos(engine);
        }

        public bool CalculateAllOntologyStats(CAKEEngine engine, out string errorMessage)
        {
            return _statisticManager.CalculateAllOntologyStats(engine, out errorMessage);
        }

        public bool CalculateStat(CAKEEngine engine, CalculationStrategyType calculationStrategyType, out string errorMessage)
        {
            return _statisticManager.CalculateStat(engine, calculationStrategyType, out errorMessage);
        }

        /// <summary>
        /// Because this is a HashSet, a strategy type appears at most once in what is passed on.
        /// </summary>
        public bool CalculateStats(CAKEEngine engine, HashSet<CalculationStrategyType> calculationStrategyTypes, out string errorMessage)
        {
            return _statisticManager.CalculateStats(engine, calculationStrategyTypes, out errorMessage);
        }
    }
}
