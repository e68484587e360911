/*
 * Security exception for a caller lacking permission, passing only a message to its base.
 */
using System.Runtime.Serialization;
using System.Security;

namespace Lordario.UserManagement
{
    [DataContract]
    public class LordarioUnauthorizedException : SecurityException
    {
        public LordarioUnauthorizedException(string message)
            : base(message)
        {
        }
    }
}
