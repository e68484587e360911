/*
 * Checks both cache managers against the same contract. A result stored for a database and query
 * text comes back from Get. Invalidate on one database empties only that database's entries, while
 * the other database keeps its own.
 */
using System.Collections.Generic;
using Lordario.CacheManager.Cassandra;
using Lordario.CacheManager.InMemory;
using Xunit;

namespace Lordario.Tests
{
    /// <summary>
    /// Tests in the "cache" collection, CachedDispatchTests among them, do not run in parallel with
    /// one another.
    /// </summary>
    [Collection("cache")]
    public class CacheTests
    {
        [Fact]
        public void InMemoryCacheStoresGetsAndInvalidates()
        {
            var cache = new InMemoryCacheManager(new Dictionary<string, object> { { "maximumMemoryPercentage", 40 } });
            cache.Store("db1", "<query/>", "result");
            cache.Store("db2", "<query/>", "other");
            Assert.Equal(new List<string> { "result" }, cache.Get("db1", "<query/>"));

            // The second argument is 0 in both tests; the assertions only need db1 cleared and db2
            // kept.
            cache.Invalidate("db1", 0);
            Assert.Empty(cache.Get("db1", "<query/>"));
            Assert.Equal(new List<string> { "other" }, cache.Get("db2", "<query/>"));
        }

        [Fact]
        public void CassandraCacheStoresGetsAndInvalidates()
        {
            var cache = new CassandraCacheManager(new Dictionary<string, object>(), Backend.NewSession());
            cache.Store("db1", "<query/>", "first");
            // A second Store under the same database and query replaces the first, so Get returns
            // only "second".
            cache.Store("db1", "<query/>", "second");
            cache.Store("db2", "<query/>", "other");
            Assert.Equal(new List<string> { "second" }, cache.Get("db1", "<query/>"));

            cache.Invalidate("db1", 0);
            Assert.Empty(cache.Get("db1", "<query/>"));
            Assert.Equal(new List<string> { "other" }, cache.Get("db2", "<query/>"));
        }
    }
}
