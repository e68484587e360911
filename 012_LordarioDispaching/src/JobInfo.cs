/*
 * Plain data record of one job's status, progress, result, retry count, command and paging
 * position; it holds only public fields and has no logic.
 */
using System;

namespace Lordario.Dispaching
{
    public class JobInfo
    {
        public Guid JobID;

        public DateTimeOffset LastAccess;
        public Double Progress;
        public string State;

        public bool Failture;
        public Int32 RetryCnt;
        public string Result;

        public string CommandDatabase;
        public string Command;

        /// <summary>
        /// Offset, IsMore and pageSize together describe where a paged command stands.
        /// </summary>
        public Int32 Offset;
        public bool IsMore;

        public Int32 pageSize;

        public long databaseVersion;
    }
}
