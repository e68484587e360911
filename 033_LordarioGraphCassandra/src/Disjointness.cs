namespace Lordario.Graph.Cassandra
{
	// (source, destination); each pair is written both ways like graph_sameAs
	[LordarioTable]
	public class graph_differentFrom
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string source;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string destination;
	}

	// (concept, disjoint); each pair is written both ways
	[LordarioTable]
	public class graph_disjointconcepts
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string concept;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string disjoint;
	}

	// (role, disjoint); each pair is written both ways
	[LordarioTable]
	public class graph_disjointroles
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string role;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string disjoint;
	}

	// (datarole, disjoint); each pair is written both ways
	[LordarioTable]
	public class graph_disjointdataroles
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string datarole;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string disjoint;
	}
}
