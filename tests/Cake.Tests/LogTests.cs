/*
 * Checks that term and user changes made through the HTTP routes show up in both the plain log and
 * the CRUD log of a session. The test adds a term, renames it and adds a user, in that order. It
 * then reads /getLog as text and /getCRUDLog as JSON.
 */
using System.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class LogTests
    {
        private readonly ServiceFixture service;

        public LogTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void LogsHoldTheChanges()
        {
            var session = service.OpenSession("logs");
            string sid = session.SessionId;
            // The term is added in the engine's pivot language, and the log line asserted below
            // names that language 'English'.
            var bridge = service.PostJson("/term/addHierarchicalTerm", new { body = new { sessionId = sid, languageId = session.Engine.PivotLanguage.JC.ToString(), term = "Bridge" } });
            // The rename uses the internalCode returned by the add call as the term id, so it acts
            // on the term just created.
            service.PostJson("/term/updateTerm", new { body = new { sessionId = sid, term = new { id = (string)bridge["internalCode"], name = "Footbridge" } } });
            service.PostJson("/setNewUser", new { body = new { sessionId = sid, usuario = "Logan", login = "logan", role = "edit", password = "p" } });

            // 'tester' is the UserName that OpenSession gives every session, so actions through
            // the routes are logged under it.
            Assert.Contains("The user 'tester' has inserted the term 'Bridge' in 'English' language.", service.Get("/getLog").text);

            var crud = service.GetJson("/getCRUDLog?sessionId=" + sid);
            Assert.Contains(crud["lines"], l => ((string)l).EndsWith("The user 'tester' has created a new user with name 'Logan'."));
            // Last takes the most recent "edited" entry whose term is a JSON object carrying the
            // new name; entries whose term is not an object are skipped instead of failing the
            // cast.
            var edited = crud["metaInformation"].Last(m => (string)m["operation"] == "edited" && m["term"] is Newtonsoft.Json.Linq.JObject term && (string)term["name"] == "Footbridge");
            Assert.Equal("English", (string)edited["lang"]["wordLanguage"]);
        }
    }
}
