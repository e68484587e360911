/*
 * Holds one scheduler_main row handed out for processing, paired with the acknowledgement id given
 * at construction, and exposes the row's fields through getters plus a knowledge version that
 * callers set separately.
 */
using System;
using Cassandra.Data.Linq;

namespace Lordario.Dispaching.Cassandra
{
    public class CassandraJobHandler : JobHandler
    {

        private scheduler_main row;
        private Guid ackID;

        /// <summary>
        /// Stays -1 until SetKnowledgeVersion is called, so -1 means no version has been recorded
        /// for this handler.
        /// </summary>
        private long _knowledgeVersion = -1;

        public CassandraJobHandler(scheduler_main job, Guid ackID)
        {
            this.row = job;
            this.ackID = ackID;
        }

        public string GetCommand()
        {
            return row.command;
        }

        public Guid GetProcessID()
        {
            return row.process_id;
        }

        public Guid GetID()
        {
            return row.id;
        }

        public int GetPageSize()
        {
            return row.page_size;
        }

        public int GetCurrentOffset()
        {
            return row.offset;
        }

        public Guid GetAckID()
        {
            return ackID;
        }

        public string GetUsername()
        {
            return row.username;
        }

        public string GetKeyspace()
        {
            return row.command_keyspace;
        }

        /// <summary>
        /// Returns the held row object itself, so changes made through it show up in every getter.
        /// </summary>
        public scheduler_main GetRow()
        {
            return row;
        }

        public void SetKnowledgeVersion(long knowledgeVersion)
        {
            _knowledgeVersion = knowledgeVersion;
        }

        public long GetKnowledgeVersion()
        {
            return _knowledgeVersion;
        }
    }
}
