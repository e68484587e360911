/*
 * A state string stored for each locker value.
 */
using System;
using Cassandra.Data.Linq;

namespace CassandraUtils.CommonTables
{
    [LordarioTable]
    public class owl_ns2pfx_lock
    {
        [PartitionKey]
        public String locker;
        public String state;
    }
}
