// Stand-in for the Cassandra server the DataStax C# driver talks to: one in-memory store per
// process, shared by every Cluster. Keyspaces hold tables whose primary key comes from the
// [PartitionKey]/[ClusteringKey] attributes of the mapped class; writing an existing key replaces
// the row, rows may carry a TTL, counters add up, and rows are kept in clustering order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cassandra.Data.Linq;

namespace Cassandra
{
    internal class ColumnDef
    {
        public string Name;
        public Type Type;
        public MemberInfo Member;
        public bool Counter;
    }

    /// <summary>Columns and primary key of a table, read off the mapped class by reflection.</summary>
    internal class TableSchema
    {
        public Type EntityType;
        public List<ColumnDef> Columns = new List<ColumnDef>();
        public List<ColumnDef> PartitionKeys = new List<ColumnDef>();
        public List<ColumnDef> ClusteringKeys = new List<ColumnDef>();
        public List<bool> ClusteringDesc = new List<bool>();

        public ColumnDef Col(string name)
        {
            return Columns.FirstOrDefault(c => c.Name == name) ?? Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        static readonly Dictionary<Type, TableSchema> known = new Dictionary<Type, TableSchema>();

        public static TableSchema For(Type type)
        {
            TableSchema s;
            lock (known)
                if (!known.TryGetValue(type, out s)) known[type] = s = Read(type);
            return s;
        }

        static TableSchema Read(Type type)
        {
            var s = new TableSchema { EntityType = type };
            var pks = new List<Tuple<int, ColumnDef>>();
            var cks = new List<Tuple<int, ColumnDef, bool>>();
            foreach (var m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                var f = m as FieldInfo;
                var p = m as PropertyInfo;
                if (f == null && (p == null || !p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0)) continue;
                var col = new ColumnDef { Name = m.Name, Member = m, Type = f != null ? f.FieldType : p.PropertyType, Counter = m.IsDefined(typeof(CounterAttribute), true) };
                var pk = (PartitionKeyAttribute)m.GetCustomAttributes(typeof(PartitionKeyAttribute), true).FirstOrDefault();
                var ck = (ClusteringKeyAttribute)m.GetCustomAttributes(typeof(ClusteringKeyAttribute), true).FirstOrDefault();
                if (ck != null && ck.Name != null) col.Name = ck.Name;
                if (pk != null) pks.Add(Tuple.Create(pk.Index, col));
                if (ck != null) cks.Add(Tuple.Create(ck.Index, col, string.Equals(ck.ClusteringOrder, "DESC", StringComparison.OrdinalIgnoreCase)));
                s.Columns.Add(col);
            }
            s.PartitionKeys = pks.OrderBy(t => t.Item1).Select(t => t.Item2).ToList();
            s.ClusteringKeys = cks.OrderBy(t => t.Item1).Select(t => t.Item2).ToList();
            s.ClusteringDesc = cks.OrderBy(t => t.Item1).Select(t => t.Item3).ToList();
            return s;
        }

        public static string TableName(Type type)
        {
            var t = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
            return t != null && t.Name != null ? t.Name : type.Name;
        }

        /// <summary>Finds the mapped class of a table named only in CQL text, among the loaded assemblies.</summary>
        public static Type FindType(string table)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (t.IsClass && TableName(t) == table && t.GetMembers().Any(m => m.IsDefined(typeof(PartitionKeyAttribute), true)))
                        return t;
            }
            return null;
        }
    }

    internal class StoredRow
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public DateTime? Expires;
    }

    internal class TableData
    {
        public string Name;
        public TableSchema Schema;
        public List<string> AddedColumns = new List<string>();
        public Dictionary<string, StoredRow> Rows = new Dictionary<string, StoredRow>();

        public string Key(IDictionary<string, object> values)
        {
            // A null key column is keyed under a placeholder here, while Cassandra refuses a write
            // whose primary key has a null column.
            return string.Join("\u0001", Schema.PartitionKeys.Concat(Schema.ClusteringKeys).Select(c =>
            {
                object v;
                values.TryGetValue(c.Name, out v);
                if (v is DateTimeOffset) return ((DateTimeOffset)v).UtcTicks.ToString();
                return v == null ? "\u0000" : Convert.ToString(v, CultureInfo.InvariantCulture);
            }));
        }

        /// <summary>Live rows, expired ones dropped, in partition then clustering order.</summary>
        public List<StoredRow> Live()
        {
            foreach (var k in Rows.Where(r => r.Value.Expires.HasValue && r.Value.Expires <= DateTime.UtcNow).Select(r => r.Key).ToList())
                Rows.Remove(k);
            var list = Rows.Values.ToList();
            // Partitions are sorted by their key values here. Cassandra orders partitions by the
            // token of the partition key, so a scan across partitions comes back in a different
            // order there.
            list.Sort((a, b) =>
            {
                foreach (var c in Schema.PartitionKeys)
                {
                    int r = Values.Compare(a.Values[c.Name], b.Values[c.Name]);
                    if (r != 0) return r;
                }
                for (int i = 0; i < Schema.ClusteringKeys.Count; i++)
                {
                    int r = Values.Compare(a.Values[Schema.ClusteringKeys[i].Name], b.Values[Schema.ClusteringKeys[i].Name]);
                    if (r != 0) return Schema.ClusteringDesc[i] ? -r : r;
                }
                return 0;
            });
            return list;
        }

        public Dictionary<string, object> Conv(IDictionary<string, object> values)
        {
            var d = new Dictionary<string, object>();
            foreach (var kv in values)
            {
                var c = Schema.Col(kv.Key);
                d[c != null ? c.Name : kv.Key] = c != null ? Values.To(kv.Value, c.Type) : kv.Value;
            }
            return d;
        }

        public StoredRow Find(IDictionary<string, object> keyValues)
        {
            StoredRow row;
            var key = Key(Conv(keyValues));
            if (!Rows.TryGetValue(key, out row)) return null;
            if (row.Expires.HasValue && row.Expires <= DateTime.UtcNow) { Rows.Remove(key); return null; }
            return row;
        }

        /// <summary>Writes the given columns; an existing row with the same key is replaced column by column.</summary>
        public void Upsert(IDictionary<string, object> values, int ttl = 0)
        {
            values = Conv(values);
            var row = Find(values);
            if (row == null)
            {
                row = new StoredRow();
                foreach (var c in Schema.Columns)
                    row.Values[c.Name] = c.Counter ? (object)0L : null;
                Rows[Key(values)] = row;
            }
            foreach (var kv in values)
                row.Values[kv.Key] = kv.Value;
            // The TTL is kept per row, so a write without one clears the expiry of the whole row.
            // Cassandra keeps TTLs per cell, so there the columns not written would still expire.
            row.Expires = ttl > 0 ? DateTime.UtcNow.AddSeconds(ttl) : (DateTime?)null;
        }

        public void Delete(StoredRow row)
        {
            Rows.Remove(Key(row.Values));
        }

        /// <summary>The row as an object of the given mapped class (two classes may map one table).</summary>
        public object Materialize(StoredRow row, Type type)
        {
            var e = Activator.CreateInstance(type, true);
            foreach (var c in TableSchema.For(type).Columns)
            {
                object v;
                if (!row.Values.TryGetValue(c.Name, out v) || v == null) continue;
                v = Values.To(v, c.Type);
                if (c.Member is FieldInfo) ((FieldInfo)c.Member).SetValue(e, v);
                else ((PropertyInfo)c.Member).SetValue(e, v, null);
            }
            return e;
        }

        public Dictionary<string, object> Extract(object entity)
        {
            return TableSchema.For(entity.GetType()).Columns.ToDictionary(c => c.Name, c => c.Member is FieldInfo ? ((FieldInfo)c.Member).GetValue(entity) : ((PropertyInfo)c.Member).GetValue(entity, null));
        }
    }

    /// <summary>The process-wide store: keyspace name to table name to rows.</summary>
    internal static class Store
    {
        public static readonly object Lock = new object();
        static readonly Dictionary<string, Dictionary<string, TableData>> keyspaces = new Dictionary<string, Dictionary<string, TableData>>();

        /// <summary>The keyspace's tables; a missing keyspace is refused unless it is to be made.</summary>
        public static Dictionary<string, TableData> Keyspace(string ks, bool create = false)
        {
            if (string.IsNullOrEmpty(ks)) throw new InvalidQueryException("No keyspace has been specified.");
            Dictionary<string, TableData> k;
            if (keyspaces.TryGetValue(ks, out k)) return k;
            if (!create) throw new InvalidQueryException("Keyspace '" + ks + "' does not exist");
            return keyspaces[ks] = new Dictionary<string, TableData>();
        }

        public static bool Exists(string ks) { lock (Lock) return ks != null && keyspaces.ContainsKey(ks); }

        public static void Drop(string ks) { lock (Lock) keyspaces.Remove(ks); }

        public static List<string> Names() { lock (Lock) return keyspaces.Keys.ToList(); }

        /// <summary>The table, made on first use from its mapped class (looked up by name when not given).</summary>
        public static TableData Table(string ks, string name, Type entityType)
        {
            lock (Lock)
            {
                var k = Keyspace(ks);
                TableData t;
                if (k.TryGetValue(name, out t)) return t;
                // Here a table exists as soon as a loaded class maps to its name, with no CREATE
                // TABLE. The unconfigured-table error comes only when no such class is found.
                entityType = entityType ?? TableSchema.FindType(name);
                if (entityType == null) throw new InvalidQueryException("unconfigured table " + name);
                return k[name] = new TableData { Name = name, Schema = TableSchema.For(entityType) };
            }
        }
    }

    /// <summary>Value conversion and the ordering Cassandra gives its types (time UUIDs by time).</summary>
    internal static class Values
    {
        public static object To(object v, Type t)
        {
            if (v == null) return null;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(v)) return v;
            if (v is TimeUuid) v = (Guid)(TimeUuid)v;
            if (t == typeof(Guid)) return v is Guid ? v : Guid.Parse(v.ToString());
            if (t == typeof(TimeUuid)) return (TimeUuid)(v is Guid ? (Guid)v : Guid.Parse(v.ToString()));
            if (t == typeof(DateTimeOffset))
            {
                if (v is DateTime) return new DateTimeOffset((DateTime)v);
                return DateTimeOffset.Parse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            }
            if (t == typeof(DateTime))
            {
                if (v is DateTimeOffset) return ((DateTimeOffset)v).UtcDateTime;
                return DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
            if (t.IsEnum) return Enum.ToObject(t, v);
            if (t == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is TimeUuid) a = (Guid)(TimeUuid)a;
            if (b is TimeUuid) b = (Guid)(TimeUuid)b;
            if (a is Guid && b is Guid)
            {
                Guid ga = (Guid)a, gb = (Guid)b;
                if (TimeUuid.IsTimeBased(ga) && TimeUuid.IsTimeBased(gb))
                {
                    int r = TimeUuid.Ticks(ga).CompareTo(TimeUuid.Ticks(gb));
                    if (r != 0) return r;
                }
                return string.CompareOrdinal(ga.ToString(), gb.ToString());
            }
            if (a.GetType() != b.GetType()) b = To(b, a.GetType());
            return ((IComparable)a).CompareTo(b);
        }
    }
}
