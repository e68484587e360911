/*
 * Holds the fault detail sent to clients in a typed FaultException, plus a plain exception type
 * carrying only a message.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.UserManagement
{
    [DataContract]
    public class LordarioUserManagerFault
    {
        string message;

        /// <summary>
        /// DataMember also serializes this private property, so the message reaches clients.
        /// </summary>
        [DataMember]
        string Message
        {
            get { return message; }
            set { message = value; }
        }

        public LordarioUserManagerFault(string msg)
        {
            message = msg;
        }
    }

    public class LordarioUserManagerException : Exception
    {
        public LordarioUserManagerException(string msg) : base(msg)
        {
            
        }
    }
}
