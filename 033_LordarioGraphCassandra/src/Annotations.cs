/*
 * Three Cassandra table mappings that hold the same five annotation columns (annotation value,
 * annotation name, language, subject type, subject), each with a different partition key. Lookups
 * by annotation value, by annotation name or by subject can each read a single partition. Within a
 * partition, rows are ordered by the clustering keys in their numbered order.
 */
namespace Lordario.Graph.Cassandra
{
	/// <summary>
	/// Rows sharing an annotation value sit in one partition, sorted by name, then language, then
	/// subject type, then subject.
	/// </summary>
	[LordarioTable]
	public class subject_by_annotation_value
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string annotation;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string annotation_name;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string language;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(3)]
		public string subject_type;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(4)]
		public string subject;
	}

	/// <summary>
	/// Rows sharing an annotation name sit in one partition, so a query can list every value of
	/// that name, sorted by value first.
	/// </summary>
	[LordarioTable]
	public class subject_by_annotation_name
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string annotation_name;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string annotation;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string language;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(3)]
		public string subject_type;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(4)]
		public string subject;
	}

	/// <summary>
	/// Rows for one subject sit in one partition, with the annotation value as the last clustering
	/// column.
	/// </summary>
	[LordarioTable]
	public class annotation_by_subject
	{
		[global::Cassandra.Data.Linq.PartitionKeyAttribute(0)]
		public string subject;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(1)]
		public string annotation_name;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(2)]
		public string language;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(3)]
		public string subject_type;

		[global::Cassandra.Data.Linq.ClusteringKeyAttribute(4)]
		public string annotation;
	}
}
