/*
 * Holds one settings string per graph database type, which the configuration manager splits on
 * commas.
 */
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioSys]
    public class graph_database_configuration
    {
        [PartitionKey]
        public string graphdb_type;

        public string commaSeparatedConfiguration;
    }
}
