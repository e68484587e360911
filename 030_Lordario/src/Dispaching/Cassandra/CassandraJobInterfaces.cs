/*
 * Stores and queries scheduled jobs in Cassandra through two tables keyed by process id and job
 * id: scheduler_main holds a row for each job still queued, while scheduler_out holds its status
 * and result. AddJob writes both rows in one batch. Cancelling deletes only the scheduler_main
 * row, and a job or process counts as completed once its scheduler_main rows are gone, with
 * results then read from scheduler_out. Processor packages are kept in scheduler_process. Every
 * statement here runs at Quorum consistency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CassandraUtils;
using Cassandra;
using Cassandra.Data.Linq;

namespace Lordario.Dispaching.Cassandra
{
    /// <summary>
    /// Shares the driver session with derived job interfaces; the session is supplied by the caller
    /// and not created here.
    /// </summary>
    public class BaseCassandraJobInterface
    {
        protected Session session;

        public BaseCassandraJobInterface(Session session)
        {
            this.session = session;
        }
    }

    public class CassandraJobRequesterInterface : BaseCassandraJobInterface, JobRequesterInterface
    {

        public CassandraJobRequesterInterface(Session session) : base(session)
        {

        }

        /// <summary>
        /// Uses one new Guid as both process id and job id, making the job a process of its own;
        /// the single-id overloads such as RemoveJobResult, TryGetJobResult and CancelJob pass one
        /// id twice to match.
        /// </summary>
        public Guid AddJob(string keyspace, string username, string command, int hidden_for_ms = 0)
        {
            Guid h = System.Guid.NewGuid();
            return AddJob(h, h, keyspace, username, command, 0, 0, hidden_for_ms);
        }

        public void RemoveJobResult(Guid JobID)
        {
            RemoveJobResult(JobID, JobID);
        }

        /// <summary>
        /// Paged variant: stores pageSize and offset and leaves the job visible at once, because
        /// hidden_for_ms keeps its default of 0.
        /// </summary>
        public Guid AddJob(string keyspace, string username, string command, int pageSize, int offset = 0)
        {
            Guid h = System.Guid.NewGuid();
            return AddJob(h, h, keyspace, username, command, pageSize, offset);
        }

        /// <summary>
        /// Adds a job with a fresh id to an existing process, so it shares that process's partition
        /// and counts toward its completion.
        /// </summary>
        public Guid AddJob(Guid ProcessID, string keyspace, string username, string command, int hidden_for_ms = 0)
        {
            Guid h = System.Guid.NewGuid();
            return AddJob(ProcessID, h, keyspace, username, command, 0, 0, hidden_for_ms);
        }

        private Guid AddJob(Guid ProcessID, Guid id, string keyspace, string username, string command, int pageSize, int offset = 0, int hidden_for_ms = 0)
        {
            // Both inserts go into one batch so the queued row and its status row are written by
            // one request.
            Batch buff = session.CreateBatch();

            buff.Append(session.GetTable<scheduler_out>().Insert(new scheduler_out
            {
                process_id = ProcessID,
                id = id,
                last_access = DateTimeOffset.UtcNow,
                progress = 0,
                retry_count = 0,
                command = command,
                command_keyspace = keyspace,
                page_size = pageSize,
                username = username,
                offset = offset
            }));
            // hidden_till is the insert time plus hidden_for_ms; for example 5000 puts it five
            // seconds after UtcNow, and 0 puts it at the insert time itself. pageSize 0 is what
            // the non-paged overloads pass.
            buff.Append(session.GetTable<scheduler_main>().Insert(new scheduler_main
            {
                process_id = ProcessID,
                id = id,
                command = command,
                command_keyspace = keyspace,
                hidden_till = DateTimeOffset.UtcNow.AddMilliseconds(hidden_for_ms),
                retry_count = 0,
                username = username,
                page_size = pageSize,
                offset = offset
            }));

            buff.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();

            return id;
        }

        /// <summary>
        /// Writes only a scheduler_out row, with no scheduler_main row, so TryGetJobResult reports
        /// the job as completed right away without it ever being queued.
        /// </summary>
        public Guid AddFinishedJob(string keyspace, string username, string command)
        {
            Guid id = Guid.NewGuid();
            int pageSize = 0;
            int offset = 0;

            session.GetTable<scheduler_out>().Insert(new scheduler_out
            {
                id = id,
                process_id = id,
                username = username,
                command = command,
                command_keyspace = keyspace,
                offset = offset,
                page_size = pageSize
            }).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();

            return id;
        }

        public IEnumerable<Guid> ActiveJobsInProcess(Guid ProcessID)
        {
            return session.GetTable<scheduler_main>()
                .Where(r => r.process_id == ProcessID)
                .Select(r => r.id)
                .SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
        }

        /// <summary>
        /// Reads the queued job ids first and then fetches only their scheduler_out rows; when
        /// nothing is queued it returns an empty list without the second query. The JobInfo built
        /// here leaves CommandDatabase, Command, Offset and IsMore unset.
        /// </summary>
        public IEnumerable<JobInfo> ActiveStatusOfProcess(Guid ProcessID)
        {
            Guid[] activeJ = (from r in
                                  session.GetTable<scheduler_main>().Where(r => r.process_id == ProcessID)
                                              .Select(r => r.id).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute()
                              select r).ToArray();

            if (activeJ.Length > 0)
            {
                return session.GetTable<scheduler_out>().
                              Where(info => info.process_id == ProcessID && activeJ.Contains(info.id)).
                              Select(info => new JobInfo
                              {
                                  JobID = info.id,
                                  RetryCnt = info.retry_count,
                                  LastAccess = info.last_access,
                                  Progress = info.progress,
                                  State = info.state,
                                  Result = info.result,
                                  Failture = info.failture,
                                  pageSize = info.page_size,
                                  databaseVersion = info.database_version
                              }).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
            }
            else return new List<JobInfo>();
        }

        public bool TryGetJobResult(Guid JobID, out JobInfo jobInfo)
        {
            return TryGetJobResult(JobID, JobID, out jobInfo);
        }

        /// <summary>
        /// Completion means the scheduler_main row is gone. While it remains, the method returns
        /// false, with jobInfo filled from scheduler_out if that row exists, so progress can be
        /// polled. Once completed, it throws if no scheduler_out row exists, throws an Exception
        /// carrying Result when Failture is set, and otherwise returns true.
        /// </summary>
        public bool TryGetJobResult(Guid ProcessID, Guid JobID, out JobInfo jobInfo)
        {
            // Take(1) before Count limits the check to one row, since only presence matters.
            bool completed = session.GetTable<scheduler_main>().Where(e => e.process_id == ProcessID && e.id == JobID).Take(1).Count().
                SetConsistencyLevel(ConsistencyLevel.Quorum).Execute() == 0;

            scheduler_out row = session.GetTable<scheduler_out>().Where(e => e.process_id == ProcessID && e.id == JobID).
                FirstOrDefault().SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();

            if (row == null) jobInfo = null;
            else
            {
                jobInfo = new JobInfo()
                {
                    JobID = row.id,
                    RetryCnt = row.retry_count,
                    LastAccess = row.last_access,
                    Progress = row.progress,
                    State = row.state,
                    Result = row.result,
                    Failture = row.failture,
                    CommandDatabase = row.command_keyspace,
                    Command = row.command,
                    pageSize = row.page_size,
                    Offset = row.offset,
                    IsMore = row.is_more,
                    databaseVersion = row.database_version
                };
            }

            if (completed)
            {
                if (jobInfo == null) throw new InvalidOperationException("No jobinfo found for a job that is already completed");
                else if (jobInfo.Failture) throw new Exception(jobInfo.Result);
            }

            return completed;
        }

        public void CancelJob(Guid JobID)
        {
            CancelJob(JobID, JobID);
        }

        /// <summary>
        /// Deletes every queued row of the process at Quorum consistency; scheduler_out rows are
        /// kept.
        /// </summary>
        public void CancelProcess(Guid ProcessID)
        {
            session.GetTable<scheduler_main>().Where(v => v.process_id == ProcessID).Delete()
                       .SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
        }

        /// <summary>
        /// IfExists turns the delete into a lightweight transaction, which is why a serial
        /// consistency level is set; the applied result is not read, so cancelling a job that is
        /// already gone raises no error here.
        /// </summary>
        public void CancelJob(Guid ProcessID, Guid JobID)
        {
            session.GetTable<scheduler_main>().Where(v => v.process_id == ProcessID && v.id == JobID).Delete().IfExists()
                .SetConsistencyLevel(ConsistencyLevel.Quorum).SetSerialConsistencyLevel(ConsistencyLevel.Serial).Execute();
        }

        /// <summary>
        /// Returns every scheduler_out row of the process, including those of cancelled jobs, since
        /// CancelJob and CancelProcess delete only scheduler_main rows.
        /// </summary>
        public IEnumerable<JobInfo> StatusOfProcess(Guid ProcessID)
        {
            return session.GetTable<scheduler_out>().Where(info => info.process_id == ProcessID)
                .Select(info => new JobInfo
                {
                    JobID = info.id,
                    RetryCnt = info.retry_count,
                    LastAccess = info.last_access,
                    Progress = info.progress,
                    State = info.state,
                    Result = info.result,
                    Failture = info.failture,
                    pageSize = info.page_size,
                    databaseVersion = info.database_version,
                    CommandDatabase = info.command_keyspace,
                    Command = info.command
                }).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
        }

        /// <summary>
        /// Deletes status rows only; queued scheduler_main rows stay, so IsProcessCompleted is
        /// unaffected.
        /// </summary>
        public void RemoveProcessResults(Guid ProcessID)
        {
            session.GetTable<scheduler_out>().Where(v => v.process_id == ProcessID).
                SetConsistencyLevel(ConsistencyLevel.Quorum).Delete().Execute();
        }

        /// <summary>
        /// True when the process has no queued scheduler_main rows; an unknown process id also
        /// returns true.
        /// </summary>
        public bool IsProcessCompleted(Guid ProcessID)
        {
            return session.GetTable<scheduler_main>().Where(e => e.process_id == ProcessID).Take(1).Count().
                SetConsistencyLevel(ConsistencyLevel.Quorum).Execute() == 0;
        }

        public void RemoveJobResult(Guid ProcessID, Guid JobID)
        {
            session.GetTable<scheduler_out>().Where(v => v.process_id == ProcessID && v.id == JobID).
                SetConsistencyLevel(ConsistencyLevel.Quorum).Delete().Execute();
        }

        /// <summary>
        /// Same read as TryGetJobResult without the completion check or the throws; returns null
        /// when no status row exists, and leaves Offset and IsMore unset.
        /// </summary>
        public JobInfo GetJobInfo(Guid ProcessID, Guid JobID)
        {
            scheduler_out row = session.GetTable<scheduler_out>().Where(e => e.process_id == ProcessID && e.id == JobID)
                .FirstOrDefault().SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();

            if (row == null) return null;
            else
            {
                return new JobInfo
                {
                    JobID = row.id,
                    RetryCnt = row.retry_count,
                    LastAccess = row.last_access,
                    Progress = row.progress,
                    State = row.state,
                    Result = row.result,
                    pageSize = row.page_size,
                    Failture = row.failture,
                    CommandDatabase = row.command_keyspace,
                    Command = row.command,
                    databaseVersion = row.database_version
                };
            }
        }

        /// <summary>
        /// upload_time is a clustering key, so installing the same name again adds a row beside the
        /// earlier ones instead of replacing it.
        /// </summary>
        public void InstallProcessor(string name, byte[] package)
        {
            session.GetTable<scheduler_process>().Insert(new scheduler_process
            {
                name = name,
                package = package,
                upload_time = DateTimeOffset.UtcNow
            }).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
        }

        /// <summary>
        /// Filters on the partition key alone, so every uploaded package under that name is
        /// deleted.
        /// </summary>
        public void UninstallProcessor(string name)
        {
            session.GetTable<scheduler_process>().Where(m => m.name == name).SetConsistencyLevel(ConsistencyLevel.Quorum)
                .Delete().Execute();
        }
    }
}
