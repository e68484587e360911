/*
 * Maps two Cassandra tables to plain classes, using attributes on the fields to mark each table's
 * partition key and clustering key columns for the driver's LINQ layer.
 */
using Cassandra.Data.Linq;

namespace Lordario.Graph.Cassandra
{
    public class graph_implicitkb
    {
        [PartitionKey(0)]
        public string symbol;
        [ClusteringKey(1)]
        public string expression;
    }

    [Table]
    public class subject_by_annotation
    {
        /*  annotation, annotation_name, subject, subject_type, annotation_data_type, language */

        [PartitionKey(0)]
        public string annotation;
        /// <summary>
        /// Within one annotation partition, rows are ordered by annotation_name and then by
        /// language.
        /// </summary>
        [ClusteringKey(1)]
        public string annotation_name;
        [ClusteringKey(2)]
        public string language;
        public string subject;
        public string subject_type;
        public string annotation_data_type;
    }
}
