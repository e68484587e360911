using System;
using Cassandra;

namespace Lordario.Tests
{
    /// <summary>Sessions on the in-memory Cassandra, each on a keyspace of its own.</summary>
    static class Backend
    {
        public static readonly Cluster Cluster = Cluster.Builder().AddContactPoint("127.0.0.1").Build();

        public static Session NewSession(string prefix = "ks")
        {
            var keyspace = prefix + Guid.NewGuid().ToString("N");
            Cluster.Connect().CreateKeyspaceIfNotExists(keyspace, Constants.ReplicationFactor, true);
            return Cluster.Connect(keyspace);
        }
    }
}
