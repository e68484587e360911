/*
 * Drives the maintenance routes of one session against terms built directly on its engine. migrate
 * folds questions kept as separate metas into a single Statement meta, and removeAttributes clears
 * term attributes. setAllTermsInReview changes term status for one language, and
 * checkLanguageConsistency lists terms whose translation sits in the wrong language. All steps
 * share the same terms, so each assertion depends on the state the earlier routes left.
 */
using System.Linq;
using Cake.Engine;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class MaintenanceTests
    {
        private readonly ServiceFixture service;

        public MaintenanceTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void MigrateRemoveAttributesCheckLanguagesAndSetTermsInReview()
        {
            var session = service.OpenSession("maintenance");
            string sid = "?sessionId=" + session.SessionId;
            var engine = session.Engine;
            // A null language puts Vehicle, Car and Truck in the pivot language. Car becomes a
            // specialization of Vehicle and gets a Spanish translation, while Truck takes part in
            // no relationship.
            Term vehicle = engine.CreateTerm("Vehicle", null, null);
            Term car = engine.CreateTerm("Car", null, null);
            Term truck = engine.CreateTerm("Truck", null, null);
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, car, null);
            Term coche = engine.CreateTerm("Coche", engine.AddLanguage("Spanish", "ES"), null);
            engine.SetTranslation(car, coche);
            string onCar = sid + "&termId=" + car.InternalCode;

            // Questions kept one meta each become entries of the term's Statement meta.
            service.PostJson("/term/setAttribute" + onCar, new { id = "q1", question = "Is it fast?" });
            service.PostJson("/term/setAttribute" + onCar, new { id = "q2", question = "Is it red?" });
            // Vehicle's question goes in through setStatement, so it is already inside a Statement
            // meta before migrate runs, and it must survive the migration.
            service.PostJson("/term/setStatement" + sid + "&termId=" + vehicle.InternalCode, new { id = "q0", question = "Does it move?" });
            Assert.True((bool)service.GetJson("/term/migrate" + sid));
            // After migrate, Car's two per-question metas are gone and exactly one meta remains,
            // the Statement.
            Assert.Equal("Statement", car.GetMetasOfThisTerm().Single().TagAsString);
            var statements = service.GetJson("/term/getStatements" + onCar);
            Assert.Equal(new[] { "q1", "q2" }, statements.Select(s => (string)s["id"]).OrderBy(id => id));
            Assert.All(statements, s => Assert.True((bool)s["isVisible"]));
            Assert.Equal("q0", (string)service.GetJson("/term/getStatements" + sid + "&termId=" + vehicle.InternalCode).Single()["id"]);

            service.PostJson("/term/setAttributeForTerm" + onCar, new { id = "a1", name = "colour" });
            // removeAttributes takes only the session id and acts on every term of the session.
            Assert.True((bool)service.GetJson("/term/removeAttributes" + sid));
            Assert.Empty(service.GetJson("/term/getAttributeForTerm" + onCar));

            Assert.True((bool)service.GetJson("/term/setAllTermsInReview" + sid + "&langJC=" + engine.PivotLanguage.JC));
            // Vehicle and Car, joined by the generalization, move to InReview. The unrelated Truck
            // and the Spanish Coche stay Draft.
            Assert.Equal(new[] { TermStatus.InReview, TermStatus.InReview, TermStatus.Draft, TermStatus.Draft }, new[] { vehicle.Status, car.Status, truck.Status, coche.Status });

            Assert.Empty(service.GetJson("/term/checkLanguageConsistency" + sid));
            // Moving the translation into the pivot language gives Car a translation in its own
            // language, so Car becomes the one term reported.
            coche.Language = engine.PivotLanguage;
            Assert.Equal("Car", (string)service.GetJson("/term/checkLanguageConsistency" + sid).Single()["name"]);
        }
    }
}
