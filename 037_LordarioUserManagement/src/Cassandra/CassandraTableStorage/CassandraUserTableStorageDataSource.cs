/*
 * Maps user-management data operations onto two Cassandra tables reached through one
 * CassandraUserTableStorageService: user rows keyed by partition_key, and db_name/username rows
 * holding a user's access level for a database. Each method builds a LINQ query or insert on one
 * of the service's table properties and runs it at once with Execute, so this class keeps no state
 * beyond the service. Incoming interface types are cast to the concrete entity classes before
 * writing. The list variants group their statements into one batch.
 */
using System.Collections.Generic;
using System.Linq;
using Cassandra;
using Lordario.UserManagement.Cassandra.Entities;
using Lordario.UserManagement.Entities;
using Cassandra.Data.Linq;

namespace Lordario.UserManagement.Cassandra.CassandraTableStorage
{

    /// <summary>
    /// This is the actual implementation of table storage access, has the purpose
    /// of decoupling implementation from interface.
    /// </summary>
    public class CassandraUserTableStorageDataSource : ITableStorageDataSource
    {
        /// <summary>
        /// Service being used
        /// </summary>
        private CassandraUserTableStorageService _tableStorageService;

        /// <summary>
        /// The session is passed to the service, whose constructor prepares the keyspace and
        /// tables, so this object can be queried as soon as it is built.
        /// </summary>
        public CassandraUserTableStorageDataSource(Session traceingSession)
        {
            _tableStorageService = new CassandraUserTableStorageService(traceingSession);
        }

        public void Insert(Iuser_entity newItem)
        {
            // The cast requires the concrete user_entity; any other Iuser_entity implementation
            // throws InvalidCastException.
            _tableStorageService.Users.Insert((user_entity)newItem).Execute();
        }

        public IEnumerable<Iuser_entity> GetUsers(string partitionKey)
        {
            // Returns every user row with a matching partition key as a list; an unknown key gives
            // an empty list.
            return _tableStorageService.Users.Where(x => x.partition_key == partitionKey).Execute().ToList();
        }

        public void Update(Iuser_entity itemToUpdate)
        {
            // Update is written as an insert, because in Cassandra an insert with an existing
            // primary key overwrites that row's columns.
            _tableStorageService.Users.Insert((user_entity)itemToUpdate).Execute();
        }

        public void Delete(Idb_name_user_entity itemToDelete)
        {
            // Matching both db_name and username removes only that one access entry.
            _tableStorageService.DbNameUsers.Where(x => x.db_name == itemToDelete.db_name && x.username == itemToDelete.username).Delete().Execute();
        }

        public void Delete(Iuser_entity itemToDelete)
        {
            // The filter is on partition key alone, so every row in that partition is deleted.
            _tableStorageService.Users.Where(x => x.partition_key == itemToDelete.partition_key).Delete().Execute();
        }

        public void Insert(Idb_name_user_entity itemToUpdate)
        {
            _tableStorageService.DbNameUsers.Insert((db_name_user_entity)itemToUpdate).Execute();
        }

        /// <summary>
        /// Gets the user's access level for the given database.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public AccessLevel? GetUserAccess(string username, string dbName)
        {
            // Takes the first matching row, or null when this user and database pair has no entry.
            var res = _tableStorageService.DbNameUsers.Where(x => x.db_name == dbName && x.username == username).Execute().ToList().FirstOrDefault();
            // A null result means no access entry exists, which callers can tell apart from any
            // AccessLevel value.
            return res != null ? (AccessLevel?)res.access_level : null;
        }

        public List<Idb_name_user_entity> GetDbNamesForUser(string username)
        {
            return _tableStorageService.DbNameUsers.Where(x => x.username == username).Execute().Select(x => (Idb_name_user_entity)x).ToList();
        }

        public List<Idb_name_user_entity> GetUsersForDbName(string dbName)
        {
            return _tableStorageService.DbNameUsers.Where(x => x.db_name == dbName).Execute().Select(x => (Idb_name_user_entity)x).ToList();

        }

        public UserRole GetUserRole(string partitionKey)
        {
            var res = _tableStorageService.Users.Where(x => x.partition_key == partitionKey).Execute().ToList().FirstOrDefault();
            // With no row for the key, the role falls back to UserRole.User instead of failing.
            if (res != null)
                return (UserRole)res.role;
            return UserRole.User;
        }

        #region IUserTableStorageDataSource Members
        public IEnumerable<Iuser_entity> GetUsers()
        {
            return _tableStorageService.Users.Execute().Select(x => (Iuser_entity)x).ToList();
        }
        #endregion


        public void Delete(List<Idb_name_user_entity> accessLevelUsersToRemoved)
        {
            // One batch carries all the delete statements, so the whole list goes to Cassandra in
            // a single request.
            Batch batch = _tableStorageService.Session.CreateBatch();

            batch.Append(accessLevelUsersToRemoved.Select(a => _tableStorageService.DbNameUsers.Where(x => x.db_name == a.db_name && x.username == a.username).Delete()));
            // An empty input list leaves the batch empty, and nothing is sent.
            if (!batch.IsEmpty)
                batch.Execute();
        }

        public void Insert(List<Idb_name_user_entity> dbNameUserAccesses)
        {
            Batch batch = _tableStorageService.Session.CreateBatch();

            batch.Append(dbNameUserAccesses.Select(a => _tableStorageService.DbNameUsers.Insert((db_name_user_entity)a)));
            if (!batch.IsEmpty)
                batch.Execute();
        }

        public IEnumerable<string> GetUsersInRole(UserRole userRole)
        {
            // The role column holds an int, so the enum is converted before the comparison.
            int usrRole = (int)userRole;
            return _tableStorageService.Users.Where(x => x.role == usrRole).Execute().Select(xx => xx.username).ToList();
        }
    }
}
