using System;
using System.Collections.Generic;

namespace Lordario.CacheManager {
    /// <summary>
    /// Abstract contract only; each subclass decides how queries are persisted and invalidated.
    /// Queries are keyed by database name and command, so Store and Get must use the same pair to
    /// see each other's data.
    /// </summary>
    public abstract class CacheManagerBase {
     /// <summary>
     /// Public and mutable, so callers or subclasses may point the cache at another database;
     /// defaults to "lordariocache".
     /// </summary>
     public string cacheManagerDatabaseName = "lordariocache";

       /// <summary>
       /// Store the entered query to the database.  This is done so
       /// that we know which results to cache.
       /// </summary>
       /// <param name="dbName">Database used</param>
       /// <param name="command">The input command</param>
       /// <param name="value">The query</param>
      public abstract void Store(string dbName, string command, string value);

      /// <summary>
      /// Retreieves list of queries from the cache DB
      /// </summary>
      /// <param name="dbName">Database used</param>
      /// <param name="command">The input command</param>
      /// <returns>List of queries</returns>
      public abstract List<string> Get(string dbName, string command);

      /// <summary>
      /// All results from the specified db and knowledge version are invalidated.
      /// </summary>
      /// <param name="dbName">The database</param>
      /// <param name="knowledgeVersion">Version of the knowledge</param>
      public abstract void Invalidate(string dbName, long knowledgeVersion);
    }
}
