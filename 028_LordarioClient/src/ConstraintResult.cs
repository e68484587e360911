/*
 * A serializable result for one concept: two dictionaries that group strings by statement
 * Modality, one for relations and one for third elements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lordario.CNL;
using static Lordario.CNL.DL.Statement;

namespace Lordario.Client
{
    [DataContract]
    public class ConstraintResult
    {
        [DataMember]
        public string Concept { get; set; }

        [DataMember]
        public Dictionary<Modality, List<string>> Relations { get; set; }

        [DataMember]
        public Dictionary<Modality, List<string>> ThirdElement { get; set; }
    }
}
