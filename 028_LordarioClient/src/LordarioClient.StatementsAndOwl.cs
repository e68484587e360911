/*
 * Serves the Lordario client's statement, OWL-export, query-building, job-paging,
 * graph-database-configuration and namespace-mapping operations. Most public members check the
 * logged-in user's rights first and rethrow failures as LordarioException. Long work, such as rule
 * graphs and paged results, is queued through jobRequester: the caller gets a Guid and polls for
 * the result. Namespace mappings use a per-database concurrent namespace-to-prefix dictionary in
 * _ns2pfxByDb as a local layer over the stored default mappings. _ns2pfx and _pfx2ns fall back to
 * the mappings manager and write what they find into that layer through _addMapping.
 * getPfx2NsSource and getNs2PfxSource wrap these lookups in closures that parsers and visitors
 * call lazily.
 */
using Cassandra;
using Cassandra.Data.Linq;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text;
using System.Text.RegularExpressions;

using Lordario.ARS;
using Lordario.Configuration;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.CNL.FOL;
using Lordario.CNL.Import;
using Lordario.CNL.Query;
using Lordario.Dispaching;
using Lordario.Graph;
using Lordario.LogManagement;
using Lordario.OwlIntegration;
using Lordario.OwlIntegration.Cassandra;
using Lordario.SPARQL;
using Lordario.Splitting.Cassandra;
using Lordario.UserManagement;
using Lordario.XmlCommand;

using Statement = Lordario.CNL.DL.Statement;
using KnowledgeSentenceLineJS = System.Tuple<System.Guid, System.DateTime, string, System.Collections.Generic.List<string>>;

namespace Lordario.Client
{
    public partial class LordarioClient : ILordarioClient
    {
        #region ILordarioClient Members

        /// <summary>
        /// Checks Read access against the plain database name, but reads statements from the
        /// keyspace name formed by prefixing KEYSPACE_PFX.
        /// </summary>
        public List<StatementResult> GetStatementsOfType(string dbName, StatementType statementsType)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return _getStatements(KEYSPACE_PFX + dbName, statementsType);
            }
            catch (Exception ex)
            {
                // Every failure, an access denial included, is traced as XML and rethrown as
                // LordarioException with the original exception kept as inner.
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Turns the English sentence into its full-URI DL form and looks for a stored row with
        /// exactly that expression. Returns null when no row matches.
        /// </summary>
        public StatementResult GetStatementDetails(string dbName, string statement)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                if (string.IsNullOrWhiteSpace(statement))
                    throw new ArgumentException("Statement can not be empty !");

                // ToFullUri takes a one-element array, so FirstOrDefault picks the single
                // converted sentence. A null result means the conversion produced nothing.
                var dlStatement = ToFullUri(KEYSPACE_PFX + dbName, new string[] { statement }, this.GetUserAccess(GetLoggedInUsername(), dbName)).FirstOrDefault();
                if (dlStatement == null) throw new Exception("Internal exception");

                // Matching is by exact equality on the expression column. The sentence must
                // therefore normalise to the same text as the stored one. The read uses quorum
                // consistency.
                var row = tracingSession.GetTable<knowledge_by_sentence>(null, KEYSPACE_PFX + dbName).Where(kbs => kbs.expression == dlStatement).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute().FirstOrDefault();

                if (row != null)
                    return _distributeStatement(KEYSPACE_PFX + dbName, GetDefaultNamespace(dbName), row);
                else
                    return null;

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Queues a rule-graph job and returns its id at once. The graph itself is read later
        /// through GetRuleGraphResult. A blank startRule leaves ruleToStart as an empty string.
        /// </summary>
        public Guid GetRuleGraph(string dbName, string startRule = "")
        {
            try
            {

                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                string dlstartRule = "";

                if (!String.IsNullOrWhiteSpace(startRule))
                {
                    // The start rule is parsed from English to a DL AST, serialised back to DL
                    // text, then expanded to full URIs. Index 0 takes the single result for the
                    // single input.
                    dlstartRule = ToFullUriDL(KEYSPACE_PFX + dbName, new string[] { tools.SerializeDLAst(tools.GetEN2DLAst(startRule, true, false), false) }, GetDefaultNamespace(dbName), this.GetUserAccess(GetLoggedInUsername(), dbName))[0];
                }


                GetRuleGraph getRuleGraph = new GetRuleGraph();
                getRuleGraph.ruleToStart = dlstartRule;

                // The command is serialised to XML and queued under the keyspace name and the
                // current user. The returned Guid is the only handle to the result.
                return jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(getRuleGraph));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Returns null while the job result is not available. Otherwise each graph row becomes a
        /// (leftSide, rightSide, linkLabel) tuple.
        /// </summary>
        public List<Tuple<string, string, string>> GetRuleGraphResult(Guid jobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(jobID, out result))
                {
                    // The as cast gives null when the result XML holds another command type. The
                    // next line then throws, and that exception is rethrown as LordarioException.
                    var rows = LordarioCommands.ParseXml(result.Result) as RuleGraphRows;
                    return rows.graph.Select(r => Tuple.Create(r.leftSide, r.rightSide, r.linkLabel)).ToList();
                }
                return null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Splits CNL text into sentences and treats annotation lines apart from body sentences. It
        /// parses the body into one DL paragraph and adds annotations taken from the text and from
        /// the caller. OWLConverter then renders the result; owlXml picks the output flavour.
        /// </summary>
        private string GetOWLXML(string dbName, bool owlXml, string cnlSentences, List<AnnotationResult> annotations)
        {
            Paragraph body = null;
            Dictionary<string, Tuple<string, string>> importedOntologies = new Dictionary<string, Tuple<string, string>>();
            AnnotationManager annotationManager = new AnnotationManager();
            string extensionEncnl = ".encnl";

            string newNamespace = null;
            Dictionary<string, List<string>> annotationRecTable = new Dictionary<string, List<string>>();

            string originPrefix = null;
            string file = null;
            string ns = null;

            try
            {
                List<CNLTools.CacheLine> sentences = this.tools.splitSentences(cnlSentences).ToList<CNLTools.CacheLine>();
                var bodyparams = new StringBuilder();
                // Collects the text of every plain annotation line, so all of them are loaded into
                // one AnnotationManager after the loop.
                var annotationToken = "";

                foreach (var s in sentences)
                {
                    if (s.isAnnotation)
                    {
                        // Annotation lines have the form key: value, and sep is the first colon.
                        // The key before it selects the branch.
                        int sep = s.text.IndexOf(':');
                        var key = s.text.Substring(0, sep);
                        // The namespace value loses a trailing period. A quoted value is unquoted
                        // and its doubled quotes collapse. Spaces are removed and backslashes
                        // become slashes. A rooted path gets a file: prefix. Example:
                        // '/data/onto'. becomes /data/onto, then file:/data/onto.
                        if (key.Trim() == "Namespace")
                        {
                            bodyparams.AppendLine(s.text);
                            newNamespace = s.text.Substring(sep + 1).Trim();
                            if (newNamespace.EndsWith("."))
                                newNamespace = newNamespace.Substring(0, newNamespace.Length - 1);
                            if (newNamespace.StartsWith("\'") && newNamespace.Length > 2)
                                newNamespace = newNamespace.Substring(1, newNamespace.Length - 2).Replace("\'\'", "\'");
                            newNamespace = newNamespace.Replace(" ", "");
                            newNamespace = newNamespace.Replace("\\", "/");

                            if (Path.IsPathRooted(newNamespace))
                                newNamespace = "file:" + newNamespace;
                        }
                        else if (key.Trim() == "References")
                        {

                            bodyparams.AppendLine(s.text);
                            // Each reference match is split into originPrefix, file and ns through
                            // ref parameters. These locals are declared outside the loop.
                            foreach (Match pair in CNLTools.ParseReferences(s.text.Substring(sep)))
                            {
                                CNLTools.GetReferencePieces(pair, ref originPrefix, ref file, ref ns);

                                // For .encnl files the name is rebuilt with extensionEncnl and
                                // converted into an IRI string by OWLConverter.
                                if (file.ToLower().EndsWith(".encnl"))
                                {
                                    file = OWLConverter.PathToIRIString(file.Substring(0, file.Length - ".encnl".Length) + extensionEncnl);
                                }

                                // A missing prefix falls back to the file value without ./ and the
                                // extension; for example, ./animals.encnl would give animals. A
                                // missing namespace falls back to the file value.
                                if (String.IsNullOrEmpty(originPrefix))
                                    originPrefix = file.Replace("./", "").Replace(extensionEncnl, "");

                                if (String.IsNullOrEmpty(ns))
                                    ns = file;

                                // Only references with a non-blank pfx group are recorded. The
                                // file wins over the namespace; if there is no file, the namespace
                                // stands for both. Dictionary.Add throws on a repeated prefix, and
                                // the outer catch then ends the export.
                                if (!String.IsNullOrWhiteSpace(pair.Groups["pfx"].Value))
                                {
                                    if (!String.IsNullOrEmpty(file))
                                        importedOntologies.Add(pair.Groups["pfx"].Value, Tuple.Create(ns, file));
                                    else if (!String.IsNullOrWhiteSpace(ns))
                                        importedOntologies.Add(pair.Groups["pfx"].Value, Tuple.Create(ns, ns));
                                }
                            }
                        }
                        else
                        {

                            //New: RECONSIDERATION
                            int recKey_Start = s.text.IndexOf(":::");

                            // Reconsideration lines carry a uid, then :::, then a recommendation.
                            // A value of 'Use x'. is trimmed, loses its first and last characters,
                            // then loses its trailing quote, giving Use x. The uid keeps any
                            // spaces around it; only its quotes are removed.
                            if (recKey_Start > 0)
                            {
                                string uid = s.text.Substring(sep + 1, recKey_Start - sep - 1).Replace("'", "");

                                string recommendation = s.text.Substring(recKey_Start + 3).Trim();
                                recommendation = recommendation.Substring(1, recommendation.Length - 2).Trim();
                                recommendation = recommendation.Substring(0, recommendation.Length - 1).Replace("''", "'");

                                if (!annotationRecTable.ContainsKey(uid))
                                    annotationRecTable.Add(uid, new List<string>());

                                // A recommendation already recorded for the same uid is skipped.
                                // Duplicates per uid are never stored twice.
                                if (annotationRecTable[uid].Contains(recommendation))
                                    continue;
                                else
                                    annotationRecTable[uid].Add(recommendation);
                            }
                            else
                            {
                                annotationToken += s.text;
                            }
                        }

                        // Annotation lines never reach body parsing.
                        continue;
                    }

                    // When s.line does not parse but contains a newline, everything up to and
                    // including the first newline is dropped and parsing is retried. A sentence
                    // that never parses, or that throws, is left out of the body. On success the
                    // full s.text is appended.
                    bool reparse;
                    do
                    {
                        reparse = false;
                        try
                        {
                            if (this.tools.GetEN2DLAst(s.line, false, false, null) == null)
                            {
                                int idx = s.line.IndexOf('\n');
                                if (idx != -1)
                                {
                                    s.line = s.line.Substring(idx + 1);
                                    reparse = true;
                                }
                            }
                            else
                                bodyparams.AppendLine(s.text);
                        }
                        catch
                        {
                            // drop sentence
                        }
                    } while (reparse);
                }

                //Load Annotations
                if (!String.IsNullOrWhiteSpace(annotationToken))
                {
                    // The manager is stored on the shared tools instance before the body and
                    // annotation conversions below. With no annotation text, tools.annotMan keeps
                    // whatever it held before.
                    annotationManager.loadW3CAnnotationsFromText(annotationToken);
                    tools.annotMan = annotationManager;
                }

                //Load body
                body = this.tools.GetEN2DLAst(bodyparams.ToString(), false, true, getPfx2NsSource(dbName));





                // Holds ontology-level annotation axioms, which OWLConverter receives apart from
                // the body.
                Paragraph bodyAnnotationParagraph = new Paragraph(null) { Statements = new List<Statement>() };

                // Non-empty annotation groups for ordinary entity kinds are appended to the body.
                // Non-empty groups of kind Ontology go to bodyAnnotationParagraph instead.
                foreach (var annotationGraphAst in this.tools.GetENAnnotations2DLAst(true, getPfx2NsSource(dbName)))
                {
                    if (annotationGraphAst.Key != EntityKind.Ontology && annotationGraphAst.Value != null && annotationGraphAst.Value.Statements.Count > 0)
                        body.Statements.AddRange((annotationGraphAst.Value as Paragraph).Statements);
                    else if (annotationGraphAst.Value != null && annotationGraphAst.Value.Statements.Count > 0)
                        bodyAnnotationParagraph.Statements.AddRange((annotationGraphAst.Value as Paragraph).Statements);
                }



                // Adding external annotations (received from client in request!) to Paragraph 
                if (annotations != null && annotations.Count > 0)
                {
                    // Annotations from the caller are split in the same way by EntityType. Each is
                    // added as one W3CAnnotation under its QueryOrEntity, then turned into DL
                    // annotation axioms per entity kind.
                    AnnotationManager annotationsBodyManager = new AnnotationManager();
                    AnnotationManager annotationsBodyAnnotationsManager = new AnnotationManager();

                    foreach (var aToOntology in annotations.Select(a => Tuple.Create(a.QueryOrEntity, a.EntityType, a.AnnotationObject)))
                    {
                        if (aToOntology.Item2 != EntityKind.Ontology)
                            annotationsBodyManager.Add(aToOntology.Item1, aToOntology.Item2.ToString(), new List<W3CAnnotation>() { aToOntology.Item3 });
                        else
                            annotationsBodyAnnotationsManager.Add(aToOntology.Item1, aToOntology.Item2.ToString(), new List<W3CAnnotation>() { aToOntology.Item3 });
                    }

                    Dictionary<EntityKind, List<DLAnnotationAxiom>> externalBodyAnnotationsDLAxioms = annotationsBodyManager.getDLAnnotationAxioms();
                    Dictionary<EntityKind, List<DLAnnotationAxiom>> externalBodyAnnotationsOntologyDLAxioms = annotationsBodyAnnotationsManager.getDLAnnotationAxioms();

                    if (externalBodyAnnotationsDLAxioms.Count > 0)
                    {
                        foreach (var kv in externalBodyAnnotationsDLAxioms)
                        {
                            body.Statements.AddRange(kv.Value);
                        }
                    }

                    if (externalBodyAnnotationsOntologyDLAxioms.Count > 0)
                    {
                        foreach (var kv in externalBodyAnnotationsOntologyDLAxioms)
                        {
                            bodyAnnotationParagraph.Statements.AddRange(kv.Value);
                        }
                    }
                }



                // The name "Lordario Server" and an empty dictionary are passed with the
                // namespace, the imports and the recommendation table gathered above.
                if (body != null)
                    return OWLConverter.GetOWLXML(body, bodyAnnotationParagraph, owlXml, extensionEncnl, new Dictionary<string, string>(), newNamespace, importedOntologies, null, annotationRecTable, "Lordario Server");
                else
                    throw new LordarioException("Could not export the current ontology because either it is empty or there are some grammatical errors.");
            }
            catch (Exception ex)
            {
                // Only the message survives here; the original exception is not attached as inner
                // and nothing is traced.
                throw new LordarioException(ex.Message);
            }
        }

        /// <summary>
        /// OwlFormat.OwlXml selects OWL/XML output; every other format passes false. The database
        /// name is prefixed with KEYSPACE_PFX before the export.
        /// </summary>
        public string ToOwl(string dbName, string cnlSentences, List<AnnotationResult> annotations, OwlFormat theFormat)
        {
            return GetOWLXML(KEYSPACE_PFX + dbName, theFormat == OwlFormat.OwlXml, cnlSentences, annotations);
        }

        /// <summary>
        /// A bare fragment is wrapped in a complete filler sentence so the parser accepts it. For
        /// rules it becomes the condition of "If ... then Rook is a cook."; for statements it
        /// describes the subject of a subsumption. Any other kind throws InvalidOperationException.
        /// </summary>
        public QueryForResult GetQueryForFragmentOf(string dbName, StatementType kind, string fragment, int offset, int pageSize)
        {
            if (kind == StatementType.Rule)
            {
                var res = GetQueryForSentence(dbName, "If " + fragment + " then Rook is a cook.", offset, pageSize);

                string resP = res.Pattern.Trim();

                // Removes the 3 characters of "If " and the 21 characters of " then Rook is a
                // cook.". This relies on the regenerated pattern keeping exactly that opening and
                // ending.
                resP = resP.Substring("If ".Length, resP.Length - "If ".Length - " then Rook is a cook.".Length);

                return new QueryForResult() { Pattern = resP, SparqlQuery = res.SparqlQuery };
            }
            else if (kind == StatementType.Statement)
            {
                return this.GetQueryForSentence(dbName, "Every-single-thing that is " + fragment + " is a roook.", offset, pageSize);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Parses English, converts it to DL with database prefixes and expands names to full URIs.
        /// Only the first statement is used. Rule-like statements yield a rule query. Class axioms,
        /// instance assertions and keys yield an instances-of query for one concept.
        /// </summary>
        public QueryForResult GetQueryForSentence(string dbName, string sentence, int offset, int pageSize)
        {

            var ast = this.tools.GetENAst(sentence, true);

            var ast2 = this.tools.GetDLAstFromEnAst(ast, true, true, getPfx2NsSource(KEYSPACE_PFX + dbName));
            var visitor = new FullUriVisitor(getPfx2NsSource(KEYSPACE_PFX + dbName), GetDefaultNamespace(dbName));

            visitor.Visit(ast2);

            // A sentence with no DL form yields an empty QueryForResult.
            if (ast2 == null)
                return new QueryForResult();

            SwrlItemList slp= null;
            Node concept = null;
            var statement = ast2.Statements.First();
            if (statement is SwrlStatement)
            {
                slp = (statement as SwrlStatement).slp;
            }
            else if (statement is ExeStatement)
            {
                slp = (statement as ExeStatement).slp;
            }
            else if (statement is Subsumption)
            {
                concept = (statement as Subsumption).C;
            }
            else if (statement is Equivalence)
            {
                // For equivalence, disjointness and disjoint union the first listed concept stands
                // for the whole statement.
                concept = (statement as Equivalence).Equivalents.First();
            }
            else if (statement is Disjoint)
            {
                concept = (statement as Disjoint).Disjoints.First();
            }
            else if (statement is DisjointUnion)
            {
                concept = (statement as DisjointUnion).Union.First();
            }
            else if (statement is InstanceOf)
            {
                concept = (statement as InstanceOf).C;
            }
            else if (statement is HasKey)
            {
                concept = (statement as HasKey).C;
            }
            else
            {
                throw new InvalidOperationException();
            }
            string pattern = null;
            string query = null;

            // The concept path uses a Transform with an empty prefix map to build a paged
            // instances-of query. The pattern "{0}" is a format placeholder.
            if (concept != null)
            {
                var transform = new Transform();

                Dictionary<string, string> prefixes = null;

                Func<Dictionary<string, string>> prefixGetter = () => new Dictionary<string, string>();

                transform.setOWLDataFactory("", prefixGetter, Lordario.CNL.EN.CNLFactory.lex);

                List<string> generatedProperties = new List<string>();
                List<string> propertiesWithInverses = new List<string>();

                string variable;

                pattern = "{0}";

                query = transform.ConvertToGetInstancesOf(concept, generatedProperties, propertiesWithInverses, out prefixes, out prefixes, out variable, offset, pageSize);
            }
            else
            {
                // The rule path wraps the rule body in an ExeStatement with empty arguments inside
                // a new paragraph. It generates plain-mode SPARQL with the prefix map "" to "#".
                // The pattern is English regenerated from the original AST.
                var gen = new GenerateSPARQLQueriesForLordarioRules();

                gen.setOWLDataFactory("", () => new Dictionary<string, string> { { "", "#" } }, Lordario.CNL.EN.CNLFactory.lex);

                var para = new Paragraph(null) { Statements = new List<Statement> { new ExeStatement(null) { slp = slp, args = new SwrlVarList(null) } } };

                pattern = tools.GetENFromAstSentence(ast, false, true);

                gen.plainmode = true;

                query = gen.Generate(para, offset, pageSize);
            }
            return new QueryForResult()
            {
                SparqlQuery = query,
                Pattern = pattern
            };
        }

        /// <summary>
        /// A pageSize of 0 means _defaultPageSize. If the result exists and has more rows, a
        /// follow-up job is queued with the same database, command, page size and the stored
        /// Offset. No more rows gives Guid.Empty and false. A missing result returns the same id
        /// and true, so the caller polls again.
        /// </summary>
        public bool FetchNext(Guid jobId, out Guid nextJob, int pageSize = 0)
        {
            if (pageSize == 0)
                pageSize = _defaultPageSize;

            Lordario.Dispaching.JobInfo jInfo;
            bool exists = jobRequester.TryGetJobResult(jobId, out jInfo);

            if (exists)
            {
                if (jInfo.IsMore)
                    nextJob = jobRequester.AddJob(jInfo.CommandDatabase, GetLoggedInUsername(), jInfo.Command, pageSize, jInfo.Offset);
                else
                    nextJob = Guid.Empty;

                return jInfo.IsMore;
            }
            else
            {
                nextJob = jobId;
                return true;
            }
        }

        #endregion

        public void SetGraphDatabaseConfiguration(GraphBackend graphDb, Dictionary<string, object> config)
        {
            try
            {
                // Needs the Admin role, not database access. The manager checks the configuration
                // and then saves it through the Cassandra session.
                if (!HaveAccess(UserRole.Admin, GetUserRole(GetLoggedInUsername())))
                    throw new UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                var manager = new CassandraUtils.GraphDatabaseConfigurationManager(tracingSession);
                manager.checkAndSaveConfiguration(graphDb, config);
            }
            catch (Exception ex)
            {
                throw new LordarioException(ex.Message);
            }
        }

        public Dictionary<string, object> GetGraphDatabaseConfiguration(GraphBackend graphDb)
        {
            try
            {
                if (!HaveAccess(UserRole.Admin, GetUserRole(GetLoggedInUsername())))
                    throw new UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                var manager = new CassandraUtils.GraphDatabaseConfigurationManager(tracingSession);
                // Returns the stored configuration, or the defaults when none is stored.
                return manager.GetDatabaseConfigurationOrDefault(graphDb);
            }
            catch (Exception ex)
            {
                throw new LordarioException(ex.Message);
            }
        }

        public void ResetGraphDatabaseConfiguration(GraphBackend graphDb)
        {
            try
            {
                // Also Admin-only; the reset itself is left to the configuration manager.
                if (!HaveAccess(UserRole.Admin, GetUserRole(GetLoggedInUsername())))
                    throw new UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                var manager = new CassandraUtils.GraphDatabaseConfigurationManager(tracingSession);
                manager.ResetConfiguration(graphDb);
            }
            catch (Exception ex)
            {
                throw new LordarioException(ex.Message);
            }
        }

        #region internal

        /// <summary>
        /// The namespace must be a well-formed URL and the prefix must not be one. Local scope
        /// changes only the in-memory layer, and for Master users the manager too. With overwrite,
        /// an equal namespace keeps its stored key and gets the new prefix. Without overwrite, an
        /// equal namespace means false. Global scope adds locally without overwriting and returns
        /// the manager's result.
        /// </summary>
        bool _addMapping(string dbName, string ns, string pfx, MappingType scope, bool overwrite)
        {
            if(!IsUrlWellFormed(ns))
                throw new ArgumentException(String.Format("Namespace: {0} is in wrong format.", ns));
            if(IsUrlWellFormed(pfx))
                throw new ArgumentException(String.Format("Prefix: {0} is in wrong format - it can not be an uri.", pfx));
            ns = CNLTools.GetCanonicalNs(ns);
            CassandraNamespaceManager cnm = this.getDefaultMappingsManager(dbName);
            // On first use for a database the local layer is seeded from the stored mappings.
            var ns2pfx = _ns2pfxByDb.GetOrAdd(dbName, _initializeLocalNs2Pfx);
            
            if(scope == MappingType.Local)
            {
                try
                {
                    var userAccess = GetUserAccess(GetLoggedInUsername(), dbName);
                    if(userAccess != null && userAccess.Value == AccessLevel.Master)
                    {
                        cnm.AddEntry(pfx, ns);
                    }
                }
                catch(ArgumentException)
                {
                    //that means no config yet - we catch this and we do not need to specify namespace in graph db
                }
                if(overwrite)
                {
                    // FirstOrDefault on key/value pairs returns default(KeyValuePair) when nothing
                    // matches. Comparing with default is how absence is detected.
                    var tempPair = ns2pfx.FirstOrDefault(n2p => n2p.Value == pfx);
                    if (!tempPair.Equals(default(KeyValuePair<string, string>)))
                    {
                        if (!cnm.NamespacesEqual(tempPair.Key, ns))
                        {
                            throw new ArgumentException(String.Format("Prefix: {0} is already associated with namespace: {1}, please change it for other.", pfx, tempPair.Key));
                        }
                    }
                    // An existing entry that NamespacesEqual treats as the same namespace keeps
                    // its stored key. That stops a second spelling from adding a duplicate entry.
                    var tempPair2 = ns2pfx.FirstOrDefault(n2p => cnm.NamespacesEqual(n2p.Key, ns));
                    if (!tempPair2.Equals(default(KeyValuePair<string, string>)))
                    {
                        ns = tempPair2.Key;
                    }
                    ns2pfx.AddOrUpdate(ns, pfx, (oldns, oldPfx) => pfx);
                    return true;
                }
                else
                {
                    // Returns false when an equal namespace already exists; otherwise TryAdd
                    // decides.
                    return ns2pfx.Any(n => cnm.NamespacesEqual(n.Key, ns)) ? false : ns2pfx.TryAdd(ns, pfx);
                }
            }
            else
            {
                ns2pfx.TryAdd(ns, pfx);
                return cnm.AddEntry(pfx, ns, overwrite);
            }
        }

        string _ns2pfx(string dbName, string ns)
        {
            ns = CNLTools.GetCanonicalNs(ns);

            string pfx;
            // This GetOrAdd creates an empty dictionary, while _addMapping seeds one. Whichever
            // runs first for a database fixes its starting content.
            if (_ns2pfxByDb.GetOrAdd(dbName, new ConcurrentDictionary<string, string>()).TryGetValue(ns, out pfx))
                return pfx;

            string defaultPfx = getDefaultMappingsManager(dbName).Ns2Pfx(ns);

            // When the manager returns the namespace itself, nothing is recorded. Any other answer
            // is cached locally with overwrite.
            if (ns != defaultPfx)
                _addMapping(dbName, ns, defaultPfx, MappingType.Local, true);

            return defaultPfx;
        }

        /// <summary>
        /// Value factory for GetOrAdd: a copy of the stored mappings for that database.
        /// </summary>
        ConcurrentDictionary<string, string> _initializeLocalNs2Pfx(string key)
        {
            return new ConcurrentDictionary<string, string>(getDefaultMappingsManager(key).GetStoredNs2Pfx());
        }

        string defaultNamespaceProvider(string dbName)
        {
            return getDefaultMappingsManager(dbName).DefaultNamespace;
        }

        /// <summary>
        /// Empty input returns 0 before any check. Local mappings need Read access; global ones
        /// need Master. Returns how many pairs were added. An exception from one pair stops the
        /// rest, and earlier pairs stay added.
        /// </summary>
        public int AddMapping(string dbName, Dictionary<string, string> ns2pfx, MappingType scope = MappingType.Local, bool overwrite = true)
        {
            if (ns2pfx.Count == 0)
                return 0;
            if (!IsDatabaseExist(dbName))
                throw new ArgumentException(String.Format("Database: {0} does not exist.", dbName));
            if (scope == MappingType.Local)
                CheckAccess(dbName, AccessLevel.Read, String.Format("User: {0} does not have access to database: {1}", GetLoggedInUsername(), dbName));
            else
                CheckAccess(dbName, AccessLevel.Master, String.Format("You need access level: Master to change the Global namespaces. Your access level to database: {0} is: {1}", dbName, this.GetUserAccess(GetLoggedInUsername(), dbName).ToString()));

            int ans = 0;
            foreach (var pair in ns2pfx)
            {
                if (_addMapping(KEYSPACE_PFX + dbName, pair.Key, pair.Value, scope, overwrite))
                {
                    ans++;
                }
            }
            return ans;
        }

        public int RemoveMapping(string dbName, Dictionary<string, string> ns2pfx, MappingType scope = MappingType.Local)
        {
            if (!IsDatabaseExist(dbName))
                throw new ArgumentException(String.Format("Database: {0} does not exist.", dbName));
            if (scope == MappingType.Local)
            {
                CheckAccess(dbName, AccessLevel.Read, String.Format("User: {0} does not have access to database: {1}", GetLoggedInUsername(), dbName));
                ConcurrentDictionary<string, string> ns2pfx_local;
                // Local removal only works once a dictionary exists for the keyspace; otherwise 0
                // is returned.
                if (_ns2pfxByDb.TryGetValue(KEYSPACE_PFX + dbName, out ns2pfx_local))
                {
                    int ans = 0;
                    foreach (var pair in ns2pfx)
                    {
                        string key = CNLTools.GetCanonicalNs(pair.Key);
                        string value;
                        string objekt;
                        // A pair is removed only when the stored prefix for the canonical
                        // namespace equals the given prefix.
                        if (ns2pfx_local.TryGetValue(key, out value) && value == pair.Value)
                        {
                            if (ns2pfx_local.TryRemove(key, out objekt))
                            {
                                ans++;
                            }
                        }
                    }
                    return ans;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                CheckAccess(dbName, AccessLevel.Master, String.Format("You need access level: Master to change the Global namespaces. Your access level to database: {0} is: {1}", dbName, this.GetUserAccess(GetLoggedInUsername(), dbName).ToString()));
                CassandraNamespaceManager cnm = this.getDefaultMappingsManager(KEYSPACE_PFX + dbName);
                int ans = 0;
                foreach (var pair in ns2pfx)
                {
                    // Global removal needs Master access and counts the pairs the manager reports
                    // as removed.
                    if (cnm.RemoveEntry(CNLTools.GetCanonicalNs(pair.Key), pair.Value))
                    {
                        ans++;
                    }
                }
                return ans;
            }
        }

        /// <summary>
        /// The closure captures only dbName, so each call sees the mappings current at that moment.
        /// </summary>
        Func<string, string> getNs2PfxSource(string dbName)
        {
            return (ns => _ns2pfx(dbName, ns));
        }

        /// <summary>
        /// Resolves a prefix in this order: a blank prefix gives the default namespace, then an
        /// explicit &lt;IRI&gt;, then pfx2NsLocal, then a reverse search of the local layer, then
        /// the stored defaults. A result from the stored defaults is cached locally.
        /// </summary>
        string _pfx2ns(string dbName, string pfx, Dictionary<string, string> pfx2NsLocal = null)
        {
            if (String.IsNullOrWhiteSpace(pfx))
            {
                return GetConfigurationManager(dbName, null).DefaultNamespace;
            }
            if (pfx.StartsWith("<") && pfx.EndsWith(">"))
            {
                string withoutBrackets = pfx.Substring(1, pfx.Length - 2);

                if (!withoutBrackets.EndsWith("/") && !withoutBrackets.EndsWith("#") && !withoutBrackets.Contains("#"))
                    withoutBrackets += "#";

                string ns = withoutBrackets;
                if (IsUrlWellFormed(ns))
                {
                    return ns;
                }
                else
                {
                    throw new ArgumentException(String.Format("Given prefix: {0} looks like a namespace but is in wrong format.", pfx));
                }
            }

            if (pfx2NsLocal != null && pfx2NsLocal.ContainsKey(pfx))
            {
                return pfx2NsLocal[pfx];
            }

            // Reverse lookup scans the namespace-to-prefix pairs and takes the first one whose
            // prefix matches.
            var localNs = _ns2pfxByDb.GetOrAdd(dbName, new ConcurrentDictionary<string, string>()).FirstOrDefault(n2p => n2p.Value == pfx);
            if (!localNs.Equals(default(KeyValuePair<string, string>)))
            {
                return localNs.Key;
            }
            string ns_ = getDefaultMappingsManager(dbName).Pfx2Ns(pfx);
            // Caching goes through _addMapping, whose URL checks can throw when the stored
            // namespace or prefix fails them.
            _addMapping(dbName, ns_, pfx, MappingType.Local, true);
            return ns_;
        }

        Func<string, string> getPfx2NsSourceIncludingLocalFilePrefixes(string dbName, Dictionary<string, string> pfx2NsLocal = null)
        {
            // File-local prefixes in pfx2NsLocal are checked before the database mappings.
            return (pfx => _pfx2ns(dbName, pfx, pfx2NsLocal));
        }

        Func<string, string> getPfx2NsSource(string dbName)
        {
            return (pfx => _pfx2ns(dbName, pfx));
        }
        #endregion
    }
}
