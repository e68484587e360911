/*
 * Records and reads error and warning status for instances, per expression, in two Cassandra
 * tables holding the same (expression, modality, instance) rows: one partitioned by expression and
 * modality, the other by instance and modality. Throughout, modality 0 means error and 1 means
 * warning. Writes are staged: Begin creates a batch, UpdateErrorStatus or UpdateWarningStatus
 * append deletes for passing instances and inserts for failing ones, and Apply executes the batch
 * at quorum. Reads page through one partition, with startAt as an exclusive lower bound and limit
 * as a row cap.
 */
using Cassandra;
using Cassandra.Data.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordario.Graph.Cassandra
{
	[LordarioTable]
	public class kbstatus_modal_instances
	{
		/// <summary>
		/// Partition key (expression, modality) with instances sorted inside, so listing the
		/// failing instances of one expression is a single-partition read.
		/// </summary>
		[PartitionKey(1)]
		public string expression;

		[PartitionKey(2)]
		public int modality;

		[ClusteringKey(1)]
		public string instance;
	}

	[LordarioTable]
	public class kbstatus_instances_modal
	{
		/// <summary>
		/// Mirror of kbstatus_modal_instances keyed by (instance, modality), so the failing
		/// expressions of one instance can be listed.
		/// </summary>
		[PartitionKey(1)]
		public string instance;

		[PartitionKey(2)]
		public int modality;

		[ClusteringKey(1)]
		public string expression;
	}

	public partial class CassandraKnowledgeBaseStatus : KnowledgeBaseStatus, KnowledgeBaseStatusWriter, KnowledgeBaseStatusReader
	{
		Session session;
		string keyspace;
		/// <summary>
		/// Null until Begin runs; UpdateStatus appends to it and Apply executes it, so Begin must
		/// come first or appending throws a NullReferenceException.
		/// </summary>
		Batch batch;

		public CassandraKnowledgeBaseStatus(Session session, string keyspace)
		{
			this.session = session;
			this.keyspace = keyspace;
		}

		public void Begin()
		{
			batch = session.CreateBatch(); 
		}

		public void Apply()
		{
			// Quorum consistency is set here and on the reads.
			batch.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
		}

		/// <summary>
		/// Each instance is written to both tables with the same values, which keeps the two views
		/// in step; ok instances get deletes and error instances get inserts. An instance present
		/// in both lists gets both a delete and an insert in the same batch.
		/// </summary>
		void UpdateStatus(int modality, string expression, IEnumerable<string> okInstances, IEnumerable<string> errInstances)
		{
			foreach (var inst in okInstances)
			{
				batch.Append(session.GetTable<kbstatus_modal_instances>(null, keyspace)
					.Where(x => x.modality == modality && x.expression == expression && x.instance == inst)
					.Delete());

				batch.Append(session.GetTable<kbstatus_instances_modal>(null, keyspace)
					.Where(x => x.modality == modality && x.expression == expression && x.instance == inst)
					.Delete());
			}
			foreach (var inst in errInstances)
			{
				batch.Append(session.GetTable<kbstatus_modal_instances>(null, keyspace)
					.Insert(new kbstatus_modal_instances { modality = modality, expression = expression, instance = inst }));

				batch.Append(session.GetTable<kbstatus_instances_modal>(null, keyspace)
					.Insert(new kbstatus_instances_modal { modality = modality, expression = expression, instance = inst }));
			}
		}

		public void UpdateErrorStatus(string expression, IEnumerable<string> okInstances, IEnumerable<string> errInstances)
		{
			UpdateStatus(0, expression, okInstances, errInstances);
		}

		public void UpdateWarningStatus(string expression, IEnumerable<string> okInstances, IEnumerable<string> errInstances)
		{
			UpdateStatus(1, expression, okInstances, errInstances);
		}

		public IEnumerable<string> Errors(string startAt, int limit)
		{
			return Problems(0, startAt, limit);
		}

		public IEnumerable<string> Warnings(string startAt, int limit)
		{
			return Problems(1, startAt, limit);
		}

		/// <summary>
		/// Reads one (expression, modality) partition in instance order. A null or empty startAt
		/// starts at the first row; otherwise only instances sorting after it are returned, e.g.
		/// startAt "b" yields "c" but not "b". Passing the last instance of a page as startAt
		/// fetches the next page. A negative limit skips Take and returns the whole partition.
		/// </summary>
		IEnumerable<string> InstancesWithProblems(int modality, string expression, string startAt, int limit)
		{
			var tbl = session.GetTable<kbstatus_modal_instances>(null, keyspace)
				.Where(x => x.modality == modality && x.expression == expression);

			if (!string.IsNullOrEmpty(startAt))
				tbl = tbl.Where(x => x.instance.CompareTo(startAt) > 0);

			if (limit >= 0)
				tbl = tbl.Take(limit);

			return ((CqlQueryBase<string>)tbl.Select(x => x.instance).SetConsistencyLevel(ConsistencyLevel.Quorum)).Execute();
		}

		public IEnumerable<string> InstancesWithError(string expression, string startAt, int limit)
		{
			return InstancesWithProblems(0, expression, startAt, limit);
		}

		public IEnumerable<string> InstancesWithWarning(string expression, string startAt, int limit)
		{
			return InstancesWithProblems(1, expression, startAt, limit);
		}

		/// <summary>
		/// Same paging as InstancesWithProblems, over the instance-keyed table, returning
		/// expressions that sort after startAt.
		/// </summary>
		public IEnumerable<string> ProblemsForInstance(int modality, string instanceName, string startAt, int limit)
		{
			var tbl = session.GetTable<kbstatus_instances_modal>(null, keyspace)
				.Where(x => x.modality == modality && x.instance == instanceName);

			if (!string.IsNullOrEmpty(startAt))
				tbl = tbl.Where(x => x.expression.CompareTo(startAt) > 0);

			if (limit >= 0)
				tbl = tbl.Take(limit);

			return ((CqlQueryBase<string>)tbl.Select(x => x.expression).SetConsistencyLevel(ConsistencyLevel.Quorum)).Execute();
		}

		public IEnumerable<string> ErrorsForInstance(string instanceName, string startAt, int limit)
		{
			return ProblemsForInstance(0, instanceName, startAt, limit);
		}

		public IEnumerable<string> WarningsForInstance(string instanceName, string startAt, int limit)
		{
			return ProblemsForInstance(1, instanceName, startAt, limit);
		}
	}
}
