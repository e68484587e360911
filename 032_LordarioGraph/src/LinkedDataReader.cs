using System.Collections.Generic;

namespace Lordario.Graph
{
    /// <summary>
    /// Reads the facts of the knowledge base back.
    /// </summary>
    public interface LinkedDataReader
    {
        /// <summary>
        /// One Row per stored fact of the given instances: their related instances, their attribute
        /// values, or both, as propKind says.
        /// </summary>
        IEnumerable<Row> DescribeInstances(List<string> instances, InstancePropertyKind propKind = InstancePropertyKind.Both, string[] propertyNames = null);
    }
}
