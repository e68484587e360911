/*
 * Caches string results per database name in a Cassandra table keyed by command text. The
 * constructor ensures the cache keyspace exists and opens a session bound to it, which Store, Get
 * and Invalidate share. Get fetches a command's partition and keeps only rows of the given
 * database; Invalidate collects that database's commands, then deletes each row by its full key.
 */
using System;
using System.Collections.Generic;
using Lordario.CacheManager;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils;

namespace Lordario.CacheManager.Cassandra
{
    public class CassandraCacheManager : CacheManagerBase
    {
        Cluster tracingCluster;
        Session sess;

        public CassandraCacheManager(Dictionary<string, object> conf, Session session) 
        {
            session.CreateKeyspaceIfNotExists(cacheManagerDatabaseName,null,true);
            tracingCluster = session.Cluster;
            sess = tracingCluster.Connect(cacheManagerDatabaseName);
        }

        

        public override void Store(string dbName, string command, string value)
        {
            CqlCommand cmd = sess.GetTable<cache_table>().Insert(
                new cache_table{command=command, value = value ,keyspace=dbName });
            // The same command and dbName form the same primary key, so storing again overwrites
            // the earlier value.
            cmd.Execute();
        }

        public override List<string> Get(string dbName, string command)
        {
            List<cache_table> rows = sess.GetTable<cache_table>().Where(x => x.command == command).Select(x => x).Execute().ToList();
            List<string> result = new List<string>();

            foreach (cache_table row in rows)
            {
                if(row.keyspace==dbName)
                result.Add(row.value);
            }
           
            return result;
        }

        public override void Invalidate(string dbName, long knowledgeVersion)
        {
            // The rows of every database live in the cache keyspace's one cache_table, so only
            // those of dbName are deleted, each by its key.
            Table<cache_table> table = sess.GetTable<cache_table>();
            // AllowFiltering is required because keyspace is a clustering column queried without
            // the partition key.
            foreach (string command in table.Where(x => x.keyspace == dbName).AllowFiltering().Select(x => x.command).Execute().ToList())
                table.Where(x => x.command == command && x.keyspace == dbName).Delete().Execute();
        }
    }
}
