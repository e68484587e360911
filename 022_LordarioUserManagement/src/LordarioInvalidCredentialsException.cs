/*
 * Invalid-credentials authentication exception that only forwards a message to its base.
 */
using System.Runtime.Serialization;
using System.Security.Authentication;

namespace Lordario.UserManagement
{
    [DataContract]
    public class LordarioInvalidCredentialsException : InvalidCredentialException
    {
        public LordarioInvalidCredentialsException(string message)
            : base(message)
        {
        }
    }
}
