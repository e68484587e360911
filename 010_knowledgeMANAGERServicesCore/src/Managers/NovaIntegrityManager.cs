/*
 * Runs integrity tests through a Nova.Integrity runner and reads their results back from meta
 * properties on the data store's artifact of type JARVIS_TEST. The Calculate methods run tests
 * first and then read. The Get methods only read. Every read goes through GetTestResultsFromMetas,
 * which deserializes each meta into a TestResult, selects by test name, applies the
 * IntegrityFilter and wraps each survivor in a TestResultsDTO. GetIntegrityStats builds totals and
 * per-day pass and fail counts from the same read.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using Nova.Integrity;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.Managers
{
    public class NovaIntegrityManager
    {
        /// <summary>
        /// Runs tests and stores custom ones. Results in this class are always read from the data
        /// store, never from this object.
        /// </summary>
        private Nova.Integrity.NovaIntegrityManager _testManager;
        private DataStore _dataStore;
        /// <summary>
        /// Name of the artifact type whose meta properties each hold one serialized TestResult
        /// tagged with the test name. It is used both to resolve the type and to find the artifact.
        /// </summary>
        private readonly string artifactType = "JARVIS_TEST";
        private const string customTestFolder = "ConversationTests";
        public NovaIntegrityManager(DataStore dataStore)
        {
            _dataStore = dataStore;
            // Custom tests are stored in the ConversationTests folder under the application base
            // directory (which ends with a separator in some hosts and not in others).
            _testManager = new Nova.Integrity.NovaIntegrityManager(dataStore.Engine, dataStore.Indexer, System.IO.Path.Combine(AppContext.BaseDirectory, customTestFolder));
        }

        /// <summary>
        /// Runs every test, then returns every stored result that passes the filter, whether the
        /// test succeeded or failed.
        /// </summary>
        public List<TestResultsDTO> CalculateAllIntegrityTests(IntegrityFilter filter)
        {
            _testManager.ExecuteAllTests();
            return GetTestResultsFromMetas(filter);
        }

        public List<TestResultsDTO> CalculateIntegrityTests(IEnumerable<string> testNames, IntegrityFilter filter)
        {
            // If the run reports not executed, the error message is discarded and an empty list
            // comes back. Passing string.Empty rather than null as testName makes
            // GetTestResultsFromMetas match against testNames, because a null testName would
            // select every test.
            _testManager.ExecuteTest(testNames.ToList(), out bool executed, out string errorMessage);
            return !executed ? new List<TestResultsDTO>() : GetTestResultsFromMetas(filter, string.Empty, testNames?.ToHashSet());
        }

        public TestResultsDTO CalculateIntegrityTest(string testName, IntegrityFilter filter)
        {
            _testManager.ExecuteTest(testName, out bool executed, out string errorMessage);
            // Gives null when the run is not executed, when no stored result has this name, or
            // when the filter's TestType removes it.
            return !executed ? null : GetTestResultsFromMetas(filter, testName)?.FirstOrDefault();
        }

        public TestResultsDTO GetIntegrityResult(string testName, IntegrityFilter filter)
        {
            // Reads the stored result without running the test. It returns null in the same cases,
            // apart from execution.
            return GetTestResultsFromMetas(filter, testName)?.FirstOrDefault();
        }

        public List<TestResultsDTO> GetIntegrityResults(IntegrityFilter filter)
        {
            return GetTestResultsFromMetas(filter);
        }

        public bool AddCustomTest(TestInformationConfiguration testConfiguration)
        {
            // Returns only the runner's success flag; its error message is dropped.
            return _testManager.AddCustomTest(testConfiguration, out string errorMessage);
        }

        /// <summary>
        /// Returns false for null or empty input. Adds the tests in order and stops at the first
        /// failure, returning false. Tests added before the failure are not removed here.
        /// </summary>
        public bool AddCustomTests(IEnumerable<TestInformationConfiguration> testConfigurations)
        {
            var operationResult = false;
            if (testConfigurations != null && testConfigurations.Any())
            {
                foreach (var testConf in testConfigurations)
                {
                    operationResult = _testManager.AddCustomTest(testConf, out string errorMessage);
                    if (!operationResult)
                    {
                        break;
                    }
                }
            }
            return operationResult;            
        }

        /// <summary>
        /// Returns null when no test has a latest run inside the filter's window. TotalTests, the
        /// pass and fail totals and TotalExecutionTime come from each test's latest run only. The
        /// by-date counts cover every run in the window.
        /// </summary>
        public IntegrityStats GetIntegrityStats(IntegrityFilter filter)
        {
            IntegrityStats stats = null;
            // A test with no run in the filter's range has no latest run and is left out.
            List<TestResultsDTO> testResults = GetTestResultsFromMetas(filter).Where(x => x.LastTestInformationResult != null).ToList();

            if (testResults?.Count > 0)
            {
                var totalTests = testResults.Count;
                var totalFailedTests = testResults.Count(x => !x.LastTestInformationResult.Success);
                var totalPassedTests = totalTests - totalFailedTests;
                TimeSpan totalExecutionTime = new TimeSpan();
                Dictionary<DateTime, int> failedTestsByDate = new Dictionary<DateTime, int>();
                Dictionary<DateTime, int> passedTestByDate = new Dictionary<DateTime, int>();
                Dictionary<DateTime, int> totalTestsByDate = new Dictionary<DateTime, int>();
                Dictionary<DateTime, HashSet<string>> testsTrakerByDate = new Dictionary<DateTime, HashSet<string>>();

                foreach (TestResultsDTO testDTO in testResults)
                {
                    foreach (var allTestInfo in testDTO.AllTestsInformationResults)
                    {
                        // Counts a test at most once per calendar day: the first of its runs
                        // enumerated for that day decides pass or fail, and later runs that day
                        // are skipped. For example, a failed run at 09:00 and a passed run at
                        // 17:00 on one day add one to that day's total and one to failed or
                        // passed, whichever was enumerated first.
                        if (testsTrakerByDate.ContainsKey(allTestInfo.Key.Date))
                        {
                            if (testsTrakerByDate.ContainsKey(allTestInfo.Key.Date) && testsTrakerByDate[allTestInfo.Key.Date].Contains(testDTO.Name))
                            {
                                continue;
                            }
                        }
                        UpdateDictionary(totalTestsByDate, allTestInfo.Key);

                        if (allTestInfo.Value.Success)
                        {
                            UpdateDictionary(passedTestByDate, allTestInfo.Key);
                        }
                        else
                        {
                            UpdateDictionary(failedTestsByDate, allTestInfo.Key);
                        }

                        if (!testsTrakerByDate.ContainsKey(allTestInfo.Key.Date))
                        {
                            testsTrakerByDate.Add(allTestInfo.Key.Date, new HashSet<string>());
                        }
                        testsTrakerByDate[allTestInfo.Key.Date].Add(testDTO.Name);
                    }
                    // Sums only the latest run's time, one per test.
                    totalExecutionTime += testDTO.LastTestInformationResult.ExecutionTime;
                }

                stats = new IntegrityStats
                {
                    TotalTests = totalTests,
                    TotalExecutionTime = totalExecutionTime,
                    TotalFailedTests = totalFailedTests,
                    TotalPassedTests = totalPassedTests,
                    FailedTestByDate = failedTestsByDate,
                    PassedTestByDate = passedTestByDate,
                    TotalTestsByDate = totalTestsByDate
                };

                testsTrakerByDate?.Clear();
                testsTrakerByDate = null;
            }

            return stats;
        }

        /// <summary>
        /// Deserializes every meta before the name check, and reads only the first artifact of the
        /// type. Selection works as follows. A null testName takes every test, even when testNames
        /// is set. A non-empty testName takes the first tag equal to it, ignoring case, and stops.
        /// Otherwise a tag is taken when testNames holds it, ignoring case.
        /// </summary>
        private List<TestResultsDTO> GetTestResultsFromMetas(IntegrityFilter filter, string testName = null, HashSet<string> testNames = null)
        {
            var artifactType = _dataStore.Engine.ArtifactTypeFromName(this.artifactType, true);
            _dataStore.Engine.LoadArtifacts(artifactType, true, true, true);
            var testArtifact = _dataStore.Engine.Artifacts.Values.FirstOrDefault(x => string.Equals(x.ArtifactType.Name, this.artifactType));
            var testResultsPersisted = new List<TestResult>();
            List<TestResultsDTO> testResults = new List<TestResultsDTO>();

            if (testArtifact != null)
            {
                foreach (var meta in testArtifact.MetaProperties)
                {
                    var testResult = meta.ValueAsString.Deserialize<TestResult>(true);
                    // && binds tighter than ||, so this reads as: a null name, or a matching
                    // non-empty name, or a tag found in testNames. This Contains is the LINQ
                    // overload with a comparer, which walks the set instead of using its hash
                    // lookup.
                    if (testName == null || (!string.IsNullOrEmpty(testName) && string.Equals(testName, meta.TagAsString, StringComparison.OrdinalIgnoreCase)
                        || (testNames != null && testNames.Contains(meta.TagAsString.ToLower(), StringComparer.OrdinalIgnoreCase))))
                    {
                        testResultsPersisted.Add(testResult);
                        if (!string.IsNullOrEmpty(testName))
                        {
                            break;
                        }                        
                    }
                }

                if (testResultsPersisted?.Count > 0)
                {
                    // The filter rewrites each result's run dictionary in place and may drop
                    // results by type.
                    testResultsPersisted = filter.FilterTestResults(testResultsPersisted);
                    if (testResultsPersisted?.Count > 0)
                    {
                        foreach (var testResult in testResultsPersisted)
                        {
                            testResults.Add(new TestResultsDTO(testResult));
                        }
                    }
                }
            }
            return testResults;
        }

        /// <summary>
        /// Counts per calendar day. For example, runs at 08:00 and 20:00 on the same day leave a
        /// single midnight key with value 2.
        /// </summary>
        private static void UpdateDictionary(Dictionary<DateTime, int> dictionary, DateTime key)
        {
            DateTime dateWithoutTime = key.Date;

            if (dictionary.ContainsKey(dateWithoutTime))
            {
                dictionary[dateWithoutTime]++;
            }
            else
            {
                dictionary.Add(dateWithoutTime, 1);
            }
        }
    }
}
