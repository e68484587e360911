/*
 * Serializable row shapes for graph queries. Each pairs an instance with name-keyed dictionaries
 * of related instances and of attribute values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lordario.Client
{

    [DataContract]
    [KnownType(typeof(Dictionary<string, string>))]
    [KnownType(typeof(Dictionary<string, object>))]
    public class GraphRow
    {
        [DataMember]
        public string Instance { get; set; }

        [DataMember]
        public Dictionary<string, string> RelatedInstance { get; set; }       

        [DataMember]
        public Dictionary<string, object> AttributeValues { get; set; }
    }


    [DataContract]
    public class RelatedConceptAndAttributesResult
    {
        [DataMember]
        public string Instance { get; set; }

        [DataMember]
        public Dictionary<string, string> RelatedInstance { get; set; }
        [DataMember]
        public Dictionary<string, object> RelatedAttribute { get; set; }
    }

}
