/*
 * Holds one configuration string per cache type name.
 */
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioSys]
    public class cache_backend_configuration
    {
        [PartitionKey]
        public string cache_type;

        public string commaSeparatedConfiguration;
    }
}
