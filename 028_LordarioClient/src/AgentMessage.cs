/*
 * A serializable message holding free text and a timestamp, which is also sent as a preformatted
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class AgentMessage
    {
        [DataMember]
        public string DateString
        {
            get
            {
                // Computed from Date on every read, using a 12-hour clock with an AM/PM designator
                // and four fractional-second digits.
                return Date.ToString("yyyy-MM-dd hh:mm:ss.ffff tt");
            }
            // Any incoming value is discarded, so DateString always reflects Date, including after
            // deserialization.
            private set { }
        }

        [DataMember]
        public DateTimeOffset Date { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
