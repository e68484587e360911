/*
 * Fault detail for reader operations. Message is private but marked DataMember, so the data
 * contract serializer still sends it to clients.
 */
using System.Runtime.Serialization;

namespace Lordario.LogManagement
{
    [DataContract]
    public class LordarioLogManagementFault
    {
        string message;

        [DataMember]
        string Message
        {
            get { return message; }
            set { message = value; }
        }

        public LordarioLogManagementFault(string msg)
        {
            this.message = msg;
        }
    }
}
