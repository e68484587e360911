/*
 * Covers the configuration layer kept in Cassandra. Database settings are created with defaults
 * and read back. Graph and cache backend settings are checked, saved, merged with defaults and
 * reset. A knowledge version counter rises, and a trace listener writes entries that a log reader
 * returns by time. Each test takes a fresh keyspace from Backend, so saved values do not carry
 * over between tests. The read-back checks build a second manager on the same session to show that
 * the values come from storage and not from the first object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CassandraUtils;
using Lordario.Configuration;
using Xunit;

namespace Lordario.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DatabaseConfigurationIsCreatedWithDefaultsAndChanged()
        {
            var session = Backend.NewSession();
            // This constructor, given a graph backend and a default namespace, creates the
            // configuration. Version 2.1 is stored as the text "2.1".
            var cm = new CassandraConfigurationManager(session, session.Keyspace, new Version(2, 1), GraphBackend.inmemory, "http://example.org/a#");
            var conf = cm.getDatabaseConfiguration();
            Assert.Equal("http://example.org/a#", conf[ConfigurationEntry.default_namespace]);
            Assert.Equal("2.1", conf[ConfigurationEntry.database_version]);
            Assert.Equal(GraphBackend.inmemory, cm.GraphDatabase);

            // Values of different types share one dictionary: an int, a bool and a string.
            cm.changeDatabaseConfiguration(new Dictionary<ConfigurationEntry, object> {
                { ConfigurationEntry.reasoning_radius, 3 }, { ConfigurationEntry.cache_enabled, true }, { ConfigurationEntry.cache_database, "cassandra" } });

            // Built without backend or namespace, this manager reads what was saved above. The
            // string "cassandra" comes back as CacheBackend.cassandra.
            var again = new CassandraConfigurationManager(session, session.Keyspace, new Version(2, 1));
            Assert.Equal(3, again.ReasoningRadius);
            Assert.True(again.CacheEnabled);
            Assert.Equal(CacheBackend.cassandra, again.CacheDatabase);
            // The A-box reasoning mode was never set in this test and reads as LIMITED.
            Assert.Equal(ReasoningMode.LIMITED, again.ReasoningModeABox);
            // Opening the same keyspace with a different default namespace throws.
            Assert.Throws<Exception>(() => new CassandraConfigurationManager(session, session.Keyspace, new Version(2, 1), GraphBackend.inmemory, "http://example.org/b#"));
        }

        [Fact]
        public void GraphBackendConfigurationIsSavedReadAndReset()
        {
            var gm = new GraphDatabaseConfigurationManager(Backend.NewSession(), new[] { "10.0.0.1" });
            // Before anything is saved, VIRTUOSO reads its defaults, with port as the string
            // "1111".
            Assert.Equal("1111", gm.GetDatabaseConfigurationOrDefault(GraphBackend.VIRTUOSO)["port"]);

            // Only port and contact points are given, so other keys such as username keep their
            // defaults when read.
            gm.checkAndSaveConfiguration(GraphBackend.VIRTUOSO, new Dictionary<string, object> { { "port", "1112" }, { "contactPoints", new List<string> { "10.0.0.2" } } });
            var conf = gm.GetDatabaseConfigurationOrDefault(GraphBackend.VIRTUOSO);
            Assert.Equal("1112", conf["port"]);
            Assert.Equal(new List<string> { "10.0.0.2" }, conf["contactPoints"]);
            Assert.Equal("dba", conf["username"]);
            // The port setting accepted for VIRTUOSO is refused for TITAN.
            Assert.Throws<Exception>(() => gm.checkAndSaveConfiguration(GraphBackend.TITAN, new Dictionary<string, object> { { "port", "1" } }));

            // Reset drops the saved values, so the defaults come back.
            gm.ResetConfiguration(GraphBackend.VIRTUOSO);
            Assert.Equal("1111", gm.GetDatabaseConfigurationOrDefault(GraphBackend.VIRTUOSO)["port"]);
        }

        [Fact]
        public void CacheBackendConfigurationIsSavedReadAndReset()
        {
            var cm = new CacheConfigurationManager(Backend.NewSession(), new[] { "10.0.0.1" });
            // The cassandra cache takes the contact points and the memory percentage together.
            cm.checkAndSaveConfiguration(CacheBackend.cassandra, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.3" } }, { "maximumMemoryPercentage", 20 } });
            var conf = cm.GetDatabaseConfigurationOrDefault(CacheBackend.cassandra);
            Assert.Equal(20, conf["maximumMemoryPercentage"]);
            Assert.Equal(new List<string> { "10.0.0.3" }, conf["contactPoints"]);
            // Giving again only the contact points already saved throws. Compare the later test,
            // where a shorter list alone is accepted.
            Assert.Throws<Exception>(() => cm.checkAndSaveConfiguration(CacheBackend.cassandra, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.3" } } }));

            cm.ResetConfiguration(CacheBackend.cassandra);
            // After reset, the percentage falls back to 40.
            Assert.Equal(40, cm.GetDatabaseConfigurationOrDefault(CacheBackend.cassandra)["maximumMemoryPercentage"]);
        }

        [Fact]
        public void CacheBackendPercentageAloneAndFewerContactPointsAreSaved()
        {
            var cm = new CacheConfigurationManager(Backend.NewSession(), new[] { "10.0.0.1" });
            // A memory percentage alone is accepted for the in-memory cache.
            cm.checkAndSaveConfiguration(CacheBackend.inmemory, new Dictionary<string, object> { { "maximumMemoryPercentage", 20 } });
            Assert.Equal(20, cm.GetDatabaseConfigurationOrDefault(CacheBackend.inmemory)["maximumMemoryPercentage"]);

            cm.checkAndSaveConfiguration(CacheBackend.cassandra, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.3", "10.0.0.4" } } });
            cm.checkAndSaveConfiguration(CacheBackend.cassandra, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.3" } } });
            Assert.Equal(new List<string> { "10.0.0.3" }, cm.GetDatabaseConfigurationOrDefault(CacheBackend.cassandra)["contactPoints"]);
        }

        [Fact]
        public void GraphBackendFewerContactPointsAndANumberPortAreSaved()
        {
            var gm = new GraphDatabaseConfigurationManager(Backend.NewSession(), new[] { "10.0.0.1" });
            gm.checkAndSaveConfiguration(GraphBackend.TITAN, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.2", "10.0.0.3" } } });
            // As with the cache settings, the one-item list replaces the two-item list.
            gm.checkAndSaveConfiguration(GraphBackend.TITAN, new Dictionary<string, object> { { "contactPoints", new List<string> { "10.0.0.2" } } });
            Assert.Equal(new List<string> { "10.0.0.2" }, gm.GetDatabaseConfigurationOrDefault(GraphBackend.TITAN)["contactPoints"]);

            // The port may be given as an int. The assertion below compares with the int 1113, so
            // the int type is kept in storage.
            gm.checkAndSaveConfiguration(GraphBackend.VIRTUOSO, new Dictionary<string, object> { { "port", 1112 } });
            gm.checkAndSaveConfiguration(GraphBackend.VIRTUOSO, new Dictionary<string, object> { { "port", 1113 } });
            Assert.Equal(1113, gm.GetDatabaseConfigurationOrDefault(GraphBackend.VIRTUOSO)["port"]);
        }

        [Fact]
        public void KnowledgeVersionRisesWithEachAction()
        {
            var session = Backend.NewSession();
            var kv = new KnowledgeVersionManager(session);
            // A new keyspace starts at knowledge version 0.
            Assert.Equal(0, kv.getKnowledgeVersion());
            kv.saveKnowledgeAction();
            kv.saveKnowledgeAction();
            // Two actions give 2. A fresh manager on the same session sees the count, so it is
            // stored and not held in memory.
            Assert.Equal(2, new KnowledgeVersionManager(session).getKnowledgeVersion());
        }

        [Fact]
        public void TraceListenerWritesWhatItsReaderReads()
        {
            var session = Backend.NewSession();
            // The start lies a minute back so that the entry written below falls after it.
            var start = DateTimeOffset.UtcNow.AddMinutes(-1);
            var listener = new LordarioTraceListener("machine1");
            listener.SetupSession(session);
            listener.TraceEvent(new TraceEventCache(), "test", TraceEventType.Warning, 7, "disk almost full");

            // Single requires exactly one entry since the start time.
            var log = LordarioTraceLogReader.GetLogStartingAt(session, start).Single();
            Assert.Equal("machine1", log.machine);
            // The event type is stored as its name.
            Assert.Equal("Warning", log.category);
            // Contains is used rather than Equal, so the stored message may hold more than the
            // given text.
            Assert.Contains("disk almost full", log.message);
            // A start time a minute ahead returns nothing, so the reader filters by time.
            Assert.Empty(LordarioTraceLogReader.GetLogStartingAt(session, DateTimeOffset.UtcNow.AddMinutes(1)));
        }
    }
}
