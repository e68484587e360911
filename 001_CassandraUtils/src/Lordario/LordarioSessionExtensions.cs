/*
 * Holds shared Cassandra driver settings: a replication map for SimpleStrategy with one replica,
 * and a retry policy that retries every read timeout, write timeout or unavailable error at the
 * same consistency level after a pause.
 */
using System;
using System.Collections.Generic;

using Cassandra.Data.Linq;
using Cassandra;

namespace Lordario
{
    public static class Constants
    {
        public static readonly Dictionary<string, string> ReplicationFactor = new Dictionary<string, string>() { { "class", "SimpleStrategy" }, { "replication_factor", "1" } };
    }

    public class AlwaysRetryRetryPolicy : IRetryPolicy
    {
        private AlwaysRetryRetryPolicy()
        { }

        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        public static readonly AlwaysRetryRetryPolicy Instance = new AlwaysRetryRetryPolicy();

        public RetryDecision OnReadTimeout(IStatement query, ConsistencyLevel cl, int requiredResponses, int receivedResponses, bool dataRetrieved, int nbRetry)
        {
            Console.WriteLine("Read Timeout");
            // Waits min(nbRetry, 30) × 300 ms, so retry 0 goes at once, retry 5 waits 1500 ms, and
            // the wait stops growing at 9000 ms; every call returns Retry, so retries continue
            // without limit.
            System.Threading.Thread.Sleep((nbRetry < 30 ? nbRetry : 30) * 300);
            return RetryDecision.Retry(cl);
        }

        public RetryDecision OnWriteTimeout(IStatement query, ConsistencyLevel cl, string writeType, int requiredAcks, int receivedAcks, int nbRetry)
        {
            Console.WriteLine("Write Timeout");
            System.Threading.Thread.Sleep((nbRetry < 30 ? nbRetry : 30) * 300);
            return RetryDecision.Retry(cl);
        }

        public RetryDecision OnUnavailable(IStatement query, ConsistencyLevel cl, int requiredReplica, int aliveReplica, int nbRetry)
        {
            Console.WriteLine("Unavalaible");
            System.Threading.Thread.Sleep((nbRetry < 30 ? nbRetry : 30) * 300);
            return RetryDecision.Retry(cl);
        }
    }
}
