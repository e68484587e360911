/*
 * A serializable description of one instance, in which each relation or attribute name maps to an
 * array, so one name can hold several related instances or values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class InstanceDescription
    {
        [DataMember]
        public string Instance { get; set; }

        [DataMember]
        public Dictionary<string, string[]> RelatedInstances { get; set; }

        [DataMember]
        public Dictionary<string, object[]> AttributeValues { get; set; }
    }
}
