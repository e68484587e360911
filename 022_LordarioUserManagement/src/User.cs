/*
 * Data contract carrying a user's name, email and role to service clients; it has no password or
 * salt.
 */
using System.Runtime.Serialization;

namespace Lordario.UserManagement
{
    [DataContract]
    public class User
    {
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public UserRole Role { get; set; }

        public User() {}
    }
}
