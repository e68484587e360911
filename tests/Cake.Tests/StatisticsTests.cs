/*
 * Drives the statistics routes on a small ontology built on the engine. It covers the calculation
 * strategy types, calculating and reading stored values, the legacy per-language statistics and
 * the count of visible questions. Each calculation appends a value to its strategy's values
 * object, and LastValue reads the newest one. Later assertions depend on terms and states set
 * earlier in the same test.
 */
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class StatisticsTests
    {
        private readonly ServiceFixture service;

        public StatisticsTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// values is a JSON object with one property per calculation. Properties() keeps document
        /// order, so Last is the latest value: {…: 3, …: 4} gives 4.
        /// </summary>
        private static double LastValue(JToken element)
        {
            return (double)((JObject)element["statistic"]["values"]).Properties().Last().Value;
        }

        [Fact]
        public void CalculateAndReadOntologyAndLegacyStatistics()
        {
            var session = service.OpenSession("statistics");
            string sid = "?sessionId=" + session.SessionId;
            var engine = session.Engine;
            Term vehicle = engine.CreateTerm("Vehicle", null, null);
            Term car = engine.CreateTerm("Car", null, null);
            car.ScopeNote = "Road vehicle";
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, car, null);
            var spanish = engine.AddLanguage("Spanish", "ES");
            engine.SetTranslation(car, engine.CreateTerm("Coche", spanish, null));

            var types = (JObject)service.GetJson("/stats/getCalculationStrategyTypes" + sid);
            // Four strategy types in this order; their positions 0 to 3 are the numbers passed as
            // calculationStrategyType below.
            Assert.Equal(new[] { "ALL_ONTOLOGY", "ONTOLOGY_IMD", "ONTOLOGY_SER", "ONTOLOGY_DES" }, types.Properties().Select(p => p.Name));

            Assert.True((bool)service.GetJson("/stats/calculate" + sid + "&calculationStrategyType=0"));
            // The first calculation of type 0 counts three terms: Vehicle, Car and Coche.
            Assert.Equal(3, LastValue(service.GetJson("/stats/all" + sid).Single()));

            engine.CreateTerm("Truck", null, null);
            // With Truck added, allOntologyStats recalculates every type, so /stats/all then holds
            // one entry per type, four in all.
            Assert.True((bool)service.GetJson("/stats/calculate/allOntologyStats" + sid));
            var all = service.GetJson("/stats/all" + sid);
            Assert.Equal(4, all.Count());
            var allOntology = service.GetJson("/stats/get" + sid + "&calculationStrategyType=0").Single();
            // Type 0 now holds both of its calculations in order: 3 terms, then 4.
            Assert.Equal(new[] { 3.0, 4.0 }, ((JObject)allOntology["statistic"]["values"]).Properties().Select(p => (double)p.Value));
            Assert.Equal(1, LastValue(service.GetJson("/stats/get" + sid + "&calculationStrategyType=2").Single()));

            car.ScopeNote = null;
            // The repeated query parameter binds as a list, so one call recalculates types 3 and
            // 1.
            Assert.True((bool)service.GetJson("/stats/calculate/stats" + sid + "&calculationStrategyTypes=3&calculationStrategyTypes=1"));
            // Car was the only term with a scope note, and once the note is cleared the new type 3
            // value is 0.
            Assert.Equal(0, LastValue(service.GetJson("/stats/get" + sid + "&calculationStrategyType=3").Single()));

            // Verifying the Spanish Coche gives the verified counts below one term in each scope.
            service.PostJson("/setQualityCheck", new { body = new { sessionId = session.SessionId, termId = car.GetTranslationTerm(spanish).InternalCode.ToString(), status = "2" } });
            var legacy = service.GetJson("/stats/getStatistics" + sid + "&languageId=" + spanish.JC);
            // General counts span every language. Vehicle, Car, Coche and Truck make 4 terms, and
            // Vehicle and Car, joined by the generalization, make 2 organizational terms.
            Assert.Equal(4, (int)legacy["generalStats"]["numberOfTerms"]);
            Assert.Equal(2, (int)legacy["generalStats"]["numberOfOrganizationalTerms"]);
            // For Spanish only Coche counts, and it translates one organizational term, Car.
            Assert.Equal(1, (int)legacy["languageStats"]["numberOfTerms"]);
            Assert.Equal(1, (int)legacy["languageStats"]["numberOfOrganizationalTermsTranslations"]);
            Assert.Equal(new[] { 1, 1 }, new[] { "generalStats", "languageStats" }.Select(s => (int)legacy[s]["numberOfVerifiedTerms"]));

            var languages = service.GetJson("/stats/getAllLanguageStatistics" + sid)["languageStats"];
            // The pivot language holds Vehicle, Car and Truck and Spanish holds Coche; sorting
            // makes the check independent of the route's language order.
            Assert.Equal(new[] { 3, 1 }, languages.Select(s => (int)s["numberOfTerms"]).OrderByDescending(n => n));
        }

        [Fact]
        public void EachVisibleQuestionCountsOnce()
        {
            var session = service.OpenSession("statistics-questions");
            string sid = "?sessionId=" + session.SessionId;
            var engine = session.Engine;
            var spanish = engine.AddLanguage("Spanish", "ES");
            Term car = engine.CreateTerm("Car", null, null);
            var question = new MetaAsQuestion { id = "q1", question = "Is it registered?", isVisible = true };
            // The question is stored twice: inside the Statement meta's dictionary keyed by its
            // id, and as a separate meta named by that id.
            car.CreateSimpleMetaInThisTerm("Statement", JsonConvert.SerializeObject(new Dictionary<string, MetaAsQuestion> { [question.id] = question }));
            car.CreateSimpleMetaInThisTerm(question.id, JsonConvert.SerializeObject(question));

            var legacy = service.GetJson("/stats/getStatistics" + sid + "&languageId=" + spanish.JC);
            // Both statistics routes must count the question once even though it is stored in two
            // metas.
            Assert.Equal(1, (int)legacy["generalStats"]["numberOfQuestions"]);
            Assert.Equal(1, (int)service.GetJson("/stats/getAllLanguageStatistics" + sid)["generalStats"]["numberOfQuestions"]);
        }
    }
}
