/*
 * Tests the Cassandra job queue from both sides. A requester adds jobs and reads their info and
 * results. A provider takes jobs, reports progress, completes them, retries them or asks for more
 * time. A job taken by GetJob is hidden from further takers, and the hidden job can be handed out
 * again under a new ack id. The cached requester answers a repeated command from a stored result
 * without queuing a job. Both classes send the same XML QueryGraph command.
 */
using System;
using System.Collections.Generic;
using CassandraUtils;
using Lordario.Configuration;
using Lordario.Dispaching;
using Lordario.Dispaching.Cassandra;
using Lordario.Dispatching.Cassandra.WithCache;
using Lordario.XmlCommand;
using Xunit;

namespace Lordario.Tests
{
    public class DispatchTests
    {
        static readonly string command = LordarioCommands.ToXml(new QueryGraph { Query = "Every cat is an animal?" });

        [Fact]
        public void JobIsTakenReportedAndCompleted()
        {
            var session = Backend.NewSession();
            var requester = new CassandraJobRequesterInterface(session);
            var provider = new CassandraJobProviderInterface(session);
            JobInfo info;

            var id = requester.AddJob(session.Keyspace, "ann", command);
            // No result is available before a provider completes the job.
            Assert.False(requester.TryGetJobResult(id, out info));

            var job = provider.GetJob(60);
            Assert.Equal(command, job.GetCommand());
            // The only job is taken and hidden for 60 seconds, so a second request gets null.
            Assert.Null(provider.GetJob(60));
            provider.SetProgress(job, 0.5, "half way");
            // The progress text set by the provider shows up as the State the requester reads.
            Assert.Equal("half way", requester.GetJobInfo(id, id).State);

            provider.CompleteJob(job, "<result/>");
            Assert.True(requester.TryGetJobResult(id, out info));
            Assert.Equal("<result/>", info.Result);
            // Completing sets progress to 1.0, although only 0.5 was reported.
            Assert.Equal(1.0, info.Progress);
        }

        [Fact]
        public void CancelledJobIsNotTaken()
        {
            var session = Backend.NewSession();
            var requester = new CassandraJobRequesterInterface(session);
            var process = Guid.NewGuid();
            // This overload ties the job to a process id, which CancelProcess and
            // IsProcessCompleted use.
            requester.AddJob(process, session.Keyspace, "ann", command);
            Assert.False(requester.IsProcessCompleted(process));

            requester.CancelProcess(process);
            // A cancelled process counts as completed, and its job is no longer handed out.
            Assert.True(requester.IsProcessCompleted(process));
            Assert.Null(new CassandraJobProviderInterface(session).GetJob(60));
        }

        [Fact]
        public void JobIsRetriedOnceItsHidingTimesOut()
        {
            var session = Backend.NewSession();
            var requester = new CassandraJobRequesterInterface(session);
            var provider = new CassandraJobProviderInterface(session);
            var id = requester.AddJob(session.Keyspace, "ann", command);

            var first = (CassandraJobHandler)provider.GetJob(2);
            // Both calls hide the job for only 2 seconds, and the second call still returns the
            // same job.
            var second = (CassandraJobHandler)provider.GetJob(2);
            Assert.Equal(id, first.GetID());
            Assert.Equal(id, second.GetID());
            // The two takings differ by ack id, not by job id.
            Assert.NotEqual(first.GetAckID(), second.GetAckID());
        }

        [Fact]
        public void RetriedJobIsTakenAgainAfterTheWorkerAsksForMoreTime()
        {
            var session = Backend.NewSession();
            var requester = new CassandraJobRequesterInterface(session);
            var provider = new CassandraJobProviderInterface(session);
            var id = requester.AddJob(session.Keyspace, "ann", command);

            // The job is taken, then handed back with RetryJob, before more time is asked for.
            provider.RetryJob(provider.GetJob(60));
            provider.NeedMoreTime(60);

            // Despite the 60-second hiding time of the first taking, the retried job is returned
            // again.
            var again = (CassandraJobHandler)provider.GetJob(60);
            Assert.NotNull(again);
            Assert.Equal(id, again.GetID());
        }

    }

    /// <summary>
    /// This class shares the "cache" collection with CacheTests, so their tests do not overlap in
    /// time.
    /// </summary>
    [Collection("cache")]
    public class CachedDispatchTests
    {
        static readonly string command = LordarioCommands.ToXml(new QueryGraph { Query = "Every cat is an animal?" });

        [Fact]
        public void SecondAskingIsAnsweredFromTheCache()
        {
            var session = Backend.NewSession();
            // Caching is switched on in the keyspace configuration before the cached requester is
            // built.
            new CassandraConfigurationManager(session, session.Keyspace, new Version(1, 0)).changeDatabaseConfiguration(
                new Dictionary<ConfigurationEntry, object> { { ConfigurationEntry.cache_enabled, true } });
            var requester = new CassandraJobRequesterWithCache(session);
            var provider = new CassandraJobProviderInterface(session);
            JobInfo info;

            var id = requester.AddJob(session.Keyspace, "ann", command);
            var job = provider.GetJob(60);
            // The job is tagged with knowledge version 0, the version a new keyspace reports in
            // ConfigurationTests.
            job.SetKnowledgeVersion(0);
            provider.CompleteJob(job, "<result/>");
            Assert.True(requester.TryGetJobResult(id, out info));

            var again = requester.AddJob(session.Keyspace, "bob", command);
            // A repeat from another user queues no job: the provider finds nothing, yet the result
            // is ready at once.
            Assert.Null(provider.GetJob(60));
            Assert.True(requester.TryGetJobResult(again, out info));
            Assert.Equal("<result/>", info.Result);
        }
    }
}
