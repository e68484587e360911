/*
 * Data contracts pairing a request, made of search terms plus string lists keyed by name, with a
 * result that carries a serializable list of strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lordario.XmlCommand
{
    [DataContract]
    public class RuleToSparql {
        [DataMember]
        public List<string> whatToSearch;
        [DataMember]
        public Dictionary<string, List<string>> inConstraints;
    }

    [DataContract]
    public class RuleToSparqlResult {
        [DataMember]
        public List<string> sparqlRes;
    }

}
