/*
 * Narrows persisted test results to the runs whose date falls in a chosen window and, optionally,
 * to one test type. FilterTestResults gives each result a new run dictionary holding only the
 * entries IsKeyInDateRange accepts, so the caller's TestResult objects are changed in place. It
 * then drops results of other types. The window is relative to the current local time, or is the
 * fixed StartDate to EndDate range.
 */
using Nova.Integrity;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using System;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class IntegrityFilter
    {
        public FilterType FilterType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public TestType TestType { get; set; }

        /// <summary>
        /// Null input gives an empty list. A result whose runs all fall outside the window is still
        /// kept, with an empty dictionary, unless the type check removes it. A result with a null
        /// dictionary is kept untouched.
        /// </summary>
        public List<TestResult> FilterTestResults(List<TestResult> testResults)
        {
            if (testResults == null)
            {
                return new List<TestResult>();
            }

            var testResultsFiltered = new List<TestResult>();

            foreach (TestResult testResult in testResults)
            {
                if (testResult.TestInformationResult != null)
                {
                    Dictionary<DateTime, TestInformationResult> testInformationResults = new Dictionary<DateTime, TestInformationResult>();

                    foreach (var informationResult in testResult.TestInformationResult)
                    {
                        if (!IsKeyInDateRange(informationResult.Key))
                        {
                            continue;
                        }
                        testInformationResults[informationResult.Key] = informationResult.Value;
                    }
                    testResult.TestInformationResult = testInformationResults;
                }
                testResultsFiltered.Add(testResult);
            }

            // The default TestType value means no type filter.
            if (TestType != default(TestType))
            {
                var res = new List<TestResult>();
                foreach (var test in testResultsFiltered)
                {
                    if (test.TestType == TestType)
                    {
                        res.Add(test);
                    }
                }
                testResultsFiltered = res;
            }

            return testResultsFiltered;
        }

        /// <summary>
        /// Compares calendar days only: the key and the relative bound are both cut to midnight, so
        /// a run from exactly 7 days ago passes LastWeek at any hour. For Custom, a null StartDate
        /// or EndDate makes the lifted comparison false, so no run passes. Runs on EndDate's own
        /// day are admitted whatever its time part.
        /// </summary>
        private bool IsKeyInDateRange(DateTime key)
        {
            key = key.Date;

            switch (FilterType)
            {
                case FilterType.LastWeek:
                    return key >= DateTime.Now.AddDays(-7).Date;
                case FilterType.LastMonth:
                    return key >= DateTime.Now.AddMonths(-1).Date;
                case FilterType.LastYear:
                    return key >= DateTime.Now.AddYears(-1).Date;
                case FilterType.Custom:
                    return key >= StartDate && key <= EndDate;
                case FilterType.All:
                default:
                    return true;
            }
        }
    }
}
