/*
 * Caches strings in one static MemoryCache keyed by database name plus command: Store adds, Get
 * returns zero or one value, and Invalidate removes every key containing a database name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Collections.Specialized;

namespace Lordario.CacheManager.InMemory
{
    public class InMemoryCacheManager : CacheManagerBase
    {
        #region ~ FIELD DEFINITION ~

        private static CacheItemPolicy chcPol = new CacheItemPolicy();
        /// <summary>
        /// Static and reassigned by each constructor call, so every instance works on the most
        /// recently built cache.
        /// </summary>
        private static MemoryCache chc;
        private object inMemoryCacheManager = new object();

        #endregion

        #region ~ CONSTRUCTOR ~

        public InMemoryCacheManager(Dictionary<string, object> conf)
        {
            lock (inMemoryCacheManager)
            {
                NameValueCollection config = new NameValueCollection();
                // Throws KeyNotFoundException when conf lacks maximumMemoryPercentage; its value
                // sets the cache's physical memory limit percentage.
                config.Add("PhysicalMemoryLimitPercentage", conf["maximumMemoryPercentage"].ToString());
                chc = new MemoryCache(cacheManagerDatabaseName, config);
            }
        }

        #endregion

        #region ~ PUBLIC METHODS ~

        public override void Store(string dbName, string command, string value)
        {
            // MemoryCache.Add keeps an existing entry, so storing the same key again leaves the
            // first value.
            lock (inMemoryCacheManager)
                chc.Add(dbName + command, value, chcPol);
        }
        public override List<string> Get(string dbName, string command)
        {
            lock (inMemoryCacheManager)
                if (chc.Contains(dbName + command))
                    return new List<string>() { chc.Get(dbName + command) as string };
                else
                    return new List<string>();
        }

        public override void Invalidate(string dbName, long knowledgeVersion)
        {
            lock (inMemoryCacheManager)
                foreach (string s in chc.Select(o => o.Key))
                    if (s.Contains(dbName))
                        chc.Remove(s);
        }

        #endregion
    }
}
