/*
 * Tests the Cassandra linked-data graph. Facts written between Begin and Commit are read through
 * LINQ tables, counted in a statistics table and removed again. A save of a long subsumption chain
 * must finish within ten seconds. Rules built as ExeStatement trees run over the stored graph and
 * return one row of bound values per match. The knowledge-base status keeps errors and warnings by
 * statement and by instance. Cats builds the small shared graph of cats, a dog, Jerry, roles,
 * ages, a label and an annotation on a fresh keyspace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cassandra.Data.Linq;
using Lordario.ARS;
using Lordario.CNL.DL;
using Lordario.Graph;
using Lordario.Graph.Cassandra;
using Xunit;

namespace Lordario.Tests
{
    public class GraphTests
    {
        /// <summary>
        /// Writes all facts in one Begin/Commit batch and passes the session out, so callers can
        /// query the tables directly.
        /// </summary>
        static CassandraLinkedDataProvider Cats(out Cassandra.Session session)
        {
            session = Backend.NewSession();
            var graph = new CassandraLinkedDataProvider(session, session.Keyspace);
            graph.Begin();
            graph.AddSubsumption("cat", "animal");
            graph.AddEquivalentConcepts("cat", "feline");
            graph.AddInstanceOf("cat", "Tom");
            graph.AddInstanceOf("cat", "Felix");
            graph.AddInstanceOf("dog", "Spike");
            graph.AddRelatedInstances("Tom", "likes", "Jerry");
            graph.AddRelatedInstances("Spike", "likes", "Jerry");
            // Ages are passed as text, and DescribeInstances later returns Tom's as the number 3.
            graph.AddAttributeValue("Tom", "hasAge", "I", "3");
            graph.AddAttributeValue("Spike", "hasAge", "I", "5");
            graph.AddLabel("Tom", EntityKind.Instance, "NormalForm", "Tom");
            // The annotation value is given in single quotes and read back without them.
            graph.AddAnnotationProperty("Tom", "instance", "comment", "'a grey cat'", "en");
            graph.Commit();
            return graph;
        }

        /// <summary>
        /// Reads the instance count for cat from the statistics table, which the tests expect to
        /// follow adds and removals.
        /// </summary>
        static long CatCount(Cassandra.Session session)
        {
            return session.GetTable<graph_instancesof_stats>(keyspace: session.Keyspace).Where(x => x.concept == "cat").First().Execute().instance_count;
        }

        [Fact]
        public void GraphIsWrittenReadAndRemoved()
        {
            Cassandra.Session session;
            var graph = Cats(out session);

            // Cats come back in name order, Felix before Tom.
            Assert.Equal(new[] { "Felix", "Tom" }, graph.InstancesOf.Where(x => x.concept == "cat").Select(x => x.instance).Execute());
            Assert.Equal(2, CatCount(session));
            // The equivalence with feline also appears as a superconcept of cat.
            Assert.Equal(new[] { "animal", "feline" }, graph.Superconcepts.Where(x => x.sub == "cat").Select(x => x.super).Execute());
            // InvRelated is queried by destination and role, which gives both instances that like
            // Jerry.
            Assert.Equal(new[] { "Spike", "Tom" }, graph.InvRelated.Where(x => x.destination == "Jerry" && x.role == "likes").Select(x => x.source).Execute());
            // The first row holds Tom's related instances and the second his attribute values.
            var rows = graph.DescribeInstances(new List<string> { "Tom" }).ToList();
            Assert.Equal("Jerry", rows[0].RelatedInstances["likes"]);
            Assert.Equal(3, rows[1].AttributeValues["hasAge"]);
            Assert.Equal("Tom", graph.InvLabels.Where(x => x.label == "sgI" && x.dlname == "Tom").First().Execute().realname);
            // The query is built once here and run again after the removal.
            var annotations = session.GetTable<annotation_by_subject>(keyspace: session.Keyspace).Where(x => x.subject == "Tom");
            Assert.Equal("a grey cat", annotations.First().Execute().annotation);

            // Removals go through the same kind of Begin/Commit batch as additions.
            graph.Begin();
            graph.RemoveInstanceOf("cat", "Felix");
            graph.RemoveRelatedInstances("Tom", "likes", "Jerry");
            graph.RemoveAnnotationProperty("Tom", "instance", "comment", "'a grey cat'", "en");
            graph.Commit();

            Assert.Equal(new[] { "Tom" }, graph.InstancesOf.Where(x => x.concept == "cat").Select(x => x.instance).Execute());
            // The count drops from 2 to 1 together with the removed instance.
            Assert.Equal(1, CatCount(session));
            // When only object properties are asked for and likes is removed, Tom has nothing to
            // return.
            Assert.Empty(graph.DescribeInstances(new List<string> { "Tom" }, InstancePropertyKind.ObjectProperties));
            // The same annotation query, run again, now finds nothing.
            Assert.Empty(annotations.Execute());
        }

        [Fact]
        public void SavedChainOfSubsumptionsIsWrittenInSeconds()
        {
            var session = Backend.NewSession();
            var graph = new CassandraLinkedDataProvider(session, session.Keyspace);
            var watch = Stopwatch.StartNew();
            // what a save of 300 subsumptions c0 ⊑ c1 ⊑ ... ⊑ c300 writes: every concept under each of the next ones
            graph.Begin();
            // Pairs with i < j ≤ 300 give 300 + 299 + … + 1 = 45,150 subsumptions in a single
            // batch.
            for (int i = 0; i < 300; i++)
                for (int j = i + 1; j <= 300; j++)
                    graph.AddSubsumption("c" + i, "c" + j);
            graph.Commit();

            // c0 lies under c1 through c300, so it has 300 superconcepts.
            Assert.Equal(300, graph.Superconcepts.Where(x => x.sub == "c0").Count().Execute());
            // The limit is ten seconds, and the elapsed time becomes the failure message.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), watch.Elapsed.ToString());
        }

        [Fact]
        public void RuleRunsOverTheStoredGraph()
        {
            Cassandra.Session session;
            var graph = Cats(out session);
            // cat(?a) ∧ likes(?a, ?b) ∧ hasAge(?a, ?c) → exe(?a, ?b, ?c)
            var exe = new ExeStatement(null) { slp = new SwrlItemList(null), args = new SwrlVarList(null) };
            // Variables are matched by VAR name across atoms, so each "a" is one variable.
            exe.slp.list.Add(new SwrlInstance(null) { C = new Atomic(null, "cat"), I = new SwrlIVar(null) { VAR = "a" } });
            exe.slp.list.Add(new SwrlRole(null) { R = "likes", I = new SwrlIVar(null) { VAR = "a" }, J = new SwrlIVar(null) { VAR = "b" } });
            exe.slp.list.Add(new SwrlDataProperty(null) { R = "hasAge", IO = new SwrlIVar(null) { VAR = "a" }, DO = new SwrlDVar(null) { VAR = "c" } });
            exe.args.list.Add(new SwrlIVar(null) { VAR = "a" });
            exe.args.list.Add(new SwrlIVar(null) { VAR = "b" });
            // ?c is a data variable, bound to a literal and not to an instance.
            exe.args.list.Add(new SwrlDVar(null) { VAR = "c" });
            var rule = new Paragraph(null);
            rule.Statements.Add(exe);

            // Of the three instances passed, only Tom is a cat that both likes someone and has an
            // age, so one row results.
            var rows = graph.ExeRule(rule, new HashSet<string> { "Tom", "Spike", "Jerry" }).ToList();

            Assert.Single(rows);
            // Values follow the order of args, with the age returned as a number.
            Assert.Equal(new object[] { "Tom", "Jerry", 3 }, rows[0]);
        }

        [Fact]
        public void RuleRunsFromTheVariableThatIsRestricted()
        {
            Cassandra.Session session;
            var graph = Cats(out session);
            // cat(?b) ∧ likes(?b, ?a) → exe(?b, ?a): only the later variable has a restriction
            var exe = new ExeStatement(null) { slp = new SwrlItemList(null), args = new SwrlVarList(null) };
            exe.slp.list.Add(new SwrlInstance(null) { C = new Atomic(null, "cat"), I = new SwrlIVar(null) { VAR = "b" } });
            exe.slp.list.Add(new SwrlRole(null) { R = "likes", I = new SwrlIVar(null) { VAR = "b" }, J = new SwrlIVar(null) { VAR = "a" } });
            exe.args.list.Add(new SwrlIVar(null) { VAR = "b" });
            exe.args.list.Add(new SwrlIVar(null) { VAR = "a" });
            var rule = new Paragraph(null);
            rule.Statements.Add(exe);

            // Spike also likes Jerry but is not a cat, and Felix likes no one, so only Tom
            // remains.
            var rows = graph.ExeRule(rule, new HashSet<string> { "Tom", "Spike", "Jerry" }).ToList();

            Assert.Single(rows);
            // The row lists ?b, then ?a, in the order args gives them.
            Assert.Equal(new object[] { "Tom", "Jerry" }, rows[0]);
        }

        [Fact]
        public void StatusListsErrorsAndWarnings()
        {
            var session = Backend.NewSession();
            var status = new CassandraKnowledgeBaseStatus(session, session.Keyspace);
            status.Begin();
            // Each update names a statement, then the instances to drop from it, then the
            // instances to add.
            status.UpdateErrorStatus("cat ⊑ animal", new string[0], new[] { "Tom", "Felix" });
            status.UpdateErrorStatus("cat ⊑ pet", new string[0], new[] { "Tom" });
            status.UpdateWarningStatus("dog ⊑ animal", new string[0], new[] { "Spike" });
            status.Apply();

            // Each instance with any error is listed once, in name order.
            Assert.Equal(new[] { "Felix", "Tom" }, status.Errors(null, -1));
            // Given Felix and 1, Errors returns the one instance after Felix, so the two arguments
            // page through the list.
            Assert.Equal(new[] { "Tom" }, status.Errors("Felix", 1));
            Assert.Equal(new[] { "Spike" }, status.Warnings(null, -1));
            Assert.Equal(new[] { "Felix", "Tom" }, status.InstancesWithError("cat ⊑ animal", null, -1));
            // The per-instance query lists both statements in error for Tom.
            Assert.Equal(new[] { "cat ⊑ animal", "cat ⊑ pet" }, status.ErrorsForInstance("Tom", null, -1));

            status.Begin();
            // Felix goes in the removal list, which leaves Tom as the only instance with an error.
            status.UpdateErrorStatus("cat ⊑ animal", new[] { "Felix" }, new string[0]);
            status.Apply();

            Assert.Equal(new[] { "Tom" }, status.Errors(null, -1));
            // Tom never had a warning, so his list is empty.
            Assert.Empty(status.WarningsForInstance("Tom", null, -1));
        }
    }
}
