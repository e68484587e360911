/*
 * Maps the scheduler tables for the Cassandra LINQ driver. Public fields become columns, and the
 * PartitionKey and ClusteringKey attributes set the primary keys that the job interfaces filter
 * on.
 */
using System;
using Cassandra.Data.Linq;

namespace Lordario.Dispaching.Cassandra {
    /// <summary>
    /// Partitioned by process_id and clustered by id, so all queued jobs of a process sit in one
    /// partition and can be counted or deleted by process id alone.
    /// </summary>
    [AllowFiltering]
    [LordarioSys]
    public class scheduler_main
    {
        [global::Cassandra.Data.Linq.PartitionKey(1)]
        public Guid process_id;
        [global::Cassandra.Data.Linq.ClusteringKey(1)]
        public Guid id;
        /// <summary>
        /// Insert time plus the requested delay, set by AddJob.
        /// </summary>
        public DateTimeOffset hidden_till;
        public int retry_count;
        public string command_keyspace;
        public string command;
        public string username;
        public int page_size;
        public int offset;
    }

    [LordarioSys]
    public class scheduler_trans
    {
        /// <summary>
        /// process_id and id together form a composite partition key, so each row lives in its own
        /// partition.
        /// </summary>
        [global::Cassandra.Data.Linq.PartitionKey(1)]
        public Guid process_id;
        [global::Cassandra.Data.Linq.PartitionKey(2)]
        public Guid id;
        public Guid ack_id;
    }

    [LordarioSys]
    public class scheduler_out
    {
        [global::Cassandra.Data.Linq.PartitionKey(1)]
        public Guid process_id;
        [global::Cassandra.Data.Linq.ClusteringKey(1)]
        public Guid id;
        public int retry_count;
        public DateTimeOffset last_access;
        public double progress;
        public string state;
        public string result;
        public bool failture;
        public string command_keyspace;
        public string command;
        public string username;
        public int page_size;
        public int offset;
        public bool is_more;
        public long database_version;
    }

    [LordarioSys]
    public class scheduler_process
    {
        [global::Cassandra.Data.Linq.PartitionKey(0)]
        public String name;
        [global::Cassandra.Data.Linq.ClusteringKey(1)]
        public DateTimeOffset upload_time { get; set; }
        public byte[] package { get; set; }
    }
}
