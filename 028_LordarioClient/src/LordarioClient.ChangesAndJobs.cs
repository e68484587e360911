/*
 * Implements the database-maintenance, change-saving and job-tracking operations of the client,
 * most of which are queued as XML commands through jobRequester and tracked by the Guid it
 * returns. Public methods take a bare database name and add KEYSPACE_PFX to it before talking to
 * the configuration, user and job stores, while job records carry the prefixed name and strip it
 * when checking access. Saving changes first rewrites English (CNL) or DL sentences into DL with
 * full URIs via ToFullUri or ToFullUriDL, registering any prefix mappings met on the way, and then
 * submits a SaveChanges job. Permission checks go through HaveAccess, which also checks that the
 * server is ready, and most public methods log failures and rethrow them wrapped in
 * LordarioException with an XML message.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Threading;
using System.Runtime.CompilerServices;
using Lordario.Dispaching;
using ICSharpCode.SharpZipLib.Zip;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.EN;
using Lordario.CNL.DL;
using Lordario.OwlIntegration;
using Lordario.OwlIntegration.Cassandra;
using Lordario.Splitting.Cassandra;
using Lordario.Graph.Cassandra;
using Lordario.Dispatching.Cassandra.WithCache;
using Lordario.Dispaching;
using Lordario.UserManagement;
using Lordario.UserManagement.Cassandra;
using Lordario.Configuration;
using Lordario.Configuration.Cassandra;
using Lordario.CassandraTools;
using Lordario.XmlCommand;
using Cassandra;
using Statement = Lordario.CNL.DL.Statement;

namespace Lordario.Client
{
    public partial class LordarioClient : ILordarioClient
    {
        /// <summary>
        /// Removes a database: checks that it exists, then that the caller has OWNER access, then
        /// drops the cached namespace mappings and access entries before deleting the Cassandra
        /// keyspace.
        /// </summary>
        public void DropDatabase(string dbName)
        {
            try
            {
                if (DatabaseExists(dbName))
                {
                    // A missing database is only traced, so the access check applies only to
                    // databases that exist.
                    if (!HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.OWNER, GetUserAccess(GetLoggedInUsername(), dbName)))
                        throw new UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));

                    NamespaceManager nsMap; ConcurrentDictionary<string, string> ns2pfx;

                    // Virtuoso-backed databases need a deleteproc job to finish before the
                    // keyspace goes, because after that the job would have no database to run
                    // against.
                    if (GetConfigurationManager(KEYSPACE_PFX + dbName).GraphDatabase == GraphBackend.Virtuoso)
                    {
                        {
                            // Virtuoso specifics: when we want to drop graph in Virtuoso, we have to first delete all the 
                            // stored procedures in the Virtuoso (the backend is aware only of the Cassandra)
                            Guid jobId = jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new EmptyCommand { CmdType = EmptyCommandType.deleteproc }), 0);
                            // Poll counter: each pass sleeps 10 ms, and the loop throws once x
                            // passes 1000, so the wait is capped at about ten seconds.
                            int x = 0;
                            while (!IsProcessCompleted(jobId))
                            {
                                Thread.Sleep(10);
                                if (x > 1000)
                                    throw new Exception("Waited too much for dropping virtuoso database. Something is wrong?");
                                x++;
                            }
                        }
                    }

                    // Removing the cached mapping managers and ns2pfx tables ensures that a
                    // database later recreated under the same name does not reuse stale prefixes.
                    _defaultMappingsManagerByDb.TryRemove(dbName, out nsMap);

                    _ns2pfxByDb.TryRemove(dbName, out ns2pfx);

                    // Access records are deleted before the keyspace itself.
                    _userManager.DeleteAccessToDatabase(KEYSPACE_PFX + dbName);
                    tracingSession.DeleteKeyspaceIfExists(KEYSPACE_PFX + dbName);
                    traceingCluster.RefreshSchema(); // action to ensure that all sessions know about changes
                }
                else Trace.WriteLine(String.Format("Can not drop non existing database {0}.", dbName));
            }
            catch (Exception e)
            {
                // The XML message built by Ext.GetXmlString is what GetExceptionFromXmlError can
                // later turn back into a typed exception.
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        /// <summary>
        /// Empties a database without dropping it. Unlike DropDatabase, the OWNER check comes
        /// before the existence check, so a caller without rights gets an exception even for a
        /// missing database.
        /// </summary>
        public void TruncateDatabase(string dbName)
        {
            try
            {
                if (!HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.OWNER, GetUserAccess(GetLoggedInUsername(), dbName)))
                    throw new UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));

                if (DatabaseExists(dbName))
                {
                    {
                        // As in DropDatabase, Virtuoso stored procedures are removed by a
                        // deleteproc job, waited on with the same ten-second cap, before any data
                        // is deleted.
                        if (GetConfigurationManager(KEYSPACE_PFX + dbName).GraphDatabase == GraphBackend.Virtuoso)
                        {
                            {
                                // Virtuoso specifics: when we want to drop graph in Virtuoso, we have to first delete all the 
                                // stored procedures in the Virtuoso (the backend is aware only of the Cassandra)
                                Guid jobId = jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new EmptyCommand { CmdType = EmptyCommandType.deleteproc }), 0);
                                int x = 0;
                                while (!IsProcessCompleted(jobId))
                                {
                                    Thread.Sleep(10);
                                    if (x > 1000)
                                        throw new Exception("Waited too much for dropping virtuoso database. Something is wrong?");
                                    x++;
                                }
                            }
                        }

                        // The data itself is removed by a deletedata job, queued only after the
                        // deleteproc job has completed.
                        Guid jobId2 = jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new EmptyCommand { CmdType = EmptyCommandType.deletedata }), 0);

                        // Blocks until the deletedata job succeeds, so the method returns only
                        // once the data is gone.
                        _waitForProcessSuccessfullyCompleted(jobId2);
                    }
                }
                else Trace.WriteLine(String.Format("Can not truncate non existing database {0}.", dbName));
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        /// <summary>
        /// Needs READ access and reads the default namespace from the database's configuration
        /// manager, so callers pass the bare name.
        /// </summary>
        public string GetDefaultNamespace(string dbName)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.READ, dbName);

                return GetConfigurationManager(KEYSPACE_PFX + dbName).DefaultNamespace;
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        /// <summary>
        /// Queues a job that extracts a module around the given signature. It needs WRITEADD
        /// access, not READ, and each signature entry is first converted from English naming to the
        /// canonical form of this database.
        /// </summary>
        public Guid ReadModule(string dbName, string[] signature, int reasoningRadius = -1)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.WRITEADD, dbName);

                // The conversion is done per database because naming depends on that database's
                // prefixes and namespaces.
                signature = signature.Select(s => dlEnConverter.EngToCanon(KEYSPACE_PFX + dbName, s)).ToArray();
                // reasoningRadius defaults to -1 and is passed to the command as it is; the caller
                // polls with GetReadModuleResult using the returned Guid.
                return jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new ReadModule
                {
                    Signature = signature,
                    ReasoningRadius = reasoningRadius
                }), 0);
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        /// <summary>
        /// Returns null while the job has no result. Otherwise each script entry has the form "DL
        /// text::::statement type"; only the DL part is used, and it is turned back into English
        /// with the database's prefixes.
        /// </summary>
        public string[] GetReadModuleResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo job;
                if (jobRequester.TryGetJobResult(JobID, out job))
                {
                    // The job result is XML that is expected to parse as a ModuleScript.
                    ModuleScript res = LordarioCommands.ParseXml(job.Result) as ModuleScript;
                    var r = res.Script;
                    var r2 = new string[r.Length];
                    for (int i = 0; i < r.Length; i++)
                    {
                        var t = r[i].Split(new string[] { "::::" }, StringSplitOptions.None);
                        var t6 = tools.GetDLAst(t[0], true);
                        // Strips the default namespace, found from the job's prefixed database
                        // name, so that entities in it come out without a prefix in the English
                        // output.
                        new RemoveDefaultPfxVisitor((string)null,GetDefaultNamespace(job.CommandDatabase.Replace(KEYSPACE_PFX,""))).Visit(t6);
                        // Only the first statement of each parsed entry is rendered.
                        r2[i] = tools.GetENDLFromAst(t6.Statements.First(),false,getNs2PfxSource(job.CommandDatabase));
                    }
                    return r2;
                }
                return null;
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }

        /// <summary>
        /// statement types are organized by type parameter
        /// </summary>
        public Dictionary<StatementType, List<string>> GetReadModuleResultWithSentenceType(Guid JobID)
        {
            // Like GetReadModuleResult, but groups the English sentences by the statement type
            // written after "::::" in each script entry.
            try
            {
                Lordario.Dispaching.JobInfo job;
                if (jobRequester.TryGetJobResult(JobID, out job))
                {
                    ModuleScript res = LordarioCommands.ParseXml(job.Result) as ModuleScript;
                    var r = res.Script;
                    Dictionary<StatementType, List<String>> r2 = new Dictionary<StatementType, List<String>>();
                    // Every StatementType gets an empty list up front, so callers can index any
                    // type without a missing-key check.
                    foreach (var sType in Enum.GetNames(typeof(StatementType)))
                    {
                        var st = (StatementType)Enum.Parse(typeof(StatementType), sType);
                        r2.Add(st, new List<String>());
                    }
                    for (int i = 0; i < r.Length; i++)
                    {
                        var t = r[i].Split(new string[] { "::::" }, StringSplitOptions.None);
                        StatementType sentenceType = StatementType.Annotation; // default
                        // An entry whose type text does not parse as a StatementType stops the
                        // whole call with an exception, which is then wrapped.
                        if (Enum.TryParse(t[1], out sentenceType))
                        {
                            var res2 = tools.GetDLAst(t[0], true).Statements.First();
                            var r4 = tools.GetENDLFromAst(res2,false,getNs2PfxSource(job.CommandDatabase));
                            r2[sentenceType].Add(r4);
                        }
                        else throw new Exception("The type " + t[1] + " is not known.");
                    }
                    return r2;
                }
                return null;
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }

        /// <summary>
        /// Defines default namespace if it is given.
        /// </summary>
        /// <param name="accessLevel">if null then no default pfx2ns mapping will be used.</param>
        private List<string> ToFullUri(string dbName, string[] cnlSentences, AccessLevel? accessLevel)
        {
            // Converts English sentences to DL strings with full URIs. References, W3C annotation
            // and Namespace lines are not output as logic; they register prefix mappings or set
            // the default namespace instead. The result has no duplicates and keeps the order of
            // first appearance.
            var resultSentences = new List<string>();

            // A null input gives an empty list, so SaveChangesEN can pass either side of the
            // change as null.
            if (cnlSentences == null)
                return resultSentences;

            // Prefixes used in annotations without a known namespace are collected here and
            // checked only at the end, after every line's mappings have been registered.
            List<string> unknownPrefixes = new List<string>();
            List<string> logicSentences = new List<string>();
            AnnotationManager store = new AnnotationManager();
            // Set by a "Namespace:" line; if several appear, the last one wins. When none appears,
            // the database default is used.
            string defaultLocalNamespace = null;
            string base_uri = null, pfx = null, tmp_pfx = null;

            foreach (var s in cnlSentences)
                foreach (var r2 in tools.SplitENIntoLines(s).ToList())
                {
                    // Blank lines and bare sentence terminators produced by the line splitter are
                    // skipped.
                    if (string.IsNullOrWhiteSpace(r2) || r2 == "\r\n.")
                        continue;
                    if (CNLTools.CacheLine.CheckIfAnnotation(r2))
                    {
                        // A References line can define several references. Each is registered as a
                        // Local mapping, and also as a Default mapping when the caller is OWNER.
                        // If both a temporary prefix and a prefix are present, the temporary
                        // prefix is used.
                        if (r2.StartsWith("References:") && CNLTools.CacheLine.refsRg.IsMatch(r2))
                        {
                            foreach (Match m in CNLTools.CacheLine.refsRg.Matches(r2))
                            {
                                CNLTools.GetReferencePieces(m, ref base_uri, ref pfx, ref tmp_pfx);

                                if (!String.IsNullOrEmpty(tmp_pfx))
                                {
                                    // accessLevel is nullable, so a null level never equals OWNER
                                    // and only Local mappings are added.
                                    _addMapping(dbName, tmp_pfx, base_uri, MappingType.Local, true);
                                    if (accessLevel == AccessLevel.OWNER)
                                        _addMapping(dbName, tmp_pfx, base_uri, MappingType.Default, false);
                                }
                                else if (!String.IsNullOrEmpty(pfx))
                                {
                                    _addMapping(dbName, pfx, base_uri, MappingType.Local, true);
                                    if (accessLevel == AccessLevel.OWNER)
                                        _addMapping(dbName, pfx, base_uri, MappingType.Default, false);
                                }
                                else throw new ArgumentException("At least one of the following have to be specified in reference definition: namespace, ontology path");
                            }
                            // References lines never reach the logic sentences.
                            continue;
                        }
                        if (r2.StartsWith(AnnotationManager.ANNOTATION_START)) {
                            // Each annotation line is loaded into its own manager and then
                            // appended to store, so the prefixes defined by that line alone can be
                            // read and registered.
                            AnnotationManager am = new AnnotationManager();
                            // Subject ids are turned into DL form as anonymous-kind names when the
                            // annotations are loaded.
                            am.loadW3CAnnotationsFromText(r2, withoutValidation: false, transformSubjectId: (x=>
                                ENNameingConvention.ToDL(new EnName { id = x }, endict.WordKind.ANON).id
                                )); 
                            store.appendAnnotations(am);
                            foreach (KeyValuePair<string, Tuple<string, string>> pfx2ns in am.getPfx2NsDefinedInLoadedAnnotations())
                            {
                                
                                // The dictionary key is used as the namespace and Item1 of the
                                // value as the prefix.
                                _addMapping(dbName, pfx2ns.Value.Item1, pfx2ns.Key, MappingType.Local, true);
                                if(accessLevel == AccessLevel.OWNER)
                                    _addMapping(dbName, pfx2ns.Value.Item1, pfx2ns.Key, MappingType.Default, false);
                            }

                            foreach (var up in am.getUnknownPrefixesInAnnotations()) 
                                if (!unknownPrefixes.Contains(up))
                                    unknownPrefixes.Add(up);            
                        }

                            
                            
                            else if (r2.StartsWith("Namespace:")) // checking for default namespace lines
                                defaultLocalNamespace = tools.GetNamespaceFromNamespaceLine(r2);
                        
                        // Every annotation line, whether used or not, is skipped from the logic
                        // sentences.
                        continue;
                    }
                    // Duplicate logic lines are dropped before parsing, to avoid converting the
                    // same sentence twice.
                    if (!logicSentences.Contains(r2))
                        logicSentences.Add(r2);
                }
            // Built after the loop so that mappings added by References and annotation lines in
            // this same input are visible when URIs are expanded.
            var pfx2NsSource = getPfx2NsSource(dbName);
            var defaultNamespace = pfx2NsSource(null); // the pfx null returns the default mapping
            // A local Namespace line overrides the database default for relative names in this
            // batch.
            var fullUriVisitor = new FullUriVisitor(pfx2NsSource, defaultLocalNamespace??defaultNamespace);
            var dlModSimplifier = new DLModSimplifier();
            foreach (var s in logicSentences)
            {
                // Only the first statement of each parsed line is kept; each line is expected to
                // hold one sentence.
                var res = tools.GetEN2DLAst(s, true).Statements.First(); //StatementDL or DLAnnotationAxiom
                var par = new Paragraph { Statements = new List<Statement> { res } };
                fullUriVisitor.Visit(par);
                // The simplifier runs after URI expansion, and the result is serialized without
                // extra formatting and trimmed so the duplicate check compares normalized strings.
                par = dlModSimplifier.Visit(par) as Paragraph;
                var r = tools.SerializeDLAst(par, false).Trim();
                if (!resultSentences.Contains(r))
                    resultSentences.Add(r);
            }

            
            // Annotations are emitted only if at least one subject was loaded; store is also set
            // on tools for the later conversion.
            if ( store.GetAnnotationSubjects().Count > 0)
            {
                tools.annotMan = store;
                // the Annotations are organized as Dictionaries indexed by types of annotation subject
                var statements = new Paragraph { Statements = new List<Statement>() };
                // getDLAnnotationAxioms groups axioms by subject type; all groups are flattened
                // into one paragraph before each axiom is expanded on its own.
                foreach(var annotationsByType in store.getDLAnnotationAxioms(getPfx2NsSource(dbName))) // use special method to achieve full URIs
                    statements.Statements.AddRange(annotationsByType.Value);// since the annotations are already parsed in dl, we do not need parsing here
                foreach(var s in statements.Statements)
                {
                    var par = new Paragraph { Statements = new List<Statement> { s } };
                    fullUriVisitor.Visit(par);
                    var r = tools.SerializeDLAst(par, false).Trim();

                    if (!resultSentences.Contains(r))
                        resultSentences.Add(r);   
                }
            }

            // A prefix that still resolves to blank after all mappings are registered makes the
            // save fail, so that no annotation is stored with an unresolvable prefix.
            foreach (var up in unknownPrefixes)
                if (string.IsNullOrWhiteSpace(_pfx2ns(dbName, up, null)))
                    throw new Exception("Cannot save the cnl because an annotation uses a prefix for which I do not know the namespace.");

            return resultSentences;
        }

        /// <summary>
        /// Expands prefixed names in DL sentences to full URIs. Prefixes come from the database
        /// plus the optional pfx2NsLocal map, and relative names resolve against defaultNamespace.
        /// Unlike ToFullUri, duplicates are not removed and blank lines are skipped.
        /// </summary>
        private List<string> ToFullUriDL(string dbName, string[] dlSentences, string defaultNamespace, AccessLevel? accessLevel, Dictionary<string, string> pfx2NsLocal = null)
        {
            var resultSentences = new List<string>();

            if (dlSentences == null)
                return resultSentences;
            // Holds the canonical form of each namespace in pfx2NsLocal, so prefixes from the
            // given file take part in URI expansion.
            Dictionary<string, string> localPfx2NsMap = new Dictionary<string, string>(); 

            if(pfx2NsLocal!=null)
                foreach(var k in pfx2NsLocal)
            {
                var ns = CNLTools.GetCanonicalNs(k.Value);
                localPfx2NsMap.Add(k.Key, ns);
                // Each local prefix is stored as a Local mapping, and as a Default mapping when
                // the caller is OWNER; the canonical namespace and the key are passed in this
                // order here.
                _addMapping(dbName, ns, k.Key, MappingType.Local, false);
                if (accessLevel == AccessLevel.OWNER)
                    _addMapping(dbName, ns, k.Key, MappingType.Default, false);
            }

            // The local file prefixes are combined with the database's own source for this batch
            // only.
            var fullUriVisitor = new FullUriVisitor(getPfx2NsSourceIncludingLocalFilePrefixes(dbName, localPfx2NsMap), defaultNamespace);
            foreach (var s in dlSentences)
            {
                if (string.IsNullOrWhiteSpace(s))
                    continue;
                var res = tools.GetDLAst(s, true);
                fullUriVisitor.Visit(res);
                // Annotation axioms on a class carry a DL class expression as their subject. The
                // expression is parsed, expanded and serialized separately, because the visitor
                // does not rewrite inside the subject string.
                if(res.Statements.First() is DLAnnotationAxiom)
                    if((res.Statements.First() as DLAnnotationAxiom).subjKind.ToLower() == EntityKind.CLASS.ToString().ToLower())
                {
                    var ann = res.Statements.First() as DLAnnotationAxiom;
                    // Doubled single quotes in the subject are turned into double quotes before
                    // parsing, and again on the serialized text, which also has its line breaks
                    // removed so the subject stays on one line.
                    var r = tools.GetDLAst(ann.subject.Replace("''","\""),true);
                    fullUriVisitor.Visit(r);
                    ann.subject = tools.SerializeDLAst(r, false).Replace("\r\n","").Replace("''","\"");
                    res.Statements[0] = ann;
                }
                resultSentences.Add(tools.SerializeDLAst(res, false).Trim());
            }
            return resultSentences;
        }

        /// <summary>
        /// Treats the input as English and forwards to SaveChangesEN unchanged.
        /// </summary>
        public Guid SaveChanges(string dbName, string[] toAddLogic, string[] toDelLogic, bool checkModalities, int bulkUploadPhase = 0)
        {
            return SaveChangesEN(dbName, toAddLogic, toDelLogic, checkModalities, bulkUploadPhase);
        }

        /// <summary>
        /// Saves English additions and deletions as one job. A missing database is created with a
        /// fixed default namespace before the write check, and the caller's access level decides
        /// whether new prefixes also become database defaults.
        /// </summary>
        public Guid SaveChangesEN(string dbName, string[] toAddLogic, string[] toDelLogic, bool checkModalities, int bulkUploadPhase = 0)
        {
            try
            {
                if (!IsDatabaseExist(dbName))
                    CreateDatabase(dbName, default_namespace: "http://ontology.example/testontology.owl#");


                CheckLoggedUserAccess(AccessLevel.WRITEADD, dbName); // check user's write access

                // Both sides use the same access lookup, so an OWNER's References lines become
                // Default mappings whether they sit in the add list or the delete list.
                string[] toAdd = ToFullUri(KEYSPACE_PFX + dbName, toAddLogic, GetUserAccess(GetLoggedInUsername(), dbName)).ToArray();
                string[] toDel = ToFullUri(KEYSPACE_PFX + dbName, toDelLogic, GetUserAccess(GetLoggedInUsername(), dbName)).ToArray();

                // IsPureDL is true because both lists have already been converted to DL.
                if (toAdd.Length != 0 || toDel.Length != 0)
                    return jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new SaveChanges { ToAdd = toAdd, ToDel = toDel, checkModalities = checkModalities, IsPureDL = true, bulkUploadPhase = bulkUploadPhase }), 0);
                // When nothing is left to change, a job is recorded as already finished, so
                // callers still get a Guid they can poll in the usual way.
                return jobRequester.AddFinishedJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new SaveChanges { ToAdd = toAdd, ToDel = toDel, checkModalities = checkModalities, IsPureDL = true, bulkUploadPhase = bulkUploadPhase }));
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        
        /// <summary>
        /// DL version of SaveChangesEN: sentences are already DL, so only prefixes are expanded,
        /// using the given default namespace or the database's own. pfx2NsLocal supplies extra
        /// prefixes, for example those declared in a loaded file.
        /// </summary>
        public Guid SaveChangesDL(string dbName, string[] toAddLogic, string[] toDelLogic,  bool checkModalities, string defaultNamespace = null, int bulkUploadPhase = 0, Dictionary<string, string> pfx2NsLocal = null )
        {
            try
            {
                if (!IsDatabaseExist(dbName))
                    CreateDatabase(dbName, default_namespace: "http://ontology.example/testontology.owl#");


                CheckLoggedUserAccess(AccessLevel.WRITEADD, dbName); // check user's write access

                // GetDefaultNamespace needs READ access, which the WRITEADD check above is
                // expected to imply.
                if (defaultNamespace == null)
                    defaultNamespace = GetDefaultNamespace(dbName);
                // Canonicalized so that it matches the form used for namespaces stored from
                // pfx2NsLocal.
                defaultNamespace = CNLTools.GetCanonicalNs(defaultNamespace);
                var toAdd = ToFullUriDL(KEYSPACE_PFX + dbName, toAddLogic, defaultNamespace,GetUserAccess(GetLoggedInUsername(), dbName), pfx2NsLocal).ToArray();
                var toDel = ToFullUriDL(KEYSPACE_PFX + dbName, toDelLogic, defaultNamespace,GetUserAccess(GetLoggedInUsername(), dbName), pfx2NsLocal).ToArray();

                // Same empty-change rule as SaveChangesEN: an empty pair gives an already-finished
                // job instead of a queued one.
                if (toAdd.Length != 0 || toDel.Length != 0)
                    return jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new SaveChanges { ToAdd = toAdd, ToDel = toDel, checkModalities = checkModalities, IsPureDL = true, bulkUploadPhase = bulkUploadPhase }), 0);
                return jobRequester.AddFinishedJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(), LordarioCommands.ToXml(new SaveChanges { ToAdd = toAdd, ToDel = toDel, checkModalities = checkModalities, IsPureDL = true, bulkUploadPhase = bulkUploadPhase }));
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, dbName));
                throw new LordarioException(Ext.GetXmlString(e, dbName), e);
            }
        }

        /// <summary>
        /// reads the knowledge version number from the cassandra backend.
        /// 
        /// </summary>
        public long GetKnowledgeVersion(string dbName)
        {
            // Unlike most public methods here, errors are not wrapped in LordarioException. The
            // access check runs before the existence check.
            CheckLoggedUserAccess(AccessLevel.READ, dbName);
            if(!IsDatabaseExist(dbName))
                throw new LordarioException("The database " + dbName + " do not exist.");
            // A new session is opened and switched to the database keyspace, so the tracing
            // session shared elsewhere is not switched away from its own keyspace.
            var s = (Session)(traceingCluster.Connect());
            s.ChangeKeyspace(KEYSPACE_PFX+dbName);
            return new CassandraUtils.KnowledgeVersionManager(s).getKnowledgeVersion();
        }


        /// <summary>
        /// Looks the id up through StatusOfProcess and uses the first entry; an empty list means
        /// the id is unknown. The version is the one recorded on that job entry.
        /// </summary>
        public long GetKnowledgeVersionAfterJob(Guid jobId)
        {
            var info = jobRequester.StatusOfProcess(jobId).ToList();
            if (info.Count() == 0)
                throw new LordarioException("The id you gave is not in the list of finished job.");
            var firstJob = info[0];
            // Job records hold the prefixed keyspace name, so the prefix is stripped before the
            // access check, which takes bare names.
            CheckLoggedUserAccess(AccessLevel.READ, firstJob.CommandDatabase.Replace(KEYSPACE_PFX, ""));

            // the actually saved changes are refected in the styore information - i.e. when the job was successfully executed
            return firstJob.databaseVersion; 
        }

        #region Permission management

        /// <summary>
        /// Every check first asks whether the server is ready and throws with the server's message
        /// if not. Administrators then pass without any per-database access; other users need an
        /// access entry whose level is at least the required one.
        /// </summary>
        private bool HaveAccess(UserRole userRole, AccessLevel minRequiredAccessLevel, AccessLevel? userAccessLevel)
        {
            string exceptionMessage = null;
            if (!IsLordarioServerReady(out exceptionMessage))
                throw new Exception(exceptionMessage);

            if (userRole == UserRole.Administrator) // Admin has always right
                return true;

            // No access entry for this database means no access, whatever the role.
            if (!userAccessLevel.HasValue)
                return false;

            // The comparison uses the declaration order of AccessLevel, so the enum's order
            // decides which levels imply which.
            if (userAccessLevel >= minRequiredAccessLevel)
                return true;

            return false;
        }

        /// <summary>
        /// Role-only variant: the same readiness check and Administrator bypass, then the role must
        /// be at least minRequiredRole in the declaration order of UserRole.
        /// </summary>
        private bool HaveAccess(UserRole minRequiredRole, UserRole userRole)
        {
            string exceptionMessage = null;
            if (!IsLordarioServerReady(out exceptionMessage))
                throw new Exception(exceptionMessage);

            if (userRole == UserRole.Administrator)
                return true;

            if (userRole >= minRequiredRole)
                return true;

            return false;
        }
        #endregion

        /// <summary>
        /// Throws UnauthorizedAccessException with message if user does not have requested access right for given db
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="leastRequiredAccessLvl"></param>
        /// <param name="exceptionMessage">should contain username</param>
        private void CheckAccess(string dbName, AccessLevel leastRequiredAccessLvl, string exceptionMessage)
        {
            // The user name is looked up twice, once for the database access level and once for
            // the role.
            AccessLevel? userAccesLevel = GetUserAccess(GetLoggedInUsername(), dbName);
            if (!HaveAccess(GetUserRole(GetLoggedInUsername()), leastRequiredAccessLvl, userAccesLevel))
                throw new UnauthorizedAccessException(exceptionMessage);
        }

        
        /// <summary>
        /// Rebuilds a typed exception from an error whose message is an XML document. The root
        /// element name selects the type, and its Message attribute becomes the new message; other
        /// root names return the original exception. A message that is not XML makes LoadXml throw.
        /// </summary>
        public static Exception GetExceptionFromXmlError(Exception exc)
		    {
            var doc = new System.Xml.XmlDocument();            
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // message.
            doc.XmlResolver = null;
            doc.LoadXml(exc.Message); 
            var rootElement = doc.DocumentElement;
            switch (rootElement.Name)
            {
                case "MalformedQueryException":
                    {
                        return new MalformedQueryException(rootElement.GetAttribute("Message"));
                    }                                
                case "QueryInterruptedException":
                    {
                        return new QueryInterruptedException(rootElement.GetAttribute("Message"));
                    }                
            }
            return exc; // all other types
        }


        /// <summary>
        /// Returns the ids of the jobs still active in the given process, as reported by the job
        /// requester.
        /// </summary>
        public Guid[] ActiveJobsInProcess(Guid ProcessID)
        {
            try
            {
                return jobRequester.ActiveJobsInProcess(ProcessID).ToArray();
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }


        /// <summary>
        /// Copies the dispatcher's job record into the client JobInfo. The Boolean result of
        /// TryGetJobResult is ignored; a null record is what yields a null return.
        /// </summary>
        public JobInfo StatusOfJobInProcess(Guid ProcessID, Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo info;
                jobRequester.TryGetJobResult(ProcessID, JobID, out info);
                if (info == null)
                    return null;
                return new JobInfo
                {
                    LastAccess = info.LastAccess,
                    State = info.State,
                    Progress = info.Progress,
                    RetryCnt = info.RetryCnt,
                    Result = info.Result,
                    Failture = info.Failture
                };
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }

        /// <summary>
        /// Same as StatusOfJobInProcess for a job looked up by its id alone, such as the ones
        /// returned by SaveChanges or ReadModule.
        /// </summary>
        public JobInfo StatusOfOrphantJob(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo info;
                
                jobRequester.TryGetJobResult(JobID, out info);
                if (info == null)
                    return null;

                return new JobInfo
                {
                    LastAccess = info.LastAccess,
                    State = info.State,
                    Progress = info.Progress,
                    RetryCnt = info.RetryCnt,
                    Result = info.Result,
                    Failture = info.Failture
                };
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }

        /// <summary>
        /// Cancellation is passed straight to the job requester; any failure is logged and wrapped
        /// like the others.
        /// </summary>
        public void CancelJobInProcess(Guid ProcessID, Guid JobID)
        {
            try
            {
                jobRequester.CancelJob(ProcessID, JobID);
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }

        }

        /// <summary>
        /// Cancels a job known only by its id, with no process id.
        /// </summary>
        public void CancelOrphantJob(Guid JobID)
        {
            try
            {
                jobRequester.CancelJob(JobID);
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }
        }

        /// <summary>
        /// Cancels the whole process through the job requester.
        /// </summary>
        public void CancelProcess(Guid ProcessID)
        {
            try
            {
                jobRequester.CancelProcess(ProcessID);
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }

        }
        /// <summary>
        /// Returns one client JobInfo for each job record of the process, with the same fields as
        /// StatusOfJobInProcess.
        /// </summary>
        public JobInfo[] StatusOfProcess(Guid ProcessID)
        {
            try
            {
                return jobRequester.StatusOfProcess(ProcessID).ToArray().Select(info => new JobInfo
                {
                    LastAccess = info.LastAccess,
                    Progress = info.Progress,
                    Result = info.Result,
                    RetryCnt = info.RetryCnt,
                    State = info.State,
                    Failture = info.Failture
                }).ToArray();
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }    
        }
        /// <summary>
        /// Same projection as StatusOfProcess, but fed from the requester's list of active job
        /// records only.
        /// </summary>
        public JobInfo[] ActiveStatusOfProcess(Guid ProcessID)
        {
            try
            {
                return jobRequester.ActiveStatusOfProcess(ProcessID).ToArray().Select(info => new JobInfo
                {
                    LastAccess = info.LastAccess,
                    Progress = info.Progress,
                    Result = info.Result,
                    RetryCnt = info.RetryCnt,
                    State = info.State,
                    Failture = info.Failture
                }).ToArray();
            }
            catch (Exception e)
            {
                Trace.TraceError(Ext.GetXmlString(e, null));
                throw new LordarioException(Ext.GetXmlString(e, null), e);
            }    
        }
    }
}
