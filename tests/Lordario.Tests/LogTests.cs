/*
 * Checks reading the logs of a keyspace. Entries come from the log source, which takes explicit
 * times, and from the log manager, which stamps the current time. Reads return the newest entry
 * first, can be bounded by a start and an end time, can be paged, and can fetch the last entry
 * alone.
 */
using System;
using System.Linq;
using Lordario.LogManagement.Cassandra;
using Xunit;

namespace Lordario.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogsAreReadByRangeLastAndPaged()
        {
            var session = Backend.NewSession();
            var ks = session.Keyspace;
            var now = DateTimeOffset.UtcNow;
            var source = new CassandraLogSource(session);
            source.WriteLog(ks, "ann", Guid.NewGuid(), now.AddDays(-2), "load");
            source.WriteLog(ks, "bob", Guid.NewGuid(), now.AddDays(-1), "insert", "A is a B.");
            var logs = new LogManager(session);
            // This entry carries no time argument and comes out as the newest.
            logs.WriteLog(ks, "ann", Guid.NewGuid(), "delete", null, "A is a B.");

            Assert.Equal(new[] { "delete", "insert", "load" }, logs.ReadLogs(ks, now.AddDays(-3)).Select(l => l.Action));
            // An end an hour ago leaves out the delete, so the newest entry before it is the
            // insert.
            Assert.Equal(new[] { "insert" }, logs.ReadLogs(ks, now.AddDays(-3), null, now.AddHours(-1)).Take(1).Select(l => l.Action));
            // A start just over a day back excludes the load written two days ago.
            Assert.Equal(new[] { "delete", "insert" }, logs.ReadLogs(ks, now.AddDays(-1).AddMinutes(-1)).Select(l => l.Action));
            // With both numbers set to 1, the read returns the second newest entry, the insert.
            Assert.Equal("insert", logs.ReadLogs(ks, 1, 1, now.AddDays(-3)).Single().Action);

            var last = logs.GetLastLog(ks);
            Assert.Equal("delete", last.Action);
            Assert.Equal("A is a B.", last.DeletedStuff);
            Assert.Equal(3, logs.GetLogs(ks).Count());
        }

        [Fact]
        public void NoLastLogInAKeyspaceWithoutLogs()
        {
            var session = Backend.NewSession();
            // A keyspace without entries gives null instead of throwing.
            Assert.Null(new LogManager(session).GetLastLog(session.Keyspace));
        }
    }
}
