/*
 * Maps one stored user account row holding the hashed password and its salt, email, role and
 * activity timestamps. The parameterless constructor fills partition_key with a random GUID
 * string, and the other constructor takes the key from the caller. role has a secondary index so
 * that rows can be queried by role.
 */
using System;
using Cassandra.Data.Linq;
using Lordario.UserManagement.Entities;

namespace Lordario.UserManagement.Cassandra.Entities
{
    [AllowFiltering]
    public class user_entity : Iuser_entity
    {
        public user_entity()
            : this(Guid.NewGuid().ToString())
        {
            
        }
        public user_entity(string partitionKey)
        {
            partition_key = partitionKey;
        }

        [PartitionKey(0)]
        public virtual string partition_key { get; set; }
        public DateTimeOffset creation_date { get; set; }
        public string email { get; set; }
        public DateTimeOffset last_activity_date { get; set; }
        public DateTimeOffset last_login_date { get; set; }
        public string password { get; set; }

        [ClusteringKey(1)]
        public string username { get; set; }

        [SecondaryIndex]
        public int role { get; set; }
        public string salt { get; set; }
    }
}
