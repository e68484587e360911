/*
 * Defines exception types for service errors and the serializable fault that carries an error
 * message to the client. Every specialised exception here derives from LordarioException, so a
 * single type check matches them all.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class LordarioExceptionFault
    {
        private string message;

        /// <summary>
        /// This member is private, yet it is still serialized because it carries the attribute, so
        /// the message reaches the client without any public accessor.
        /// </summary>
        [DataMember]
        private string Message
        {
            get { return message; }
            set { message = value; }
        }

        public LordarioExceptionFault(string msg)
        {
            message = msg;
        }
    }

    public class LordarioException : Exception
    {
        public LordarioException(string msg) : base(msg)
        {
        }

        public LordarioException(string p, Exception ex) : base(p, ex)
        {
        }
    }

    public class MalformedQueryException : LordarioException
    {
        public MalformedQueryException(String message) : base(message)
        {
        }
    }

    public class QueryInterruptedException : LordarioException
    {

        public QueryInterruptedException(String message) : base(message)
        {
        }
    }

    public class CassandraConnectionException : LordarioException
    {
        public CassandraConnectionException(String message) : base(message)
        {
        }
    }
}
