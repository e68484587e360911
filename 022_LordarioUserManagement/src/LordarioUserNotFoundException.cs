/*
 * Security exception whose message is built from the missing username.
 */
using System.Runtime.Serialization;
using System.Security;

namespace Lordario.UserManagement
{
    [DataContract]
    public class LordarioUserNotFoundException : SecurityException
    {
        /// <summary>
        /// For example, "admin" gives "User with name: admin doesn't exists."
        /// </summary>
        public LordarioUserNotFoundException(string username) : base(string.Format("User with name: {0} doesn't exists.", username))
        {
            
        }
    }
}
