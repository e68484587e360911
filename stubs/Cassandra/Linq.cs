// Stand-in for the DataStax C# driver's LINQ layer (Cassandra.Data.Linq): the mapping attributes,
// Table<T>, CqlQuery<T> (Where, Select, Take, OrderBy[Descending], Count, First[OrDefault],
// Delete, DeleteIf, Update from an anonymous projection), insert/update/delete commands with
// IfExists/IfNotExists answering [applied], and batches. Query expressions are compiled and run
// on the rows of the in-memory store (Store.cs) instead of being translated to CQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Cassandra.Data.Linq
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public TableAttribute() { }
        public TableAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PartitionKeyAttribute : Attribute
    {
        public PartitionKeyAttribute() { }
        public PartitionKeyAttribute(int index) { Index = index; }
        public int Index { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ClusteringKeyAttribute : Attribute
    {
        public ClusteringKeyAttribute() { }
        public ClusteringKeyAttribute(int index) { Index = index; }
        public ClusteringKeyAttribute(int index, string order) { Index = index; ClusteringOrder = order; }
        public int Index { get; set; }
        public string Name { get; set; }
        public string ClusteringOrder { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SecondaryIndexAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CounterAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AllowFilteringAttribute : Attribute { }

    /// <summary>What a query selects: filters on the stored entity, order, limit and projection.</summary>
    internal class QueryState
    {
        public string Keyspace, Name;
        public Type EntityType;
        public List<Func<object, bool>> Filters = new List<Func<object, bool>>();
        public Func<object, object> Projection = e => e;
        public Func<object, object> OrderKey;
        public bool Descending;
        public int? Limit;

        public TableData Data { get { return Store.Table(Keyspace, Name, EntityType); } }

        public QueryState Clone()
        {
            var q = (QueryState)MemberwiseClone();
            q.Filters = new List<Func<object, bool>>(Filters);
            return q;
        }

        /// <summary>Stored rows passing the filters, with their entities, in table order.</summary>
        public List<KeyValuePair<StoredRow, object>> Match()
        {
            lock (Store.Lock)
                return Data.Live().Select(r => new KeyValuePair<StoredRow, object>(r, Data.Materialize(r, EntityType)))
                    .Where(p => Filters.All(f => f(p.Value))).ToList();
        }

        public List<object> Results()
        {
            IEnumerable<object> res = Match().Select(p => p.Value);
            if (OrderKey != null)
                res = Descending ? res.OrderByDescending(OrderKey, Comparer<object>.Create(Values.Compare)) : res.OrderBy(OrderKey, Comparer<object>.Create(Values.Compare));
            res = res.Select(Projection);
            return (Limit.HasValue ? res.Take(Limit.Value) : res).ToList();
        }
    }

    public abstract class CqlQueryBase<T> : IEnumerable<T>
    {
        internal QueryState State;
        internal CqlQueryBase(QueryState state) { State = state; }

        public IEnumerable<T> Execute() { return State.Results().Cast<T>().ToList(); }

        public IEnumerator<T> GetEnumerator() { return Execute().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class CqlQuery<T> : CqlQueryBase<T>
    {
        internal CqlQuery(QueryState state) : base(state) { }

        QueryState With(Action<QueryState> change)
        {
            var q = State.Clone();
            change(q);
            return q;
        }

        Func<object, TR> On<TR>(Expression<Func<T, TR>> expr)
        {
            var f = expr.Compile();
            var proj = State.Projection;
            return e => f((T)proj(e));
        }

        /// <summary>
        /// Any predicate is compiled and run on the loaded rows here, so filters on non-key columns
        /// work even where Cassandra would refuse them without ALLOW FILTERING.
        /// </summary>
        public CqlQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var f = On(predicate);
            return new CqlQuery<T>(With(q => q.Filters.Add(e => f(e))));
        }

        public CqlQuery<TR> Select<TR>(Expression<Func<T, TR>> selector)
        {
            var f = On(selector);
            return new CqlQuery<TR>(With(q => q.Projection = e => f(e)));
        }

        public CqlQuery<T> Take(int count) { return new CqlQuery<T>(With(q => q.Limit = count)); }

        /// <summary>
        /// The key may be any column and is sorted in memory, while Cassandra orders only by
        /// clustering columns within one partition.
        /// </summary>
        public CqlQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> key)
        {
            var f = On(key);
            return new CqlQuery<T>(With(q => { q.OrderKey = e => f(e); q.Descending = false; }));
        }

        public CqlQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> key)
        {
            var f = On(key);
            return new CqlQuery<T>(With(q => { q.OrderKey = e => f(e); q.Descending = true; }));
        }

        /// <summary>
        /// These three return the query unchanged. ALLOW FILTERING and the consistency levels,
        /// which the driver puts on the statement it sends, have no effect here.
        /// </summary>
        public CqlQuery<T> AllowFiltering() { return this; }
        public CqlQuery<T> SetConsistencyLevel(ConsistencyLevel? consistencyLevel) { return this; }
        public CqlQuery<T> SetSerialConsistencyLevel(ConsistencyLevel consistencyLevel) { return this; }

        public CqlScalar<long> Count() { var q = State; return new CqlScalar<long>(() => q.Results().Count); }

        public CqlQuerySingleElement<T> FirstOrDefault() { var q = State; return new CqlQuerySingleElement<T>(() => q.Results().Cast<T>().FirstOrDefault()); }

        public CqlQuerySingleElement<T> First() { var q = State; return new CqlQuerySingleElement<T>(() => q.Results().Cast<T>().First()); }

        public CqlDelete Delete()
        {
            var q = State;
            return new CqlDelete(() =>
            {
                var rows = q.Match();
                foreach (var p in rows) q.Data.Delete(p.Key);
                return rows.Count > 0;
            });
        }

        /// <summary>Deletes the selected rows only if each of them meets the condition.</summary>
        public CqlDelete DeleteIf(Expression<Func<T, bool>> condition)
        {
            var q = State;
            var f = On(condition);
            return new CqlDelete(() =>
            {
                var rows = q.Match();
                if (rows.Count == 0 || !rows.All(p => f(p.Value))) return false;
                foreach (var p in rows) q.Data.Delete(p.Key);
                return true;
            }, true);
        }

        /// <summary>Sets, on each selected row, the columns named by the projection to its values.</summary>
        public CqlUpdate Update()
        {
            var q = State;
            return new CqlUpdate(() =>
            {
                var rows = q.Match();
                foreach (var p in rows)
                {
                    var set = q.Projection(p.Value);
                    var vals = set.GetType().GetProperties().ToDictionary(pr => pr.Name, pr => pr.GetValue(set, null));
                    foreach (var k in q.Data.Schema.PartitionKeys.Concat(q.Data.Schema.ClusteringKeys)) vals[k.Name] = p.Key.Values[k.Name];
                    q.Data.Upsert(vals);
                }
                return rows.Count > 0;
            });
        }
    }

    public class Table<T> : CqlQuery<T>
    {
        internal Table(string keyspace, string name) : base(new QueryState { Keyspace = keyspace, Name = name, EntityType = typeof(T) }) { }

        public string Name { get { return State.Name; } }

        /// <summary>
        /// The driver sends CREATE TABLE IF NOT EXISTS. Here, reading Data only builds the
        /// in-memory table from T's attributes, and it throws InvalidQueryException when the
        /// keyspace is missing.
        /// </summary>
        public void CreateIfNotExists() { var d = State.Data; }

        public string GetQuotedTableName() { return (State.Keyspace != null ? "\"" + State.Keyspace + "\"." : "") + "\"" + State.Name + "\""; }

        /// <summary>The entity's values are taken now; an insert of an existing key replaces that row.</summary>
        public CqlInsert<T> Insert(T entity)
        {
            var q = State;
            var vals = q.Data.Extract(entity);
            return new CqlInsert<T>(q, vals);
        }
    }

    public class CqlScalar<T>
    {
        private readonly Func<T> run;
        internal CqlScalar(Func<T> run) { this.run = run; }
        public CqlScalar<T> SetConsistencyLevel(ConsistencyLevel? consistencyLevel) { return this; }
        public T Execute() { return run(); }
    }

    public class CqlQuerySingleElement<T>
    {
        private readonly Func<T> run;
        internal CqlQuerySingleElement(Func<T> run) { this.run = run; }
        public CqlQuerySingleElement<T> SetConsistencyLevel(ConsistencyLevel? consistencyLevel) { return this; }
        public T Execute() { return run(); }
    }

    /// <summary>A write built by the LINQ layer; conditional ones answer a row with [applied].</summary>
    public class CqlCommand : Statement
    {
        private readonly Func<bool> run;
        internal bool Conditional;
        internal CqlCommand(Func<bool> run, bool conditional = false) { this.run = run; Conditional = conditional; }

        public new CqlCommand SetConsistencyLevel(ConsistencyLevel? consistencyLevel) { base.SetConsistencyLevel(consistencyLevel); return this; }
        public new CqlCommand SetSerialConsistencyLevel(ConsistencyLevel consistencyLevel) { base.SetSerialConsistencyLevel(consistencyLevel); return this; }

        public RowSet Execute() { return Run(null); }

        internal override RowSet Run(string keyspace)
        {
            bool applied;
            lock (Store.Lock) applied = run();
            // When a condition fails, Cassandra returns the existing row's columns beside
            // [applied] false. This row set holds only the [applied] column.
            return Conditional ? new RowSet(new[] { "[applied]" }, new[] { new object[] { applied } }) : new RowSet();
        }
    }

    public class CqlInsert<T> : CqlCommand
    {
        internal CqlInsert(QueryState q, Dictionary<string, object> vals, bool ifNotExists = false)
            : base(() =>
            {
                if (ifNotExists && q.Data.Find(vals) != null) return false;
                q.Data.Upsert(vals);
                return true;
            }, ifNotExists)
        {
            State = q;
            Vals = vals;
        }

        internal QueryState State;
        internal Dictionary<string, object> Vals;

        public CqlInsert<T> IfNotExists() { return new CqlInsert<T>(State, Vals, true); }
    }

    public class CqlUpdate : CqlCommand
    {
        internal CqlUpdate(Func<bool> run) : base(run) { }
    }

    public class CqlDelete : CqlCommand
    {
        private readonly Func<bool> action;
        internal CqlDelete(Func<bool> run, bool conditional = false) : base(run, conditional) { action = run; }

        /// <summary>Answers [applied] false when no selected row exists.</summary>
        public CqlDelete IfExists() { return new CqlDelete(action, true); }
    }

    /// <summary>Commands appended run together, under the store lock, when executed.</summary>
    public class Batch
    {
        private readonly List<CqlCommand> commands = new List<CqlCommand>();

        public void Append(CqlCommand cqlCommand) { commands.Add(cqlCommand); }
        public void Append(IEnumerable<CqlCommand> cqlCommands) { commands.AddRange(cqlCommands); }
        public bool IsEmpty { get { return commands.Count == 0; } }

        /// <summary>
        /// Consistency levels and the timestamp are ignored, unlike the driver, which sets them on
        /// the BATCH statement.
        /// </summary>
        public Batch SetConsistencyLevel(ConsistencyLevel? consistencyLevel) { return this; }
        public Batch SetSerialConsistencyLevel(ConsistencyLevel consistencyLevel) { return this; }
        public Batch SetTimestamp(DateTimeOffset timestamp) { return this; }

        /// <summary>
        /// The commands run one after another rather than as one BATCH statement, so one that
        /// throws leaves the writes before it in place.
        /// </summary>
        public void Execute()
        {
            lock (Store.Lock)
                foreach (var c in commands) c.Execute();
        }
    }

    public static class SessionExtensions
    {
        /// <summary>The table named after the class (or its [Table] name) in the given or the session's keyspace.</summary>
        public static Table<T> GetTable<T>(this ISession session, string tableName = null, string keyspace = null)
        {
            return new Table<T>(keyspace ?? session.Keyspace, tableName ?? TableSchema.TableName(typeof(T)));
        }

        public static Batch CreateBatch(this ISession session) { return new Batch(); }
    }
}
