/*
 * Checks the baseline routes: a baseline snapshots the session's terms, can be read back by its
 * internalCode, and diff compares the current terms against it. Each test opens its own session,
 * so baseline names from one test never meet those of another.
 */
using System.Linq;
using Cake.Engine;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class BaselineTests
    {
        private readonly ServiceFixture service;

        public BaselineTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void AddGetAndDiffBaselines()
        {
            var session = service.OpenSession("baselines");
            string sid = session.SessionId;
            var engine = session.Engine;
            Term car = engine.CreateTerm("Car", null, null);
            Term bike = engine.CreateTerm("Bike", null, null);

            // isMajor is sent as the string "true" and reads back as a boolean.
            var first = service.PostJson("/baseline/add", new { sessionId = sid, baseline = new { baselineName = "v1", comments = "first", createdBy = "tester", isMajor = "true" } });
            int id = (int)first["internalCode"];
            var got = service.GetJson("/baseline/get?sessionId=" + sid + "&id=" + id);
            Assert.Equal(new[] { "v1", "tester" }, new[] { (string)got["baselineName"], (string)got["createdBy"] });
            Assert.True((bool)got["isMajor"]);
            // A baseline with a new name but without the other fields is refused with 400.
            Assert.Equal(400, (int)service.Post("/baseline/add", new { sessionId = sid, baseline = new { baselineName = "v2" } }).status);

            // One rename, one removal straight from the engine's term dictionary and one new term
            // each land in a different list of the diff.
            car.Name = "Automobile";
            engine.Terms.Remove(bike.InternalCode);
            engine.CreateTerm("Truck", null, null);
            var diff = service.GetJson("/baseline/diff?sessionId=" + sid + "&id=" + id);
            Assert.Equal("Truck", (string)diff["added"].Single()["name"]);
            Assert.Equal("Bike", (string)diff["removed"].Single()["name"]);
            Assert.Equal("Automobile", (string)diff["modified"].Single()["name"]);
            // An id with no baseline gives a 500, not an empty diff.
            Assert.Equal(500, (int)service.Get("/baseline/diff?sessionId=" + sid + "&id=" + (id + 1000)).status);
        }

        [Fact]
        public void RefusesABaselineUnderATakenName()
        {
            string sid = service.OpenSession("baselines-taken").SessionId;
            var baseline = new { sessionId = sid, baseline = new { baselineName = "v1", createdBy = "tester" } };
            service.PostJson("/baseline/add", baseline);

            var (status, text) = service.Post("/baseline/add", baseline);
            // A taken name fails with 500 and a message naming it, unlike the 400 for missing
            // fields.
            Assert.Equal(500, (int)status);
            Assert.Contains("There is already a baseline named v1", text);
        }
    }
}
