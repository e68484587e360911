/*
 * Stores, for each server version, the dates recorded against it in newest-first order.
 */
using System;
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioSys]
    public class version_info
    {
        [PartitionKey]
        public String lordario_server_version;

        [ClusteringKey(1, Name = "date", Index = 1, ClusteringOrder = "DESC")]
        public DateTimeOffset date;
    }
}
