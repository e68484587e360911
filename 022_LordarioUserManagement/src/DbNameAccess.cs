/*
 * Serializable pair of a database name and the access level held on it.
 */
using System.Runtime.Serialization;

namespace Lordario.UserManagement
{
    [DataContract]
    public class DbNameAccess
    {
        [DataMember]
        public string DbName;

        [DataMember]
        public AccessLevel Access;
    }
}
