using Nova.Integrity;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.DataModel
{
	/// <summary>
	/// One test with its latest run and its full run history, keyed by execution date.
	/// </summary>
	public class TestResultsDTO
	{
		public TestResultsDTO(string name, TestType testType, TestInformationResult testInformationResult)
		{
			Name = name;
			TestType = testType;
			LastTestInformationResult = testInformationResult;
		}

		/// <summary>
		/// A null result leaves all properties at defaults, with LastExecutionDate at
		/// DateTime.MinValue.
		/// </summary>
		public TestResultsDTO(TestResult testResult)
		{
			if (testResult != null)
			{
				Name = testResult.Name;
				TestType = testResult.TestType;

				TestInformationResult testInformationResult = null;
				// The latest run is the one with the greatest date key; the ?. guard only covers a
				// null dictionary, and Keys.Max() throws on an empty one.
				LastTestInformationResult = testResult.TestInformationResult?.TryGetValue(testResult.TestInformationResult.Keys.Max(), out testInformationResult) == true ? testInformationResult : null;
				// This reads the dictionary without the null guard used just above.
				LastExecutionDate = testResult.TestInformationResult.Keys.Max();
				// The caller's dictionary is stored as is, so later changes to it show here.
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
