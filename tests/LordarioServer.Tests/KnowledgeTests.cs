/*
 * Tests of the knowledge queries of the in-process server that ServerFixture starts, shared by
 * every class in the "server" collection. Zoo gives each test its own database, with a random name
 * and a fixed ontology saved through a job that must succeed. Most queries return a job Guid, and
 * Result waits for that job before fetching its value with the matching result method. The Fast
 * variants return values directly, and the test sorts them itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.Client;
using Xunit;

namespace LordarioServer.Tests
{
    /// <summary>
    /// xUnit creates a single ServerFixture for the whole collection and does not run this
    /// collection's tests in parallel with each other.
    /// </summary>
    [Collection("server")]
    public class KnowledgeTests
    {
        readonly ServerFixture server;
        readonly ILordarioClient client;

        public KnowledgeTests(ServerFixture server)
        {
            this.server = server;
            // xUnit builds a new instance for each test, so each test gets its own client, signed
            // in as admin.
            client = server.Client();
        }

        /// <summary>A database holding the zoo ontology.</summary>
        string Zoo()
        {
            // Eight hex characters of a Guid keep the databases of different tests apart on the
            // shared server.
            var db = "zoo" + Guid.NewGuid().ToString("N").Substring(0, 8);
            client.CreateDatabase(db, "http://zoo.example/animals#");
            // Wait fails the test when the job reports a failure, so every later test starts from
            // a fully saved ontology.
            ServerFixture.Wait(client, client.SaveChangesEN(db, new[] {
                "Every cat is a mammal.", "Every mammal is an animal.", "Every mouse is a mammal.", "Every cat likes a mouse.",
                "Tom is a cat.", "Jerry is a mouse.", "Tom likes Jerry.", "Rex is a animal." }, null, false));
            return db;
        }

        T Result<T>(Guid job, Func<Guid, T> result)
        {
            // The wait comes first, because the result methods are called only after the job has
            // completed.
            ServerFixture.Wait(client, job);
            return result(job);
        }

        [Fact]
        public void AnnotationsWithTheirOwnPrefixAreSaved()
        {
            var db = Zoo();
            client.SaveChangesEN(db, new[] { "Annotations:\r\nPrefix: zoo: 'http://zoo.example/notes#'." }, null, false);
            Assert.Contains(client.GetAllMappings(db), m => m.Prefix == "zoo" && m.Namespace == "http://zoo.example/notes#");
        }

        [Fact]
        public void SavedStatementsAreReadBackAndTheVersionRises()
        {
            var db = Zoo();
            var version = client.GetKnowledgeVersion(db);
            // The second array holds statements to add and the third holds a statement that the
            // test later expects to be gone.
            var job = client.SaveChangesDL(db, new[] { "dog ⊑ mammal", "dog(Rex)" }, new[] { "animal(Rex)" }, false);
            ServerFixture.Wait(client, job);

            // One save job is expected to raise the version by exactly one, both as read now and
            // as recorded for that job.
            Assert.Equal(version + 1, client.GetKnowledgeVersion(db));
            Assert.Equal(version + 1, client.GetKnowledgeVersionAfterJob(job));
            var statements = client.GetStatements(db);
            Assert.Contains(statements, s => s.Statement == "Every dog is a mammal." && s.Type == StatementType.Concept && s.Concepts.SetEquals(new[] { "dog", "mammal" }));
            Assert.DoesNotContain(statements, s => s.Statement == "Rex is an animal.");
            // The instance statements are sorted before comparison. Rex is expected as a dog, with
            // no separate statement as an animal.
            Assert.Equal(new[] { "Jerry is a mouse.", "Rex is a dog.", "Tom is a cat.", "Tom likes Jerry." }, client.GetStatementsOfType(db, StatementType.Instance).Select(s => s.Statement).OrderBy(s => s));
        }

        [Fact]
        public void SuperAndSubConceptsFollowTheSubsumptions()
        {
            var db = Zoo();
            Assert.Equal(new[] { "animal", "mammal" }, Result(client.GetSuperConcepts(db, "a cat"), client.GetSuperConceptsResult));
            // With the flag set, only direct super concepts count: cat is below mammal, which is
            // below animal, so only mammal is returned.
            Assert.Equal(new[] { "mammal" }, Result(client.GetSuperConcepts(db, "a cat", true), client.GetSuperConceptsResult));
            Assert.Equal(new[] { "cat", "mammal", "mouse" }, Result(client.GetSubconcepts(db, "an animal"), client.GetSubconceptsResult));
            Assert.Equal(new[] { "mammal" }, Result(client.GetSubconcepts(db, "an animal", true), client.GetSubconceptsResult));
            // Only cats are said to like mice, so the compound description narrows the subconcepts
            // to cat.
            Assert.Equal(new[] { "cat" }, Result(client.GetSubconcepts(db, "a mammal that likes a mouse"), client.GetSubconceptsResult));
            Assert.Equal(new[] { "animal", "mammal" }, Result(client.GetSuperConcepts(db, "a mammal that likes a mouse"), client.GetSuperConceptsResult));
        }

        [Fact]
        public void InstancesAndTheirDescriptions()
        {
            var db = Zoo();
            Assert.Equal(new[] { "Jerry", "Tom" }, Result(client.GetInstances(db, "a mammal"), client.GetInstancesResult));
            // With the flag set, only direct instances count. Tom and Jerry reach animal only
            // through mammal, so only Rex is returned.
            Assert.Equal(new[] { "Rex" }, Result(client.GetInstances(db, "an animal", true), client.GetInstancesResult));
            Assert.Equal(new[] { "Tom" }, Result(client.GetInstances(db, "a cat that likes a mouse"), client.GetInstancesResult));

            var tom = Result(client.DescribeInstances(db, new List<string> { "Tom", "Rex" }, null), client.DescribeInstancesResult);
            Assert.Equal(new[] { "Jerry" }, tom.Single(d => d.Instance == "Tom").RelatedInstances["likes"]);
            // Rex has no stated relations, so his description is expected to hold an empty
            // relation map.
            Assert.Empty(tom.Single(d => d.Instance == "Rex").RelatedInstances);
        }

        [Fact]
        public void FastVariantsReadTheGraph()
        {
            var db = Zoo();
            // Each Fast result is a map keyed by the query text. The values are sorted so the
            // assertion does not depend on the returned order.
            Assert.Equal(new[] { "animal", "mammal" }, client.GetSuperConceptsFast(db, new List<string> { "a cat" })["a cat"].OrderBy(x => x));
            Assert.Equal(new[] { "cat", "mammal", "mouse" }, client.GetSubconceptsFast(db, new List<string> { "an animal" })["an animal"].OrderBy(x => x));
            Assert.Equal(new[] { "Jerry", "Tom" }, client.GetInstancesFast(db, new List<string> { "a mammal" }, false)["a mammal"].OrderBy(x => x));
            Assert.Equal(new[] { "Jerry" }, client.DescribeInstancesFast(db, new List<string> { "Tom" }).Single().RelatedInstances["likes"]);
        }

        [Fact]
        public void ConstraintsAndModules()
        {
            var db = Zoo();
            // The boxed subsumption is stored as a constraint, which the constraint queries then
            // report for cat.
            ServerFixture.Wait(client, client.SaveChangesDL(db, new[] { "□ cat ⊑ ∃eats.mouse" }, null, false));

            var constraints = Result(client.GetConstraints(db, new List<string> { "cat" }), client.GetConstraintsResult).Single();
            Assert.Equal("cat", constraints.Concept);
            Assert.Equal(new[] { "eats" }, constraints.Relations.Single().Value);
            Assert.Equal(new[] { "mouse" }, client.GetConstraintsFast(db, new List<string> { "a cat" }).Single().ThirdElement.Single().Value);

            // The module for Tom is expected to hold his own facts, the concepts above cat, and
            // cat's constraint, but not facts about Rex.
            var module = Result(client.ReadModule(db, new[] { "Tom" }), client.GetReadModuleResult);
            Assert.Contains("Tom is a cat.", module);
            Assert.Contains("Every cat is a mammal.", module);
            Assert.Contains("Every cat must eat a mouse.", module);
            Assert.DoesNotContain("Rex is an animal.", module);
        }
    }
}
