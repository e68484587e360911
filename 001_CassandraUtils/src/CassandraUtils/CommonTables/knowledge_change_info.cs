/*
 * Holds one counter per keyspace that KnowledgeVersionManager increments to mark a new knowledge
 * version.
 */
using System;
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioTable]
    [AllowFiltering]
    public class knowledge_change_info
    {
        [PartitionKey]
        public String keyspace_name;

        [Counter]
        public long count;
    }
}
