// Stand-in for the CQL engine of the Cassandra server: runs, on the in-memory store, the raw
// statement shapes the callers send (SELECT [DISTINCT] ... [WHERE a op v AND ...] [LIMIT n],
// INSERT ... [IF NOT EXISTS] [USING TTL n], UPDATE ... SET c = v | c = c +/- n ... [IF EXISTS],
// TRUNCATE, ALTER TABLE ... ADD). Values come as literals or as bound '?' markers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cassandra
{
    internal class Cql
    {
        static readonly Regex token = new Regex("\"(?:[^\"]|\"\")*\"|'(?:[^']|'')*'|[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}|[A-Za-z_][A-Za-z0-9_]*|\\d+(?:\\.\\d+)?|<=|>=|!=|[=<>+\\-(),.;*?]");

        List<string> t;
        int i;
        object[] args;
        int argi;
        string keyspace;

        Cql(string text, string keyspace, object[] args)
        {
            var clean = token.Replace(text, "");
            if (clean.Trim().Length > 0) throw new InvalidQueryException("line 1: syntax error near '" + clean.Trim() + "'");
            t = token.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
            this.keyspace = keyspace;
            this.args = args ?? new object[0];
        }

        public static RowSet Execute(string keyspace, string text, object[] args)
        {
            lock (Store.Lock)
                return new Cql(text, keyspace, args).Run();
        }

        string Peek { get { return i < t.Count ? t[i] : ""; } }

        bool Kw(string k)
        {
            if (!string.Equals(Peek, k, StringComparison.OrdinalIgnoreCase)) return false;
            i++;
            return true;
        }

        void Expect(string k)
        {
            if (!Kw(k)) throw new InvalidQueryException("line 1: expected " + k + " near '" + Peek + "'");
        }

        string Ident()
        {
            var s = t[i++];
            return s.StartsWith("\"") ? s.Substring(1, s.Length - 2).Replace("\"\"", "\"") : s;
        }

        TableData TableRef()
        {
            string ks = keyspace, name = Ident();
            if (Kw(".")) { ks = name; name = Ident(); }
            return Store.Table(ks, name, null);
        }

        object Value()
        {
            var s = t[i++];
            if (s == "?") return args[argi++];
            if (s.StartsWith("'")) return s.Substring(1, s.Length - 2).Replace("''", "'");
            if (s == "-") return -Convert.ToDouble(Value(), CultureInfo.InvariantCulture);
            if (s.Length == 36 && s[8] == '-') return Guid.Parse(s);
            if (char.IsDigit(s[0])) return s.Contains(".") ? (object)double.Parse(s, CultureInfo.InvariantCulture) : long.Parse(s);
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return bool.Parse(s);
            if (s.Equals("null", StringComparison.OrdinalIgnoreCase)) return null;
            throw new InvalidQueryException("line 1: unexpected '" + s + "'");
        }

        List<Tuple<ColumnDef, string, object>> Where(TableData tbl)
        {
            var conds = new List<Tuple<ColumnDef, string, object>>();
            // Any column can be filtered here without ALLOW FILTERING, where Cassandra needs that
            // clause or an index to filter a column that is not part of the key.
            if (!Kw("WHERE")) return conds;
            do
            {
                var col = tbl.Schema.Col(Ident());
                if (col == null) throw new InvalidQueryException("Undefined column name");
                var op = t[i++];
                conds.Add(Tuple.Create(col, op, Values.To(Value(), col.Type)));
            } while (Kw("AND"));
            return conds;
        }

        static bool Match(StoredRow r, List<Tuple<ColumnDef, string, object>> conds)
        {
            foreach (var cond in conds)
            {
                int c = Values.Compare(r.Values[cond.Item1.Name], cond.Item3);
                bool ok;
                switch (cond.Item2)
                {
                    case "=": ok = c == 0; break;
                    case "<": ok = c < 0; break;
                    case "<=": ok = c <= 0; break;
                    case ">": ok = c > 0; break;
                    case ">=": ok = c >= 0; break;
                    // Every operator other than =, <, <=, > and >= is read here as not-equal
                    // against a single value, so IN or CONTAINS also behave that way, while
                    // Cassandra gives IN a list.
                    default: ok = c != 0; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        static RowSet Applied(bool applied)
        {
            return new RowSet(new[] { "[applied]" }, new[] { new object[] { applied } });
        }

        RowSet Run()
        {
            // Only the first keyword chooses the statement, and tokens left after it has been read
            // are ignored, where Cassandra gives a syntax error; ALTER TABLE t ADD c, for example,
            // takes any column type or none.
            if (Kw("SELECT")) return Select();
            if (Kw("INSERT")) return Insert();
            if (Kw("UPDATE")) return Update();
            if (Kw("TRUNCATE"))
            {
                Kw("TABLE");
                TableRef().Rows.Clear();
                return new RowSet();
            }
            if (Kw("ALTER"))
            {
                Expect("TABLE");
                var tbl = TableRef();
                Expect("ADD");
                var col = Ident();
                if (tbl.Schema.Col(col) == null && !tbl.AddedColumns.Contains(col)) tbl.AddedColumns.Add(col);
                return new RowSet();
            }
            throw new InvalidQueryException("line 1: no viable alternative at input '" + Peek + "'");
        }

        RowSet Select()
        {
            // DISTINCT works here on any chosen columns, where Cassandra allows it only on
            // partition key columns.
            bool distinct = Kw("DISTINCT");
            var cols = new List<string>();
            if (!Kw("*"))
                do cols.Add(Ident()); while (Kw(","));
            Expect("FROM");
            var tbl = TableRef();
            if (cols.Count == 0) cols = tbl.Schema.Columns.Select(c => c.Name).ToList();
            cols = cols.Select(c => tbl.Schema.Col(c) != null ? tbl.Schema.Col(c).Name : c).ToList();
            var conds = Where(tbl);
            int limit = Kw("LIMIT") ? Convert.ToInt32(Value()) : int.MaxValue;
            IEnumerable<object[]> rows = tbl.Live().Where(r => Match(r, conds))
                .Select(r => cols.Select(c => { object v; r.Values.TryGetValue(c, out v); return v; }).ToArray());
            if (distinct) rows = rows.GroupBy(r => string.Join("\u0001", r.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))).Select(g => g.First());
            return new RowSet(cols.ToArray(), rows.Take(limit).ToList());
        }

        RowSet Insert()
        {
            Expect("INTO");
            var tbl = TableRef();
            var cols = new List<string>();
            Expect("(");
            do cols.Add(Ident()); while (Kw(","));
            Expect(")");
            Expect("VALUES");
            Expect("(");
            var vals = new Dictionary<string, object>();
            int n = 0;
            do vals[cols[n++]] = Value(); while (Kw(","));
            Expect(")");
            bool ifNotExists = Kw("IF") && Kw("NOT") && Kw("EXISTS");
            int ttl = Kw("USING") && Kw("TTL") ? Convert.ToInt32(Value()) : 0;
            // This stub returns only the [applied] false column, while Cassandra also sends the
            // existing row's columns with it.
            if (ifNotExists && tbl.Find(vals) != null) return Applied(false);
            tbl.Upsert(vals, ttl);
            return ifNotExists ? Applied(true) : new RowSet();
        }

        RowSet Update()
        {
            var tbl = TableRef();
            Expect("SET");
            var sets = new List<Tuple<string, string, object>>();
            do
            {
                var col = Ident();
                Expect("=");
                if (!(Peek == "?" || Peek.StartsWith("'")) && tbl.Schema.Col(Peek) != null && (t[i + 1] == "+" || t[i + 1] == "-"))
                {
                    i++;
                    var sign = t[i++];
                    sets.Add(Tuple.Create(col, sign, Value()));
                }
                else sets.Add(Tuple.Create(col, "=", Value()));
            } while (Kw(","));
            var conds = Where(tbl);
            bool ifExists = Kw("IF") && Kw("EXISTS");
            // the WHERE of an UPDATE names the whole primary key; a missing row is made under it
            var vals = conds.ToDictionary(c => c.Item1.Name, c => c.Item3);
            var row = tbl.Find(vals);
            if (ifExists && row == null) return Applied(false);
            foreach (var s in sets)
            {
                var c = tbl.Schema.Col(s.Item1);
                if (s.Item2 == "=") vals[c.Name] = s.Item3;
                else
                {
                    long old = row == null || row.Values[c.Name] == null ? 0 : Convert.ToInt64(row.Values[c.Name]);
                    long d = Convert.ToInt64(s.Item3);
                    vals[c.Name] = s.Item2 == "+" ? old + d : old - d;
                }
            }
            var expires = row != null ? row.Expires : null;
            tbl.Upsert(vals);
            tbl.Find(vals).Expires = expires;
            return ifExists ? Applied(true) : new RowSet();
        }
    }
}
