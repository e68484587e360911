/*
 * Runs a job queue on Cassandra. Jobs sit in scheduler_main and become visible once their
 * hidden_till has passed. A worker claims one by inserting a row with a fresh ack id into
 * scheduler_trans through a lightweight transaction, and progress and results go to scheduler_out.
 * GetJob claims a job and registers its handler in the static runningJobs map, NeedMoreTime pushes
 * hidden_till forward for the registered jobs, and CompleteJob or RetryJob release the claim and
 * drop the entry. Processor packages are read from scheduler_process by name and upload time.
 */
using Cassandra;
using Cassandra.Data.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
namespace Lordario.Dispaching.Cassandra
{
    public class CassandraJobProviderInterface :  BaseCassandraJobInterface, JobProviderInterface
    {
        /// <summary>
        /// Shared by every instance in the process and keyed by job id; it holds handlers from
        /// GetJob until CompleteJob or RetryJob removes them, and NeedMoreTime walks it.
        /// </summary>
        private static ConcurrentDictionary<Guid, CassandraJobHandler> runningJobs = new ConcurrentDictionary<Guid, CassandraJobHandler>();
        /// <summary>
        /// One Random per thread, seeded from a new Guid's hash so threads created together do not
        /// draw the same scan offsets.
        /// </summary>
        private static ThreadLocal<Random> rnd = new ThreadLocal<Random>(() => new Random(Guid.NewGuid().GetHashCode()));

        /// <summary>
        /// Backoff in milliseconds starts at SPIN_TIMEOUT and doubles, capped at MAX_SPIN_TIMEOUT
        /// while scanning and at MAX_ERR_SPIN_TIMEOUT after a claim rollback, giving 100, 200, 300,
        /// 300 during a scan.
        /// </summary>
        private const int SPIN_TIMEOUT = 100;
        private const int MAX_SPIN_TIMEOUT = 300;
        private const int MAX_ERR_SPIN_TIMEOUT = 10000;

        private const int BIG_LOOPS = 5;
        private const int SPIN_LOOPS = 10;
        private const int RETRY_COUNT = 20;
        private const int APPDOMAINS_PER_HOST = 2;

        /// <summary>
        /// Rows read per scan; it is computed on the first GetJob from the cluster's host count and
        /// then kept for this instance.
        /// </summary>
        private int SPIN_SIZE = 0;

        public CassandraJobProviderInterface(Session session) : base(session)
        {}

        /// <summary>
        /// Counts the whole scheduler_trans table, which holds claims that were neither deleted nor
        /// expired by their TTL.
        /// </summary>
        public int GetNUmberOfProccessingJobs()
        {
            return (int)session.GetTable<scheduler_trans>().Count().Execute();
        }

        public void RetryJob(JobHandler job)
        {
            // The job must be a handler returned by GetJob, since its process id, id and ack id
            // address the rows.
            CassandraJobHandler h = job as CassandraJobHandler;
            // Removing the entry stops NeedMoreTime from hiding the job again.
            CassandraJobHandler removed;
            runningJobs.TryRemove(h.GetID(), out removed);
            // Setting hidden_till to now makes the job visible to the next scan at once, and IF
            // EXISTS stops this update from recreating a row that CompleteJob already deleted.
            session.Execute(session
                .Prepare("UPDATE \"scheduler_main\" SET \"hidden_till\"=? WHERE \"process_id\"=? AND \"id\"=? IF EXISTS")
                .Bind(DateTimeOffset.UtcNow, h.GetProcessID(), h.GetID())
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .SetSerialConsistencyLevel(ConsistencyLevel.Serial));

            // The claim is deleted only while its ack_id matches, so a claim that expired and was
            // retaken by another worker under a new ack id is left alone.
            session.GetTable<scheduler_trans>()
                .Where(v=>v.process_id == h.GetProcessID() && v.id == h.GetID())
                .DeleteIf(e => e.ack_id == h.GetAckID())
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .SetSerialConsistencyLevel(ConsistencyLevel.Serial)
                .Execute();
        }

        /// <summary>
        /// Each hidden_till becomes now plus hide_time_sec, not the old value plus it; with 60,
        /// every held job stays hidden until 60 s from this call.
        /// </summary>
        public void NeedMoreTime(int hide_time_sec)
        {
            if (runningJobs.IsEmpty)
                return;

            foreach (CassandraJobHandler job in runningJobs.Values)
            {
                // An entry with an empty id ends the whole pass, so entries after it are not
                // extended.
                if (job.GetID().Equals(Guid.Empty))
                    return;

                scheduler_main row = job.GetRow();
                // IF EXISTS makes this a no-op for a job whose main row was already deleted by
                // CompleteJob.
                session.Execute(session
                    .Prepare("UPDATE \"scheduler_main\" SET \"hidden_till\"=? WHERE \"process_id\"=? AND \"id\"=? IF EXISTS")
                    .Bind(DateTimeOffset.UtcNow.AddSeconds(hide_time_sec), row.process_id, row.id)
                    .SetConsistencyLevel(ConsistencyLevel.Quorum)
                    .SetSerialConsistencyLevel(ConsistencyLevel.Serial));
            }            
        }
        

        public void CompleteJob(JobHandler job, string result, bool failture = false, int offset = 0, bool isMore = false)
        {
            CassandraJobHandler h = job as CassandraJobHandler;
            var kversion = h.GetKnowledgeVersion();
            
            // The result is written before the queue row is deleted, so if the later steps fail
            // the job stays in scheduler_main and is offered again after hidden_till, with a
            // result already stored.
            session.GetTable<scheduler_out>()
                .Where(v => v.process_id == h.GetProcessID() && v.id == h.GetID())
                .Select(v => new
                {
                    last_access = DateTimeOffset.UtcNow,
                    progress = 1.0,
                    result = result,
                    offset = offset,
                    failture = failture,
                    is_more = isMore,
                    database_version = kversion
                })
                .Update()
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .Execute();

            session.GetTable<scheduler_main>()
                .Where(v => v.process_id == h.GetProcessID() && v.id == h.GetID())
                .Delete().IfExists()
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .SetSerialConsistencyLevel(ConsistencyLevel.Serial)
                .Execute();

            session.GetTable<scheduler_trans>()
                .Where(v => v.process_id == h.GetProcessID() && v.id == h.GetID())
                .DeleteIf(e => e.ack_id == h.GetAckID())
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .SetSerialConsistencyLevel(ConsistencyLevel.Serial)
                .Execute();

            // Removal comes last; an extension issued by NeedMoreTime in the meantime finds no row
            // and does nothing because of IF EXISTS.
            runningJobs.TryRemove(h.GetID(), out h);
        }

        /// <summary>
        /// Returns a claimed handler or null. Each outer round scans for a visible row and then
        /// tries to claim it; losing the claim race or failing the batch moves on to the next
        /// round, and null comes back when a round's scans find nothing or every round fails to
        /// claim.
        /// </summary>
        public JobHandler GetJob(int hide_time_sec)
        {
            for (int big_loops = 0; big_loops < BIG_LOOPS; big_loops++)
            {
                scheduler_main job = null;
                Guid ackID;

                int spin_timeout = SPIN_TIMEOUT;

                for (int try_loops = 0; try_loops < SPIN_LOOPS; try_loops++)
                {
                    try
                    {
                        // For example, 3 hosts give 10 * (3 * 2 + 2) = 80 rows per scan.
                        if (SPIN_SIZE == 0)
                            SPIN_SIZE = 10 * (session.Cluster.Metadata.AllHosts().Count * APPDOMAINS_PER_HOST + 2);

                        if (SPIN_SIZE == 0)
                            break;

                        // Reads the first SPIN_SIZE rows in the table's own order, not by
                        // visibility, so visibility is filtered on the client below.
                        scheduler_main[] rows = session
                            .GetTable<scheduler_main>()
                            .Select(j => j)
                            .Take(SPIN_SIZE)
                            .SetConsistencyLevel(ConsistencyLevel.Quorum)
                            .Execute().ToArray();

                        if (rows.Length == 0)
                            break;

                        int len = rows.Count() < SPIN_SIZE ? rows.Count() : SPIN_SIZE;
                        // A random start with wrap-around spreads concurrent workers over
                        // different rows: with len 5 and offset 3 the order is 3, 4, 0, 1, 2.
                        int offset = rnd.Value.Next(len);

                        for (int i = 0; i < len; i++)
                        {
                            var row = rows[(offset + i) % len];
                            if (row.hidden_till < DateTimeOffset.UtcNow)
                            {
                                job = row;
                                break;
                            }
                        }

                        if (job != null)
                            break;

                        // No visible row among those read, so wait and rescan, up to SPIN_LOOPS
                        // times.
                        Thread.Sleep(spin_timeout);
                        spin_timeout *= 2;
                        if (spin_timeout > MAX_SPIN_TIMEOUT)
                            spin_timeout = MAX_SPIN_TIMEOUT;
                    }
                    catch (QueryExecutionException err)
                    {
                        // A failed query uses the same backoff and also spends one of the
                        // SPIN_LOOPS attempts.
                        Thread.Sleep(spin_timeout);
                        spin_timeout *= 2;
                        if (spin_timeout > MAX_SPIN_TIMEOUT)
                            spin_timeout = MAX_SPIN_TIMEOUT;
                        Trace.TraceWarning("Fail A: Query Exe" + err.GetType().Name + ":" + err.Message);
                    }
                }

                // A round whose scans all came up empty ends the call, without trying further
                // rounds.
                if (job == null)
                    return null;

                ackID = Guid.NewGuid();

                // The cheap read at ConsistencyLevel.One skips the Paxos insert when a claim
                // already exists. The conditional insert decides the race: its first column is the
                // applied flag, which is false when another worker inserted first. The claim's TTL
                // is half the hide time, so 60 s gives 30 s.
                if (session.GetTable<scheduler_trans>().Where(v => v.process_id == job.process_id && v.id == job.id).Take(1).SetConsistencyLevel(ConsistencyLevel.One).Execute().Count() <= 0)
                if ((session
                         .Execute(session
                                      .Prepare("INSERT INTO \"scheduler_trans\"(\"process_id\", \"id\", \"ack_id\") VALUES (?, ?, ?) IF NOT EXISTS USING TTL ?")
                                      .Bind(job.process_id, job.id, ackID, hide_time_sec/2)
                                      .SetConsistencyLevel(ConsistencyLevel.Quorum)
                                      .SetSerialConsistencyLevel(ConsistencyLevel.Serial
                                      ))
                         .FirstOrDefault()
                         .GetValue<bool>(0)))
                {
                    try
                    {
                        // The batch bumps the retry count in scheduler_out and rewrites the main
                        // row with a later hidden_till, so other scanners skip the job.
                        Batch batch = session.CreateBatch();
                        batch.Append(session.GetTable<scheduler_out>().Where(v => v.process_id == job.process_id && v.id == job.id)
                                .Select(v => new {
                                    last_access = DateTimeOffset.UtcNow,
                                    progress = 0.0,
                                    retry_count = job.retry_count + 1
                                })
                                .Update());
                        // Must be set before the Insert below so that the rewritten row carries
                        // the new hide time.
                        job.hidden_till = DateTimeOffset.UtcNow.AddSeconds(hide_time_sec);
                        batch.Append(session.GetTable<scheduler_main>().Insert(job));
                        batch.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
                    }
                    catch (QueryExecutionException err)
                    {
                        // If the batch fails, the claim is rolled back by its ack id so the job
                        // can be claimed again. The delete is tried up to RETRY_COUNT times, and
                        // the sleep happens only after a successful delete.
                        Trace.TraceWarning("Fail C: Query Exe" + err.GetType().Name + ":" + err.Message);
                        for (int retry = 0; retry < RETRY_COUNT; retry++)
                            try
                            {
                                session.GetTable<scheduler_trans>()
                                    .Where(v => v.process_id == job.process_id && v.id == job.id)
                                    .DeleteIf(e => e.ack_id == ackID)
                                    .SetConsistencyLevel(ConsistencyLevel.Quorum)
                                    .SetSerialConsistencyLevel(ConsistencyLevel.Serial)
                                    .Execute();

                                Thread.Sleep(spin_timeout);
                                spin_timeout *= 2;
                                if (spin_timeout > MAX_ERR_SPIN_TIMEOUT)
                                    spin_timeout = MAX_ERR_SPIN_TIMEOUT;
                                break;
                            }
                            catch (QueryExecutionException err2)
                            {
                                Trace.TraceWarning("Fail D: Query Exe" + err2.GetType().Name + ":" + err2.Message);
                            }

                        // Restores the base delay and starts the next outer round.
                        spin_timeout = SPIN_TIMEOUT;
                        continue;
                    }

                    CassandraJobHandler handler = new CassandraJobHandler(job, ackID);
                    // An empty id is not registered, so such a job is never extended by
                    // NeedMoreTime.
                    if (!job.id.Equals(Guid.Empty)) runningJobs.TryAdd(job.id, handler);
                    return handler;
                }
            }
            return null;
        }

        public void SetProgress(JobHandler job, double progress, string state)
        {
            CassandraJobHandler h = job as CassandraJobHandler;
            // A plain update with no ack check, so it writes even after the claim has lapsed.
            session.GetTable<scheduler_out>().Where(v => v.process_id == h.GetProcessID() && v.id == h.GetID())
                .Select(v => new {
                    last_access = DateTimeOffset.UtcNow,
                    progress = progress,
                    state = state
                })
                .Update()
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .Execute();
        }

        public DateTimeOffset GetNewestProcessorTimestamp(string name)
        {
            // Sorting by upload_time descending and taking the first row yields the newest upload;
            // a name with no uploads throws ProcessorNotFoundException.
            var row = session.GetTable<scheduler_process>()
                .Where(e => e.name == name)
                .OrderByDescending(e => e.upload_time)
                .FirstOrDefault()
                .SetConsistencyLevel(ConsistencyLevel.Quorum)
                .Execute();

            if (row == null)
                throw new ProcessorNotFoundException("Cannot find any [" + name + "].");
            
            return row.upload_time;
        }

        public byte[] GetProcessor(string name, DateTimeOffset timestamp)
        {
            // Needs an exact match on both name and upload time, such as the value returned by
            // GetNewestProcessorTimestamp, and throws if no package is found.
            var processor = session.GetTable<scheduler_process>()
                 .Where(e => e.name == name && e.upload_time == timestamp)
                 .Select(e => e.package)
                 .FirstOrDefault()
                 .SetConsistencyLevel(ConsistencyLevel.Quorum)
                 .Execute(); 
            
            if (processor == null)
                throw new ProcessorNotFoundException("Cannot find [" + name + "] marked with [" + timestamp.ToString() + "].");
            
            return processor;
        }
    }
}
