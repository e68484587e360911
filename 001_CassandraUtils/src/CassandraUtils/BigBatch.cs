/*
 * Splits a long run of CQL commands across several driver batches of at most 200 commands each, so
 * no single batch grows without bound. BigBatch is created through the CreateBigBatch extension,
 * collects Linq CqlCommands into Batch objects and runs each one with its own Execute.
 * BigCounterBatchStatement does the same with counter-type BatchStatements sent through
 * session.Execute. In both, appends go to the last batch in the list, a full batch opens a new
 * one, and Execute walks the list in order, skipping empty batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cassandra;
using Cassandra.Data;
using Cassandra.Data.Linq;

namespace CassandraUtils
{
    public static class LordarioSessionExtensions
    {
        /// <summary>
        /// BigBatch's constructor is internal, so code outside this assembly gets one through this
        /// method.
        /// </summary>
        public static BigBatch CreateBigBatch(this ISession @this)
        {
            return new BigBatch(@this);
        }
    }

    /// <summary>
    /// Cassandra has a problem with huge batches. Luckily we can use more than one batch.
    /// </summary>
    public class BigBatch
    {
        public const int MAX_CMDS_PER_BATCH = 200;

        private ISession session;
        private int curBatchCnt = 0;
        /// <summary>
        /// Never empty: the constructor adds the first batch and Append only ever adds more.
        /// </summary>
        private List<Batch> batches = new List<Batch>();
        internal BigBatch(ISession session)
        {
            this.session = session;
            batches.Add(session.CreateBatch());
        }

        public BigBatch SetConsistencyLevel(ConsistencyLevel? consistencyLevel)
        {
            foreach (var batch in batches)
            {
                batch.SetConsistencyLevel(consistencyLevel);
            }

            return this;
        }

        public BigBatch SetSerialConsistencyLevel(ConsistencyLevel consistencyLevel)
        {
            foreach (var batch in batches)
            {
                batch.SetSerialConsistencyLevel(consistencyLevel);
            }

            return this;
        }

        public BigBatch SetTimestamp(DateTimeOffset timestamp)
        {
            foreach (var batch in batches)
            {
                batch.SetTimestamp(timestamp);
            }

            return this;
        }

        /// <summary>
        /// Counts commands in the current last batch; once it holds 200, a new empty batch is
        /// opened and the count reset, so 450 appends give batches of 200, 200 and 50.
        /// </summary>
        public void Append(CqlCommand cqlCommand)
        {
            batches.Last().Append(cqlCommand);
            curBatchCnt += 1;
            if (curBatchCnt >= MAX_CMDS_PER_BATCH)
            {
                batches.Add(session.CreateBatch());
                curBatchCnt = 0;
            }
        }

        public void Append(IEnumerable<CqlCommand> cqlCommands)
        {
            foreach (var command in cqlCommands)
                Append(command);
        }

        /// <summary>
        /// Each batch is a separate call, so commands in different batches are not sent as one
        /// batch; the empty last batch left when the total is an exact multiple of 200 is skipped.
        /// </summary>
        public void Execute()
        {
            foreach (var batch in batches)
            {
                if (!batch.IsEmpty)
                    batch.Execute();
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only before the first append, since any append leaves at least one command
                // in some batch.
                return batches.Count == 1 && batches.Last().IsEmpty;
            }
        }
    }

    public class BigCounterBatchStatement 
    {
        public const int MAX_CMDS_PER_BATCH = 200;

        private ISession session;
        private int curBatchCnt = 0;
        private List<BatchStatement> batches = new List<BatchStatement>();
        public BigCounterBatchStatement(ISession session)
        {
            this.session = session;
            batches.Add(new BatchStatement().SetBatchType(BatchType.Counter));
        }

        public BigCounterBatchStatement SetConsistencyLevel(ConsistencyLevel? consistencyLevel)
        {
            foreach (var batch in batches)
            {
                batch.SetConsistencyLevel(consistencyLevel);
            }

            return this;
        }

        /// <summary>
        /// Same splitting as BigBatch.Append, but each new batch is created with the Counter batch
        /// type.
        /// </summary>
        public void Add(Statement statement)
        {
            batches.Last().Add(statement);
            curBatchCnt += 1;
            if (curBatchCnt >= MAX_CMDS_PER_BATCH)
            {
                batches.Add(new BatchStatement().SetBatchType(BatchType.Counter));
                curBatchCnt = 0;
            }
        }

        public void Execute()
        {
            foreach (var batch in batches)
            {
                if (!batch.IsEmpty)
                    session.Execute(batch);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return batches.Count == 1 && batches.Last().IsEmpty;
            }
        }
    }
}
