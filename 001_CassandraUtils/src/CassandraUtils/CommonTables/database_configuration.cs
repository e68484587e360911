/*
 * Database settings for one default_namespace per row, usable as a Cassandra table and, through
 * DataContract, as a serialized object, since every field carries both roles.
 */
using System;
using Cassandra.Data.Linq;
using System.Runtime.Serialization;

namespace CassandraUtils.CommonTables
{
    [LordarioTable]
    [DataContract]
    public class database_configuration
    {
        /// <summary>
        /// As the partition key, each default_namespace value owns a single row, so writing the
        /// same value again overwrites its settings.
        /// </summary>
        [DataMember]
        [PartitionKey]
        public String default_namespace;

        [DataMember]
        public bool public_endpoint;

        [DataMember]
        public String reasoning_profile;

        [DataMember]
        public int reasoning_radius;

        [DataMember]
        public int breaking_change_radius;

        [DataMember]
        public bool check_integrity_constraints;

        [DataMember]
        public String database_version;

        [DataMember]
        public String graph_database;

        [DataMember]
        public bool cache_enabled;

        [DataMember]
        public String cache_database;

        [DataMember]
        public bool namespace_modularization_enabled;

        [DataMember]
        public bool domain_range_materialization;
    }
}
