/*
 * Data contract for one log entry returned by the reader service. Every property is a DataMember,
 * so WCF serializes all six fields.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.LogManagement
{
    [DataContract]
    public class Log
    {
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public DateTimeOffset Date { get; set; }
        [DataMember]
        public Guid ProcessId { get; set; }
        [DataMember]
        public string Action { get; set; }
        [DataMember]
        public string AddedStuff { get; set; }
        [DataMember]
        public string DeletedStuff { get; set; }
    }
}
