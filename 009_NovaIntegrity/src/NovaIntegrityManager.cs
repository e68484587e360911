using Cake.Engine;
using Cake.Engine.Enums;
using Cake.Indexer;
using Nova.Core;
using Newtonsoft.Json;
using System.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using System.Text;
using System.Threading.Tasks;
using SRL.Mappings.Statistics.Enums;
using SRL.Utils;
using Cake.Utilities;

namespace Nova.Integrity
{
    /// <summary>
    /// Runs the built-in tests, found by reflection on IntegrityTest, and the JSON-defined custom
    /// tests. It appends every result to a per-test history stored in one artifact.
    /// </summary>
    public class NovaIntegrityManager : IDisposable
    {
        #region Fields

        IntegrityTest _tests;
        private CAKEEngine _engine;
        private Indexer _indexer;
        private readonly Artifact _testResultArtifact;
        #endregion Fields

        #region Constants

        private readonly string artifactType = "JARVIS_TEST";
        private readonly string artifactNameToStoreTest = "ASISIntegrityTest";
        /// <summary>
        /// Json extension
        /// </summary>
        private const string JsonExtension = ".json";
        private readonly string customDirectoryTest;

        #endregion Constants

        #region constructor

        /// <summary>
        /// Constructor for manual and automatic test
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="indexer"></param>
        /// <param name="customDirectoryTest"></param>
        public NovaIntegrityManager(CAKEEngine engine, Indexer indexer, string customDirectoryTest)
        {
            _engine = engine;
            _indexer = indexer;
            //Obtain or load the artifact

            var loadedArtifactType = _engine.ArtifactTypeFromName(artifactType, true);
            // Artifacts of the test type are loaded first so that an existing result artifact is
            // found instead of a second one being created.
            _engine.LoadArtifacts(loadedArtifactType, true,true, true);
            // The first artifact of that type is used, whatever its name.
            var artifact = _engine.Artifacts.Values.FirstOrDefault(x => x.ArtifactType.Name == artifactType);
            if (artifact == null)
            {
                //Create Artifact Type 
                if (loadedArtifactType == null)
                {
                    // The new type is saved at once. The new artifact is only saved when the first
                    // result is stored.
                    loadedArtifactType = new ArtifactType(this._engine, artifactType);
                    loadedArtifactType.Save(false);
                }
                //Create Artifact
                this._testResultArtifact = new Artifact(
                    this._engine,
                    artifactNameToStoreTest,
                    loadedArtifactType,
                    null,
                    null,
                    this._engine.WorkingLanguage);
            }
            else
            {
                this._testResultArtifact = artifact;
            }

            _tests = new(engine, indexer);
            this.customDirectoryTest = customDirectoryTest;
           
        }

        #endregion constructor

        #region Methods

        /// <summary>
        /// Execute all tests
        /// </summary>
        /// <returns></returns>
        public string ExecuteAllTests()
        {
            // Patterns are refreshed before any test runs, so every test sees the same index.
            this._indexer?.RefreshPatternsTreeWithAllIndexablePatterns();
            var errorBuilder = new StringBuilder();
            //Executes ALl asis tests
            var tests = typeof(IntegrityTest)
                .GetMethods()
                ?.Where(m=>m.IsPublic && m.ReturnType == typeof(TestInformationResult) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(CAKEEngine));
            if (tests!=null && tests.Any())
            {
                foreach (var test in tests)
                {
                    try
                    {
                        //is necessary the new instance of nova;

                        var result = this.InvokeTest(test);
                        // The save outcome is discarded here. Only thrown exceptions reach the
                        // returned text.
                        this.ProcessTestResult(result, out var success, out var errorMessage, test);
                    }
                    catch (Exception e)
                    {
                        errorBuilder.AppendLine(e.Message);
                    }

                }
            }
            //Executes All customTests in customdirectory
            if (!string.IsNullOrEmpty(this.customDirectoryTest))
            {
                List<TestInformationResult> executeCustomTests = null;
                List<TestInformationConfiguration> configurations = null;
                try
                {
                    executeCustomTests = this.ExecuteCustomTests(this.customDirectoryTest, out configurations,out var success, out var errorMessage);
                }
                catch (Exception e)
                {
                    errorBuilder.AppendLine(e.Message);
                }
                finally
                {
                    // Results and configurations are paired by index. ExecuteCustomTests adds to
                    // both lists together, so their positions match. If it threw, both stay null
                    // and nothing is stored.
                    if (executeCustomTests?.Count > 0 && configurations?.Count > 0)
                    {
                        var cont = 0;
                        foreach (var result in executeCustomTests)
                        {
                            this.ProcessTestResult(result, out var success, out var errorMessage, null, configurations[cont]);
                            cont++;
                        }
                    }
                }
            }
            
           
            // An empty string means no test threw.
            return errorBuilder.ToString();
        }

        /// <summary>
        /// Execute the test indicated
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="success"></param>
        /// <param name="errorMessage"></param>
        public void ExecuteTest(string testName, out bool success, out string errorMessage)
        {
            success = false;

            // Built-in test names take priority. Only when no method matches is a custom file of
            // that name tried.
            if (TryGetTestMethod(testName, out var test, out errorMessage))
            {
                ////Refresh all indexers
                this._indexer.RefreshPatternsTreeWithAllIndexablePatterns();

                //Execute test
                try
                {
                    //is necessary the new instance of nova;

                    var result = this.InvokeTest(test);
                    this.ProcessTestResult(result, out success, out errorMessage, test);
                }
                catch (Exception e)
                {
                    success = false;
                    errorMessage = e.Message;
                }
            }
            else
            {
                //Verify if is a custom test and end the execution
                this.ReadAndExecuteCustomTest(testName, ref success, ref errorMessage);
                // The custom lookup leaves the message empty when no file matches, so a default
                // message is supplied here.
                if (!success && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Test configuration not found";
                }
            }
        }

        public void ExecuteTest(List<string> testNames, out bool success, out string errorMessage)
        {
            success = true;
            errorMessage = string.Empty;
            // This counts names that matched a built-in method, whether or not the test passed.
            // The custom lookup only runs when some name did not match.
            int success_cont = 0;
            bool builtInFailed = false;
            //Refresh all indexers
            this._indexer.RefreshPatternsTreeWithAllIndexablePatterns();
            if (testNames?.Count > 0)
            {
                foreach (var testName in testNames)
                {
                    if (TryGetTestMethod(testName, out var test, out var errorMessageInherit))
                    {
                        //Execute test
                        try
                        {
                            //is necessary the new instance of nova;

                            var result = this.InvokeTest(test);
                            this.ProcessTestResult(result, out var testSuccess, out var testErrorMessage, test);
                            if (!testSuccess)
                            {
                                success = false;
                                builtInFailed = true;
                                errorMessage += testErrorMessage + "\n";
                            }
                        }
                        catch (Exception e)
                        {
                            success = false;
                            builtInFailed = true;
                            errorMessage += e.Message + "\n";
                        }
                        success_cont++;
                    }
                    else
                    {
                        success = false;
                        errorMessage += errorMessageInherit + "\n";
                    }
                }
                if (!string.IsNullOrEmpty(this.customDirectoryTest) && success_cont != testNames.Count)
                {
                    // This call resets success and errorMessage to its own outcome before running.
                    var builtInMessage = errorMessage;
                    this.ReadAndExecuteCustomTest(testNames, ref success, ref errorMessage);
                    success = success && !builtInFailed;
                    errorMessage = builtInMessage + errorMessage;
                }
            }
            else
            {
                success = false;
                errorMessage = "The list of test names must not be null or empty";
            }

        }

        /// <summary>
        /// Executes all the custom tests of the directory
        /// </summary>
        /// <param name="directoryFile">Directory for search</param>
        /// <param name="configurations">The configuration of custom test</param>
        /// <param name="success"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<TestInformationResult> ExecuteCustomTests(string directoryFile, out List<TestInformationConfiguration> configurations, out bool success, out string errorMessage)
        {
            var result = new List<TestInformationResult>();
            configurations = new List<TestInformationConfiguration>(); // List for configurations
            success = false;
            errorMessage = string.Empty;

            // A missing directory is created, so the search below returns no files rather than
            // throwing.
            if (!Directory.Exists(directoryFile))
            {
                Directory.CreateDirectory(directoryFile);
            }

            var files = Directory.GetFiles(directoryFile, $"*{JsonExtension}"); // Get all .json files

            // Create a list of tasks which will process each file in parallel
            var tasks = new List<Task<List<TestInformationConfiguration>>>();

            foreach (var filePath in files)
            {
                // Files are only read and parsed in parallel. ProcessFile is static and touches no
                // shared state.
                tasks.Add(Task.Run(() => ProcessFile(filePath)));
            }

            // Wait for all the tasks to complete
            Task.WaitAll(tasks.ToArray());

            // Combine the results after all tasks are completed
            foreach (var task in tasks)
            {
                // Result does not block after WaitAll. Configurations are taken in the order the
                // files were listed.
                foreach (var configuration in task.Result)
                {
                    // Execute the test sequentially
                    var testResult = this._tests.ExecuteCustomTest(configuration, this._engine, this._indexer);
                    if (testResult != null)
                    {
                        result.Add(testResult);
                        configurations.Add(configuration); // Add to both corresponding lists if the test returned a result
                    }
                }
            }

            // This is true even if some files failed to parse, since those files just contribute
            // no configurations.
            success = true;
            return result;
        }
        /// <summary>
        /// Loop for read and read multiple conversations in a file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>

        private static List<TestInformationConfiguration> ProcessFile(string filePath)
        {
            var configurations = new List<TestInformationConfiguration>();

            try
            {
                string jsonContent = File.ReadAllText(filePath);

                // Comprueba si el archivo empieza con "[", lo que indica que es una lista de configuraciones
                if (jsonContent.Trim().StartsWith("["))
                {
                    configurations = JsonConvert.DeserializeObject<List<TestInformationConfiguration>>(jsonContent);
                }
                else
                {
                    // De lo contrario, espera que sea una sola configuración
                    var configuration = JsonConvert.DeserializeObject<TestInformationConfiguration>(jsonContent);
                    configurations.Add(configuration);
                }
            }
            catch (Exception ex)
            {
                // Handle error for deserialization
                Console.WriteLine($"Error al procesar el archivo {filePath}: {ex.Message}");
            }

            return configurations;
        }

        /// <summary>
        /// Read and executeTest by test name
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="success"></param>
        /// <param name="errorMessage"></param>
        private void ReadAndExecuteCustomTest(string testName, ref bool success, ref string errorMessage)
        {

            if (!string.IsNullOrEmpty(this.customDirectoryTest))//Verify no empty 
            {
                if (!Directory.Exists(this.customDirectoryTest))//Create the folder if not exists
                {
                    Directory.CreateDirectory(this.customDirectoryTest);
                }

                // The file name must equal the test name plus ".json", searched in the top
                // directory only. Only the first configuration in that file is run.
                string[] jsonFiles = Directory.GetFiles(this.customDirectoryTest, testName + JsonExtension, SearchOption.TopDirectoryOnly);//Get the path files for the name of the test.
                try
                {
                    if (jsonFiles != null && jsonFiles.Any())
                    {
                        var conversations = ProcessFile(jsonFiles[0]);//Read the file
                        if (conversations?.Count > 0)//Check of configurations exists
                        {
                            //Execute test
                            var result = this._tests.ExecuteCustomTest(conversations[0], this._engine, this._indexer);
                            this.ProcessTestResult(result, out success, out errorMessage, null, conversations[0]);
                        }
                        else//If not exists configurations
                        {
                            success = false;
                            errorMessage = "Cannot read testConfiguration";
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    errorMessage = e.Message;
                }
            }
        }
        private void ReadAndExecuteCustomTest(List<string> testNames, ref bool success, ref string errorMessage)
        {
            success = false;
            errorMessage = string.Empty;
            string errorMessageLocal = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            //Verify null list and if the custom test not empty
            if (!string.IsNullOrEmpty(this.customDirectoryTest) && testNames?.Count > 0)
            {
                //Read and executeAll custom test who have the test name values
                foreach (var test in testNames)
                {
                    // Each call overwrites success, so the final value is the outcome of the last
                    // name. The returned message is the names concatenated with no separator.
                    this.ReadAndExecuteCustomTest(test, ref success, ref errorMessageLocal);
                    stringBuilder.Append(test);
                }
                errorMessage = stringBuilder.ToString();
                stringBuilder.Clear();
            }
        }

        public bool AddCustomTest(TestInformationConfiguration informationConfiguration, out string errorMessage)
        {
            bool success = false;
            errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(this.customDirectoryTest) && Directory.Exists(this.customDirectoryTest))
            {
                // TestName becomes the file name, and an existing file of that name is
                // overwritten. Unlike the read paths, the directory must already exist.
                string filePath = Path.Combine(this.customDirectoryTest, informationConfiguration.TestName + JsonExtension);

                try
                {
                    string json = JsonConvert.SerializeObject(informationConfiguration, Formatting.Indented);
                    File.WriteAllText(filePath, json);
                    success = true;
                }
                catch (Exception ex)
                {
                    success = false;
                    errorMessage = ex.Message;
                }
            }
            else
            {
                errorMessage = "Directory test not found";
            }
            return success;
        }
        #endregion

        #region [Private Methods]

        /// <summary>
        /// Execute the delegate of test and assigns the execution time  to the result 
        /// </summary>
        /// <param name="test">Test delegate</param>
        /// <returns></returns>
        private TestInformationResult InvokeTest(MethodInfo test)
        {
            Stopwatch stopwatch = new();
            stopwatch.Start();
            // Invoke wraps any exception the test throws in a TargetInvocationException. Callers
            // therefore see the wrapper's message. The stopwatch times only the invocation.
            var result = (TestInformationResult)test.Invoke(this._tests, [_engine]);
            stopwatch.Stop();
            result.ExecutionTime = stopwatch.Elapsed;
            return result;
        }

        /// <summary>
        /// Get the method of test by name
        /// </summary>
        /// <param name="testName">test name</param>
        /// <param name="testMethod">See res</param>
        /// <param name="errorMessage">Message of error</param>
        /// <returns></returns>
        private static bool TryGetTestMethod(string testName, out MethodInfo testMethod, out string errorMessage)
        {
            errorMessage = string.Empty;
            testMethod = typeof(IntegrityTest).GetMethod(testName);

            if (testMethod?.IsPublic == true && testMethod.ReturnType == typeof(TestInformationResult) &&
                testMethod.GetParameters().Length == 1 && testMethod.GetParameters()[0].ParameterType == typeof(CAKEEngine))
            {
                return true;
            }

            errorMessage = $"The test '{testName}' does not exist or is invalid.";
            return false;
        }

        /// <summary>
        /// Saves the result in the artifact reserved for the tests, in the meta of the test.
        /// If this meta already existed, the new result is added to it with the date of execution and saved,
        /// so the history of the executed tests is kept, having a point to start from when debugging.
        /// </summary>
        /// <param name="result">Result information</param>
        /// <param name="success">Verify if the function is successful</param>
        /// <param name="errorMessage">If an error occurred in the function</param>
        /// <param name="test">Name of test if is a automatic test</param>
        /// <param name="testInformation">TestConfiguration in case of is a manual test</param>
        private void ProcessTestResult(TestInformationResult result, out bool success, out string errorMessage, MethodInfo test = null, TestInformationConfiguration testInformation = null)
        {

            success = true;
            errorMessage = string.Empty;

            //verify what test is it
            bool isTestAutomaticTest = test != null;

            #region Save result in Artifact
            //Gets the possible test already performed.
            Meta metaResult = null;
            if (isTestAutomaticTest)
            {
                metaResult = this._testResultArtifact.MetaProperties.FirstOrDefault(meta => string.Equals(meta.TagAsString, test.Name));
            }
            else
            {
                metaResult = this._testResultArtifact.MetaProperties.FirstOrDefault(meta => string.Equals(meta.TagAsString, testInformation.TestName));
            }

            //if Test not exists, it is created in a new meta
            if (metaResult == null)
            {
                //Create a new TestResult 
                TestResult testResult = null;

                if (isTestAutomaticTest)
                {
                    testResult = new TestResult(new Dictionary<DateTime, TestInformationResult>(), test.Name, result.TestInformation.TestType);
                }
                else
                {
                    // Custom tests are always recorded as TestType.Custom, whatever TestType the
                    // configuration holds.
                    testResult = new TestResult(new Dictionary<DateTime, TestInformationResult>(), testInformation.TestName, TestType.Custom);

                }
                testResult.AddEntryToTestInformation(result);
                // Serialize reports failure through the ref flag.
                string resultCode = testResult.Serialize(null, true, ref success);
                if (success)//if serialized successfully create new Meta
                {
                    if (isTestAutomaticTest)
                    {
                        new Meta(this._testResultArtifact, true, test.Name, resultCode);
                    }
                    else
                    {
                        new Meta(this._testResultArtifact, true, testInformation.TestName, resultCode);
                    }



                    //Save the new meta
                    try
                    {
                        this._testResultArtifact.Save(true);
                    }
                    catch (Exception e)
                    {
                        success = false;
                        errorMessage = "Cannot save result in artifact:" + e.Message;
                    }


                }
                else
                {
                    if (isTestAutomaticTest)
                    {
                        errorMessage = "Cannot serialize the result of test " + test.Name + " in artifact.";
                    }
                    else
                    {
                        errorMessage = "Cannot serialize the result of test " + testInformation.TestName + " in artifact.";
                    }

                }

            }
            else //if test result exists, the result is serialized in the existing meta
            {
                try
                {
                    // Earlier entries are kept, and the new one is added under the current time.
                    TestResult oldResutlTest = metaResult.ValueAsString.Deserialize<TestResult>(true);
                    oldResutlTest.AddEntryToTestInformation(result);
                    var resultCode = oldResutlTest.Serialize(null, true, ref success);
                    if (success)
                    {
                        metaResult.ValueAsString = resultCode;
                        this._testResultArtifact.Save(true);
                    }
                    else
                    {
                        errorMessage = "Cannot serialize test result in artifact.";
                    }

                }
                catch (Exception e)
                {
                    success = false;
                    errorMessage = e.Message;
                }

            }

            #endregion Save result in Artifact
        }
        #endregion

        /// <summary>
        /// Destructor
        /// </summary>
        ~NovaIntegrityManager()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// Disposing only releases the Nova instance. The engine and indexer are never disposed here,
        /// since they were supplied by the caller.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._tests.novaCore?.Dispose();
            }
            this._tests = null;
            this._engine = null;
            this._indexer = null;
        }
    }
}
