/*
 * Maps a row granting one username an integer access level on one database name, partitioned by
 * database name and clustered by username.
 */
using Cassandra.Data.Linq;
using Lordario.UserManagement.Entities;

namespace Lordario.UserManagement.Cassandra.Entities
{
    [AllowFiltering]
    [Table]
    public class db_name_user_entity : Idb_name_user_entity
    {
        [PartitionKey(0)]
        public string db_name { get; set; }

        [ClusteringKey(1)]
        public string username { get; set; }
        public int access_level { get; set; }
    }
}
