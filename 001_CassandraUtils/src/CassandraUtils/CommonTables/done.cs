/*
 * A table whose only column is an integer partition key.
 */
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    public class done
    {
        [PartitionKey]
        public int pk;
    }
}
