/*
 * Drives the term routes through adding terms in a hierarchy, listing them, the breadcrumb, a
 * translation, an update, status and visibility maintenance, and a tag lookup. Ids returned by add
 * calls feed later requests. Later assertions see names and states set before, so the steps must
 * run in this order.
 */
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using Newtonsoft.Json;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class TermTests
    {
        private readonly ServiceFixture service;

        public TermTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void AddListUpdateTranslateAndMaintainTerms()
        {
            var session = service.OpenSession("terms");
            string sid = session.SessionId;
            var engine = session.Engine;
            var spanish = engine.AddLanguage("Spanish", "ES");
            string pivot = engine.PivotLanguage.JC.ToString();

            // An empty parentId adds a root term; Car goes under Vehicle by passing Vehicle's
            // internal code.
            int vehicle = (int)service.PostJson("/term/addHierarchicalTerm", new { body = new { sessionId = sid, semantic = "organizational", languageId = pivot, parentId = "", term = "Vehicle" } })["internalCode"];
            int car = (int)service.PostJson("/term/addHierarchicalTerm", new { body = new { sessionId = sid, semantic = "organizational", languageId = pivot, parentId = vehicle.ToString(), term = "Car" } })["internalCode"];
            // A second term named Car in the pivot language is answered with 500 and nothing is
            // added, as the count of 2 below shows.
            Assert.Equal(500, (int)service.Post("/term/addHierarchicalTerm", new { body = new { sessionId = sid, languageId = pivot, term = "Car" } }).status);

            Assert.Equal(2, (int)service.GetJson("/term/getNumberOfTerms?sessionId=" + sid)["count"]);
            // With first=0 and amount=0 both terms are returned, Car before Vehicle.
            Assert.Equal(new[] { "Car", "Vehicle" }, service.GetJson("/term/getTerms?sessionId=" + sid + "&first=0&amount=0").Select(t => (string)t["name"]));
            var crumb = service.GetJson("/term/getBreadCrumb?sessionId=" + sid + "&id=" + car + "&rshpTypeName=organizational");
            // crumb[0] is the path from the root down to Car.
            Assert.Equal(new[] { "Vehicle", "Car" }, crumb[0].Select(t => (string)t["name"]));

            var coche = service.PostJson("/term/addTermTranslation", new { body = new { sessionId = sid, id = car.ToString(), languageId = spanish.JC.ToString(), name = "Coche" } });
            Assert.Equal("Spanish", (string)coche["language"]["wordLanguage"]);

            var updated = service.PostJson("/term/updateTerm", new { body = new { sessionId = sid, term = new { id = car.ToString(), name = "Automobile", scopeNote = "Road vehicle" } } });
            Assert.Equal("Automobile", (string)updated["name"]);
            // Renaming the source term marks its Spanish translation OutOfDate on the engine.
            Assert.Equal(TermStatus.OutOfDate, engine.Terms[(int)coche["internalCode"]].Status);

            var statements = new Dictionary<string, MetaAsQuestion> { ["q1"] = new MetaAsQuestion { id = "q1", question = "Has wheels?", Status = TermStatus.Accepted, isVisible = true } };
            // The meta is made directly on the engine with an Accepted, visible question; the two
            // routes then act on every term of the session.
            var meta = engine.Terms[vehicle].CreateSimpleMetaInThisTerm("Statement", JsonConvert.SerializeObject(statements), true);
            Assert.True((bool)service.GetJson("/term/setStatus?sessionId=" + sid));
            Assert.True((bool)service.GetJson("/term/makeInvisible?sessionId=" + sid));
            // Reading back from the same meta object shows what the routes wrote: setStatus reset
            // the question to Draft and makeInvisible cleared isVisible.
            var stored = JsonConvert.DeserializeObject<Dictionary<string, MetaAsQuestion>>(meta.ValueAsString)["q1"];
            Assert.Equal(TermStatus.Draft, stored.Status);
            Assert.False(stored.isVisible);

            var nouns = service.GetJson("/tag/getTermsByTermTagId?sessionId=" + sid + "&termTagId=" + engine.NounType.InternalCode);
            // All three terms carry the noun tag, Car under its new name Automobile and the
            // translation Coche included.
            Assert.Equal(new[] { "Automobile", "Coche", "Vehicle" }, nouns.Select(t => (string)t["name"]));
        }
    }
}
