/*
 * Describes the rows of several Cassandra tables as plain classes for the driver's Linq mapping,
 * where each public field or property is a column and attributes choose partition keys, clustering
 * keys, counters and indexes. The classes hold no logic; each has exactly one partition key, and
 * its key layout decides which lookups a table serves and how rows are ordered.
 */
using System;
using Cassandra.Data.Linq;

namespace Cassandra.CommonTables
{
    public class database_configuration
    {
        [PartitionKey] // This is key!
        public string default_namespace;
        public Boolean public_endpoint;
        public string reasoning_profile;
        public int reasoning_radius;
        public int breaking_change_radius;
        public Boolean check_integrity_constraints;
        public string database_version;
        public string graph_database;
        public bool cache_enabled;
        public string cache_database;
        public bool namespace_modularization_enabled;
    }

    /// <summary>
    /// Filtering lets queries select rows on columns outside the key, which the server would
    /// otherwise refuse.
    /// </summary>
    [AllowFiltering]
    public class knowledge_change_info
    {
        [PartitionKey]
        public string keyspace_name;
        /// <summary>
        /// A counter column changes by increments rather than plain writes, giving one count per
        /// keyspace name.
        /// </summary>
        [Counter]
        public long count;
    }

    public class keyspace_schema
    {
        /// <summary>
        /// Rows are grouped by action, so all entries of one action share a partition, sorted by
        /// version and then date.
        /// </summary>
        [PartitionKey(0)]
        public string action; // drop/create
        [ClusteringKey(1)]
        public int version;
        [ClusteringKey(2)]
        public DateTimeOffset date;
        public string keyspace;
    }

    public class version_info
    {
        [PartitionKey]
        public string lordario_server_version;

        /// <summary>
        /// Descending order makes reads within one server version return the newest date first.
        /// </summary>
        [ClusteringKey(1, Index=1, Name="date", ClusteringOrder = "DESC")]
        public DateTimeOffset date;
    }

    public class graph_database_configuration
    {
        [PartitionKey]
        public string graphdb_type;
        public string commaSeparatedConfiguration;
    }

    public class cache_backend_configuration
    {
        [PartitionKey]
        public string cache_type;
        public string commaSeparatedConfiguration;
    }

    public class upgrade_info
    {
        /// <summary>
        /// Each upgrade moment is its own partition, holding the from and to versions as clustering
        /// keys.
        /// </summary>
        [PartitionKey]
        public DateTimeOffset dateUpgrade;

        [ClusteringKey(0)]
        public string lordario_server_version_upgrade_from;

        [ClusteringKey(1)]
        public string lordario_server_version_upgrade_to;

        public string folderWithBackup;
    }

    #region LICENSE AGENT TABLES

    [Table]
public class license_info
{
    [PartitionKey]
    public string license_key { get; set; }

    public string name { get; set; }
    public string company { get; set; }
    public string email { get; set; }
    public string type { get; set; }
    public int concurrent_tasks { get; set; }
    public bool trial { get; set; }
    public DateTime expiration_date { get; set; }

}

[Table]
public class agents_messages
{
    [PartitionKey]
    public DateTime day { get; set; }

    /// <summary>
    /// Within a day's partition, time-based ids in descending order return the latest message
    /// first.
    /// </summary>
    [ClusteringKey(0, ClusteringOrder = "DESC")]
    public TimeUuid time { get; set; }

    public string message { get; set; }
}

    #endregion

    public class owl_ns2pfx_lock
    { 
        [PartitionKey]
        public string locker;
        public string state;
    }

    public class owl_ns2pfx
    {
        [PartitionKey]
        public string ns;
        /// <summary>
        /// The index allows looking up rows by pfx as well as by ns.
        /// </summary>
        [SecondaryIndex]
        public string pfx;
    }
}
