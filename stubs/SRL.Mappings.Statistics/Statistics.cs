// Stand-in for the statistics of the maker's SRL statistics library (assembly
// SRL.Mappings.Statistics): statistic elements stored as artifacts of the engine, calculated from
// the engine's ontology by their strategy, as 010's StatisticsManager calls them. Written from
// the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Engine.Enums;
using Newtonsoft.Json;
using SRL.Mapping.Statistics.Interfaces;
using SRL.Mappings.Core;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.StatisticModels;
using SRL.Mappings.Statistics.Strategies.StrategiesParameters;

namespace SRL.Mapping.Statistics.Interfaces
{
    /// <summary>A calculated statistic.</summary>
    public interface IStatistic
    {
    }
}

namespace SRL.Mappings.Statistics.StatisticModels
{
    /// <summary>Values over time: one value per calculation.</summary>
    public class NumericTimeSeriesStatistic : IStatistic
    {
        public SortedDictionary<DateTime, double> Values { get; set; } = new SortedDictionary<DateTime, double>();
    }
}

namespace SRL.Mappings.Statistics.Strategies.StrategiesParameters
{
    public class OntologyStrategyParameters
    {
        public CAKEEngine Engine { get; set; }

        /// <summary>The statistic a new value is added to (a new one when null).</summary>
        public NumericTimeSeriesStatistic EditedStatistic { get; set; }
    }
}

namespace SRL.Mappings.Statistics.Elements
{
    /// <summary>
    /// A statistic of the ontology, kept as an artifact of type OntologyStatNode whose metas hold
    /// its strategy, description and values.
    /// </summary>
    public class StatisticElement : MappeableElement
    {
        private const string StrategyTag = "CalculationStrategyType";
        private const string DescriptionTag = "Description";
        private const string StatisticTag = "Statistic";
        private const string ScheduledTag = "ScheduledStatistic";

        private static readonly JsonSerializerSettings statisticSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private CAKEEngine engine;
        private OntologyStrategyParameters parameters;

        public CalculationStrategyType CalculationStrategyType { get; private set; }

        public IStatistic Statistic { get; private set; }

        /// <summary>The statistic as JSON naming its type.</summary>
        public string StatisticAsString => Statistic == null ? null : JsonConvert.SerializeObject(Statistic, typeof(IStatistic), statisticSettings);

        public bool ScheduledStatistic { get; set; }

        /// <summary>The element stored under the code, or null when the engine holds none.</summary>
        public static StatisticElement GetOrCreate(string codeInSource, CAKEEngine engine = null)
        {
            Artifact artifact = engine?.Artifacts.Values.FirstOrDefault(a => a.ArtifactType?.JC == (int)ArtifactTypes.OntologyStatNode && a.CodeInSource == codeInSource && a.State != CAKEElementState.Deleted);
            if (artifact == null)
                return null;
            string Value(string tag) => artifact.MetaProperties.FirstOrDefault(m => m.TagAsString == tag)?.ValueAsString;
            if (!Enum.TryParse(Value(StrategyTag), out CalculationStrategyType strategy))
                return null;
            string statistic = Value(StatisticTag);
            return new StatisticElement
            {
                engine = engine,
                CodeInSource = codeInSource,
                ME_Name = artifact.Name,
                ME_Description = Value(DescriptionTag),
                CalculationStrategyType = strategy,
                ScheduledStatistic = Value(ScheduledTag) == bool.TrueString,
                Statistic = string.IsNullOrEmpty(statistic) ? null : JsonConvert.DeserializeObject<IStatistic>(statistic, statisticSettings)
            };
        }

        public static StatisticElement Create(CAKEEngine engine, OntologyStrategyParameters parameters, CalculationStrategyType strategy)
        {
            return new StatisticElement
            {
                engine = engine,
                parameters = parameters,
                CodeInSource = "STAT_" + strategy + "_" + engine.NextCode(),
                ME_Name = strategy.ToString(),
                ME_Description = Describe(strategy),
                CalculationStrategyType = strategy
            };
        }

        public void SetParameters(OntologyStrategyParameters parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>Adds the value of the strategy, counted now on the engine, to the statistic.</summary>
        public bool CalculateStatistic()
        {
            CAKEEngine source = parameters?.Engine ?? engine;
            if (source == null)
                return false;
            var terms = source.Terms.Values.Where(t => t.State != CAKEElementState.Deleted).ToList();
            double value;
            switch (CalculationStrategyType)
            {
                case CalculationStrategyType.ALL_ONTOLOGY:
                    value = terms.Count;
                    break;
                case CalculationStrategyType.ONTOLOGY_IMD:
                    value = terms.Count(t => t.GetMetasOfThisTerm().Any());
                    break;
                case CalculationStrategyType.ONTOLOGY_SER:
                    value = source.TotalNumOfRSHPsInEngine();
                    break;
                case CalculationStrategyType.ONTOLOGY_DES:
                    value = terms.Count(t => !string.IsNullOrWhiteSpace(t.ScopeNote));
                    break;
                default:
                    return false;
            }
            var series = parameters?.EditedStatistic ?? Statistic as NumericTimeSeriesStatistic ?? new NumericTimeSeriesStatistic();
            series.Values[DateTime.Now] = value;
            Statistic = series;
            return true;
        }

        /// <summary>Writes the element to its artifact (made on the first write) and saves it.</summary>
        public override bool PERSIST_in_SAS(bool incremental, bool save, object transaction)
        {
            CAKEEngine target = parameters?.Engine ?? engine;
            if (target == null)
                return false;
            ArtifactType type = target.GetOrCreateAnArtifactType((int)ArtifactTypes.OntologyStatNode, ArtifactTypes.OntologyStatNode.ToString());
            Artifact artifact = target.Artifacts.Values.FirstOrDefault(a => a.ArtifactType == type && a.CodeInSource == CodeInSource)
                ?? new Artifact(target, ME_Name, type, null, null, target.PivotLanguage) { CodeInSource = CodeInSource };
            void Set(string tag, string value)
            {
                Meta meta = artifact.MetaProperties.FirstOrDefault(m => m.TagAsString == tag);
                if (meta == null)
                    new Meta(artifact, true, tag, value);
                else
                    meta.ValueAsString = value;
            }
            Set(StrategyTag, CalculationStrategyType.ToString());
            Set(DescriptionTag, ME_Description);
            Set(StatisticTag, StatisticAsString);
            Set(ScheduledTag, ScheduledStatistic.ToString());
            return !save || artifact.Save(incremental);
        }

        private static string Describe(CalculationStrategyType strategy)
        {
            switch (strategy)
            {
                case CalculationStrategyType.ONTOLOGY_IMD:
                    return "Terms with metadata";
                case CalculationStrategyType.ONTOLOGY_SER:
                    return "Relationships";
                case CalculationStrategyType.ONTOLOGY_DES:
                    return "Terms with a description";
                default:
                    return "Terms of the ontology";
            }
        }
    }
}
