/*
 * Puts a result cache in front of a Cassandra job requester. The cache is keyed by database name
 * plus knowledge-base version. The AddJob overloads first check whether the command and database
 * allow caching, then look for a stored result; on a hit they write an already-finished row into
 * scheduler_out instead of dispatching, and on a miss they delegate. The TryGetJobResult overloads
 * delegate and then store any result not yet cached under the version it was computed at. Static
 * dictionaries, shared by every instance, hold each database's cache settings, one cache manager
 * per backend, and the last seen knowledge version, whose change invalidates old entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using Lordario.Configuration;
using Lordario.CacheManager;
using Lordario.Dispaching;
using Lordario.Dispaching.Cassandra;
using Lordario.XmlCommand;
using CassandraUtils;
using Lordario.CacheManager.InMemory;
using Lordario.CacheManager.Cassandra;

namespace Lordario.Dispatching.Cassandra.WithCache {
    /// <summary>
    /// Result of one cache lookup: the knowledge version it was made against (-1 until resolved)
    /// and the raw entries the cache manager returned, where an empty list means a miss.
    /// </summary>
    class CacheElement {
        public long knowledge_version;
        public List<string> cacheElements;

        public CacheElement() {
            knowledge_version = -1;
            cacheElements = new List<string>();
        }
    }

    public class CassandraJobRequesterWithCache : BaseCassandraJobInterface, JobRequesterInterface {
        CassandraJobRequesterInterface jobRequester;
        Session lordariosession;

        /// <summary>
        /// Resolves the cache backend for a database and returns the one manager shared by every
        /// database on that backend. The database's settings are read from
        /// CassandraConfigurationManager only on the first call and memoized in cacheManagement.
        /// </summary>
        private CacheManagerBase GetCacheManager(string dbName) {
            CacheBackend cb;

            if (!cacheManagement.ContainsKey(dbName)) {
                var cm = new CassandraUtils.CassandraConfigurationManager(lordariosession, dbName, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, GraphBackend.gstore_v0_8_1);
                cacheManagement.TryAdd(dbName, new Tuple<bool, CacheBackend>(cm.CacheEnabled, cm.CacheDatabase));

                cb = cm.CacheDatabase;
            } else {
                cb = cacheManagement[dbName].Item2;
            }


            // A manager built earlier for this backend, possibly for another database, is reused
            // as is.
            if (cacheManagerDic.ContainsKey(cb)) {
                return cacheManagerDic[cb];
            }

            var cfgManager = new CassandraUtils.CacheConfigurationManager(lordariosession);
            var cacheBackendConfig = cfgManager.GetDatabaseConfigurationOrDefault(cb);

            CacheManagerBase newOne;
            // Only InMemory and Cassandra backends are supported; any other configured value
            // throws.
            switch (cb) {
                case CacheBackend.InMemory:
                    newOne = new Lordario.CacheManager.InMemory.InMemoryCacheManager(cacheBackendConfig);
                    break;
                case CacheBackend.Cassandra:
                    newOne = new Lordario.CacheManager.Cassandra.CassandraCacheManager(cacheBackendConfig, lordariosession);
                    break;
                default:
                    throw new Exception("No implementation for cache backend " + cb + " is known to this client.");
            }

            // Two threads can both build a manager for the same backend; the one that loses TryAdd
            // discards its instance and returns the one already stored.
            if (!cacheManagerDic.TryAdd(cb, newOne)) {
                //May happen in multithreading env, TryAdd fails but it is cool beacuse we have the value by other process
                if (!cacheManagerDic.ContainsKey(cb)) {
                    throw new Exception("Could not add cache database");
                }
            }
            return cacheManagerDic[cb];
        }

        /// <summary>
        /// Static, so one manager per backend serves the whole process regardless of how many
        /// requesters exist.
        /// </summary>
        private static ConcurrentDictionary<CacheBackend, CacheManagerBase> cacheManagerDic = new ConcurrentDictionary<CacheBackend, CacheManagerBase>();
        /// <summary>
        /// Per database name: whether caching is enabled and which backend to use. Entries are
        /// added on first lookup by either isCacheEnabled or GetCacheManager and never replaced
        /// afterwards.
        /// </summary>
        private static ConcurrentDictionary<string, Tuple<bool, CacheBackend>> cacheManagement = new ConcurrentDictionary<string, Tuple<bool, CacheBackend>>();
        /// <summary>
        /// Joins the parts of cache keys (command, page size, offset) and of cache values (result,
        /// is-more, offset); readers split on it and pick fields by position.
        /// </summary>
        private string cacheSeparator = "::(::):";

        /// <summary>
        /// Static, shared across all databases and instances. When a lookup sees a version
        /// different from this one, the previous version's entries for that keyspace are
        /// invalidated.
        /// </summary>
        private static long lastKnowledgeVersion = -1;
        private object schedulerWithCacheLock = new object();

        public CassandraJobRequesterWithCache(Session session)
            : base(session) {
                lordariosession = session;
                jobRequester = new CassandraJobRequesterInterface(session);
        }


        /// <summary>
        /// The listed command types are never cached, whatever the database setting. A blank
        /// database name also disables caching. Otherwise the database's memoized enabled flag
        /// decides, read from configuration on first use.
        /// </summary>
        private bool isCacheEnabled(string dbName, string commandXml) {

            object command = LordarioCommands.ParseXml(commandXml);
            if (command is SaveChanges || command is ModifyKnowledgeBase || command is ExecuteInternalRule
                || command is ModuleScript || command is GetServerVersion || command is EmptyCommand) {
                    return false;
            }

            if (String.IsNullOrWhiteSpace(dbName)) {
                return false;
            }

            if (!cacheManagement.ContainsKey(dbName)) {
                var cm = new CassandraUtils.CassandraConfigurationManager(lordariosession, dbName, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, GraphBackend.gstore_v0_8_1);
                cacheManagement.TryAdd(dbName, new Tuple<bool, CacheBackend>(cm.CacheEnabled, cm.CacheDatabase));

                return cm.CacheEnabled;
            }

            var cache_enable = new Tuple<bool, CacheBackend>(false, CacheBackend.InMemory);
            cacheManagement.TryGetValue(dbName, out cache_enable);

            return cache_enable.Item1;
        }

        /// <summary>
        /// Splits the first cached entry into result, is-more flag and offset, the order
        /// TryGetJobResult stores them in, and inserts a scheduler_out row carrying them and the
        /// version. Readers of that table then see the job as already completed. For example, an
        /// entry R::(::):True::(::):20 gives result R, is_more true, offset 20.
        /// </summary>
        private Guid addFakeFinishedJobFromCache(Guid ProcessID, Guid jobId, string keyspace, string username, string command, string pageSize, int hidden_for_ms, CacheElement resFromCache) {

            var cachedResults = resFromCache.cacheElements[0].Split(new string[] { cacheSeparator }, StringSplitOptions.None);
            long knowledge_version = resFromCache.knowledge_version;
            bool is_more = Boolean.Parse(cachedResults[1]);
            // short.Parse throws for text that is not a number or lies outside -32768..32767, both
            // for the cached offset and for pageSize.
            short offset = short.Parse(cachedResults[2]);
            short page_size = short.Parse(pageSize);

            var mTable = lordariosession.GetTable<scheduler_out>();
            CqlCommand q = (CqlCommand)mTable.Insert(new scheduler_out() {
                id = jobId,
                process_id = ProcessID,
                username = username,
                command_keyspace = keyspace,
                command = command,
                is_more = is_more,
                offset = offset,
                page_size = page_size,
                result = cachedResults[0],
                database_version = knowledge_version
            });
            q.Execute();

            return jobId;
        }


        /// <summary>
        /// Uses a separate session so ChangeKeyspace does not alter the keyspace of the shared
        /// lordariosession; the finally block disposes it even when reading the version throws.
        /// </summary>
        private long getDatabaseVersion(string keyspace) {
            Session tempSession = (Session)lordariosession.Cluster.Connect();
            try {
                tempSession.ChangeKeyspace(keyspace);
                KnowledgeVersionManager kvmanager = new KnowledgeVersionManager(tempSession);
                return kvmanager.getKnowledgeVersion();
            } finally {
                tempSession.Dispose();
            }
        }

        /// <summary>
        /// A knowledgeVersion of -1 means the version is looked up from the keyspace first. Entries
        /// are grouped under keyspace plus version, so keyspace kb at version 7 reads group kb7,
        /// with entry key command, page size and offset joined by the separator.
        /// </summary>
        private bool isCached(string commandXml, string keyspace, string pageSize, string offset, out CacheElement resFromCache, long knowledgeVersion = -1) {
            resFromCache = new CacheElement();

            if (String.IsNullOrWhiteSpace(keyspace)) {
                return false;
            }

            //Get knowledge base version
            resFromCache.knowledge_version = knowledgeVersion;
            if (resFromCache.knowledge_version == -1) {
                resFromCache.knowledge_version = getDatabaseVersion(keyspace);
            }

            //Force to not use old cache when database version is changed
            lock (schedulerWithCacheLock) {
                if (lastKnowledgeVersion != resFromCache.knowledge_version) {
                    GetCacheManager(keyspace).Invalidate(keyspace, lastKnowledgeVersion);
                    lastKnowledgeVersion = resFromCache.knowledge_version;
                }
            }

            resFromCache.cacheElements = GetCacheManager(keyspace).Get(keyspace + resFromCache.knowledge_version, commandXml + cacheSeparator + pageSize + cacheSeparator + offset);

            if (resFromCache.cacheElements.Count() > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the keyspace is set, caching is enabled for this command and database,
        /// and nothing is stored under the given version. The out value carries the lookup so the
        /// caller can inspect it.
        /// </summary>
        private bool NeedsToBeCached(string commandXml, string keyspace, string pageSize, string offset, out CacheElement resFromCache, long knowledgeVersion = -1) {
            resFromCache = new CacheElement();

            if (String.IsNullOrWhiteSpace(keyspace)) {
                return false;
            }

            if (!isCacheEnabled(keyspace, commandXml)) {
                return false;
            }
            
            return !isCached(commandXml, keyspace, pageSize, offset, out resFromCache, knowledgeVersion);
        }

        #region JobRequesterInterface Members

        /// <summary>
        /// Unpaged lookups use page size and offset "0", so they only hit entries stored with page
        /// size 0 and query offset 0.
        /// </summary>
        public Guid AddJob(string keyspace, string username, string command, int hidden_for_ms = 0) {

            // This overload alone catches InvalidQueryException from the cache path and falls back
            // to normal dispatch; the other overloads let it propagate.
            try {
                if (isCacheEnabled(keyspace, command)) {

                    //Get from Cache
                    CacheElement resFromCache;
                    if (isCached(command, keyspace, "0", "0", out resFromCache, -1)) {
                        // On a hit the new job id doubles as its process id.
                        Guid jobID = Guid.NewGuid();
                        return addFakeFinishedJobFromCache(jobID, jobID, keyspace, username, command, "0", hidden_for_ms, resFromCache);
                    }
                }
            } catch (InvalidQueryException) {
                //Fail silently and call the original AddJob
            }

            return jobRequester.AddJob(keyspace, username, command, hidden_for_ms);
        }

        /// <summary>
        /// Same cache check as the unpaged overload, but the inserted row keeps the caller's
        /// ProcessID.
        /// </summary>
        public Guid AddJob(Guid ProcessID, string keyspace, string username, string command, int hidden_for_ms = 0) {

            if (isCacheEnabled(keyspace, command)) {

                //Get from Cache
                CacheElement resFromCache;
                if (isCached(command, keyspace, "0", "0", out resFromCache, -1)) {
                    Guid jobID = Guid.NewGuid();
                    return addFakeFinishedJobFromCache(ProcessID, jobID, keyspace, username, command, "0", hidden_for_ms, resFromCache);
                }
            }

            return jobRequester.AddJob(ProcessID, keyspace, username, command, hidden_for_ms);
        }

        /// <summary>
        /// Paged lookups key on the requested pageSize and offset, so a page is reused only for the
        /// same page size and starting offset.
        /// </summary>
        public Guid AddJob(string keyspace, string username, string command, int pageSize, int offset = 0) {

            if (isCacheEnabled(keyspace, command)) {

                //Get from Cache
                CacheElement resFromCache;
                if (isCached(command, keyspace, pageSize.ToString(), offset.ToString(), out resFromCache, -1)) {
                    Guid jobID = Guid.NewGuid();
                    return addFakeFinishedJobFromCache(jobID, jobID, keyspace, username, command, pageSize.ToString(), 0, resFromCache);
                }
            }

            return jobRequester.AddJob(keyspace, username, command, pageSize, offset);
        }

        /// <summary>
        /// The entry key is rebuilt from the returned Offset minus pageSize. For example, pageSize
        /// 10 and Offset 30 give query offset 20, the key the paged AddJob looks up when called
        /// with offset 20. A negative page size or difference clamps to 0.
        /// </summary>
        public bool TryGetJobResult(Guid JobID, out JobInfo jobInfo) {

            if (jobRequester.TryGetJobResult(JobID, out jobInfo)) {

                int queryOffset = jobInfo.Offset - jobInfo.pageSize;
                if (jobInfo.pageSize < 0 || queryOffset < 0) {
                    queryOffset = 0;
                }

                //Store into cache
                CacheElement resFromCache;
                // Passing the job's own databaseVersion stores the result under the version it was
                // computed at; if that differs from lastKnowledgeVersion, isCached first
                // invalidates the previously seen version.
                if (NeedsToBeCached(jobInfo.Command, jobInfo.CommandDatabase, jobInfo.pageSize.ToString(), queryOffset.ToString(), out resFromCache, jobInfo.databaseVersion)) {
                    if (resFromCache.cacheElements.Count() == 0) {
                        // The value is result, IsMore and Offset in the order
                        // addFakeFinishedJobFromCache reads them back.
                        GetCacheManager(jobInfo.CommandDatabase).Store(jobInfo.CommandDatabase + jobInfo.databaseVersion,
                            jobInfo.Command + cacheSeparator + jobInfo.pageSize + cacheSeparator + queryOffset,
                            jobInfo.Result + cacheSeparator + jobInfo.IsMore.ToString() + cacheSeparator + jobInfo.Offset);
                    }
                }
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same caching path as the single-id overload, with the result fetched within the given
        /// process.
        /// </summary>
        public bool TryGetJobResult(Guid ProcessID, Guid JobID, out JobInfo jobInfo) {
            if (jobRequester.TryGetJobResult(ProcessID, JobID, out jobInfo)) {
                int queryOffset = jobInfo.Offset - jobInfo.pageSize;
                if (jobInfo.pageSize < 0 || queryOffset < 0) {
                    queryOffset = 0;
                }

                CacheElement resFromCache;
                if (NeedsToBeCached(jobInfo.Command, jobInfo.CommandDatabase, jobInfo.pageSize.ToString(), queryOffset.ToString(), out resFromCache, jobInfo.databaseVersion)) {
                    if (resFromCache.cacheElements.Count() == 0) {
                        GetCacheManager(jobInfo.CommandDatabase).Store(jobInfo.CommandDatabase + jobInfo.databaseVersion,
                            jobInfo.Command + cacheSeparator + jobInfo.pageSize + cacheSeparator + queryOffset,
                            jobInfo.Result + cacheSeparator + jobInfo.IsMore.ToString() + cacheSeparator + jobInfo.Offset);
                    }
                }

                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// This and the members below delegate directly; cancelling or removing jobs leaves cached
        /// entries untouched.
        /// </summary>
        public void CancelJob(Guid JobID) {
            jobRequester.CancelJob(JobID);
        }

        public void RemoveJobResult(Guid JobID) {
            jobRequester.RemoveJobResult(JobID);
        }

        public void InstallProcessor(string name, byte[] package) {
            jobRequester.InstallProcessor(name, package);
        }

        public void UninstallProcessor(string name) {
            jobRequester.UninstallProcessor(name);
        }

        public void CancelJob(Guid ProcessID, Guid JobID) {
            jobRequester.CancelJob(ProcessID, JobID);
        }

        public void RemoveJobResult(Guid ProcessID, Guid JobID) {
            jobRequester.RemoveJobResult(ProcessID, JobID);
        }

        public IEnumerable<Guid> ActiveJobsInProcess(Guid ProcessID) {
            return jobRequester.ActiveJobsInProcess(ProcessID);
        }

        public IEnumerable<JobInfo> StatusOfProcess(Guid ProcessID) {
            return jobRequester.StatusOfProcess(ProcessID);
        }

        public IEnumerable<JobInfo> ActiveStatusOfProcess(Guid ProcessID) {
            return jobRequester.ActiveStatusOfProcess(ProcessID);
        }

        public void CancelProcess(Guid ProcessID) {
            jobRequester.CancelProcess(ProcessID);
        }

        public void RemoveProcessResults(Guid ProcessID) {
            jobRequester.RemoveProcessResults(ProcessID);
        }

        public bool IsProcessCompleted(Guid ProcessID) {
            return jobRequester.IsProcessCompleted(ProcessID);
        }

        /// <summary>
        /// Bypasses the cache in both directions: no lookup and no store.
        /// </summary>
        public Guid AddFinishedJob(string keyspace, string username, string command) {
            return jobRequester.AddFinishedJob(keyspace, username, command);
        }

        #endregion
    }

}
