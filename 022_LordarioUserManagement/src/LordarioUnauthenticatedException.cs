/*
 * Authentication exception for an unauthenticated caller, passing only a message to its base.
 */
using System.Runtime.Serialization;
using System.Security.Authentication;

namespace Lordario.UserManagement
{
    [DataContract]
    public class LordarioUnauthenticatedException : AuthenticationException
    {
        public LordarioUnauthenticatedException(string message)
            : base(message)
        {
        }
    }
}
