/*
 * Exposes HTTP endpoints under the "integrity" route that read or recompute integrity test
 * results, register custom tests, list test types and return statistics. Each POST action reads
 * the raw request body, parses it as JSON and takes its nested "body" object, from which
 * GetSessionAndFilterByBody extracts the session id and an IntegrityFilter. Result and calculation
 * actions all pass through GetOrCalculateAllIntegrytyTests, which validates the session through
 * SessionManager.CheckRequestParameters to obtain a DataStore. It then builds a
 * NovaIntegrityServices over a NovaIntegrityManager for that store and chooses the service call
 * from the calculate flag and the runtime type of the test name. Responses carry status 200, 201,
 * 400 or 500, and exceptions are logged through GenericLog.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core.Controllers;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using knowledgeMANAGER.Services.Properties;
using knowledgeMANAGER.Services.Services;
using Microsoft.AspNetCore.Mvc;
using Nova.Integrity;
using NovaIntegrityManager = knowledgeMANAGER.Services.Core.Managers.NovaIntegrityManager;
using Newtonsoft.Json;
using SRL.Mappings.Statistics.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace knowledgeMANAGER.Services.Controllers
{
    /// <summary>
    /// Every action route is appended to this prefix, for example "integrity/getIntegrityResults".
    /// No action binds its input from parameters except GetTestTypes, so each POST action reads
    /// Request.Body itself.
    /// </summary>
    [Route("integrity")]
    public class NovaIntegrityController : Controller
    {
        #region Public Methods

        /// <summary>
        /// Returns the stored results of all tests without recalculating them. It passes calculate
        /// false and an empty name, which the dispatcher maps to GetIntegrityResults(filter). The
        /// expected JSON shape is {"body":{"sessionId":...,"filter":{...}}}.
        /// </summary>
        [HttpPost]
        [Route("getIntegrityResults")]
        public ObjectResult GetIntegrityResults()
        {
            // Get result
            string body;
            // StreamReader disposes the stream it wraps by default, so the request body is
            // consumed once, here.
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            // If the JSON has no "body" property this is null, which yields a null session id and
            // the fallback filter rather than an exception.
            GetSessionAndFilterByBody(JsonConvert.DeserializeObject<dynamic>(body).body, out string sessionId, out IntegrityFilter filter);

            return GetOrCalculateAllIntegrytyTests(sessionId, false, string.Empty, filter);
        }

        /// <summary>
        /// Reads the stored result of the single test named by body.testName.
        /// </summary>
        [HttpPost]
        [Route("getIntegrityResult")]
        public ObjectResult GetIntegrityResult()
        {
            // Get result
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
                body = reader.ReadToEnd();
            dynamic dynamicBody = JsonConvert.DeserializeObject<dynamic>(body).body;
            GetSessionAndFilterByBody(dynamicBody, out string sessionId, out IntegrityFilter filter);

            // A missing testName gives null, which is neither a string nor a List<string>. With a
            // valid session the dispatcher therefore answers 200 with no result instead of falling
            // back to all tests.
            return GetOrCalculateAllIntegrytyTests(sessionId, false, dynamicBody.testName?.ToString(), filter);
        }

        /// <summary>
        /// Recalculates every test: calculate is true and the empty name selects
        /// CalculateAllIntegrityTests(filter).
        /// </summary>
        [HttpPost]
        [Route("calculateAllIntegrityTests")]
        public ObjectResult CalculateAllIntegrityTests()
        {
            // Calculation
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            GetSessionAndFilterByBody(JsonConvert.DeserializeObject<dynamic>(body).body, out string sessionId, out IntegrityFilter filter);

            return GetOrCalculateAllIntegrytyTests(sessionId, true, string.Empty, filter);
        }

        [HttpPost]
        [Route("calculateIntegrityTest")]
        public ObjectResult CalculateIntegrityTest()
        {
            // Calculation
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            dynamic dynamicBody = JsonConvert.DeserializeObject<dynamic>(body).body;
            GetSessionAndFilterByBody(dynamicBody, out string sessionId, out IntegrityFilter filter);

            // Unlike GetIntegrityResult, a missing testName becomes string.Empty here. A body of
            // {"body":{"sessionId":"s"}} therefore recalculates all tests rather than one.
            return GetOrCalculateAllIntegrytyTests(sessionId, true, dynamicBody?.testName == null ? string.Empty : dynamicBody.testName?.ToString(), filter);
        }

        /// <summary>
        /// Recalculates the tests named in body.testNames, a JSON array of strings.
        /// </summary>
        [HttpPost]
        [Route("calculateIntegrityTests")]
        public ObjectResult CalculateIntegrityTests()
        {
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            
            ObjectResult result = null;
            dynamic dynamicBody = JsonConvert.DeserializeObject<dynamic>(body).body;
            
            List<string> testNames = null;
            // A testNames value that is not an array of strings makes ToObject throw. The catch
            // swallows that and substitutes an empty list.
            try
            {
                testNames = dynamicBody?.testNames == null ? new List<string>() : dynamicBody.testNames.ToObject<List<string>>();
            } 
            catch
            {
                testNames = new List<string>();
            }
            finally
            {
                // The finally block always runs, so the calculation is dispatched whether or not
                // the names were parsed. A List<string> argument selects the dispatcher's list
                // branch, which ignores the calculate flag.
                GetSessionAndFilterByBody(dynamicBody, out string sessionId, out IntegrityFilter filter);
                result = GetOrCalculateAllIntegrytyTests(sessionId, true, testNames, filter);
            }
            return result;
        }

        /// <summary>
        /// Registers one custom test from body.testConfiguration and, if it is accepted, calculates
        /// it.
        /// </summary>
        [HttpPost]
        [Route("addCustomTest")]
        public ObjectResult AddCustomTest()
        {
            // Calculation
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            ObjectResult result = null;
            dynamic dynamicBody = JsonConvert.DeserializeObject<dynamic>(body).body;
            TestInformationConfiguration testConfiguration = null;
            // These are declared outside the try so the values read by GetSessionAndFilterByBody
            // are still in scope after it.
            string sessionId = default;
            IntegrityFilter filter = default;

            try
            {
                string errorText = null;
                DataStore dataStore = null;
                GetSessionAndFilterByBody(dynamicBody, out sessionId, out filter);
                // A missing testConfiguration leaves this null. CreateCustomTests then does
                // nothing, and this action returns a null result.
                testConfiguration = dynamicBody?.testConfiguration == null ? null : dynamicBody.testConfiguration.ToObject<TestInformationConfiguration>();
                // The helper sets result through ref. errorText and dataStore are filled by the
                // session check inside it.
                CreateCustomTests(ref result, testConfiguration, ref errorText, ref dataStore, sessionId, filter);
            }
            catch (Exception ex)
            {
                // The catch also covers exceptions thrown while calculating a test that has just
                // been added, replacing the 201 the helper set with a 500.
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Same flow as AddCustomTest, but body.testConfigurations is a JSON array converted to a
        /// List&lt;TestInformationConfiguration&gt;.
        /// </summary>
        [HttpPost]
        [Route("addCustomTests")]
        public ObjectResult AddCustomTests()
        {
            // Calculation
            string body;
            using (StreamReader reader = new StreamReader(this.Request.Body))
            {
                body = reader.ReadToEnd();
            }
            ObjectResult result = null;
            dynamic dynamicBody = JsonConvert.DeserializeObject<dynamic>(body).body;
            List<TestInformationConfiguration> testConfigurations = null;
            string sessionId = default;
            IntegrityFilter filter = default;

            try
            {
                string errorText = null;
                DataStore dataStore = null;
                GetSessionAndFilterByBody(dynamicBody, out sessionId, out filter);
                testConfigurations = dynamicBody?.testConfigurations == null ? null : dynamicBody.testConfigurations.ToObject<List<TestInformationConfiguration>>();
                CreateCustomTests(ref result, testConfigurations, ref errorText, ref dataStore, sessionId, filter);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }
            return result;
        }

        /// <summary>
        /// The session id arrives as a query parameter. It serves only as a gate: the data store it
        /// yields is not used to build the answer.
        /// </summary>
        [HttpGet]
        [Route("getTestTypes")]
        public ObjectResult GetTestTypes(string sessionId)
        {
            DataStore dataStore = null;
            string errorText = string.Empty;
            ObjectResult result = null;
            try
            {
                // Check the session id and get the data store we will be working with.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorText, typeof(SessionController)))
                {
                    // Maps each TestType member name to its integer value, so the client receives
                    // a JSON object of name-to-number pairs.
                    Dictionary<string, int> enumValues = Enum.GetValues(typeof(TestType))
                        .Cast<TestType>()
                        .ToDictionary(x => x.ToString(), x => (int)x);

                    result = this.StatusCode(200, enumValues);
                }
                else
                {
                    result = this.StatusCode(400, Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Unlike the result actions, this one reads and parses the body inside the try, so
        /// malformed JSON becomes a 500 response instead of an unhandled exception.
        /// </summary>
        [HttpPost]
        [Route("stats")]
        public ObjectResult GetStats()
        {
            DataStore dataStore = null;
            string errorText = string.Empty;
            ObjectResult result = null;
            try
            {
                // Get result
                string body;
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    body = reader.ReadToEnd();
                }
                GetSessionAndFilterByBody(JsonConvert.DeserializeObject<dynamic>(body).body, out string sessionId, out IntegrityFilter filter);
                // Check the session id and get the data store we will be working with.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorText, typeof(SessionController)))
                {
                    // A new service and manager are built for each request around the session's
                    // data store; no state is kept on the controller.
                    NovaIntegrityServices integrityServices = new NovaIntegrityServices(new NovaIntegrityManager(dataStore));
                    IntegrityStats model = integrityServices.GetIntegrityStats(filter);

                    result = this.StatusCode(200, model);
                }
                else
                {
                    result = this.StatusCode(400, Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }
            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// testName is typed object so one method serves both single names and lists. A string that
        /// is empty selects the all-tests call, and a non-empty string selects that one test, each
        /// read or recalculated according to calculate. A List&lt;string&gt; is always
        /// recalculated. Any other value, null included, leaves calculationResult null.
        /// </summary>
        private ObjectResult GetOrCalculateAllIntegrytyTests(string sessionId, bool calculate, object testName, IntegrityFilter filter)
        {
            DataStore dataStore = null;
            string errorText = string.Empty;
            ObjectResult result = null;
            try
            {
                // Check the session id and get the data store we will be working with.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorText, typeof(SessionController)))
                {
                    NovaIntegrityServices integrityServices = new NovaIntegrityServices(new NovaIntegrityManager(dataStore));
                    dynamic calculationResult = null;
                    // The pattern match fails for null, so a null name does not reach the
                    // IsNullOrEmpty check.
                    if (testName is string name)
                    {
                        if (string.IsNullOrEmpty(name))
                        {
                            // Do the calculations
                            if (calculate)
                                calculationResult = integrityServices.CalculateAllIntegrityTests(filter);
                            else
                                calculationResult = integrityServices.GetIntegrityResults(filter);
                        }
                        else
                        {
                            // Do the calculations
                            if (calculate)
                                calculationResult = integrityServices.CalculateIntegrityTest(name, filter);
                            else
                                calculationResult = integrityServices.GetIntegrityResult(name, filter);
                        }
                    }
                    else if (testName is List<string> names)
                    {
                        // Do the calculations
                        calculationResult = integrityServices.CalculateIntegrityTests(names, filter);
                    }
                    // Status 200 is returned even when no branch matched and calculationResult is
                    // still null.
                    result = this.StatusCode(200, calculationResult);
                }
                else
                {
                    result = this.StatusCode(400, Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }
            return result;
        }

        /// <summary>
        /// testConfigurations is dynamic so a single configuration and a list share one session
        /// check. The branch is chosen by runtime type. When the argument is null, result is left
        /// untouched.
        /// </summary>
        private void CreateCustomTests(ref ObjectResult result, dynamic testConfigurations, ref string errorText, ref DataStore dataStore, string sessionId, IntegrityFilter filter)
        {
            if (testConfigurations != null)
            {
                // Check the session id and get the data store we will be working with.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorText, typeof(SessionController)))
                {
                    NovaIntegrityServices integrityServices = new NovaIntegrityServices(new NovaIntegrityManager(dataStore));

                    if (testConfigurations is TestInformationConfiguration)
                    {
                        // Because the argument is dynamic, the overload is resolved at run time
                        // against the configuration's actual type.
                        bool test = integrityServices.AddCustomTest(testConfigurations);
                        if(test)
                        {
                            // The 201 is assigned before calculating. If CalculateIntegrityTest
                            // throws, the exception reaches the caller's catch, which overwrites
                            // result with a 500. The calculation's return value is not used, so
                            // the response body is only true.
                            result = this.StatusCode(201, test);
                            integrityServices.CalculateIntegrityTest(testConfigurations.TestName, filter);
                        } 
                        else
                        {
                            result = this.StatusCode(400, Resource.ErrorBadParameters);
                        }
                    }
                    else if (testConfigurations is List<TestInformationConfiguration>)
                    {
                        bool test = integrityServices.AddCustomTests(testConfigurations);
                        if (test)
                        {
                            result = this.StatusCode(201, test);
                            // The explicit cast is required because a lambda cannot be passed to a
                            // dynamically bound call. It makes Select bind statically and produce
                            // the list of test names.
                            integrityServices.CalculateIntegrityTests(((List<TestInformationConfiguration>)testConfigurations).Select(t => t.TestName), filter);
                        }
                        else
                        {
                            result = this.StatusCode(400, Resource.ErrorBadParameters);
                        }
                    }
                }
                else
                {
                    // A rejected session answers 400 with the generic bad-parameters text. The
                    // errorText filled by the check is not sent.
                    result = this.StatusCode(400, Resource.ErrorBadParameters);
                }
            }
        }

        /// <summary>
        /// Null parameters make both lookups null, giving a null session id and the fallback
        /// filter.
        /// </summary>
        private static void GetSessionAndFilterByBody(dynamic parameters, out string sessionId, out IntegrityFilter integrityFilter)
        {
            sessionId = parameters?.sessionId;
            dynamic dynamicFilter = parameters?.filter;
            integrityFilter = ConvertToIntegrityFilter(dynamicFilter);
        }

        /// <summary>
        /// Any exception while reading a field discards the whole filter. For example, a valid
        /// filterType with an unparseable endDate still yields FilterType.Disabled, no dates and
        /// all tests. A missing filterType also triggers the fallback, because a null cannot be
        /// cast to int.
        /// </summary>
        private static IntegrityFilter ConvertToIntegrityFilter(dynamic dynamicFilter)
        {
            IntegrityFilter filter;
            try
            {
                // The dates are parsed with DateTime.Parse under the current culture, and .Date
                // drops the time of day. testType is matched case-insensitively, and an unknown or
                // missing name gives TestType.AllTests without triggering the fallback.
                filter = new IntegrityFilter()
                {
                    FilterType = (FilterType)(int)dynamicFilter.filterType,
                    StartDate = dynamicFilter.startDate == null ? (DateTime?)null : DateTime.Parse((string)dynamicFilter.startDate).Date,
                    EndDate = dynamicFilter.endDate == null ? (DateTime?)null : DateTime.Parse((string)dynamicFilter.endDate).Date,
                    TestType = Enum.TryParse((string)dynamicFilter.testType, true, out TestType testType) ? testType : TestType.AllTests
                };
            }
            catch
            {
                filter = new IntegrityFilter()
                {
                    FilterType = FilterType.Disabled,
                    StartDate = null,
                    EndDate = null,
                    TestType = TestType.AllTests
                };
            }
            return filter;
        }

        #endregion Private Methods
    }
}
