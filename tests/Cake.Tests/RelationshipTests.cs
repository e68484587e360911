/*
 * Walks relationship types and instances through the relationship routes. It reads built-in types,
 * adds a new type and links two terms with it, reads the link by term and by type, and removes it.
 * It then turns a synonym link, deletes types and deletes a translation link. State carries from
 * step to step. The ownership type is deleted only after its one link was removed, while the
 * built-in equivalence type is refused with 500.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class RelationshipTests
    {
        private readonly ServiceFixture service;

        public RelationshipTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Posts a createRelationship body with every id as a string and inverse fixed to "false";
        /// rol is the role name as seen from term A. The parsed answer is read by callers as a list
        /// of term A's relationships, each with its member terms.
        /// </summary>
        private JToken Create(string sid, int a, int b, int rshp, string rol)
        {
            return service.PostJson("/relationship/createRelationship", new { body = new { sessionId = sid, termAId = a.ToString(), termBId = b.ToString(), relationshipId = rshp.ToString(), rol, inverse = "false" } });
        }

        [Fact]
        public void CreateReadRemoveAndDeleteRelationships()
        {
            var session = service.OpenSession("relationships");
            string sid = session.SessionId;
            var engine = session.Engine;
            var person = engine.CreateTerm("Person", null, null);
            var car = engine.CreateTerm("Car", null, null);
            var auto = engine.CreateTerm("Auto", null, null);
            string q = "?sessionId=" + sid;

            // The built-in "is parent of" type is listed under the Organizational kind.
            Assert.Contains(service.GetJson("/relationship/getRelationships" + q), r => (string)r["typeName"] == "is parent of" && (string)r["kind"] == "Organizational");

            // The new type's name and both role names travel in the query string; the body is
            // empty.
            var owns = service.PostJson("/relationship/addNewRelationship" + q + "&name=ownership&roleA=owns&roleB=is owned by", new { });
            int ownsId = (int)owns["internalCode"];
            Assert.Equal("owns", (string)service.GetJson("/relationship/getrshptypebyid" + q + "&rshpTypeId=" + ownsId)["roleA"]);

            var byTerm = Create(sid, person.InternalCode, car.InternalCode, ownsId, "owns");
            Assert.Equal("Car", (string)byTerm.Single()["members"].Single()["name"]);
            // Seen from Car, the same link is reported under role B's name.
            Assert.Equal("is owned by", (string)service.GetJson("/relationship/getRelationshipByTerm" + q + "&id=" + car.InternalCode).Single()["typeName"]);
            var byType = service.GetJson("/relationship/getTermsByRSHPTypeId" + q + "&rshpTypeId=" + ownsId);
            // The ownership type lists both ends of the link, Person and Car.
            Assert.Equal(2, byType["terms"].Count());

            // Removing Person's only link answers an empty list.
            Assert.Empty(service.GetJson("/relationship/removeRelationship" + q + "&termAId=" + person.InternalCode + "&termBId=" + car.InternalCode + "&relationshipId=" + ownsId + "&rol=owns"));

            int synonymy = engine.Semantics_EquivalenceType.InternalCode;
            Create(sid, car.InternalCode, auto.InternalCode, synonymy, "synonym of");
            // After the turn, Car (term A) is flagged as synonym and Auto (term B) is not.
            service.GetJson("/relationship/turnSynonymRelationship" + q + "&termAId=" + car.InternalCode + "&termBId=" + auto.InternalCode + "&relationshipId=" + synonymy + "&rol=synonym of");
            Assert.True(car.IsSynonym);
            Assert.False(auto.IsSynonym);

            Assert.True((bool)service.GetJson("/relationship/deleteRelationship" + q + "&rshpId=" + ownsId)["result"]);
            // Deleting the built-in equivalence type is refused, so the route answers 500 instead
            // of a result.
            Assert.Equal(500, (int)service.Get("/relationship/deleteRelationship" + q + "&rshpId=" + synonymy).status);

            var spanish = engine.AddLanguage("Spanish", "ES");
            var coche = engine.CreateTerm("Coche", spanish, null);
            engine.SetTranslation(car, coche);
            var left = service.GetJson("/relationship/deleteTranslationRelationship" + q + "&nodeId=" + car.InternalCode + "&elementId=" + coche.InternalCode);
            // With the Spanish translation removed, Car is the only term left in the answer.
            Assert.Equal(new[] { "Car" }, left.Select(t => (string)t["name"]));
        }
    }
}
