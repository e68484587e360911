/*
 * Exposes integrity-test operations by forwarding each call to the NovaIntegrityManager injected
 * through the constructor. The alias below makes that name point to the manager in this project's
 * Core.Managers namespace. Custom tests can be added singly or in bulk, tests can be calculated
 * (all, one by name, or several by name) under an IntegrityFilter, and stored results and
 * statistics can be read back. Every method returns the manager's value unchanged.
 */
using knowledgeMANAGER.Services.Services;
using knowledgeMANAGER.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using Nova.Integrity;
using NovaIntegrityManager = knowledgeMANAGER.Services.Core.Managers.NovaIntegrityManager;

using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Services
{
    public class NovaIntegrityServices : INovaIntegrityServices
    {
        /// <summary>
        /// Despite its name, this field holds the manager. All calls go through it.
        /// </summary>
        private readonly NovaIntegrityManager _novaIntegrityServices;

        public NovaIntegrityServices(NovaIntegrityManager novaIntegrityServices)
        {
            _novaIntegrityServices = novaIntegrityServices;
        }
        public bool AddCustomTest(TestInformationConfiguration testConfiguration)
        {
            return _novaIntegrityServices.AddCustomTest(testConfiguration);
        }

        /// <summary>
        /// The bulk form takes any enumerable of configurations and returns the manager's single
        /// bool for the whole batch.
        /// </summary>
        public bool AddCustomTests(IEnumerable<TestInformationConfiguration> testConfigurations)
        {
            return _novaIntegrityServices.AddCustomTests(testConfigurations);
        }

        public List<TestResultsDTO> CalculateAllIntegrityTests(IntegrityFilter filter)
        {
            return _novaIntegrityServices.CalculateAllIntegrityTests(filter);
        }

        public TestResultsDTO CalculateIntegrityTest(string testName, IntegrityFilter filter)
        {
            return _novaIntegrityServices.CalculateIntegrityTest(testName, filter);
        }

        public List<TestResultsDTO> CalculateIntegrityTests(IEnumerable<string> testNames, IntegrityFilter filter)
        {
            return _novaIntegrityServices.CalculateIntegrityTests(testNames, filter);
        }

        /// <summary>
        /// This differs from CalculateIntegrityTest in which manager method it calls, with the same
        /// test name and filter passed through.
        /// </summary>
        public TestResultsDTO GetIntegrityResult(string testName, IntegrityFilter filter)
        {
            return _novaIntegrityServices.GetIntegrityResult(testName, filter);
        }

        public List<TestResultsDTO> GetIntegrityResults(IntegrityFilter filter)
        {
            return _novaIntegrityServices.GetIntegrityResults(filter);
        }

        public IntegrityStats GetIntegrityStats(IntegrityFilter filter)
        {
            return _novaIntegrityServices.GetIntegrityStats(filter);
        }
    }
}
