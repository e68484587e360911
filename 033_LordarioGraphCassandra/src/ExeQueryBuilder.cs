/*
 * Evaluates a parsed rule-style query against instance, relation and value tables held in
 * Cassandra, and returns the matching variable bindings as rows. Visiting a paragraph first sorts
 * each atom: atoms with only named instances or values become deferred existence tests, atoms with
 * one variable become restriction nodes on that variable, and atoms linking two variables become
 * triplets. The item-list visit then runs the tests, orients the triplets into an evaluation graph
 * and walks it. Along the way it fetches candidate values per variable, plus the value pairs
 * linking variables, into shared dictionaries that are pruned as constraints tighten. GetRows,
 * called after Generate, joins those pair sets and lone value sets into rows, converts data-valued
 * columns, and keeps rows that touch an interesting instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using Graph.Core.Data.Tables;
using Lordario.CNL.DL;
using Lordario.Graph.CassandraUtils;

namespace Lordario.Graph.Cassandra
{
	/// <summary>
	/// Visitor whose fields are filled during Generate and read back by GetRows; nothing here
	/// clears them, so one instance serves one query.
	/// </summary>
	public class ExeQueryBuilder : GenericVisitor
	{
		HashSet<string> allVarNames = new HashSet<string>();
		/// <summary>
		/// Restriction nodes per variable; a variable's candidate values are the intersection of
		/// what each of its nodes returns. Only variables listed here are given a star in
		/// grabGalaxy or a singleton entry.
		/// </summary>
		SortedDictionary<string, HashSet<INode>> nodes = new SortedDictionary<string, HashSet<INode>>();
		/// <summary>
		/// One relation object per role id, shared by every triplet using that id; grabStar looks
		/// it up by the id stored in eval_graph.
		/// </summary>
		Dictionary<string, IRelation> relations = new Dictionary<string, IRelation>();
		/// <summary>
		/// Variable-role-variable atoms as (subject, role id, object), oriented into eval_graph
		/// only after all atoms have been visited.
		/// </summary>
		HashSet<Tuple<string, string, string>> triplets = new HashSet<Tuple<string, string, string>>();
		/// <summary>
		/// Existence checks for atoms naming only instances or values; they run before any variable
		/// is evaluated.
		/// </summary>
		List<Func<bool>> tests = new List<Func<bool>>();
		// результат
		public HashSet<string> InterestingInstances;
		/// <summary>
		/// Variables the SwrlVarList visit saw as data variables; GetRows rebuilds typed objects
		/// for these columns instead of matching them against InterestingInstances.
		/// </summary>
		HashSet<string> val_cols = new HashSet<string>();
		// галактика текущая
		SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>> galaxy =
			new SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>>();
		// звезды, планеты и астероиды
		SortedDictionary<string, HashSet<string>> singlethons = new SortedDictionary<string, HashSet<string>>();
		// граф отношений переменных
		SortedDictionary<string, SortedDictionary<string, HashSet<Tuple<bool, string>>>> eval_graph =
			new SortedDictionary<string, SortedDictionary<string, HashSet<Tuple<bool, string>>>>();
		// результирующая таблица
		List<List<string>> result = new List<List<string>>();
		List<string> col_names = new List<string>();
		// конфигурация
		CassandraLinkedDataProvider cldp;
		/// <summary>
		/// Selected variable names in output order, set by the SwrlVarList visit; GetRows emits one
		/// value per entry, looked up by name.
		/// </summary>
		public string[] Columns;
		/// <summary>
		/// Set when a star or singleton evaluation finds no consistent values; GetRows then yields
		/// nothing.
		/// </summary>
		bool failture;

		#region by-block filling
		/// <summary>
		/// A restriction on one variable's values. A null cur_var_vals means there are no prior
		/// candidates; otherwise results are limited to that set inside the query itself.
		/// </summary>
		interface INode
		{
			IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals);
		}

		/// <summary>
		/// A role between two variables. Both methods take values of the variable already evaluated
		/// and return pairs whose first item is that value and whose second is the linked value, so
		/// galaxy pairs put the source variable first.
		/// </summary>
		interface IRelation
		{
			IEnumerable<Tuple<string, string>> GetLeftRestrictedInstances(
				CassandraLinkedDataProvider cldp, IEnumerable<string> instances);

			IEnumerable<Tuple<string, string>> GetRightRestrictedInstances(
				CassandraLinkedDataProvider cldp, IEnumerable<string> instances);
		}

		void NotImplemented()
		{
			Debugger.Break();
		}


		#region restriction
		/// <summary>
		/// Restricts a variable to instances of concept cid, read from the InstancesOf table.
		/// </summary>
		class InstanceOfConcept : INode
		{

			public InstanceOfConcept(string cid)
			{ this.cid = cid; }

			string cid;

			public IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals)
			{
				if (cur_var_vals == null) {
					return (from x in cldp.InstancesOf
						   where x.concept == cid
						   select x.instance).Execute();
				}
				return (from x in cldp.InstancesOf
					   where x.concept == cid && cur_var_vals.Contains(x.instance)
					   select x.instance).Execute();
			}

			public override bool Equals(object obj)
			{
				return
					obj is InstanceOfConcept
						&& (obj as InstanceOfConcept).cid == cid;
			}
		}

		/// <summary>
		/// Restricts a variable to the destinations reached from the named instance left through
		/// role rid, queried on Related by source.
		/// </summary>
		class LeftRestrictedRelation : INode
		{
			public LeftRestrictedRelation(string rid, string left)
			{ this.rid = rid; this.left = left; }

			string rid;
			string left;

			public IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals)
			{
				if (cur_var_vals == null) {
					return (from x in cldp.Related
						   where x.source == left && x.role == rid
						   select x.destination).Execute();
				}
				return (from x in cldp.Related
					   where x.source == left && x.role == rid && cur_var_vals.Contains(x.destination)
					   select x.destination).Execute();
			}

			public override bool Equals(object obj)
			{
				return
					obj is LeftRestrictedRelation
						&& (obj as LeftRestrictedRelation).rid == rid
						&& (obj as LeftRestrictedRelation).left == left;
			}
		}

		/// <summary>
		/// Restricts a variable to the sources that point at the named instance right through role
		/// rid, queried on InvRelated by destination.
		/// </summary>
		class RightRestrictedRelation : INode
		{
			public RightRestrictedRelation(string rid, string right)
			{ this.rid = rid; this.right = right; }

			string rid;
			string right;

			public IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals)
			{
				if (cur_var_vals == null) {
					return (from x in cldp.InvRelated
						   where x.destination == right && x.role == rid
						   select x.source).Execute();
				}
				return (from x in cldp.InvRelated
					   where x.destination == right && x.role == rid && cur_var_vals.Contains(x.source)
					   select x.source).Execute();
			}

			public override bool Equals(object obj)
			{
				return
					obj is RightRestrictedRelation
						&& (obj as RightRestrictedRelation).rid == rid
						&& (obj as RightRestrictedRelation).right == right;
			}
		}

		/// <summary>
		/// Restricts a variable to the typed values that instance left holds under data role rid,
		/// queried on Values.
		/// </summary>
		class LeftRestrictedAttribute : INode
		{
			public LeftRestrictedAttribute(string rid, string left)
			{ this.rid = rid; this.left = left; }

			string rid;
			string left;

			public IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals)
			{
				if (cur_var_vals == null) {
					return (from x in cldp.Values
						   where x.source == left && x.datarole == rid
						   select x.typedvalue).Execute();
				}
				return (from x in cldp.Values
					   where x.source == left && x.datarole == rid && cur_var_vals.Contains(x.typedvalue)
					   select x.typedvalue).Execute();
			}

			public override bool Equals(object obj)
			{
				return
					obj is LeftRestrictedAttribute
						&& (obj as LeftRestrictedAttribute).rid == rid
						&& (obj as LeftRestrictedAttribute).left == left;
			}
		}

		/// <summary>
		/// Restricts a variable to instances whose data role rid holds the combined typed value
		/// right, queried on InvValues.
		/// </summary>
		class RightRestrictedAttribute : INode
		{
			public RightRestrictedAttribute(string rid, string right)
			{ this.rid = rid; this.right = right; }

			string rid;
			string right;

			public IEnumerable<string> GetInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> cur_var_vals)
			{
				if (cur_var_vals == null) {
					return (from x in cldp.InvValues
						   where x.typedvalue == right && x.datarole == rid
						   select x.source).Execute();
				}
				return (from x in cldp.InvValues
					   where x.typedvalue == right && x.datarole == rid && cur_var_vals.Contains(x.source)
					   select x.source).Execute();
			}

			public override bool Equals(object obj)
			{
				return
					obj is RightRestrictedAttribute
						&& (obj as RightRestrictedAttribute).rid == rid
						&& (obj as RightRestrictedAttribute).right == right;
			}
		}
		#endregion
		#region relation
		class RelatedInstance : IRelation
		{
			public RelatedInstance(string rid) { this.rid = rid; }
			string rid;

			public IEnumerable<Tuple<string, string>> GetLeftRestrictedInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> instances)
			{
				// Pairs come out as (source, destination), so the given instance is first.
				return (from x in cldp.Related
					   where instances.Contains(x.source) && x.role == rid
					   select x).Execute()
					   .Select(x => Tuple.Create(x.source, x.destination));
			}

			public IEnumerable<Tuple<string, string>> GetRightRestrictedInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> instances)
			{
				// Pairs are flipped to (destination, source) so the given instance is still first.
				return (from x in cldp.InvRelated
					   where instances.Contains(x.destination) && x.role == rid
					   select x).Execute()
					   .Select(x => Tuple.Create(x.destination, x.source));
			}
		}

		class AttributedInstance : IRelation
		{
			public AttributedInstance(string rid) { this.rid = rid; }
			string rid;

			public IEnumerable<Tuple<string, string>> GetLeftRestrictedInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> instances)
			{
				// Pairs come out as (instance, typed value), matched on the instance side.
				return (from x in cldp.Values
					   where instances.Contains(x.source) && x.datarole == rid
					   select x).Execute()
					   .Select(x => Tuple.Create(x.source, x.typedvalue));
			}

			public IEnumerable<Tuple<string, string>> GetRightRestrictedInstances(CassandraLinkedDataProvider cldp, IEnumerable<string> instances)
			{
				// Pairs are flipped to (typed value, instance), matched on the value side.
				return (from x in cldp.InvValues
					   where instances.Contains(x.typedvalue) && x.datarole == rid
					   select x).Execute()
					   .Select(x => Tuple.Create(x.typedvalue, x.source));
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// Stores the provider and filter set before visiting, because the deferred tests and every
		/// restriction query read cldp during the visit. interestingInstances is kept by reference
		/// and checked again for each row in GetRows.
		/// </summary>
		public void Generate(CassandraLinkedDataProvider cldp, Paragraph p, HashSet<string> interestingInstances)
		{
			this.cldp = cldp;
			InterestingInstances = interestingInstances;

			p.accept(this);
		}

		public override object Visit(ExeStatement e)
		{
			// Atoms are visited before the selected variable list; the list only records Columns
			// and val_cols, which GetRows reads later.
			e.slp.accept(this);
			e.args.accept(this);
			return null;
		}

		#region bulding result

		#region RowSet

		/// <summary>
		/// A lazily produced table whose row values line up with Columns by position.
		/// </summary>
		private abstract class AbstractRowSet
		{
			public List<string> Columns = new List<string>();

			public abstract IEnumerable<List<string>> GetRows();
		}

		/// <summary>
		/// Two-column table (cur, next) over the pairs of the first relation stored between the two
		/// variables; SortedDictionary order on the (bool, id) key picks it, with false sorting
		/// before true.
		/// </summary>
		private class RaybanRowSet : AbstractRowSet
		{
			public RaybanRowSet(
				string cur_var_name,
				string next_var_name,
				SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>> galaxy)
			{
				this.cur_var_name = cur_var_name;
				this.next_var_name = next_var_name;
				this.galaxy = galaxy;
				this.Columns = new List<string>() { cur_var_name, next_var_name };
			}

			private string cur_var_name, next_var_name;
			SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>> galaxy = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>>();

			public override IEnumerable<List<string>> GetRows()
			{
				var cur_2_next = galaxy[cur_var_name][next_var_name].First().Value;

				foreach (var x in cur_2_next) {
					yield return new List<string>() { x.Item1, x.Item2 };
				}
			}
		};

		/// <summary>
		/// Joins one RaybanRowSet per target of cur_var_name. Every part shares the cur_var_name
		/// column, so each join matches on it: targets b and c of a give columns (a, b, c), with
		/// rows where both pair sets agree on a.
		/// </summary>
		private class StarRowSet : AbstractRowSet
		{
			public StarRowSet(string cur_var_name,
				SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>> galaxy)
			{
				this.cur_var_name = cur_var_name;
				this.galaxy = galaxy;
				result = null;
				foreach (var x in galaxy[cur_var_name].Keys) {
					if (result == null) {
						result = new RaybanRowSet(cur_var_name, x, galaxy);
					} else {
						result = new JoinedRowSet(result, new RaybanRowSet(cur_var_name, x, galaxy));
					}
				}
				Columns = result.Columns;
			}

			private string cur_var_name;
			AbstractRowSet result;

			SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>> galaxy = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>>();

			public override IEnumerable<List<string>> GetRows()
			{
				foreach (var x in result.GetRows()) {
					yield return x;
				}
				yield break;
			}
		}

		/// <summary>
		/// One-column table listing a variable's stored singleton values.
		/// </summary>
		private class SinglethonRowSet : AbstractRowSet
		{
			public SinglethonRowSet(string cur_var_name,
				SortedDictionary<string, HashSet<string>> singlethons)
			{
				this.cur_var_name = cur_var_name;
				this.singlethons = singlethons;
				Columns = new List<string>() { cur_var_name };
			}

			SortedDictionary<string, HashSet<string>> singlethons;
			private string cur_var_name;

			public override IEnumerable<List<string>> GetRows()
			{
				var cur_vals = singlethons[cur_var_name];

				foreach (var v in cur_vals) {
					var l = new List<string>() { v };
					yield return l;
				}
				yield break;
			}
		}
		/// <summary>
		/// Natural join of two rowsets on the columns they share. Columns are A's followed by those
		/// of B's columns not already in A; Keys collects the shared names in B's order.
		/// </summary>
		private class JoinedRowSet : AbstractRowSet
		{
			AbstractRowSet A, B;
			List<string> Keys = new List<string>();

			Dictionary<string, List<string>> Amerge = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> Bmerge = new Dictionary<string, List<string>>();

			public JoinedRowSet(
				AbstractRowSet A, AbstractRowSet B)
			{
				this.A = A;
				this.B = B;
				this.Columns = new List<string>(A.Columns);

				foreach (var col in B.Columns) {
					if (!this.Columns.Contains(col)) {
						this.Columns.Add(col);
					} else {
						Keys.Add(col);
					}
				}
			}

			/// <summary>
			/// Groups rows by their key values, appended line by line in Keys order. With
			/// includeKeys false the key columns are dropped from the stored rows, so an A row
			/// followed by a B row matches the merged Columns order.
			/// </summary>
			private Dictionary<string, List<List<string>>> makeDicKey(AbstractRowSet A, bool includeKeys)
			{
				var Amerge = new Dictionary<string, List<List<string>>>();
				foreach (var row in A.GetRows()) {
					var keysOfA = new Dictionary<string, string>();
					var rowEnumerator = row.GetEnumerator();
					List<string> remainingRow = new List<string>();
					foreach (var Acol in A.Columns) {
						rowEnumerator.MoveNext();
						bool isKey = false;
						foreach (var X in Keys) {
							if (Acol == X) {
								keysOfA.Add(Acol, rowEnumerator.Current);
								isKey = true;
							}
						}
						if (includeKeys || !isKey) {
							remainingRow.Add(rowEnumerator.Current);
						}
					}
					var strBuilder = new System.Text.StringBuilder();
					foreach (var X in Keys) {
						strBuilder.AppendLine(keysOfA[X]);
					};
					var key = strBuilder.ToString();
					if (!Amerge.ContainsKey(key)) {

						Amerge.Add(key, new List<List<string>>());
					}
					Amerge[key].Add(remainingRow);
				}
				return Amerge;
			}

			public override IEnumerable<List<string>> GetRows()
			{
				// With A columns (a, b) and B columns (b, c), Keys is (b). A row (a1, b1) and B
				// row (b1, c1) both land under key b1, B's row shrinks to (c1), and the output is
				// (a1, b1, c1).
				if (Keys.Count > 0) {
					var Amerge = makeDicKey(A, true);
					var Bmerge = makeDicKey(B, false);
					foreach (var aKeyRows in Amerge) {
						foreach (var rowA in aKeyRows.Value) {
							if (!Bmerge.ContainsKey(aKeyRows.Key)) {
								continue;
							}
							var bRows = Bmerge[aKeyRows.Key];
							foreach (var rowB in bRows) {
								var row = new List<string>();
								row.AddRange(rowA);
								row.AddRange(rowB);
								yield return row;
							}
						}
					}
				} else {
					// Without shared columns the result is a cross product, and B's rows are
					// produced again for every A row.
					foreach (var A_row in A.GetRows()) {
						foreach (var B_row in B.GetRows()) {
							var row = new List<string>();
							row.AddRange(A_row);
							row.AddRange(B_row);
							yield return row;
						}
					}
				}
				yield break;
			}
		}

		#endregion

		/// <summary>
		/// Builds the rowset pipeline from galaxy and singlethons each time it is enumerated, so
		/// Generate must have run first.
		/// </summary>
		public IEnumerable<object[]> GetRows()
		{
			if (failture) {
				yield break;
			}
			// visited keeps a variable reached through an earlier walk from being joined twice;
			// grabGalaxyRows fills it.
			var visited = new HashSet<string>();
			AbstractRowSet rowset = null;
			foreach (var cur_var_name in galaxy.Keys) {
				if (rowset == null) {
					rowset = grabGalaxyRows(cur_var_name, visited);
				} else {
					var next_galaxy = grabGalaxyRows(cur_var_name, visited);
					if (next_galaxy != null) {
						rowset = new JoinedRowSet(rowset, next_galaxy);
					}
				}
			}
			// Variables found only in singlethons are joined last; as they share no column with
			// the rest, each such join is a cross product.
			foreach (var cur_var_name in singlethons.Keys) {
				if (!visited.Contains(cur_var_name)) {
					if (rowset == null) {
						rowset = new SinglethonRowSet(cur_var_name, singlethons);
					} else {
						rowset = new JoinedRowSet(rowset, new SinglethonRowSet(cur_var_name, singlethons));
					}
					visited.Add(cur_var_name);
				}
			}
			if (rowset == null) {
				yield break;
			}
			// Maps each joined column name to its position, since row values follow rowset.Columns
			// rather than Columns.
			var index_dictionary = new Dictionary<string, int>();
			var remaning_columns = rowset.Columns.ToArray();
			int num_cols = 0;
			foreach (var col in remaning_columns) {
				index_dictionary[col] = num_cols++;
			}
			bool temp;
			foreach (var row in rowset.GetRows()) {
				var row_converted = new object[num_cols];

				int index = 0;

				temp = false;
				foreach (var col in Columns) {
					if (val_cols.Contains(col)) {
						var val = row[index_dictionary[col]];
						// A stored data value holds a one-character type tag followed by the value
						// text, so the first character is split off to rebuild the typed value.
						Value v = Value.MakeFrom(val.Substring(0, 1),
							val.Substring(1));

						row_converted[index++] = Value.ToObject(v);
					} else {
						var val = row[index_dictionary[col]];
						// A row survives only when at least one selected non-data column holds an
						// interesting instance, so a row whose selected columns are all data
						// variables is always dropped.
						if (InterestingInstances.Contains(val)) {
							temp = true;
						}
						row_converted[index++] = val;
					}
				}
				if (!temp) {
					continue;
				}
				yield return row_converted;
			}
			yield break;
		}

		/// <summary>
		/// Depth-first walk of eval_graph from cur_var_name that joins each reached variable's star
		/// onto the result. Only targets with their own galaxy entry are followed; other targets
		/// already appear as a column in the star that reaches them.
		/// </summary>
		AbstractRowSet grabGalaxyRows(
			string cur_var_name,
			HashSet<string> visited)
		{
			if (visited.Contains(cur_var_name)) {
				return null;
			}
			AbstractRowSet result = new StarRowSet(cur_var_name, galaxy);
			visited.Add(cur_var_name);
			if (eval_graph.ContainsKey(cur_var_name)) {
				foreach (var next_var_name in eval_graph[cur_var_name].Keys) {
					if (galaxy.ContainsKey(next_var_name)) {
						var next_galaxy = grabGalaxyRows(next_var_name, visited);
						if (next_galaxy != null) {
							result = new JoinedRowSet(result, next_galaxy);
						}
					}
				}
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Records the selected variables in order. Data variables are also added to val_cols; any
		/// other kind of entry throws.
		/// </summary>
		public override object Visit(SwrlVarList e)
		{
			var result = new List<string>();
			foreach (var v in e.list) {
				string var;
				var x = v.accept(this);
				if (x is SwrlDVar) {
					var = (x as SwrlDVar).VAR;
					val_cols.Add(var);
				} else if (x is SwrlIVar) {
					var = (x as SwrlIVar).VAR;
				} else {
					throw new Exception("Do not know what to do with " + x.ToString());
				}
				result.Add(var);
			}
			this.Columns = result.ToArray();
			return null;
		}

		#region evaluation of graph
		/// <summary>
		/// Removes pairs that disagree with next_valid_valuse and propagates the change. Given
		/// galaxy a→b holding {(a1, b1), (a2, b2)}, a call for b with {b1} drops (a2, b2) and
		/// recurses for a with {a1}. It returns false once a pair set becomes empty.
		/// </summary>
		bool adjustGalaxy(
			string next_var_name,
			HashSet<string> next_valid_valuse)
		{
			foreach (var cur_2_next in galaxy) {
				if (cur_2_next.Key == next_var_name) {
					foreach (var next_pair in cur_2_next.Value) {
						foreach (var pairs_set in next_pair.Value) {
							// Here next_var_name is the source of the pairs, so they are filtered
							// on their first item.
							if (pairs_set.Value.RemoveWhere((x) => !next_valid_valuse.Contains(x.Item1)) > 0) {
								if (pairs_set.Value.Count == 0) {
									return false; // некорректная схема => exclude
								}
								var new_keys = new HashSet<string>(from x in pairs_set.Value select x.Item1);
								// Only the first set that shrinks is handled in this call; the
								// recursive call rescans with the surviving values, and its result
								// is returned directly.
								return adjustGalaxy(cur_2_next.Key, new_keys);
							}
						}
					}
				} else {
					foreach (var next_pair in cur_2_next.Value) {
						if (next_pair.Key == next_var_name) {
							foreach (var pairs_set in next_pair.Value) {
								// Here next_var_name is a target, so pairs are filtered on their
								// second item, and the surviving sources of cur_2_next.Key are
								// propagated the same way.
								if (pairs_set.Value.RemoveWhere((x) => !next_valid_valuse.Contains(x.Item2)) > 0) {
									if (pairs_set.Value.Count == 0) {
										return false; // некорректная схема => exclude
									}
									var new_keys = new HashSet<string>(from x in pairs_set.Value select x.Item1);
									return adjustGalaxy(cur_2_next.Key, new_keys);
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Computes the values of a restricted variable that no eval_graph walk reached, then
		/// stores the intersection in singlethons even when it is empty. Galaxy is left untouched.
		/// </summary>
		bool grabSinglethon(string cur_var_name)
		{
			if (!nodes.ContainsKey(cur_var_name)) {
				Debugger.Break();
			}
			HashSet<INode> cur_nodes = nodes[cur_var_name];
			IEnumerable<string> cur_restricted_values = null;
			HashSet<string> cur_node_values = null;
			foreach (var v in galaxy) {
				foreach (var vv in v.Value) {
					if (vv.Key == cur_var_name) {
						// Candidates come from the first pair set found with this variable as
						// target; SortedDictionary order decides which set that is.
						cur_restricted_values =
							from instances in vv.Value.First().Value
							select instances.Item2;
						goto exit;
					}
				}
			}
		exit:
			if (cur_restricted_values != null && cur_restricted_values.Count() == 0) {
				return false;
			}

			foreach (var n in cur_nodes) {
				var new_instances = n.GetInstances(cldp, cur_restricted_values);
				if (cur_node_values == null) {
					cur_node_values = new HashSet<string>(new_instances);
				} else {
					cur_node_values.IntersectWith(new_instances);
				}
			}
			singlethons.Add(cur_var_name, cur_node_values);
			return true;
		}

		bool grabStar(string cur_var_name)
		{
			// Fetches cur_var_name's values from its nodes, pushes them into existing pairs, then
			// loads and prunes the pairs to each target. Any empty value set or pair set fails the
			// whole evaluation. Both the fetch and the pair queries are limited to the current
			// candidate values.
			HashSet<INode> cur_nodes = nodes[cur_var_name];
			HashSet<string> cur_node_values = null;
			IEnumerable<string> cur_restricted_values = null;
			foreach (var v in galaxy) {
				foreach (var vv in v.Value) {
					if (vv.Key == cur_var_name) {
						// Candidates come from the first pair set targeting this variable; an
						// empty one fails at once.
						cur_restricted_values =
							from instances in vv.Value.First().Value
							select instances.Item2;
						goto exit;
					}
				}
			}
		exit:
			if (cur_restricted_values != null && cur_restricted_values.Count() == 0) {
				return false;
			}

			foreach (var n in cur_nodes) {
				var new_instances = n.GetInstances(cldp, cur_restricted_values);
				if (cur_node_values == null) {
					cur_node_values = new HashSet<string>(new_instances);
				} else {
					cur_node_values.IntersectWith(new_instances);
				}
			}
			if (cur_node_values.Count() == 0) {
				return false;
			}
			// Pruning before fetching new pairs keeps stars computed earlier consistent with this
			// variable's values.
			if (!adjustGalaxy(cur_var_name, cur_node_values)) {
				return false;
			}

			if (eval_graph.ContainsKey(cur_var_name)) {
				if (!galaxy.ContainsKey(cur_var_name)) {
					galaxy.Add(cur_var_name,
						new SortedDictionary<string, SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>>());
				}
				foreach (var next_vars_and_rels in eval_graph[cur_var_name]) {
					var next_var_name = next_vars_and_rels.Key;
					var relations = next_vars_and_rels.Value;
					if (!galaxy[cur_var_name].ContainsKey(next_var_name)) {
						galaxy[cur_var_name].Add(
							next_var_name,
							new SortedDictionary<Tuple<bool, string>, HashSet<Tuple<string, string>>>()
						);
					}
					foreach (var var_by_rel in relations) {
						HashSet<Tuple<string, string>> rel_pairs;
						// true if next var in right position in the relation
						bool is_right = var_by_rel.Item1;
						string rel_id = var_by_rel.Item2;
						// When the flag is true, values are matched on the relation's destination
						// side, otherwise on its source side; either way Item1 of each pair is a
						// value of cur_var_name.
						if (is_right) {
							rel_pairs = new HashSet<Tuple<string, string>>(
								this.relations[rel_id].GetRightRestrictedInstances(
									cldp, cur_node_values));
						} else {
							rel_pairs = new HashSet<Tuple<string, string>>(
								this.relations[rel_id].GetLeftRestrictedInstances(
									cldp, cur_node_values));
						}
						galaxy[cur_var_name][next_var_name].Add(var_by_rel, rel_pairs);
						// Values that have no partner under this relation are dropped from the
						// variable's set.
						cur_node_values.IntersectWith(
							from x in galaxy[cur_var_name][next_var_name][var_by_rel]
							select x.Item1);
						if (cur_node_values.Count == 0) {
							return false;
						}
						// Pair sets to other targets are cut down to the surviving values, and a
						// set emptied this way fails the star. Other relations to the same target
						// are skipped here.
						foreach (var other_next_vars_and_rels in galaxy[cur_var_name]) {
							if (other_next_vars_and_rels.Key == next_var_name) {
								continue;
							}
							foreach (var other_rel_pairs in other_next_vars_and_rels.Value) {
								if (other_rel_pairs.Key == var_by_rel) {
									continue;
								}
								if (other_rel_pairs.Value.RemoveWhere(
											(x) => !cur_node_values.Contains(x.Item1)) > 0
									&& other_rel_pairs.Value.Count == 0) {
									return false;
								}
							}
						}
						{
							// The targets reachable through this relation are pushed out to every
							// pair set that involves next_var_name.
							var next_instances = new HashSet<string>(from x in galaxy[cur_var_name][next_var_name][var_by_rel] select x.Item2);
							if (!adjustGalaxy(next_var_name, next_instances)) {
								return false;
							}
						}
					}
				}
			}
			return true;
		}
		#endregion

		public override object Visit(SwrlItemList e)
		{
			// base.Visit collects atoms into nodes, relations, triplets and tests; no variable
			// values are queried until it returns.
			base.Visit(e);

			// The first false test returns with failture unset, leaving galaxy and singlethons
			// empty, so GetRows yields nothing.
			foreach (var test in tests) {
				if (!test()) {
					return null;
				}
			}

			foreach (var triplet in triplets) {
				string cur_var, next_var;
				string rid = triplet.Item2;
				bool is_forward;

				// A variable with restriction nodes becomes the evaluation source; if both or
				// neither have them, the lexicographically smaller one does, so each variable pair
				// gets one direction. is_forward is true when the triplet's own subject is not the
				// source, e.g. ("b", r, "a") with both restricted gives cur "a", next "b", true.
				bool subject_restricted = nodes.ContainsKey(triplet.Item1);
				bool subject_is_source = subject_restricted != nodes.ContainsKey(triplet.Item3)
					? subject_restricted
					: triplet.Item1.CompareTo(triplet.Item3) <= 0;
				if (subject_is_source) {
					cur_var = triplet.Item1;
					next_var = triplet.Item3;
					is_forward = false;
				} else {
					cur_var = triplet.Item3;
					next_var = triplet.Item1;
					is_forward = true;
				}
				// eval_graph keeps, for each source variable, its targets and the (flag, role id)
				// pairs linking them.
				if (!eval_graph.ContainsKey(cur_var)) {
					eval_graph.Add(cur_var, new SortedDictionary<string, HashSet<Tuple<bool, string>>>());
				}
				if (!eval_graph[cur_var].ContainsKey(next_var)) {
					eval_graph[cur_var].Add(next_var, new HashSet<Tuple<bool, string>>());
				}
				eval_graph[cur_var][next_var].Add(Tuple.Create(is_forward, rid));
			}

			var visited = new HashSet<string>();

			// Each source variable starts a walk; visited makes later walks skip stars that are
			// already computed.
			foreach (var cur_var_name in eval_graph.Keys) {
				if (!grabGalaxy(cur_var_name, visited)) {
					failture = true;
					return null;
				}
			}

			// Restricted variables that no walk reached are evaluated on their own.
			var remaining_var_names = new HashSet<string>(nodes.Keys); remaining_var_names.ExceptWith(visited);

			foreach (var cur_var_name in remaining_var_names) {
				if (!grabSinglethon(cur_var_name)) {
					failture = true;
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Computes cur_var_name's star once, then recurses into each target that has restriction
		/// nodes; targets without nodes get values only from the pairs.
		/// </summary>
		bool grabGalaxy(string cur_var_name,
			HashSet<string> visited)
		{
			if (!visited.Contains(cur_var_name)) {
				if (!grabStar(cur_var_name)) {
					return false;
				}
				visited.Add(cur_var_name);
			}

			if (eval_graph.ContainsKey(cur_var_name)) {
				foreach (var next_vars_and_rels in eval_graph[cur_var_name]) {
					var next_var_name = next_vars_and_rels.Key;
					if (!nodes.ContainsKey(next_var_name)) {
						continue;
					}
					if (!grabGalaxy(next_var_name, visited)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sorts a role atom by which of its ends are variables: two constants give a test, one
		/// variable gives a restriction node, and two variables give a triplet.
		/// </summary>
		public override object Visit(SwrlRole e)
		{
			var rid = e.R;
			if (e.I is SwrlIVal && e.J is SwrlIVal) {
				var iname = (e.I as SwrlIVal).I;
				var jname = (e.J as SwrlIVal).I;
				// Deferred so it runs after all atoms are collected; Take(1) stops the count at
				// the first matching row.
				tests.Add(
					() =>
						(from x in cldp.Related where x.source == iname && x.role == rid && x.destination == jname select x).Take(1).Count().Execute() > 0);
			} else if (e.I is SwrlIVar && e.J is SwrlIVal) {
				var ivar = (e.I as SwrlIVar).VAR;
				allVarNames.Add(ivar);
				var jname = (e.J as SwrlIVal).I;
				if (!nodes.ContainsKey(ivar)) {
					nodes.Add(ivar, new HashSet<INode>());
				}
				// The variable is the subject pointing at the named instance, so it is restricted
				// through the lookup by destination.
				nodes[ivar].Add(new RightRestrictedRelation(rid, jname));

			} else if (e.I is SwrlIVal && e.J is SwrlIVar) {
				var iname = (e.I as SwrlIVal).I;
				var jvar = (e.J as SwrlIVar).VAR;
				allVarNames.Add(jvar);
				if (!nodes.ContainsKey(jvar)) {
					nodes.Add(jvar, new HashSet<INode>());
				}
				// The variable is the object reached from the named instance, so it is restricted
				// through the lookup by source.
				nodes[jvar].Add(new LeftRestrictedRelation(rid, iname));
			} else if (e.I is SwrlIVar && e.J is SwrlIVar) {
				var ivar = (e.I as SwrlIVar).VAR;
				var jvar = (e.J as SwrlIVar).VAR;
				allVarNames.Add(ivar);
				allVarNames.Add(jvar);
				if (!relations.ContainsKey(rid)) {
					relations.Add(rid, new RelatedInstance(rid));
				}
				triplets.Add(Tuple.Create(ivar, rid, jvar));

			} else {
				throw new InvalidOperationException();
			}

			return null;
		}

		/// <summary>
		/// A concept atom on a variable restricts the variable to the concept's instances; on a
		/// named instance it becomes a deferred test like a relation between constants.
		/// </summary>
		public override object Visit(SwrlInstance e)
		{
			if (!(e.C is Atomic)) {
				NotImplemented();
				return null;
			}
			var cid = (e.C as Atomic).id;
			if (e.I is SwrlIVar) {
				var ivar = (e.I as SwrlIVar).VAR;
				allVarNames.Add(ivar);
				if (!nodes.ContainsKey(ivar)) {
					nodes.Add(ivar, new HashSet<INode>());
				}
				nodes[ivar].Add(new InstanceOfConcept(cid));
			} else {
				// Any subject that is not a variable is treated as a named instance here.
				var iname = (e.I as SwrlIVal).I;
				tests.Add(
					() =>
						(from x in cldp.InstancesOf where x.concept == cid && x.instance == iname select x).Take(1).Count().Execute() > 0);
			}
			return null;
		}

		public override object Visit(SwrlSameAs e)
		{
			NotImplemented();
			return null;
		}

		public override object Visit(SwrlDifferentFrom e)
		{
			NotImplemented();
			return null;
		}

		public override object Visit(SwrlDataRange e)
		{
			NotImplemented();
			return null;
		}


		public override object Visit(SwrlDataProperty e)
		{
			// Same four-way split as the role visit, with values compared in the combined type-tag
			// form built by CombineDV, which is also how the data tables are queried.
			var rid = e.R;

			if (e.IO is SwrlIVal && e.DO is SwrlDVal) {
				var iname = (e.IO as SwrlIVal).I;
				var jval = (e.DO as SwrlDVal).Val;
				tests.Add(
					() =>
						(
							from x in cldp.Values
							where x.source == iname && x.datarole == rid && x.typedvalue == CassandraLinkedDataProvider.CombineDV(jval.getTypeTag(), jval.getVal())
							select x
						).Take(1).Count().Execute() > 0);
			} else if (e.IO is SwrlIVar && e.DO is SwrlDVal) {
				var ivar = (e.IO as SwrlIVar).VAR;
				allVarNames.Add(ivar);
				var jval = (e.DO as SwrlDVal).Val;
				if (!nodes.ContainsKey(ivar)) {
					nodes.Add(ivar, new HashSet<INode>());
				}
				nodes[ivar].Add(new RightRestrictedAttribute(rid, CassandraLinkedDataProvider.CombineDV(jval.getTypeTag(), jval.getVal())));

			} else if (e.IO is SwrlIVal && e.DO is SwrlDVar) {
				var iname = (e.IO as SwrlIVal).I;
				var jvar = (e.DO as SwrlDVar).VAR;
				allVarNames.Add(jvar);
				if (!nodes.ContainsKey(jvar)) {
					nodes.Add(jvar, new HashSet<INode>());
				}
				nodes[jvar].Add(new LeftRestrictedAttribute(rid, iname));
			} else if (e.IO is SwrlIVar && e.DO is SwrlDVar) {
				var ivar = (e.IO as SwrlIVar).VAR;
				var jvar = (e.DO as SwrlDVar).VAR;
				allVarNames.Add(ivar);
				allVarNames.Add(jvar);
				if (!relations.ContainsKey(rid)) {
					relations.Add(rid, new AttributedInstance(rid));
				}
				triplets.Add(Tuple.Create(ivar, rid, jvar));

			} else {
				throw new InvalidOperationException();
			}
			return null;
		}

		public override object Visit(SwrlBuiltIn e)
		{
			Debugger.Break();
			return base.Visit(e);
		}

		public override object Visit(BoundFacets e)
		{
			// Joins the string form of each facet's visit result with ", ".
			return string.Join(", ", from f in e.FL.List select f.accept(this).ToString());
		}

		public override object Visit(BoundNot e)
		{
			NotImplemented();
			return base.Visit(e);
		}

		public override object Visit(BoundAnd e)
		{
			NotImplemented();
			return base.Visit(e);
		}
		public override object Visit(BoundOr e)
		{
			NotImplemented();
			return base.Visit(e);
		}
		public override object Visit(BoundVal e)
		{
			NotImplemented();
			return base.Visit(e);
		}

		public override object Visit(TotalBound e)
		{
			NotImplemented();
			return base.Visit(e);
		}
		public override object Visit(DTBound e)
		{
			NotImplemented();
			return base.Visit(e);
		}

		public override object Visit(TopBound e)
		{
			NotImplemented();
			return base.Visit(e);
		}

		public override object Visit(ValueSet e)
		{
			NotImplemented();
			return base.Visit(e);
		}
		public override object Visit(Facet e)
		{
			NotImplemented();
			return base.Visit(e);
		}
	}
}
