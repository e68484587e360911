/*
 * Exercises the term attribute and statement routes of the Cake service over HTTP against a live
 * engine session. The shared fixture opens a named session whose engine the test fills directly;
 * the routes then read and change the same terms by InternalCode. Each block sets a value on one
 * term, reads it back from that term and from Coche, Car's Spanish translation, then removes it.
 */
using System.Linq;
using Cake.Engine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cake.Tests
{
    /// <summary>
    /// Classes in one xUnit collection share the ServiceFixture instance and never run in parallel
    /// with each other.
    /// </summary>
    [Collection("service")]
    public class AttributesTests
    {
        private readonly ServiceFixture service;

        public AttributesTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void SetGetAndRemoveAttributesAndStatementsOfTerms()
        {
            var session = service.OpenSession("attributes");
            string sid = session.SessionId;
            var engine = session.Engine;
            Term vehicle = engine.CreateTerm("Vehicle", null, null);
            Term car = engine.CreateTerm("Car", null, null);
            // Vehicle becomes the general term over Car, which gives the attribute on Vehicle a
            // term below it.
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, car, null);
            Term coche = engine.CreateTerm("Coche", engine.AddLanguage("Spanish", "ES"), null);
            engine.SetTranslation(car, coche);
            // The query ends in "termId=" so each call only appends a term's code.
            string q = "?sessionId=" + sid + "&termId=";

            // Attributes kept as metas of a term, seen from the term below it and from its translation.
            var set = service.PostJson("/term/setAttribute" + q + vehicle.InternalCode, new { id = "wheels", question = "Has wheels?" });
            // setAttribute answers with an array whose single element is the stored attribute as a
            // JSON string, hence the second parse.
            Assert.Equal("Has wheels?", (string)JObject.Parse((string)set.Single())["question"]);
            Assert.Single(service.GetJson("/term/getAttributes" + q + vehicle.InternalCode));
            Assert.Single(service.GetJson("/term/getAvailableAttributes" + q + coche.InternalCode));
            // Removing the only attribute leaves an empty list as the answer.
            Assert.Empty(service.PostJson("/term/removeAttribute" + q + vehicle.InternalCode, new { id = "wheels" }));

            // Statements: set on the pivot term, not yet answered in the translation, removed.
            Assert.Equal("q1", (string)service.PostJson("/term/setStatement" + q + car.InternalCode, new { id = "q1", question = "Is it fast?", response = 1 })["id"]);
            Assert.Equal("Is it fast?", (string)service.GetJson("/term/getStatements" + q + car.InternalCode).Single()["question"]);
            // The translation lists the pivot term's statement among those it can still answer.
            Assert.Equal("q1", (string)service.GetJson("/term/getAvailableStatements" + q + coche.InternalCode)["atributesSimple"].Single()["id"]);
            // removeStatement answers with the removed statement as raw JSON text.
            var removed = service.Delete("/term/removeStatement" + q + car.InternalCode + "&attributeId=q1");
            Assert.Equal("q1", (string)JObject.Parse(removed.text)["id"]);
            Assert.Empty(service.GetJson("/term/getStatements" + q + car.InternalCode));

            // Attributes of the term itself, kept in one meta.
            Assert.Equal("a1", (string)service.PostJson("/term/setAttributeForTerm" + q + car.InternalCode, new { id = "a1", name = "colour", description = "Colour" })["id"]);
            Assert.Equal("colour", (string)service.GetJson("/term/getAttributeForTerm" + q + car.InternalCode).Single()["name"]);
            Assert.Equal("a1", (string)service.GetJson("/term/getAvailableAttributeForTerm" + q + coche.InternalCode)["attributeTerm"].Single()["id"]);
            // Removal echoes the removed attribute, its description included.
            Assert.Equal("Colour", (string)JObject.Parse(service.Delete("/term/removeAttributeForTerm" + q + car.InternalCode + "&attributeId=a1").text)["description"]);
            Assert.Empty(service.GetJson("/term/getAttributeForTerm" + q + car.InternalCode));

            // An attribute set without a name is still offered to the translation.
            service.PostJson("/term/setAttributeForTerm" + q + car.InternalCode, new { id = "a2", description = "Size" });
            // Without a name the attribute is offered all the same, listed by its id.
            Assert.Equal("a2", (string)service.GetJson("/term/getAvailableAttributeForTerm" + q + coche.InternalCode)["attributeTerm"].Single()["id"]);
        }
    }
}
