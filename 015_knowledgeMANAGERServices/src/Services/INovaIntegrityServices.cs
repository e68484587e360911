using System.Collections.Generic;

using knowledgeMANAGER.Services.Core.DataModel;

using Nova.Integrity;

namespace knowledgeMANAGER.Services.Services
{
    /// <summary>
    /// Service contract for all operations related to Ontology Validation
    /// </summary>
    public interface INovaIntegrityServices
    {
        /// <summary>
        /// Calculates integrity tests (by default only the default integrity tests will be calculated)
        /// </summary>
        /// <param name="filter">Filter with ontology information</param>
        List<TestResultsDTO> GetIntegrityResults(IntegrityFilter filter);

        /// <summary>
        /// Calculates integrity test (by default only the default integrity tests will be calculated)
        /// </summary>
        /// <param name="filter">Filter with ontology information</param>
        TestResultsDTO GetIntegrityResult(string testName, IntegrityFilter filter);

        /// <summary>
        /// Calculates all available integrity tests (default tests and custom tests previously added)
        /// </summary>
        /// <param name="filter">Filter with ontology information</param>
        List<TestResultsDTO> CalculateAllIntegrityTests(IntegrityFilter filter);

        /// <summary>
        /// Calculates only specific integrity tests (default tests and custom test that were added previously)
        /// </summary>
        /// <param name="filter">Filter with ontology information</param>
        /// <param name="testNames">Names of the tests to be calculated</param>
        List<TestResultsDTO> CalculateIntegrityTests(IEnumerable<string> testNames, IntegrityFilter filter);

        /// <summary>
        /// Runs one test, chosen by name, from the default tests or the custom tests added through
        /// AddCustomTest(s). Its signature matches GetIntegrityResult, so callers must choose
        /// between the two by name alone.
        /// </summary>
        TestResultsDTO CalculateIntegrityTest(string testName, IntegrityFilter filter);

        /// <summary>
        /// Adds a custom test and its execution
        /// </summary>
        /// <param name="testConfiguration">Configuration of test</param>
        bool AddCustomTest(TestInformationConfiguration testConfiguration);

        /// <summary>
        /// Adds a list of custom test and their execution
        /// </summary>
        /// <param name="testConfigurations">List of configuration of test</param>
        bool AddCustomTests(IEnumerable<TestInformationConfiguration> testConfigurations);

        /// <summary>
        /// Returns summary counts for the ontology chosen by the same filter the test methods take.
        /// </summary>
        IntegrityStats GetIntegrityStats(IntegrityFilter filter);
    }
}
