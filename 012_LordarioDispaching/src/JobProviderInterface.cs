/*
 * Declares the contracts around a job store, as three interfaces. JobProviderInterface is the
 * worker side: it fetches processor packages by name and timestamp, takes a job as a JobHandler,
 * reports progress on it and completes it. JobRequesterInterface is the client side: it installs
 * processors, adds jobs (optionally grouped under a process ID), cancels them, reads results as
 * JobInfo and queries whole processes.
 */
using System;

namespace Lordario.Dispaching
{
    public interface JobHandler
    {
        string GetKeyspace();
        string GetCommand();
        Guid GetProcessID();
        string GetUsername();
        Int32 GetPageSize();
        Int32 GetCurrentOffset();
        /// <summary>
        /// The knowledge version is the only value a handler lets its holder change.
        /// </summary>
        void SetKnowledgeVersion(long knowledgeVersion);
        long GetKnowledgeVersion();
    }

    public interface JobProviderInterface
    {
        DateTimeOffset GetNewestProcessorTimestamp(String name);
        Byte[] GetProcessor(String name, DateTimeOffset timestamp);

        /// <summary>
        /// The hide time is in seconds here, while AddJob takes milliseconds.
        /// </summary>
        JobHandler GetJob(int hide_time_sec);
        void SetProgress(JobHandler job, Double progress, String state);
        /// <summary>
        /// With the defaults, a call with only a result records success, offset 0 and no further
        /// page.
        /// </summary>
        void CompleteJob(JobHandler job, string result, bool failture = false, int offset = 0, bool isMore = false);
    }

    public interface JobRequesterInterface
    {
        void InstallProcessor(String name, Byte[] package);
        void UninstallProcessor(String name);

        Guid AddJob(string keyspace, string username, String command, int hidden_for_ms = 0);
        Guid AddFinishedJob(string keyspace, string username, String command);
        void CancelJob(Guid JobID);
        bool TryGetJobResult(Guid JobID, out JobInfo jobInfo);
        void RemoveJobResult(Guid JobID);

        Guid AddJob(Guid ProcessID, string keyspace, string username, String command, int hidden_for_ms = 0);

        /// <summary>
        /// By C# overload rules, a four-argument call resolves to the hidden_for_ms overload;
        /// reaching this one needs the offset argument or a named pageSize.
        /// </summary>
        Guid AddJob(string keyspace, string username, String command, int pageSize, int offset = 0);
        void CancelJob(Guid ProcessID, Guid JobID);
        bool TryGetJobResult(Guid ProcessID, Guid JobID, out JobInfo jobInfo);
        void RemoveJobResult(Guid ProcessID, Guid JobID);

        System.Collections.Generic.IEnumerable<Guid> ActiveJobsInProcess(Guid ProcessID);
        System.Collections.Generic.IEnumerable<JobInfo> StatusOfProcess(Guid ProcessID);
        System.Collections.Generic.IEnumerable<JobInfo> ActiveStatusOfProcess(Guid ProcessID);

        void CancelProcess(Guid ProcessID);
        void RemoveProcessResults(Guid ProcessID);

        bool IsProcessCompleted(Guid ProcessID);
    }
}
