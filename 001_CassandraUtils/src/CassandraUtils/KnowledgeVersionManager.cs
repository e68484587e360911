using System;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils.CommonTables;


namespace CassandraUtils
{
    /// <summary>
    /// This is used to check the current "version" of the knowledge in the backend. It's meant to be
    /// used by tools that don't actually know when changes have occured to the knowledge. For example,
    /// they may have their own cache but have no direct way to check if an upgrade (and thus the 
    /// training of the statistical models and recomputing of the materialization) has occured. To check,
    /// all they have to do is check the current value and then, after a recalculation if the value
    /// of the version has changed.
    /// </summary>
    public class KnowledgeVersionManager
    {
        //properties
        Cassandra.Session session;
        String keyspace;

        public KnowledgeVersionManager(Cassandra.Session session)
        {
            this.session = session;
            // The keyspace is captured once, so every counter row this instance touches is keyed
            // by the session's keyspace at construction.
            keyspace = session.Keyspace;

            // Adding zero makes the counter row exist without changing its value, so later reads
            // find a row instead of an empty result.
            if (getKnowledgeVersion() == 0)
            {
                //if the value is 0 then it's probably because the variable has been created. If we try to increment without
                //checking then we will likely have a value of 1 after a change/insert/update. Instead, we'll increment by 0
                //if the value is 0 (which means it was created) or by 1 if it has been incremented previously
                SimpleStatement luaQuery = new SimpleStatement("UPDATE knowledge_change_info SET count = count + 0 " +
                                                               "WHERE keyspace_name=?");
                luaQuery.Bind(keyspace);
                session.Execute(luaQuery);
            }
        }
        /// <summary>
        /// Called every time the knowledge changes. This means load_knowledge, upgrade_knowledge, insert, add and delete.
        /// </summary>
        public void saveKnowledgeAction()
        {
            // Counter updates are increments, so concurrent callers each add one without reading
            // first.
            SimpleStatement luaQuery = new SimpleStatement("UPDATE knowledge_change_info SET count = count + 1 " +
                                                           "WHERE keyspace_name=?");
            luaQuery.Bind(keyspace);
            session.Execute(luaQuery);
        }

        /// <summary>
        /// Get the last stored knowledge version. If it's 0 it may still not have been updated, however.
        /// </summary>
        public long getKnowledgeVersion()
        {
            var list = session.GetTable<knowledge_change_info>().Where(x => x.keyspace_name == keyspace)
                  .Select(x => x.count)
                  .Execute().ToList();
            // No row yet reads as version 0, the same as a counter that was never incremented.
            if (list.Count() == 0) return 0;
            return list[0];
        }

    }
}
