/*
 * Checks the custom conversation tests of the integrity routes: adding tests as JSON files,
 * running them against the session's engine and reading back results and stats. Every request
 * wraps its fields in a "body" object. The custom-test folder beside the test binaries is emptied
 * first, because tests stored by earlier runs would change the results and counts. Car is given
 * Vehicle as its general term and Truck is left unlinked, so of the two tests added one passes and
 * one fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Cake.Engine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class IntegrityTests
    {
        private readonly ServiceFixture service;

        public IntegrityTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Builds a test configuration: one human question followed by the answer the engine is
        /// expected to give, under the CustomTest conversation type.
        /// </summary>
        private static object Test(string name, string question, string answer)
        {
            return new
            {
                testName = name,
                conversationType = "CustomTest",
                expectedConversations = new[] { new { interactionType = "Human", value = question }, new { interactionType = "Engine", value = answer } }
            };
        }

        [Fact]
        public void AddAndCalculateCustomConversationTests()
        {
            // The folder of custom tests ships empty beside the program.
            string folder = Path.Combine(AppContext.BaseDirectory, "ConversationTests");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            var session = service.OpenSession("integrity");
            string sid = session.SessionId;
            var engine = session.Engine;
            Term vehicle = engine.CreateTerm("Vehicle", null, null);
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, engine.CreateTerm("Car", null, null), null);
            engine.CreateTerm("Truck", null, null);

            Assert.Equal(2, (int)service.GetJson("/integrity/getTestTypes?sessionId=" + sid)["Custom"]);

            var added = service.Post("/integrity/addCustomTest", new { body = new { sessionId = sid, testConfiguration = Test("carTest", "What is a Car?", "Car is a Vehicle.") } });
            // 201 Created; the test is stored as a file named after its testName.
            Assert.Equal(201, (int)added.status);
            Assert.True(File.Exists(Path.Combine(folder, "carTest.json")));
            var bad = service.Post("/integrity/addCustomTest", new { body = new { sessionId = sid, testConfiguration = new { testName = "bad", conversationType = "Sometimes" } } });
            // An unknown conversationType fails with 500, and the error text names the field.
            Assert.Equal(500, (int)bad.status);
            Assert.Contains("conversationType", bad.text);
            // addCustomTests takes a list of configurations in one request.
            Assert.Equal(201, (int)service.Post("/integrity/addCustomTests", new { body = new { sessionId = sid, testConfigurations = new[] { Test("truckTest", "And a Truck?", "Truck is a Vehicle.") } } }).status);

            var car = service.PostJson("/integrity/calculateIntegrityTest", new { body = new { sessionId = sid, testName = "carTest" } });
            Assert.True((bool)car["lastTestInformationResult"]["success"]);
            // The engine's obtained answer is reported beside the success flag, here matching the
            // expected text.
            Assert.Equal("Car is a Vehicle.", (string)car["lastTestInformationResult"]["testInformation"]["obtainedAnswers"][0]["value"]);
            // Each named test gives one result, and a single name gives only that one.
            Assert.Equal(2, service.PostJson("/integrity/calculateIntegrityTests", new { body = new { sessionId = sid, testNames = new[] { "carTest", "truckTest" } } }).Count());
            Assert.Equal("carTest", (string)service.PostJson("/integrity/calculateIntegrityTests", new { body = new { sessionId = sid, testNames = new[] { "carTest" } } }).Single()["name"]);
            // calculateAllIntegrityTests runs every stored test, both of them here.
            Assert.Equal(2, service.PostJson("/integrity/calculateAllIntegrityTests", new { body = new { sessionId = sid } }).Count());

            var results = service.PostJson("/integrity/getIntegrityResults", new { body = new { sessionId = sid } });
            Assert.Equal(new[] { "carTest", "truckTest" }, results.Select(r => (string)r["name"]).OrderBy(n => n));
            var truck = service.PostJson("/integrity/getIntegrityResult", new { body = new { sessionId = sid, testName = "truckTest" } });
            // Truck has no general term, and its test is reported as failing.
            Assert.False((bool)truck["lastTestInformationResult"]["success"]);
            // The history keeps a result for each earlier run of the test besides the latest one.
            Assert.Equal(3, truck["allTestsInformationResults"].Count());

            var stats = service.PostJson("/integrity/stats", new { body = new { sessionId = sid } });
            // Stats count tests by their latest result: two tests, one passed, one failed.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { (int)stats["totalTests"], (int)stats["totalPassedTests"], (int)stats["totalFailedTests"] });

            // A date range without runs leaves every test without a latest run, and gives no stats.
            var noRuns = new { filterType = 0, startDate = "2000-01-01", endDate = "2000-01-02" };
            // Tests are still listed when no run falls in the range, so the count stays 2.
            var inRange = service.PostJson("/integrity/getIntegrityResults", new { body = new { sessionId = sid, filter = noRuns } });
            Assert.Equal(2, inRange.Count());
            Assert.All(inRange, r => Assert.Equal(JTokenType.Null, r["lastTestInformationResult"].Type));
            // Stats answer 204 No Content, rather than zero counts, when the range holds no runs.
            Assert.Equal(HttpStatusCode.NoContent, service.Post("/integrity/stats", new { body = new { sessionId = sid, filter = noRuns } }).status);
        }
    }
}
