/*
 * Loads statistic elements from the artifacts of one fixed artifact type and recalculates them by
 * calculation strategy. GetStatisticElementsInternal loads those artifacts and turns each one's
 * CodeInSource into a StatisticElement, optionally keeping one strategy; the DTO methods map those
 * elements. Every Calculate method funnels into CalculateStatistics. Under a static lock, it finds
 * or creates one element per strategy, then calculates and persists each in turn, stopping at the
 * first failure.
 */
using Cake.Engine;
using Cake.Engine.Enums;
using knowledgeMANAGER.Services.Core.DataModel;
using SRL.Mappings.Core;
using SRL.Mappings.Statistics.Elements;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.Strategies.StrategiesParameters;
using SRL.Utils;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.Managers
{
    public class StatisticsManager
    {
        /// <summary>
        /// Used three ways: as the id for getting or creating the artifact type, and as that type's
        /// name through the ArtifactTypes enum text. That text is the digits themselves if the enum
        /// has no such member. It also picks loaded artifacts by ArtifactType.JC.
        /// </summary>
        private const int OntologyStatNodeArtifactTypeId = 700000;

        /// <summary>
        /// Static, so one lock is shared by every StatisticsManager instance, and calculations run
        /// one at a time across all of them.
        /// </summary>
        private static readonly object foo_mtx = new object();

        public IEnumerable<StatisticElement> GetStatisticElements(CAKEEngine engine)
        {
            return GetStatisticElementsInternal(engine);
        }

        public IEnumerable<StatisticElement> GetStatisticElements(CAKEEngine engine, CalculationStrategyType calculationStrategyType)
        {
            return GetStatisticElementsInternal(engine, calculationStrategyType);
        }

        /// <summary>
        /// Loads the statistic node artifacts and keeps only those of that type among all loaded
        /// artifacts. Each CodeInSource becomes a StatisticElement through GetOrCreate. Null
        /// elements are dropped, and when a strategy type is given only elements of that strategy
        /// remain. If nothing is loaded, or the Artifacts map is null, the result is an empty
        /// sequence.
        /// </summary>
        private IEnumerable<StatisticElement> GetStatisticElementsInternal(CAKEEngine engine, CalculationStrategyType? calculationStrategyType = null)
        {
            var ontologyStatNodeType = engine.GetOrCreateAnArtifactType(OntologyStatNodeArtifactTypeId, ((ArtifactTypes)OntologyStatNodeArtifactTypeId).ToString());
            engine.LoadArtifacts(ontologyStatNodeType, false, true, true);
            var ontologyStatNodes = engine.Artifacts?.Values
                .Where(artifact => artifact.ArtifactType.JC == OntologyStatNodeArtifactTypeId)
                .Select(artifact => artifact.CodeInSource).ToList();
            if (ontologyStatNodes?.Count > 0)
            {
                var statisticElements = ontologyStatNodes
                .Select(codeInSource => StatisticElement.GetOrCreate(codeInSource, engine: engine))
                .Where(statistic => statistic != null && (!calculationStrategyType.HasValue || statistic.CalculationStrategyType == calculationStrategyType.Value))
                .ToList();
                return statisticElements;
            }
            return Enumerable.Empty<StatisticElement>();
        }

        public IEnumerable<StatisticElementDto> GetStatisticElementDtos(CAKEEngine engine)
        {
            var ontologyStatisticElements = GetStatisticElements(engine);
            return MapStatisticsToDtos(ontologyStatisticElements);
        }

        public IEnumerable<StatisticElementDto> GetStatisticElementDtos(CAKEEngine engine, CalculationStrategyType calculationStrategyType)
        {
            var ontologyStatisticElements = GetStatisticElements(engine, calculationStrategyType);
            return MapStatisticsToDtos(ontologyStatisticElements);
        }

        /// <summary>
        /// Null or empty input yields an empty sequence; otherwise there is one DTO per element,
        /// built into a list.
        /// </summary>
        private IEnumerable<StatisticElementDto> MapStatisticsToDtos(IEnumerable<StatisticElement> statistics)
        {
            if (statistics == null || !statistics.Any())
            {
                return Enumerable.Empty<StatisticElementDto>();
            }
            return statistics.Select(statistic => new StatisticElementDto(statistic)).ToList();
        }

        /// <summary>
        /// Calculates the four ontology strategies in this order. A failure ends the run, so the
        /// strategies after it are not calculated.
        /// </summary>
        public bool CalculateAllOntologyStats(CAKEEngine engine, out string errorMessage)
        {
            return CalculateStatistics(engine, new List<CalculationStrategyType>
            {
                CalculationStrategyType.ALL_ONTOLOGY, CalculationStrategyType.ONTOLOGY_IMD, CalculationStrategyType.ONTOLOGY_SER, CalculationStrategyType.ONTOLOGY_DES
            }, out errorMessage);
        }

        public bool CalculateStat(CAKEEngine engine, CalculationStrategyType calculationStrategyType, out string errorMessage)
        {
            return CalculateStatistics(engine, new List<CalculationStrategyType> { calculationStrategyType }, out errorMessage);
        }

        public bool CalculateStats(CAKEEngine engine, HashSet<CalculationStrategyType> calculationStrategyTypes, out string errorMessage)
        {
            // Strategies are calculated in the set's enumeration order.
            return CalculateStatistics(engine, calculationStrategyTypes?.ToList(), out errorMessage);
        }

        /// <summary>
        /// Returns false with an empty message when there are no strategies. For each strategy, it
        /// reuses the first loaded element of that strategy or creates one, then calculates it and
        /// persists it at once, so strategies finished before a failure stay persisted. The element
        /// list is loaded before the lock is taken.
        /// </summary>
        private bool CalculateStatistics(CAKEEngine engine, List<CalculationStrategyType> strategies, out string errorMessage)
        {
            var result = false;
            errorMessage = string.Empty;
            var allStatisticElements = GetStatisticElements(engine)?.ToList() ?? new List<StatisticElement>();

            lock (foo_mtx)
            {

                foreach (CalculationStrategyType strategyType in strategies)
                {
                    StatisticElement elementToCalculate = allStatisticElements.FirstOrDefault(stat => stat.CalculationStrategyType == strategyType);

                    // There is no element for this strategy yet. Create one with no edited
                    // statistic and add it to the list so a later lookup in this call finds it.
                    if (elementToCalculate == null)
                    {
                        OntologyStrategyParameters ontologyStrategyParameters = new OntologyStrategyParameters
                        {
                            Engine = engine,
                            EditedStatistic = null
                        };
                        elementToCalculate = StatisticElement.Create(engine, ontologyStrategyParameters, strategyType);
                        allStatisticElements.Add(elementToCalculate);
                    }
                    else
                    {
                        var statistic = elementToCalculate.StatisticAsString.Deserialize<SRL.Mapping.Statistics.Interfaces.IStatistic>(false);
                        // EditedStatistic gets the element's current Statistic when that is a
                        // NumericTimeSeriesStatistic, and null otherwise.
                        var ontologyStatisticParameters = new OntologyStrategyParameters
                        {
                            Engine = engine,
                            EditedStatistic = elementToCalculate.Statistic as SRL.Mappings.Statistics.StatisticModels.NumericTimeSeriesStatistic
                        };
                        elementToCalculate.SetParameters(ontologyStatisticParameters);
                    }
                    // Guards against Create returning null. In that case the strategy is skipped
                    // and result keeps its previous value.
                    if (elementToCalculate != null)
                    {
                        result = elementToCalculate.CalculateStatistic();
                        if (!result)
                        {
                            // The message names the failing element by CodeInSource, the loop
                            // ends, and result stays false.
                            errorMessage = $"Error calculating the statistic {elementToCalculate.CodeInSource}";
                            break;
                        }
                        else
                        {
                            elementToCalculate.PERSIST_in_SAS(true, true, null);
                        }
                    }
                }
            }

            return result;
        }
    }
}
