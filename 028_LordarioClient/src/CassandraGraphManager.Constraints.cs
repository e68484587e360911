/*
 * Every kind "C" sentence of the database is read, parsed and passed through a ModalityVisitor,
 * which yields a concept, a modality, a relation and a related concept. Rows about the requested
 * concepts are grouped by English concept name and then by modality, with names converted between
 * DL and English by dlEnConverter.
 */
using System.Collections.Generic;
using System.Linq;
using Cassandra.Data.Linq;
using Lordario.CNL.DL;
using Lordario.Splitting.Cassandra;

namespace Lordario.Client
{
    partial class CassandraGraphManager
    {
        /// <summary>
        /// The constraints (modal statements, kind "C" of knowledge_by_sentence) on the given
        /// concepts ("a cat" or "cat"), by modality.
        /// </summary>
        public List<ConstraintResult> GetConstraintsFast(string dbName, List<string> descr)
        {
            // The descriptions are converted to DL names for lookup, so "a cat" and "cat" can
            // match the same concept.
            var concepts = new HashSet<string>(descr.Select(c => dlEnConverter.DL(dbName, c)));
            var values = new List<ConstraintResult>();
            // The kind is filtered on the server with AllowFiltering, which needs a scan of the
            // table.
            var rows = tracingSession.GetTable<knowledge_by_sentence>(null, dbName).Where(k => k.kind == "C").AllowFiltering().Execute();
            foreach (var row in rows)
            {
                // A new visitor for each row, so no values carry over from an earlier sentence.
                var visitor = new ModalityVisitor(tools, getNs2PfxSource(dbName));
                visitor.Visit(tools.GetDLAst(row.expression, true));
                // Sentences with no concept, or about a concept that was not requested, are
                // skipped.
                if (visitor.Concept == null || !concepts.Contains(visitor.Concept))
                    continue;
                var concept = dlEnConverter.EN(dbName, visitor.Concept);
                var val = values.FirstOrDefault(v => v.Concept == concept);
                if (val == null)
                    values.Add(val = new ConstraintResult { Concept = concept, Relations = new Dictionary<Statement.Modality, List<string>>(), ThirdElement = new Dictionary<Statement.Modality, List<string>>() });
                // Both dictionaries get the modality together, so their lists stay parallel: entry
                // k of Relations belongs with entry k of ThirdElement.
                if (!val.Relations.ContainsKey(visitor.Modality))
                {
                    val.Relations.Add(visitor.Modality, new List<string>());
                    val.ThirdElement.Add(visitor.Modality, new List<string>());
                }
                // A missing relation is added as null rather than skipped, which keeps the two
                // lists aligned.
                val.Relations[visitor.Modality].Add(visitor.Relation == null ? null : dlEnConverter.EN(dbName, visitor.Relation));
                val.ThirdElement[visitor.Modality].Add(dlEnConverter.EN(dbName, visitor.RelatedConcept));
            }
            return values;
        }
    }
}
