/*
 * Summarizes one test's results: its name, its type, the latest run's information and date, and
 * the full run history keyed by date. The first constructor takes name, type and latest result
 * directly, and sets no date or history. The second derives everything from a TestResult.
 */
using Nova.Integrity;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.DataModel
{
	public class TestResultsDTO
	{
		public TestResultsDTO(string name, TestType testType, TestInformationResult testInformationResult)
		{
			Name = name;
			TestType = testType;
			LastTestInformationResult = testInformationResult;
		}

		/// <summary>
		/// A null testResult leaves Name null, LastExecutionDate at its default, and both result
		/// members null.
		/// </summary>
		public TestResultsDTO(TestResult testResult)
		{
			if (testResult != null)
			{
				Name = testResult.Name;
				TestType = testResult.TestType;

				TestInformationResult testInformationResult = null;
				// The latest run is the one with the greatest date key; a null or
				// empty dictionary leaves it null.
				LastTestInformationResult = testResult.TestInformationResult?.Count > 0 && testResult.TestInformationResult.TryGetValue(testResult.TestInformationResult.Keys.Max(), out testInformationResult) ? testInformationResult : null;
				// A null or empty dictionary leaves the date at DateTime.MinValue.
				LastExecutionDate = testResult.TestInformationResult?.Count > 0 ? testResult.TestInformationResult.Keys.Max() : DateTime.MinValue;
				// The history is the source's own dictionary, not a copy, so later changes to it
				// show here too.
				AllTestsInformationResults = testResult.TestInformationResult;
			}
		}

		public string Name { get; set; }

		public TestType TestType { get; set; }

		public DateTime LastExecutionDate { get; set; }

		public TestInformationResult LastTestInformationResult { get; set; }

		public Dictionary<DateTime, TestInformationResult> AllTestsInformationResults { get; set; }
	}
}
