// Stand-in for the DataStax C# driver's core namespace (Cassandra): Cluster and its Builder with
// the policies callers set, Session/ISession, schema metadata, statements and batches, RowSet/Row,
// TimeUuid, consistency levels and the exceptions callers catch. Every Cluster of the process
// talks to the one in-memory store in Store.cs; no network is used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Cassandra
{
    public enum ConsistencyLevel { Any, One, Two, Three, Quorum, All, LocalQuorum, EachQuorum, Serial, LocalSerial, LocalOne }

    public enum BatchType { Logged, Unlogged, Counter }

    public class DriverException : Exception
    {
        public DriverException(string message) : base(message) { }
    }

    public class QueryExecutionException : DriverException
    {
        public QueryExecutionException(string message) : base(message) { }
    }

    public class InvalidQueryException : DriverException
    {
        public InvalidQueryException(string message) : base(message) { }
    }

    public interface IRetryPolicy
    {
        RetryDecision OnReadTimeout(IStatement query, ConsistencyLevel cl, int requiredResponses, int receivedResponses, bool dataRetrieved, int nbRetry);
        RetryDecision OnWriteTimeout(IStatement query, ConsistencyLevel cl, string writeType, int requiredAcks, int receivedAcks, int nbRetry);
        RetryDecision OnUnavailable(IStatement query, ConsistencyLevel cl, int requiredReplica, int aliveReplica, int nbRetry);
    }

    public class RetryDecision
    {
        public bool IsRetry { get; private set; }
        public ConsistencyLevel? RetryConsistencyLevel { get; private set; }

        public static RetryDecision Retry(ConsistencyLevel? consistency) { return new RetryDecision { IsRetry = true, RetryConsistencyLevel = consistency }; }
        public static RetryDecision Rethrow() { return new RetryDecision(); }
    }

    /// <summary>Never retries.</summary>
    public class FallthroughRetryPolicy : IRetryPolicy
    {
        public static readonly FallthroughRetryPolicy Instance = new FallthroughRetryPolicy();
        public RetryDecision OnReadTimeout(IStatement query, ConsistencyLevel cl, int requiredResponses, int receivedResponses, bool dataRetrieved, int nbRetry) { return RetryDecision.Rethrow(); }
        public RetryDecision OnWriteTimeout(IStatement query, ConsistencyLevel cl, string writeType, int requiredAcks, int receivedAcks, int nbRetry) { return RetryDecision.Rethrow(); }
        public RetryDecision OnUnavailable(IStatement query, ConsistencyLevel cl, int requiredReplica, int aliveReplica, int nbRetry) { return RetryDecision.Rethrow(); }
    }

    /// <summary>Asks the wrapped policy and writes its decision to the trace.</summary>
    public class LoggingRetryPolicy : IRetryPolicy
    {
        private readonly IRetryPolicy policy;
        public LoggingRetryPolicy(IRetryPolicy policy) { this.policy = policy; }
        RetryDecision Log(RetryDecision d, string what) { System.Diagnostics.Trace.TraceInformation(what + (d.IsRetry ? ": retry" : ": rethrow")); return d; }
        public RetryDecision OnReadTimeout(IStatement query, ConsistencyLevel cl, int requiredResponses, int receivedResponses, bool dataRetrieved, int nbRetry) { return Log(policy.OnReadTimeout(query, cl, requiredResponses, receivedResponses, dataRetrieved, nbRetry), "read timeout"); }
        public RetryDecision OnWriteTimeout(IStatement query, ConsistencyLevel cl, string writeType, int requiredAcks, int receivedAcks, int nbRetry) { return Log(policy.OnWriteTimeout(query, cl, writeType, requiredAcks, receivedAcks, nbRetry), "write timeout"); }
        public RetryDecision OnUnavailable(IStatement query, ConsistencyLevel cl, int requiredReplica, int aliveReplica, int nbRetry) { return Log(policy.OnUnavailable(query, cl, requiredReplica, aliveReplica, nbRetry), "unavailable"); }
    }

    public interface ILoadBalancingPolicy { }

    public interface IReconnectionPolicy { }

    public class RoundRobinPolicy : ILoadBalancingPolicy { }

    public class ConstantReconnectionPolicy : IReconnectionPolicy
    {
        public long ConstantDelayMs { get; private set; }
        public ConstantReconnectionPolicy(long constantDelayMs) { ConstantDelayMs = constantDelayMs; }
    }

    public class FixedReconnectionPolicy : IReconnectionPolicy
    {
        public long[] Delays { get; private set; }
        public FixedReconnectionPolicy(params long[] delays) { Delays = delays; }
    }

    public class RetryLoadBalancingPolicyEventArgs : EventArgs
    {
        public long DelayMs { get; private set; }
        public bool Cancel { get; set; }
        public RetryLoadBalancingPolicyEventArgs(long delayMs) { DelayMs = delayMs; }
    }

    /// <summary>The store is in-process, so no host is ever lost and ReconnectionEvent never fires.</summary>
    public class RetryLoadBalancingPolicy : ILoadBalancingPolicy
    {
        public ILoadBalancingPolicy LoadBalancingPolicy { get; private set; }
        public IReconnectionPolicy ReconnectionPolicy { get; private set; }
        public event EventHandler<RetryLoadBalancingPolicyEventArgs> ReconnectionEvent;
        public RetryLoadBalancingPolicy(ILoadBalancingPolicy loadBalancingPolicy, IReconnectionPolicy reconnectionPolicy)
        {
            LoadBalancingPolicy = loadBalancingPolicy;
            ReconnectionPolicy = reconnectionPolicy;
        }
    }

    public class Builder
    {
        private readonly List<string> contactPoints = new List<string>();
        public int QueryTimeout { get; private set; }
        public ILoadBalancingPolicy LoadBalancingPolicy { get; private set; }
        public IRetryPolicy RetryPolicy { get; private set; }

        public Builder AddContactPoint(string address) { contactPoints.Add(address); return this; }
        public Builder AddContactPoints(params string[] addresses) { contactPoints.AddRange(addresses); return this; }
        public Builder WithQueryTimeout(int queryAbortTimeout) { QueryTimeout = queryAbortTimeout; return this; }
        public Builder WithLoadBalancingPolicy(ILoadBalancingPolicy policy) { LoadBalancingPolicy = policy; return this; }
        public Builder WithRetryPolicy(IRetryPolicy policy) { RetryPolicy = policy; return this; }

        public Cluster Build()
        {
            // Build passes only the contact points to the Cluster, so the query timeout, load
            // balancing policy and retry policy set on the builder have no effect, unlike the
            // driver, which applies them to its queries.
            if (contactPoints.Count == 0) throw new ArgumentException("Cannot build a cluster without contact points");
            return new Cluster(contactPoints);
        }
    }

    public class Host
    {
        public IPEndPoint Address { get; private set; }
        /// <summary>
        /// The port is always 9042, and any contact point that is not an IP address becomes
        /// loopback, where the driver resolves host names.
        /// </summary>
        internal Host(string address) { IPAddress ip; Address = new IPEndPoint(IPAddress.TryParse(address, out ip) ? ip : IPAddress.Loopback, 9042); }
    }

    public class Cluster : IDisposable
    {
        public Metadata Metadata { get; private set; }

        internal Cluster(IEnumerable<string> contactPoints)
        {
            Metadata = new Metadata(contactPoints.Select(c => new Host(c)).ToList());
        }

        public static Builder Builder() { return new Builder(); }

        public Session Connect() { return new Session(this, null); }

        public Session Connect(string keyspace)
        {
            if (!Store.Exists(keyspace)) throw new InvalidQueryException("Keyspace '" + keyspace + "' does not exist");
            return new Session(this, keyspace);
        }

        /// <summary>
        /// Only the contact points are returned, because this stub finds no other nodes, unlike the
        /// driver, which discovers the cluster's peers.
        /// </summary>
        public ICollection<Host> AllHosts() { return Metadata.AllHosts(); }

        public bool RefreshSchema(string keyspace = null, string table = null) { return Metadata.RefreshSchema(keyspace, table); }

        public void Shutdown(int timeoutMs = System.Threading.Timeout.Infinite) { }

        public void Dispose() { Shutdown(); }
    }

    public class TableColumn
    {
        public string Name { get; internal set; }
    }

    public class TableMetadata
    {
        public string Name { get; internal set; }
        public TableColumn[] TableColumns { get; internal set; }
    }

    public class KeyspaceMetadata
    {
        public string Name { get; internal set; }
        public ICollection<string> GetTablesNames() { lock (Store.Lock) return Store.Keyspace(Name).Keys.ToList(); }
    }

    /// <summary>Schema as the store holds it now; there is nothing to refresh.</summary>
    public class Metadata
    {
        private readonly List<Host> hosts;
        internal Metadata(List<Host> hosts) { this.hosts = hosts; }

        public ICollection<Host> AllHosts() { return hosts; }
        public bool RefreshSchema(string keyspace = null, string table = null) { return true; }
        public ICollection<string> GetKeyspaces() { return Store.Names(); }

        public KeyspaceMetadata GetKeyspace(string keyspace)
        {
            return Store.Exists(keyspace) ? new KeyspaceMetadata { Name = keyspace } : null;
        }

        public TableMetadata GetTable(string keyspace, string tableName)
        {
            lock (Store.Lock)
            {
                TableData t;
                if (!Store.Exists(keyspace) || !Store.Keyspace(keyspace).TryGetValue(tableName, out t)) return null;
                var cols = t.Schema.Columns.Select(c => c.Name).Concat(t.AddedColumns);
                return new TableMetadata { Name = tableName, TableColumns = cols.Select(c => new TableColumn { Name = c }).ToArray() };
            }
        }
    }

    public interface IStatement
    {
        ConsistencyLevel? ConsistencyLevel { get; }
    }

    public abstract class Statement : IStatement
    {
        public ConsistencyLevel? ConsistencyLevel { get; private set; }
        public ConsistencyLevel SerialConsistencyLevel { get; private set; }

        /// <summary>
        /// Consistency levels set here are kept but never passed to Run, so they change nothing in
        /// this stub.
        /// </summary>
        public Statement SetConsistencyLevel(ConsistencyLevel? consistency) { ConsistencyLevel = consistency; return this; }
        public Statement SetSerialConsistencyLevel(ConsistencyLevel serialConsistency) { SerialConsistencyLevel = serialConsistency; return this; }

        internal abstract RowSet Run(string keyspace);
    }

    public class SimpleStatement : Statement
    {
        public string QueryString { get; private set; }
        public object[] QueryValues { get; private set; }

        public SimpleStatement(string query) { QueryString = query; }

        public SimpleStatement Bind(params object[] values) { QueryValues = values; return this; }

        internal override RowSet Run(string keyspace) { return Cql.Execute(keyspace, QueryString, QueryValues); }
    }

    public class PreparedStatement
    {
        public string Cql { get; private set; }
        internal PreparedStatement(string cql) { Cql = cql; }
        public BoundStatement Bind(params object[] values) { return new BoundStatement(this, values); }
    }

    public class BoundStatement : Statement
    {
        public PreparedStatement PreparedStatement { get; private set; }
        public object[] QueryValues { get; private set; }
        public BoundStatement(PreparedStatement statement, object[] values) { PreparedStatement = statement; QueryValues = values; }
        internal override RowSet Run(string keyspace) { return Cassandra.Cql.Execute(keyspace, PreparedStatement.Cql, QueryValues); }
    }

    public class BatchStatement : Statement
    {
        private readonly List<Statement> statements = new List<Statement>();
        public BatchType BatchType { get; private set; }

        public BatchStatement Add(Statement statement) { statements.Add(statement); return this; }
        public BatchStatement SetBatchType(BatchType batchType) { BatchType = batchType; return this; }
        public bool IsEmpty { get { return statements.Count == 0; } }

        internal override RowSet Run(string keyspace)
        {
            // The statements run in order under the store lock, but there is no atomicity, so a
            // statement that throws leaves the earlier ones applied, unlike a logged batch in
            // Cassandra; the batch type makes no difference here.
            lock (Store.Lock)
                foreach (var s in statements) s.Run(keyspace);
            return new RowSet();
        }
    }

    public class Row : IEnumerable<object>
    {
        private readonly string[] names;
        private readonly object[] values;
        internal Row(string[] names, object[] values) { this.names = names; this.values = values; }

        public object this[int index] { get { return values[index]; } }
        public object this[string name] { get { return values[IndexOf(name)]; } }

        int IndexOf(string name)
        {
            int i = Array.IndexOf(names, name);
            if (i < 0) throw new ArgumentException("Column " + name + " not found");
            return i;
        }

        public T GetValue<T>(int index)
        {
            var v = values[index];
            return v == null ? default(T) : (T)Values.To(v, typeof(T));
        }

        public T GetValue<T>(string name) { return GetValue<T>(IndexOf(name)); }

        public IEnumerator<object> GetEnumerator() { return ((IEnumerable<object>)values).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RowSet : IEnumerable<Row>
    {
        private readonly List<Row> rows;
        internal RowSet() : this(new string[0], new List<object[]>()) { }
        internal RowSet(string[] columns, IEnumerable<object[]> values) { rows = values.Select(v => new Row(columns, v)).ToList(); }

        public IEnumerable<Row> GetRows() { return rows; }
        public IEnumerator<Row> GetEnumerator() { return rows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface ISession : IDisposable
    {
        Cluster Cluster { get; }
        string Keyspace { get; }
        bool IsDisposed { get; }
        RowSet Execute(IStatement statement);
        RowSet Execute(string cqlQuery);
        PreparedStatement Prepare(string cqlQuery);
        void ChangeKeyspace(string keyspace);
        void CreateKeyspaceIfNotExists(string keyspace_name, Dictionary<string, string> replication = null, bool durable_writes = true);
        void DeleteKeyspaceIfExists(string keyspace_name);
    }

    public class Session : ISession
    {
        public Cluster Cluster { get; private set; }
        public string Keyspace { get; private set; }
        public bool IsDisposed { get; private set; }

        internal Session(Cluster cluster, string keyspace)
        {
            Cluster = cluster;
            Keyspace = keyspace;
        }

        public RowSet Execute(IStatement statement) { return ((Statement)statement).Run(Keyspace); }

        public RowSet Execute(string cqlQuery) { return Execute(new SimpleStatement(cqlQuery)); }

        /// <summary>
        /// Nothing is checked when a statement is prepared here, so a syntax error only shows when
        /// the bound statement runs, where the driver has the server check the query at Prepare.
        /// </summary>
        public PreparedStatement Prepare(string cqlQuery) { return new PreparedStatement(cqlQuery); }

        public void ChangeKeyspace(string keyspace)
        {
            if (!Store.Exists(keyspace)) throw new InvalidQueryException("Keyspace '" + keyspace + "' does not exist");
            Keyspace = keyspace;
        }

        public void CreateKeyspaceIfNotExists(string keyspace_name, Dictionary<string, string> replication = null, bool durable_writes = true)
        {
            // The replication and durable_writes arguments are ignored, while the driver writes
            // them into the CREATE KEYSPACE statement it sends.
            lock (Store.Lock) Store.Keyspace(keyspace_name, true);
        }

        public void DeleteKeyspaceIfExists(string keyspace_name) { Store.Drop(keyspace_name); }

        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>A version 1 (time-based) UUID; Cassandra orders these by their time stamp.</summary>
    public struct TimeUuid : IEquatable<TimeUuid>
    {
        static readonly DateTimeOffset GregorianStart = new DateTimeOffset(1582, 10, 15, 0, 0, 0, TimeSpan.Zero);
        static readonly Random random = new Random();
        private readonly Guid value;

        private TimeUuid(Guid value) { this.value = value; }

        /// <summary>A new time UUID for the given instant, with a random clock sequence and node.</summary>
        public static TimeUuid NewId(DateTimeOffset date)
        {
            long ts = (date - GregorianStart).Ticks;
            var b = new byte[16];
            lock (random) random.NextBytes(b);
            BitConverter.GetBytes((uint)ts).CopyTo(b, 0);
            BitConverter.GetBytes((ushort)(ts >> 32)).CopyTo(b, 4);
            BitConverter.GetBytes((ushort)(((ts >> 48) & 0x0FFF) | 0x1000)).CopyTo(b, 6);
            b[8] = (byte)((b[8] & 0x3F) | 0x80);
            b[10] |= 0x01;
            return new TimeUuid(new Guid(b));
        }

        public DateTimeOffset GetDate() { return GregorianStart.AddTicks(Ticks(value)); }

        internal static bool IsTimeBased(Guid g) { return (BitConverter.ToUInt16(g.ToByteArray(), 6) >> 12) == 1; }

        internal static long Ticks(Guid g)
        {
            var b = g.ToByteArray();
            return ((long)(BitConverter.ToUInt16(b, 6) & 0x0FFF) << 48) | ((long)BitConverter.ToUInt16(b, 4) << 32) | BitConverter.ToUInt32(b, 0);
        }

        public static implicit operator Guid(TimeUuid id) { return id.value; }
        public static implicit operator TimeUuid(Guid id) { return new TimeUuid(id); }
        public bool Equals(TimeUuid other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is TimeUuid && Equals((TimeUuid)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }
}
