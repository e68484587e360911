/*
 * Holds the Cassandra session and keyspace name, and exposes the user table and the
 * db_name/username table as LINQ tables in that keyspace. The constructor prepares storage in a
 * fixed order: keyspace, both tables, a schema refresh, and then removal of access rows whose
 * db_name no longer names an existing keyspace.
 */
using System;
using System.Collections.Generic;
using Cassandra;
using Cassandra.Data.Linq;
using Lordario.UserManagement.Cassandra.Entities;

namespace Lordario.UserManagement.Cassandra.CassandraTableStorage
{
    public class CassandraUserTableStorageService
    {
        private ISession _session;   
        private string _keyspace = "lordarioUserManagement";

        public CassandraUserTableStorageService(Session traceingSession)
        {
            _session = traceingSession;
            // This must come before MakeTables, because the tables are created inside this
            // keyspace.
            _session.CreateKeyspaceIfNotExists(_keyspace);

            MakeTables();

            //call in order to force refresh to metadata (cluster.MetaData would not have been updated.)
            traceingSession.Cluster.Metadata.RefreshSchema();
            ICollection<string> keyspaces = traceingSession.Cluster.Metadata.GetKeyspaces();

            // Each stored db_name is checked against the refreshed keyspace list, and every row
            // for a name with no matching keyspace is deleted.
            foreach (string db in DbNameUsers.Select(db => db.db_name).Execute())
            {
                if (!keyspaces.Contains(db))
                    DbNameUsers.Where(d => d.db_name == db).Delete().Execute();

            }

        }

        public Table<db_name_user_entity> DbNameUsers
        {
            get
            {
                // A new Table object is built on every read of this property; each one queries the
                // same underlying table.
                return _session.GetTable<db_name_user_entity>(keyspace: _keyspace);
            }
        }

        public ISession Session
        {
            get { return _session; }
        }

        public Table<user_entity> Users 
        {
            get
            {
                return _session.GetTable<user_entity>(keyspace: _keyspace);
            } 
        }
 
        private void MakeTables()
        {
            _session.GetTable<user_entity>(keyspace: _keyspace).CreateIfNotExists();
            _session.GetTable<db_name_user_entity>(keyspace: _keyspace).CreateIfNotExists();
        }

    }
}
