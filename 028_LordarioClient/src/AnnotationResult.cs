using System.Runtime.Serialization;
using Lordario.CNL;

namespace Lordario.Client
{
    [DataContract]
    public class AnnotationResult
    {
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string SubjectType { get; set; }
        [DataMember]
        public string Property { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public string Language { get; set; }

    }
}
