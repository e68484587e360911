/*
 * Data contract that returns a serializable array of rule strings.
 */
using System.Runtime.Serialization;

namespace Lordario.XmlCommand {
    [DataContract]
    public class GetRulesResult {
        [DataMember]
        public string[] rules { get; set; }
    }
}
