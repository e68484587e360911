/*
 * Storage contract behind user management. It inserts, updates and deletes user records, and
 * inserts and deletes user-to-database access rows one at a time or as a list. It also answers
 * lookups: access rows by username or database name, one user's access level on one database, a
 * role by partition key, and user names by role.
 */
using System.Collections.Generic;
using Lordario.UserManagement.Entities;
using Lordario.UserManagement;

namespace Lordario.UserManagement
{
    public interface ITableStorageDataSource
    {
        void Delete(Idb_name_user_entity itemToDelete);
        void Delete(Iuser_entity itemToDelete);
        void Delete(List<Idb_name_user_entity> accessLevelUsersToRemoved);
        List<Idb_name_user_entity> GetDbNamesForUser(string username);
        /// <summary>
        /// Nullable, so a caller must handle a null result.
        /// </summary>
        AccessLevel? GetUserAccess(string username, string dbName);
        UserRole GetUserRole(string partitionKey);
        IEnumerable<Iuser_entity> GetUsers();
        IEnumerable<Iuser_entity> GetUsers(string partitionKey);
        List<Idb_name_user_entity> GetUsersForDbName(string dbName);
        void Insert(Idb_name_user_entity newItem);
        void Insert(Iuser_entity newItem);
        void Insert(List<Idb_name_user_entity> dbNameUserAccesses);
        void Update(Iuser_entity itemToUpdate);
        IEnumerable<string> GetUsersInRole(UserRole userRole);
    }
}
