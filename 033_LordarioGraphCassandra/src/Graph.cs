/*
 * Cassandra table mappings for a graph of concepts, instances, roles, data roles, values, labels
 * and sameAs links. Most relations are stored twice or three times, with the same columns in a
 * different key order. Each direction or lookup column can then lead the partition key and be read
 * as a single partition. Every row is identified only by its key columns, apart from the label
 * tables and the counter table.
 */
namespace Lordario.Graph.Cassandra
{
	/// <summary>
	/// Keeps one counter row per concept, separate from the graph_instancesof rows for that
	/// concept.
	/// </summary>
	[LordarioTable]
	public class graph_instancesof_stats
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string concept;

		/// <summary>
		/// As a Cassandra counter column, instance_count is changed by increments and decrements
		/// rather than plain inserts, and the table can hold no regular columns besides counters.
		/// </summary>
		[global::Cassandra.Data.Linq.CounterAttribute()]
		public long instance_count;
	}

	// type, instance
	[LordarioTable]
	public class graph_instancesof
	{
		/// <summary>
		/// Partitioned by concept, so one read lists all instances of a concept; graph_typesof
		/// stores the same pair reversed to list the concepts of an instance.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string concept;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string instance;
	}

	// instance, type
	[LordarioTable]
	public class graph_typesof
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string instance;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string concept;
	}

	// sub, super
	[LordarioTable]
	public class graph_subconcepts
	{
		/// <summary>
		/// graph_subconcepts and graph_superconcepts hold the same sub/super pair, partitioned by
		/// super and by sub respectively, so both directions of the hierarchy are single-partition
		/// reads.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string super;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string sub;
	}

	// sub, super
	[LordarioTable]
	public class graph_superconcepts
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string sub;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string super;
	}

	// sub, super
	[LordarioTable]
	public class graph_subroles
	{
		/// <summary>
		/// Role and data role hierarchies below follow the same mirrored sub/super layout as the
		/// concept tables.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string super;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string sub;
	}

	[LordarioTable]
	public class graph_superroles
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string sub;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string super;
	}

	// sub, super
	[LordarioTable]
	public class graph_subdataroles
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string super;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string sub;
	}

	// sub, super
	[LordarioTable]
	public class graph_superdataroles
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string sub;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string super;
	}

	// (source, role, destination)
	[LordarioTable]
	public class graph_related
	{
		/// <summary>
		/// One relation triple appears in graph_related, graph_invrelated and graph_forrole, led by
		/// source, destination and role respectively; within a partition, rows sort by the second
		/// key column and then the third.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string source;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string destination;
	}

	// (destination, role, source)
	[LordarioTable]
	public class graph_invrelated
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string destination;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string source;
	}

	// (role, source, destination)
	[LordarioTable]
	public class graph_forrole
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string source;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string destination;
	}

	// (source, datarole, typedvalue)
	[LordarioTable]
	public class graph_values
	{
		/// <summary>
		/// Data values are stored by source here and by typed value in graph_invvalues, so both
		/// "values of this source" and "sources with this value" stay single-partition.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string source;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string datarole;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string typedvalue;
	}

	// (typedvalue, datarole, source)
	[LordarioTable]
	public class graph_invvalues
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string typedvalue;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string datarole;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string source;
	}

	// role domain
	[LordarioTable]
	public class graph_domains
	{
		/// <summary>
		/// Domains and ranges of roles and data roles are each kept as a forward table keyed by
		/// role and an inverse table keyed by domain or range.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string domain;
	}

	// domain role
	[LordarioTable]
	public class graph_invdomains
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string domain;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string role;
	}

	[LordarioTable]
	public class graph_ranges
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string range;
	}

	[LordarioTable]
	public class graph_invranges
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string range;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string role;
	}

	// datarole domain
	[LordarioTable]
	public class graph_datadomains
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string datarole;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string domain;
	}

	// domain datarole
	[LordarioTable]
	public class graph_invdatadomains
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string domain;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string datarole;
	}

	// label realname dlname
	[LordarioTable]
	public class graph_labels 
	{
		/// <summary>
		/// onechar and label together form a composite partition key, so a query must supply both
		/// to find a partition.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(1)]
		public string onechar;

		[global::Cassandra.Data.Linq.PartitionKeyAttribute(2)]
		public string label;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string realname;

		/// <summary>
		/// dlname is a regular column outside the key, so each (onechar, label, realname) row holds
		/// one dlname and a later write to that key replaces it.
		/// </summary>
		public string dlname;
	}

	[LordarioTable]
	public class graph_invlabels
	{
		/// <summary>
		/// With no clustering key, the table holds at most one row per (label, dlname) pair;
		/// writing another realname for the same pair overwrites the earlier one.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(1)]
		public string label;

		[global::Cassandra.Data.Linq.PartitionKeyAttribute(2)]
		public string dlname;

		public string realname;
	}

	// source destination
	[LordarioTable]
	public class graph_sameAs
	{
		/// <summary>
		/// Partitioned by source, listing the destinations linked to it.
		/// </summary>
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string source;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string destination;
	}
}
