/*
 * The serializable status of a background job: last access time, progress, state text, result,
 * retry count and a failure flag.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class JobInfo
    {
        [DataMember]
        public DateTimeOffset LastAccess { get; set; }

        [DataMember]
        public double Progress { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public int RetryCnt { get; set; }

        [DataMember]
        public bool Failture { get; set; }
    }
}
