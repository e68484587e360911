/*
 * Cassandra driver retry policy that retries every read and write timeout at Quorum consistency
 * with no limit, and retries unavailable errors up to thirty times before rethrowing. Each handler
 * blocks the calling thread for a delay that grows linearly with the retry count, for example 30
 * ms on the third read retry.
 */
using Cassandra;

namespace Lordario.Client
{
    using System.Threading;

    internal class AlwaysRetryPolicy : IRetryPolicy
    {
        public AlwaysRetryPolicy()
        {
        }

        public RetryDecision OnReadTimeout(IStatement query, ConsistencyLevel cl, int requiredResponses, int receivedResponses, bool dataRetrieved, int nbRetry)
        {
            Thread.Sleep(nbRetry * 10);
            return RetryDecision.Retry(ConsistencyLevel.Quorum);
        }

        public RetryDecision OnWriteTimeout(IStatement query, ConsistencyLevel cl, string writeType, int requiredAcks, int receivedAcks, int nbRetry)
        {
            Thread.Sleep(nbRetry * 10);
            return RetryDecision.Retry(ConsistencyLevel.Quorum);
        }

        public RetryDecision OnUnavailable(IStatement query, ConsistencyLevel cl, int requiredReplica, int aliveReplica, int nbRetry)
        {
            // Attempts 0 to 29 are retried at Quorum; once nbRetry reaches 30 the error goes back
            // to the caller, so the longest single wait is 29 * 100 = 2900 ms.
            if (nbRetry < 30)
            {
                Thread.Sleep(nbRetry * 100);
                return RetryDecision.Retry(ConsistencyLevel.Quorum);
            }
            else
                return RetryDecision.Rethrow();
        }
    }
}
