/*
 * Tests the Cassandra modularizer, which stores DL script lines and extracts modules around a
 * signature. Inserts and deletes are staged after Begin and written by Apply. Signature entries
 * carry a kind prefix, I: for an instance and C: for a concept. BOT modules gather statements
 * around instances and widen with a radius, while TOP modules gather statements that limit a
 * concept.
 */
using System.Linq;
using Cassandra.Data.Linq;
using Lordario.CNL.DL;
using Lordario.Splitting.Cassandra;
using Xunit;

namespace Lordario.Tests
{
    public class ModuleTests
    {
        static ScriptLine[] Lines(params string[] lines)
        {
            // Wraps each plain DL string as a ScriptLine.
            return lines.Select(l => new ScriptLine(l)).ToArray();
        }

        [Fact]
        public void ModulesAreStoredSplitAndDeleted()
        {
            var session = Backend.NewSession();
            var modules = new CassandraModularizer(session, session.Keyspace);
            modules.Begin();
            modules.Insert(Lines("cat ⊑ animal", "mouse ⊑ animal", "cat(_Tom)", "likes(_Tom, _Jerry)", "Annotations: _Tom comment 'grey'."), false);
            modules.Apply(true, false);

            // Radius 0 around Tom gives the assertion on Tom and the subsumption on its concept
            // cat, but not the likes statement.
            var module = modules.GetModule(new[] { "I:_Tom" }, LocalityKind.BOT, 0, true, true, false).Select(l => l.Logic());
            Assert.Equal(new[] { "cat(_Tom)", "cat ⊑ animal" }, module);
            // a radius of 1 takes in the statements reaching other local instances too
            Assert.Contains("likes(_Tom, _Jerry)", modules.GetModule(new[] { "I:_Tom" }, LocalityKind.BOT, 1, true, true, false).Select(l => l.Logic()));
            Assert.Equal(5, modules.GetEverything().Count());
            // Only annotation lines not yet stored come back.
            Assert.Equal(new[] { "Annotations: x." }, modules.GetNewAnnotationsSet(new[] { "Annotations: _Tom comment 'grey'.", "Annotations: x." }));

            modules.Begin();
            // Deleting cat ⊑ animal removes it from later modules.
            modules.Delete(Lines("cat ⊑ animal"), false);
            modules.Apply(true, false);

            Assert.Equal(new[] { "cat(_Tom)" }, modules.GetModule(new[] { "I:_Tom" }, LocalityKind.BOT, 0, true, true, false).Select(l => l.Logic()));
            Assert.Equal(4, modules.GetEverything().Count());
            // No module lock rows remain after Apply.
            Assert.Equal(0, session.GetTable<module_lock>(null, session.Keyspace).Count().Execute());
        }

        [Fact]
        public void BulkPhaseTwoStoresTheStatementsAndMarksTheirSymbols()
        {
            var session = Backend.NewSession();
            var modules = new CassandraModularizer(session, session.Keyspace);
            modules.Begin();
            modules.Insert(Lines("cat ⊑ animal", "cat(_Tom)"), false);
            // With the second flag of Apply set, symbol marks are left in bulk_phase2_mark.
            modules.Apply(false, true);

            Assert.Equal(2, modules.GetEverything().Count());
            Assert.True(session.GetTable<bulk_phase2_mark>(null, session.Keyspace).Count().Execute() > 0);
        }

        [Fact]
        public void NamespacedModuleLeavesOtherNamespacesOut()
        {
            var session = Backend.NewSession();
            var modules = new CassandraModularizer(session, session.Keyspace);
            modules.Begin();
            // Names carry a namespace in brackets, zoo for Tom and farm for Rex, and Insert's flag
            // is true here.
            modules.Insert(Lines("cat ⊑ animal", "cat(_Tom[zoo])", "likes(_Tom[zoo], _Rex[farm])"), true);
            modules.Apply(false, false);

            // Even at radius 1, the likes statement is left out because Rex lies in another
            // namespace.
            var module = modules.GetModule(new[] { "I:_Tom[zoo]" }, LocalityKind.BOT, 1, false, true, true).Select(l => l.Logic());

            Assert.Equal(new[] { "cat(_Tom[zoo])", "cat ⊑ animal" }, module);
        }

        [Fact]
        public void TopModuleTakesWhatLimitsItsSignature()
        {
            var session = Backend.NewSession();
            var modules = new CassandraModularizer(session, session.Keyspace);
            modules.Begin();
            modules.Insert(Lines("cat ⊑ animal", "dog ⊑ animal", "animal ⊑ thing", "cat ⊓ dog ⊑ ⊥"), false);
            modules.Apply(false, false);

            // animal ⊑ thing is not part of the result.
            var module = modules.GetModule(new[] { "C:animal" }, LocalityKind.TOP, 0, false, true, false).Select(l => l.Logic());

            // statements whose right side limits animal, and the disjointness every ⊤-module takes
            Assert.Equal(new[] { "cat ⊑ animal", "cat ⊓ dog ⊑ ⊥", "dog ⊑ animal" }, module.OrderBy(l => l, System.StringComparer.Ordinal));
        }
    }
}
