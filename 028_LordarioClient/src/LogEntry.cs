/*
 * A serializable log record with machine, timestamp, category and message, held in public fields
 * that form the data members.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class LogEntry
    {
        [DataMember]
        public string Machine;
        [DataMember]
        public DateTimeOffset When;
        [DataMember]
        public string Category;
        [DataMember]
        public string Message;
    }
}
