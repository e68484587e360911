using System;
using System.Linq;
using Cassandra.Data.Linq;
using Lordario.GuidUtils;
using System.Runtime.Serialization;

namespace Lordario.LogManagement.Cassandra.Entities
{
    /// <summary>
    /// Primary keys and indexes
    /// In order for Cassandra to have the ability to efficiently query data
    /// (at least portions) of a partition, it imposes the restriction that you
    /// use part of the primary key under similar column orders (ascending or descending)
    /// as the ones used to define the clustering columns within a partition. Because
    /// of these requirements, here's a simple rule for Cassandra
    /// queries:
    ///
    /// The WHERE clause of a SELECT query must specify the full partition key as the first conditions.
    /// Conditions on the primary key clustering columns can then follow, but they must specify the clustering
    /// columns from left to right and must match the same order (ascending or descending) as your CREATE TABLE definition.
    ///  If you're lost, the system will tell you
    /// </summary>
    [DataContract]
    [Table]
    [LordarioTable]
    [AllowFiltering]
    public class log_entity
    {
        /// <summary>
        /// Operation Day (without time) for fast search
        /// Partitional Key Number 1
        /// </summary>
        [DataMember]
        [PartitionKey(0)]
        public DateTimeOffset day_yyyymmdd { get; set; }

        /// <summary>
        /// log time YYYY-MM-DD TIME
        /// Clastering key
        /// </summary>
        [DataMember]
        [ClusteringKey(1, "DESC")]
        public Guid date { get; set; }

        /// <summary>
        /// username
        /// Clastering key
        /// </summary>
        [DataMember]
        [ClusteringKey(2)]
        public string username { get; set; }

        /// <summary>
        /// Log instance guid
        /// </summary>
        [DataMember]
        public Guid process_id { get; set; }

        /// <summary>
        /// The action performed by the user
        /// </summary>
        [DataMember]
        public string action { get; set; }

        /// <summary>
        /// JSON Stuff added
        /// </summary>
        [DataMember]
        public string added_stuff { get; set; }

        /// <summary>
        /// JSON Stuff deleted
        /// </summary>
        [DataMember]
        public string deleted_stuff { get; set; }
    }
}
