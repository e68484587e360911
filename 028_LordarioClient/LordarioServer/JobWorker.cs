/*
 * A background thread polls the scheduler for jobs, and each job's XML command is parsed,
 * dispatched by its type in the private Run and completed through the same provider, either with
 * the serialized result or as failed. The job's keyspace is the database being worked on. Every
 * query command builds a new Reasoner from all sentences stored in that keyspace, so nothing is
 * cached between jobs. SaveChanges writes the changed lines, stores a new knowledge version on the
 * job and then rewrites the graph tables from a fresh reasoner. A paged query carries its position
 * between calls in the job's offset and in the isMore flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils;
using CassandraUtils.CommonTables;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Dispaching;
using Lordario.Dispaching.Cassandra;
using Lordario.Graph.Cassandra;
using Lordario.OwlIntegration.Cassandra;
using Lordario.Splitting;
using Lordario.Splitting.Cassandra;
using Lordario.XmlCommand;
using Statement = Lordario.CNL.DL.Statement;

namespace Lordario.Server
{
    /// <summary>
    /// Takes the jobs the clients dispatch (scheduler tables of lordariosys), runs their XML
    /// command on the database the job names and completes the job with the XML result (or the
    /// error, as a failed job). Knowledge changes are stored in the database's knowledge tables
    /// (CassandraModularizer); the reasoner's conclusions are written into its graph tables.
    /// </summary>
    public class JobWorker
    {
        /// <summary>
        /// Kept so that SaveChanges can open a session on the job's keyspace and so that Truncate
        /// can read that keyspace's table names.
        /// </summary>
        readonly Cluster cluster;
        /// <summary>
        /// This session is switched to lordariosys. Every other keyspace is always named
        /// explicitly: in the modularizer, in GetTable and in the quoted TRUNCATE statements.
        /// </summary>
        readonly Session session;
        readonly CassandraJobProviderInterface provider;
        /// <summary>
        /// Shared by Concept, Load and Serialize to turn DL text into statements and statements
        /// back into text.
        /// </summary>
        readonly CNLTools tools = new CNLTools("en");
        /// <summary>
        /// Volatile so that the worker thread's loop sees the value that Stop writes from another
        /// thread.
        /// </summary>
        volatile bool stopped;
        Thread thread;

        public JobWorker(Cluster cluster)
        {
            this.cluster = cluster;
            session = (Session)cluster.Connect();
            // The system keyspace is created if it is missing, so that the switch to it on the
            // next line can succeed on a new cluster.
            session.CreateKeyspaceIfNotExists("lordariosys", Constants.ReplicationFactor, true);
            session.ChangeKeyspace("lordariosys");
            provider = new CassandraJobProviderInterface(session);
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "Lordario job worker" };
            thread.Start();
        }

        /// <summary>Stops taking jobs and gives a running job a few seconds; the worker thread is a background thread, so a longer job does not hold the process.</summary>
        public void Stop()
        {
            // The flag is set before the join, so the loop ends after its current job. The join
            // returns after three seconds even if the thread is still running.
            stopped = true;
            if (thread != null) thread.Join(TimeSpan.FromSeconds(3));
        }

        void Run()
        {
            // The flag is only checked between jobs, so a job that has already started is not
            // interrupted.
            while (!stopped)
            {
                JobHandler job = null;
                try
                {
                    // A failure to fetch a job is logged and treated as no job, so the thread
                    // keeps polling instead of ending.
                    job = provider.GetJob(60);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Job worker: " + ex.Message);
                }
                if (job == null)
                {
                    // A short pause before the next poll when no job came back.
                    Thread.Sleep(20);
                    continue;
                }
                Execute(job);
            }
        }

        /// <summary>Runs one job and completes it; a failing command completes it as failed with its message.</summary>
        public void Execute(JobHandler job)
        {
            try
            {
                // The offset is where the previous page of this job ended. It is passed by
                // reference so that a paged query can move it forward.
                int offset = job.GetCurrentOffset();
                bool isMore;
                var result = Run(job, LordarioCommands.ParseXml(job.GetCommand()), out isMore, ref offset);
                // A null result is sent as an empty string. The false marks success, and the
                // updated offset and isMore flag tell the provider whether more pages remain.
                provider.CompleteJob(job, result == null ? "" : LordarioCommands.ToXml(result), false, offset, isMore);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Job " + job.GetProcessID() + " failed: " + ex.Message);
                // The exception message becomes the job's result, flagged as failed. No offset or
                // isMore is passed.
                provider.CompleteJob(job, ex.Message, true);
            }
        }

        object Run(JobHandler job, object cmd, out bool isMore, ref int offset)
        {
            // Only QueryGraph sets this flag. Every other command reports a single, complete
            // result.
            isMore = false;
            var ks = job.GetKeyspace();
            if (cmd is GetServerVersion)
                return new ServerVersion { LordarioServerVersion = typeof(Lordario.Client.LordarioClient).Assembly.GetName().Version };
            if (cmd is EmptyCommand)
            {
                RunEmpty(ks, (cmd as EmptyCommand).CmdType);
                return null;
            }
            if (cmd is SaveChanges)
            {
                var save = cmd as SaveChanges;
                var modules = new CassandraModularizer(session, ks);
                modules.Begin();
                // A null list is treated as empty. Deleted lines are removed before the new lines
                // are inserted, and both are applied together by the call that follows.
                modules.Delete((save.ToDel ?? new string[0]).Select(l => new ScriptLine(l)).ToList(), false);
                modules.Insert((save.ToAdd ?? new string[0]).Select(l => new ScriptLine(l)).ToList(), false);
                modules.Apply(true, false);
                // The knowledge version manager gets its own session bound to the job's keyspace,
                // and the version it saves is recorded on the job.
                var kvm = new KnowledgeVersionManager((Session)cluster.Connect(ks));
                kvm.saveKnowledgeAction();
                job.SetKnowledgeVersion(kvm.getKnowledgeVersion());
                // The reasoner is reloaded from the sentences that were just saved, so the graph
                // tables match the new knowledge.
                Materialize(ks, Load(ks));
                return null;
            }
            // This load happens for every command below, so each job reads the whole knowledge of
            // its keyspace.
            var reasoner = Load(ks);
            if (cmd is GetSuperconcepts)
            {
                var q = cmd as GetSuperconcepts;
                var res = reasoner.SuperConcepts(Concept(q.Query), q.Direct).ToList();
                // ⊤ is added after the reasoner's answers and before ordering. With an ordering
                // other than ASC or DESC it stays last.
                if (q.IncludeTopBot) res.Add("⊤");
                return new StringsVal { Result = Order(res, q.Ordering).ToArray() };
            }
            if (cmd is GetSubconcepts)
            {
                var q = cmd as GetSubconcepts;
                var res = reasoner.SubConcepts(Concept(q.Query), q.Direct).ToList();
                // ⊥ is added in the same way for subconcepts.
                if (q.IncludeTopBot) res.Add("⊥");
                return new StringsVal { Result = Order(res, q.Ordering).ToArray() };
            }
            if (cmd is QueryGraph)
            {
                var q = cmd as QueryGraph;
                var all = Order(reasoner.InstancesOf(Concept(q.Query), q.Direct), q.Ordering).ToList();
                // For example, with 25 instances, a page size of 10 and an offset of 20, the page
                // holds 5 instances, the offset becomes 25 and isMore is false. With a page size
                // of 0 or less the whole list is returned.
                var page = job.GetPageSize() > 0 ? all.Skip(offset).Take(job.GetPageSize()).ToList() : all;
                offset += page.Count;
                isMore = offset < all.Count;
                return new QueryGraphRows { Rows = page.Select(i => Row(i, null, null)).ToArray() };
            }
            if (cmd is DescribeInstances)
            {
                var q = cmd as DescribeInstances;
                var rows = new List<QueryGraphRow>();
                foreach (var i in Order(q.Instances, q.Ordering))
                {
                    // Relations are only looked up when the Role flag is set. A null or empty list
                    // of property names keeps every relation.
                    var rel = (q.ReturnType & InstancePropertyType.Role) == 0 ? new List<Tuple<string, string>>()
                        : reasoner.Related(i).Where(r => q.PropertyNames == null || q.PropertyNames.Length == 0 || q.PropertyNames.Contains(r.Item1)).ToList();
                    // An instance with no kept relation still gets one row. Otherwise each
                    // relation becomes its own row.
                    rows.AddRange(rel.Count == 0 ? new[] { Row(i, null, null) } : rel.Select(r => Row(i, r.Item1, r.Item2)));
                }
                return new QueryGraphRows { Rows = rows.ToArray() };
            }
            if (cmd is GetConstraints)
            {
                var q = cmd as GetConstraints;
                // For each requested concept, this returns the subsumptions whose left side is
                // that atomic concept, serialized back to DL text. The list is empty when there
                // are none.
                return new ConstraintRows
                {
                    Rows = q.concepts.Select(c => new ConstraintRow
                    {
                        Concept = c,
                        DlSent = reasoner.Constraints.OfType<Subsumption>().Where(s => s.C is Atomic && (s.C as Atomic).id == c).Select(Serialize).ToList()
                    }).ToArray()
                };
            }
            if (cmd is ReadModule)
            {
                var q = cmd as ReadModule;
                // Each signature name is tagged by kind. A name that is neither a known instance
                // nor a known role is tagged as a concept.
                var sig = q.Signature.Select(s => reasoner.Instances.Contains(s) ? "I:" + s : reasoner.Roles.Contains(s) ? "R:" + s : "C:" + s).ToList();
                // A negative reasoning radius is raised to zero.
                var module = new CassandraModularizer(session, ks).GetModule(sig, LocalityKind.BOT, Math.Max(0, q.ReasoningRadius), true, true, false);
                // Each module line is sent as its logic text and its statement type, joined by
                // "::::".
                return new ModuleScript { Script = module.Select(l => l.Logic() + "::::" + StatementTypeOf(l.GetKind())).ToArray() };
            }
            if (cmd is SparqlQueryGraphAsk)
                return new BoolVal { Value = new SparqlQuery((cmd as SparqlQueryGraphAsk).Query).Ask(reasoner.Triples(Iri(ks))) };
            if (cmd is SparqlQueryGraphSelect)
            {
                var q = new SparqlQuery((cmd as SparqlQueryGraphSelect).Query);
                return new QueryGraphRowsSparqlQueryGraphSelectRows
                {
                    ColumnNames = q.Variables,
                    Rows = q.Solutions(reasoner.Triples(Iri(ks))).Select(s => new QueryGraphRowsSparqlQueryGraphSelectRow { Columns = s.ToDictionary(kv => kv.Key, kv => (object)kv.Value) }).ToArray()
                };
            }
            if (cmd is DescribeProperty)
            {
                var p = (cmd as DescribeProperty).Property;
                // This lists the subject and object pair of every relation through the property,
                // across all instances.
                return new DescribePropertyResult { PropertySubjectObject = reasoner.Instances.SelectMany(i => reasoner.Related(i).Where(r => r.Item1 == p).Select(r => Tuple.Create(i, r.Item2))).ToList() };
            }
            if (cmd is GetSubProperties)
                return new StringsVal { Result = (cmd as GetSubProperties).Property == "⊤" ? reasoner.Roles.OrderBy(r => r).ToArray() : new string[0] };
            if (cmd is GetRuleGraph)
                return new RuleGraphRows { graph = new RuleGraphRow[0] };
            // Any other command type fails the job through Execute's catch.
            throw new NotSupportedException("Unknown identifier command");
        }

        /// <summary>
        /// A row has no attribute values and at most one related instance, which is filled in only
        /// when a role is given.
        /// </summary>
        static QueryGraphRow Row(string instance, string role, string related)
        {
            return new QueryGraphRow
            {
                Instance = instance,
                entKind = EntityKind.Instance,
                AttributeValues = new Dictionary<string, object>(),
                RelatedInstances = role == null ? new Dictionary<string, string>() : new Dictionary<string, string> { { role, related } }
            };
        }

        static IEnumerable<string> Order(IEnumerable<string> names, string ordering)
        {
            // The match is exact and case-sensitive. A null or any other ordering value keeps the
            // source order.
            return ordering == "DESC" ? names.OrderByDescending(n => n) : ordering == "ASC" ? names.OrderBy(n => n) : names;
        }

        static string StatementTypeOf(string kind)
        {
            // Any kind code not listed here is reported as "Concept".
            switch (kind)
            {
                case "SI": return "Instance";
                case "C": return "Constraint";
                case "RU":
                case "AR": return "Rule";
                case "SR": return "Role";
                default: return "Concept";
            }
        }

        string Serialize(Statement s)
        {
            // The serializer takes a paragraph, so the single statement is wrapped in one.
            return tools.SerializeDLAst(new Paragraph(null) { Statements = { s } }, false);
        }

        /// <summary>A DL concept expression, as the query of a job carries it.</summary>
        Node Concept(string query)
        {
            // The query is made into a statement by appending "⊑ ⊤", and the left side of the
            // resulting subsumption is returned; "cat" is parsed as "cat ⊑ ⊤". Text that parses
            // into more than one statement makes Single throw, which fails the job.
            return (tools.GetDLAst(query + " ⊑ ⊤", true).Statements.Single() as Subsumption).C;
        }

        /// <summary>The reasoner over the statements stored in the database.</summary>
        Reasoner Load(string ks)
        {
            // Each stored sentence row's expression is parsed, and the statements of all rows are
            // joined into one sequence.
            var statements = new CassandraModularizer(session, ks).KnowledgeBySentence.Execute()
                .SelectMany(k => tools.GetDLAst(k.expression, true).Statements);
            return new Reasoner(statements);
        }

        /// <summary>Names as IRIs: those of the default namespace under it, prefixed ones under their prefix's namespace.</summary>
        Func<string, string> Iri(string ks)
        {
            // The default namespace comes from the keyspace's configuration table and is put in
            // canonical form.
            var defaultNs = CNLTools.GetCanonicalNs(new CassandraConfigurationManager(session, ks, typeof(JobWorker).Assembly.GetName().Version).DefaultNamespace);
            var nsm = new CassandraNamespaceManager(session, ks, defaultNs);
            return name =>
            {
                var pfx = new DlName { id = name }.Split().term;
                // A name without a prefix is appended to the default namespace. A prefixed name
                // uses its prefix's namespace followed by the name's part before the first '['.
                return pfx == null ? defaultNs + name : nsm.Pfx2Ns(pfx) + name.Substring(0, name.IndexOf('['));
            };
        }

        /// <summary>
        /// The tables that deletedata leaves in place.
        /// </summary>
        static readonly string[] keptTables = { "database_configuration", "done", "owl_ns2pfx" };

        void Truncate(string ks, Func<string, bool> which)
        {
            // The table names come from cluster metadata and are listed before any truncation.
            // Names are quoted so that their case is kept.
            foreach (var t in cluster.Metadata.GetKeyspace(ks).GetTablesNames().Where(which).ToList())
                session.Execute("TRUNCATE \"" + ks + "\".\"" + t + "\"");
        }

        void RunEmpty(string ks, EmptyCommandType type)
        {
            switch (type)
            {
                case EmptyCommandType.CreateDatabaseStart:
                    var modules = new CassandraModularizer(session, ks);
                    // This creates the two knowledge tables that SaveChanges and Load use.
                    modules.Knowledge.CreateIfNotExists();
                    modules.KnowledgeBySentence.CreateIfNotExists();
                    break;
                case EmptyCommandType.CreateDatabaseFinish:
                    session.GetTable<done>(keyspace: ks).CreateIfNotExists();
                    break;
                case EmptyCommandType.deletedata:
                    // Every table except the three kept ones is emptied, so the configuration, the
                    // done table and the namespace prefixes remain.
                    Truncate(ks, t => !keptTables.Contains(t));
                    break;
                case EmptyCommandType.deleteproc:
                    // no graph database procedures: the graph lives in the Cassandra tables
                    break;
                default:
                    // Any other type fails the job.
                    throw new NotSupportedException("Command " + type + " is not run by this server.");
            }
        }

        /// <summary>Writes the reasoner's conclusions into the graph tables, in place of the earlier ones.</summary>
        void Materialize(string ks, Reasoner r)
        {
            // Every table starting with "graph_" is emptied first, so no conclusion from an
            // earlier save remains.
            Truncate(ks, t => t.StartsWith("graph_"));
            var graph = new CassandraLinkedDataProvider(session, ks);
            graph.Begin();
            foreach (var c in r.Concepts)
            {
                foreach (var d in r.Supers(c)) graph.AddSubsumption(c, d);
                // Each concept is also written as subsumed by ⊤ and labelled with its own name.
                graph.AddSubsumption(c, "⊤");
                graph.AddLabel(c, EntityKind.Concept, "NormalForm", c);
            }
            foreach (var i in r.Instances)
            {
                foreach (var c in r.Types(i)) graph.AddInstanceOf(c, i);
                // Each instance is also written as an instance of ⊤.
                graph.AddInstanceOf("⊤", i);
                foreach (var rel in r.Related(i)) graph.AddRelatedInstances(i, rel.Item1, rel.Item2);
                graph.AddLabel(i, EntityKind.Instance, "NormalForm", i);
            }
            foreach (var role in r.Roles)
                graph.AddLabel(role, EntityKind.Role, "NormalForm", role);
            // This ends the batch started by Begin above.
            graph.Commit();
        }
    }
}
