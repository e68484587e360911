/*
 * Maps a cache row: command is the partition key and keyspace the clustering column, so each
 * command holds one value per database.
 */
using Cassandra;
using Cassandra.Data;
using Cassandra.Data.Linq;
using CassandraUtils;
using System.Runtime.Serialization.Formatters.Binary;


namespace Lordario.CacheManager.Cassandra
{
    [LordarioTable]
    class cache_table
    {
        [PartitionKey(0)]
        public string command;
        [ClusteringKey(1)]
        public string keyspace;
        public string value;
    }
}
