/*
 * Pairs each ns value, the row key, with a pfx value.
 */
using Cassandra;
using Cassandra.Data.Linq;
using System.Runtime.Serialization;

namespace CassandraUtils.CommonTables
{
    [LordarioTable]
    [DataContract]
    public class owl_ns2pfx
    {
        [PartitionKey]
        [DataMember]
        public string ns;

        /// <summary>
        /// Indexed so rows can also be looked up by pfx.
        /// </summary>
        [SecondaryIndex]
        [DataMember]
        public string pfx;

    }
}
