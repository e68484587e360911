/*
 * Upgrade records keyed by date, with the from and to server versions as clustering columns and a
 * backup folder path.
 */
using System;
using Cassandra;
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioSys]
    public class upgrade_info
    {
        [PartitionKey]
        public DateTimeOffset dateUpgrade;

        [ClusteringKey(0)]
        public String lordario_server_version_upgrade_from;

        [ClusteringKey(1)]
        public String lordario_server_version_upgrade_to;

        public String folderWithBackup;
    }
}
