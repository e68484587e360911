using Cassandra;
using Cassandra.Data.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Lordario.Graph.Cassandra
{
	public partial class CassandraKnowledgeBaseStatus
	{
		/// <summary>
		/// Instances with at least one problem of the given modality (0 errors, 1 warnings), each
		/// once, whatever the expression. Paging is by instance as in InstancesWithProblems.
		/// </summary>
		public IEnumerable<string> Problems(int modality, string startAt, int limit)
		{
			var tbl = session.GetTable<kbstatus_instances_modal>(null, keyspace)
				.Where(x => x.modality == modality);

			if (!string.IsNullOrEmpty(startAt))
				tbl = tbl.Where(x => x.instance.CompareTo(startAt) > 0);

			// An instance has one row per expression, so the limit is applied after Distinct.
			var instances = ((CqlQueryBase<string>)tbl.Select(x => x.instance).SetConsistencyLevel(ConsistencyLevel.Quorum)).Execute().Distinct();

			if (limit >= 0)
				instances = instances.Take(limit);

			return instances;
		}
	}
}
