/*
 * Splits large sets of CQL commands into driver batches of at most 200 entries and sends them one
 * after another. Append fills the last batch and opens a new one when it reaches the limit;
 * Execute then runs every non-empty batch in list order, so each batch is applied on its own and a
 * failure partway leaves earlier batches already sent. The setter methods touch only batches that
 * exist when called, so settings must come after all appends to reach every batch.
 * BigCounterBatchStatement follows the same scheme with counter-type statements executed through
 * the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using Cassandra;

namespace Cassandra
{
    public static class LordarioSessionExtensions
    {
        public static BigBatch CreateBigBatch(this ISession @this)
        {
            return new BigBatch(@this);
        }
    }

    public class BigBatch
    {
        /// <summary>
        /// With this limit, 450 appended commands end up in batches of 200, 200 and 50.
        /// </summary>
        public const int MAX_CMDS_PER_BATCH = 200;
        private ISession session;
        private int curBatchCnt = 0;
        private List<Batch> batches = new List<Batch>();

        internal BigBatch(ISession session)
        {
            this.session = session;
            // Starting with one empty batch guarantees Append always has a last batch to fill.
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

        public void Append(CqlCommand cqlCommand)
        {
            batches.Last().Append(cqlCommand);
            curBatchCnt++;

            // Reaching exactly 200 opens a new empty batch at once, even if nothing more arrives;
            // Execute skips it.
            if (curBatchCnt >= MAX_CMDS_PER_BATCH)
            {
                batches.Add(session.CreateBatch());
                curBatchCnt = 0;
            }
            
        }

        public void Append(IEnumerable<CqlCommand> cqlCommands)
        {
            foreach (var cqlCommand in cqlCommands)
            {
                Append(cqlCommand);
            }
        }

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
            // True only while nothing was appended; once a second batch exists it is false even if
            // that batch is empty.
            get { return (batches.Count == 1) && (batches.Last().IsEmpty); }
        }
    }

    // class used to send big batches of counter updates
    public class BigCounterBatchStatement 
    {
        public const int MAX_CMDS_PER_BATCH = 200;
        private ISession session;
        private int curBatchCnt = 0;
        private List<BatchStatement> batches = new List<BatchStatement>();

        public BigCounterBatchStatement(ISession session)
        {
            this.session = session;
            // The counter type lets the batch hold counter updates.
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

        public void Add(Statement statement)
        {
            batches.Last().Add(statement);
            curBatchCnt++;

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
            get { return (batches.Count == 1) && (batches.Last().IsEmpty); }
        }
    }
}
