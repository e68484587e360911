/*
 * Carries a statistic element's name, source code, description, calculation strategy, statistic
 * and scheduled flag. These are filled either from explicit values or copied from a
 * StatisticElement.
 */
using SRL.Mapping.Statistics.Interfaces;
using SRL.Mappings.Statistics.Elements;
using SRL.Mappings.Statistics.Enums;

namespace knowledgeMANAGER.Services.Core.DataModel
{
	public class StatisticElementDto
	{
		public StatisticElementDto(string me_Name, string codeInSource, string description, CalculationStrategyType calculationStrategyType, IStatistic statistic, bool isScheduledStatistic)
		{
			ME_Name = me_Name;
			CodeInSource = codeInSource;
			Description = description;
			CalculationStrategyType = calculationStrategyType;
			Statistic = statistic;
			IsScheduledStatistic = isScheduledStatistic;
		}

		/// <summary>
		/// A null element leaves every property at its default: null strings and statistic, the
		/// enum's default value, and false.
		/// </summary>
		public StatisticElementDto(StatisticElement statisticElement)
		{
			if (statisticElement != null)
			{
				ME_Name = statisticElement.ME_Name;
				CodeInSource = statisticElement.CodeInSource;
				Description = statisticElement.ME_Description;
				CalculationStrategyType = statisticElement.CalculationStrategyType;
				Statistic = statisticElement.Statistic;
				IsScheduledStatistic = statisticElement.ScheduledStatistic;
			}
		}

		public string ME_Name { get; set; }

		public string CodeInSource { get; set; }

		public string Description { get; set; }

		public CalculationStrategyType CalculationStrategyType { get; set; }

		/// <summary>
		/// The statistic is assigned by reference, so it is the same object the source element
		/// holds.
		/// </summary>
		public IStatistic Statistic { get; set; }

		public bool IsScheduledStatistic { get; set; }
	}
}
