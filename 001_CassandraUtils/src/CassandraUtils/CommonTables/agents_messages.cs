/*
 * Message text rows for a Cassandra table, partitioned by the day column.
 */
using Cassandra;
using Cassandra.Data.Linq;
using System;

namespace CassandraUtils.CommonTables
{
    [LordarioTable]
    [Cassandra.Data.Linq.Table]
    
    public class agents_messages
    {
        [PartitionKey]
        public DateTime day { get; set; }

        /// <summary>
        /// Descending time-based UUIDs put the newest messages of each partition first.
        /// </summary>
        [ClusteringKey(0, ClusteringOrder = "DESC")]
        public TimeUuid time { get; set; }

        public string message { get; set; }
    }
}
