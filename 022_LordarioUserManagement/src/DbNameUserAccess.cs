/*
 * Extends the database name and access level pair with the username holding them.
 */
using System.Runtime.Serialization;

namespace Lordario.UserManagement
{
    [DataContract]
    public class DbNameUserAccess : DbNameAccess
    {
        [DataMember] public string Username;
    }
}
