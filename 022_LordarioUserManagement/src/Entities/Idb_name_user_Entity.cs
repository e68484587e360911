/*
 * Storage contract for one row linking a username to a database name, with the access level held
 * as a plain int.
 */
namespace Lordario.UserManagement.Entities
{
    public interface Idb_name_user_entity
    {
        int access_level
        {
            get;
            set;
        }

        string db_name
        {
            get;
            set;
        }

        string username
        {
            get;
            set;
        }
    }
}
