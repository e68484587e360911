/*
 * Runs read-only queries against a named database by sending XML commands to a job queue and then
 * fetching and decoding the results. Most operations come in pairs. The first call checks the
 * logged-in user's read access, turns English (CNL) terms into DL names through dlEnConverter,
 * serializes a command and queues it under KEYSPACE_PFX + dbName, returning the job Guid. The
 * matching Result call asks jobRequester for that job, returns null while no result is available,
 * and otherwise parses the XML and turns DL names back into English using the job's
 * CommandDatabase. GetInstancesFast, GetDomainOrRole and GetRangeOrRole skip the queue and read at
 * once through a new CassandraGraphManager. Most methods trace failures and rethrow them as
 * LordarioException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Threading;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.CNL.EN;
using Lordario.Dispaching;
using Lordario.Graph;
using Lordario.Graph.Cassandra;
using Lordario.LogManagement;
using Lordario.OwlIntegration.Cassandra;
using Lordario.Splitting;
using Lordario.Splitting.Cassandra;
using Lordario.UserManagement;
using Lordario.XmlCommand;
using OwlIntegration;
using Abox = Lordario.Graph.Abox;
using AccessLevel = Lordario.UserManagement.AccessLevel;
using Directory = Lordario.Graph.Directory;
using ARS_Tuple = System.Tuple<Lordario.ARS.ARS_Element[], Lordario.ARS.ARS_Element[]>;
using WordKind = Lordario.CNL.EN.endict.WordKind;


namespace Lordario.Client
{
    /// <summary>
    /// The implementation of the client.The client pass requests to server
    /// </summary>
    public partial class LordarioClient : ILordarioClient, IUserManager, ILogManagerReader, IDisposable
    {
        /// <summary>
        /// Passes the check straight to jobRequester. Any failure is traced as an XML string, and
        /// that same string becomes the message of the LordarioException, with the original
        /// exception kept as the inner one.
        /// </summary>
        public bool IsProcessCompleted(Guid ProcessID)
        {

            try
            {
                return jobRequester.IsProcessCompleted(ProcessID);
            }
            catch (Exception ex)
            {
                var exStr = Ext.GetXmlString(ex);
                System.Diagnostics.Trace.TraceError(exStr);
                throw new LordarioException(exStr, ex);
            }
        }

        /// <summary>
        /// Blocks the calling thread until the job reports completion, with no timeout. It then
        /// returns true only if the job's first status entry has no failure flag. A failed job
        /// throws with the job's Result text as the message, and a missing status entry throws a
        /// generic exception.
        /// </summary>
        private bool _waitForProcessSuccessfullyCompleted(Guid processId)
        {
            while (!this.IsProcessCompleted(processId))
            {
                // Polls every 10 ms. A job that never completes keeps this thread looping forever.
                Thread.Sleep(10);
            }

            // Cast throws if any status entry is not a JobInfo. FirstOrDefault gives null when the
            // status list is empty, which leads to the internal-exception branch.
            var processInfo = StatusOfProcess(processId).Cast<JobInfo>().FirstOrDefault();
            if (processInfo != null)
            {
                if (processInfo.Failture)
                {
                    throw new Exception(processInfo.Result);
                }
                return true;
            }
            else
            {
                throw new Exception("Lordario internal exception.");
            }
        }

        #region Sparql
        /// <summary>
        /// Grants are cached per (user, database, level) for one minute. Denials are not cached, so
        /// each denied call runs the full role and access check again. Because of the cache, a
        /// revoked right can still pass for up to a minute after it was granted or refreshed.
        /// </summary>
        private void CheckLoggedUserAccess(AccessLevel level, string dbName)
        {
            var loggedInUsername = GetLoggedInUsername();
            var key = Tuple.Create(loggedInUsername, dbName, level);
            DateTimeOffset accessValidTill;
            // A cache hit needs the stored expiry to be at or after now. For example, a grant
            // recorded at time t lets calls skip the check until t plus one minute.
            if (accesses.TryGetValue(key, out accessValidTill) && accessValidTill >= DateTimeOffset.Now)
                return;
            // The decision combines the user's global role with the user's access entry for this
            // particular database.
            if (!HaveAccess(GetUserRole(loggedInUsername), level, GetUserAccess(loggedInUsername, dbName)))
                throw new UnauthorizedAccessException(string.Format("User {0} does not have access", loggedInUsername));
            // The add and update delegates both set the expiry to one minute ahead, so a repeat
            // grant after expiry refreshes the entry in place.
            accesses.AddOrUpdate(key, kv => DateTimeOffset.Now.AddMinutes(1), (kv, v) => DateTimeOffset.Now.AddMinutes(1));
        }

        /// <summary>
        /// Queues a SPARQL ASK query with page size 0. Fetch the answer with
        /// GetSparqlQueryGraphAskResult using the returned Guid.
        /// </summary>
        public System.Guid SparqlQueryGraphAsk(string dbName, string querySelect)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                var command = new SparqlQueryGraphAsk()
                {
                    Query = querySelect
                };
                // The job is keyed by the prefixed database name and the submitting username.
                // Every queued query in this class uses the same pair.
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(command),
                    pageSize: 0);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }

        }

        /// <summary>
        /// Null means the result is not available yet, not that the answer is false. If the parsed
        /// result is not a BoolVal, the cast gives null, and reading Value then throws. That error
        /// ends up wrapped in LordarioException.
        /// </summary>
        public bool? GetSparqlQueryGraphAskResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    var res = LordarioCommands.ParseXml(result.Result) as BoolVal;
                    return res.Value;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// Only the query text and its two limits are copied into the command; the server applies
        /// those limits.
        /// </summary>
        public System.Guid SparqlQueryGraphSelect(string dbName, InputParametersForSparqlQuery inputParams)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                var command = new Lordario.XmlCommand.SparqlQueryGraphSelect()
                {
                    Query = inputParams.QuerySelect,
                    MaxQueryTime = inputParams.MaxQueryTime,
                    MaxResults = inputParams.MaxResults
                };
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(command),
                    pageSize: 0);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }

        }

        /// <summary>
        /// Copies the column names, and wraps each row's Columns in a new SparqlRow. Null is
        /// returned while the job has no result.
        /// </summary>
        public SparqlResult GetSparqlQueryGraphSelectResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    QueryGraphRowsSparqlQueryGraphSelectRows res = LordarioCommands.ParseXml(result.Result) as QueryGraphRowsSparqlQueryGraphSelectRows;
                    return new SparqlResult (){
                        ColumnNames = res.ColumnNames.ToArray(),
                        Rows = res.Rows.Select(x => new SparqlRow(){ Columns = x.Columns }).ToArray()
                    };
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                // Unlike most methods here, the thrown message comes from the exception that
                // GetExceptionFromXmlError rebuilds from the error, not from the XML string.
                var ex2 = GetExceptionFromXmlError(ex);
                throw new LordarioException(ex2.Message, ex2);
            }
        }

        /// <summary>
        /// A database whose SPARQL endpoint is public skips the access check. Any other database
        /// needs read access. outputFormat is parsed ignoring case, so "xml" and "XML" select the
        /// same format. A name that matches no format member makes Enum.Parse throw, and that is
        /// wrapped in LordarioException.
        /// </summary>
        public Guid SparqlQueryEndpoint(string dbName, InputParametersForSparqlQuery inputParams, string outputFormat = "XML")
        {
            try
            {
                if (!IsSparqlEndpointPublic(dbName))
                {
                    CheckLoggedUserAccess(AccessLevel.Read, dbName);
                }
                var format = (Lordario.XmlCommand.SparqlQueryResultFormat)Enum.Parse(typeof(Lordario.XmlCommand.SparqlQueryResultFormat), outputFormat, true);
                var command = new Lordario.XmlCommand.SparqlQueryEndpoint()
                {
                    Query = inputParams.QuerySelect,
                    MaxQueryTime = inputParams.MaxQueryTime,
                    MaxResults = inputParams.MaxResults,
                    OutFormat = format
                };
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(command),
                    pageSize: 0);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                // The trace includes the database name, but the thrown message is built without
                // it.
                throw new LordarioException(Ext.GetXmlString(ex, null), ex);
            }
            
        }

        /// <summary>
        /// Converts the parsed XmlCommand result to the client result type by a cast. Null is
        /// returned while no result is available.
        /// </summary>
        public Lordario.Client.SparqlEndpointResult GetSparqlQueryEndpointResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    return (Lordario.Client.SparqlEndpointResult)(LordarioCommands.ParseXml(result.Result) as Lordario.XmlCommand.SparqlEndpointResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                var ex2 = GetExceptionFromXmlError(ex);
                throw new LordarioException(ex2.Message, ex2);
            }
        }

        #endregion
        /// <summary>
        /// Every occurrence of "Who-or-What is " is removed before the text goes to CNL-to-DL
        /// conversion. For example, "Who-or-What is a cat?" becomes "a cat?". Roles and attributes
        /// are converted as normal word forms, so neither array may be null. Results come back in
        /// pages of _defaultPageSize.
        /// </summary>
        private Guid QueryGraph(string dbName, string query, string[] roles, string[] attributes, bool direct = false)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                query = query.Replace("Who-or-What is ", "");
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new Lordario.XmlCommand.QueryGraph()
                    {
                        Query = dlEnConverter.CNLQueryToDL(KEYSPACE_PFX + dbName, query),
                        Attributes = attributes.Select(a => dlEnConverter.DL(KEYSPACE_PFX + dbName, a, WordKind.Normal)).ToArray(),
                        Roles = roles.Select(r => dlEnConverter.DL(KEYSPACE_PFX + dbName, r, WordKind.Normal)).ToArray(),
                        Direct = direct,
                        Ordering = getOrdering()
                    }),
                    _defaultPageSize);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }
        }

        /// <summary>
        /// Returns the raw DL rows together with the database that ran the job, because callers
        /// need that database to turn the rows into English. Item1 is null while the result is not
        /// available.
        /// </summary>
        private Tuple<QueryGraphRow[], string> GetQueryGraphResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    var rowsEnDl = LordarioCommands.ParseXml(result.Result) as QueryGraphRows;
                    return Tuple.Create(rowsEnDl.Rows.Select(x => new QueryGraphRow
                    {
                        Instance = x.Instance,
                        AttributeValues = x.AttributeValues,
                        RelatedInstances = x.RelatedInstances,
                        entKind = x.entKind
                    }).ToArray(), result.CommandDatabase);
                }
                else
                {
                    // TryGetJobResult may or may not set result when it returns false, so the
                    // database name is read only when result is not null.
                    return Tuple.Create<QueryGraphRow[], string>(null, result != null ? result.CommandDatabase : null);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// Reads trace log entries from tracingSession starting at startAt and sorts them by date,
        /// oldest first. This method has no access check and does not wrap errors.
        /// </summary>
        public LogEntry[] GetLogStartingAt(DateTimeOffset startAt)
        {
            return LordarioTraceLogReader.GetLogStartingAt(tracingSession, startAt)
                                         .ToList()
                                         .OrderBy(e => e.date)
                                         .Select(x =>
                                                 new LogEntry
                                                     {
                                                         Category = x.category,
                                                         Machine = x.machine,
                                                         Message = x.message,
                                                         When = x.date
                                                     })
                                         .ToArray();
        }

        /// <summary>
        /// The access check here repeats the one inside QueryGraph, and the second one is normally
        /// answered from the one-minute cache. Empty role and attribute lists ask only for the
        /// matching instances.
        /// </summary>
        public Guid GetInstances(string dbName, string cnlEntityDescription, bool direct = false)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            return QueryGraph(dbName, cnlEntityDescription, new string[0], new string[0], direct);
        }

        /// <summary>
        /// Turns each row into English and keeps only its instance name. Duplicates are not
        /// removed, and null means the job has no result yet.
        /// </summary>
        public string[] GetInstancesResult(Guid jobID)
        {
            var res = GetQueryGraphResult(jobID);
            if (res.Item1 == null)
                return null;
            var ret = res.Item1.Select(r => dlEnConverter.ToEnRow(res.Item2, r).Instance).ToArray();
            return ret;

        }

        /// <summary>
        /// Runs synchronously on a new CassandraGraphManager for each call, with no job queue.
        /// Errors from the reader pass through unwrapped.
        /// </summary>
        public Dictionary<string, List<string>> GetInstancesFast(string dbName, List<string> concepts, bool direct)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            var reader = new CassandraGraphManager(
                tracingSession,
                tools,
                getDefaultMappingsManager,
                cseriName => getNs2PfxSource(cseriName),
                dlEnConverter);
            var res = reader.GetInstancesFast(KEYSPACE_PFX + dbName, concepts, direct);

            return res;
        }

        /// <summary>
        /// Maps each of the four known role kinds to the word kind of the same name. Any other
        /// value throws LordarioException.
        /// </summary>
        public WordKind RoleKindToWordKind(RoleKind rolK)
        {
            switch (rolK)
            {

                case RoleKind.Normal:
                    return WordKind.Normal;
                case RoleKind.PastParticiple:
                    return WordKind.PastParticiple;
                case RoleKind.PluralForm:
                    return WordKind.PluralForm;
                case RoleKind.SimplePast:
                    return WordKind.SimplePast;
                default:
                    throw new LordarioException("This role kind is not known.");
            }
        }

        /// <summary>
        /// The role kind is converted after the access check, so an unknown kind is reported only
        /// for users who already have read access. The dictionary comes back from GetDomain as it
        /// is.
        /// </summary>
        public Dictionary<string, List<string>> GetDomainOrRole(string dbName, List<string> rolesOrConcept, bool byRole = true, RoleKind roleKind = RoleKind.Normal)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);

            var reader = new CassandraGraphManager(
                tracingSession,
                tools,
                getDefaultMappingsManager,
                cseriName => getNs2PfxSource(cseriName),
                this.dlEnConverter);
            return reader.GetDomain(KEYSPACE_PFX + dbName, rolesOrConcept, byRole, RoleKindToWordKind(roleKind));
        }

        /// <summary>
        /// Works like GetDomainOrRole, but calls GetRange on the reader instead of GetDomain.
        /// </summary>
        public Dictionary<string, List<string>> GetRangeOrRole(string dbName, List<string> rolesOrConcept, bool byRole = true, RoleKind roleKind = RoleKind.Normal)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);

            var reader = new CassandraGraphManager(
                tracingSession,
                tools,
                getDefaultMappingsManager,
                cseriName => getNs2PfxSource(cseriName),
                this.dlEnConverter);
            return reader.GetRange(KEYSPACE_PFX + dbName, rolesOrConcept, byRole, RoleKindToWordKind(roleKind));
        }


        

        /// <summary>
        /// Converts the CNL description to DL. It queues it with the direct and top/bottom flags,
        /// the current ordering and the default page size.
        /// </summary>
        public Guid GetSuperConcepts(string dbName, string cnlEntityDescription, bool direct = false, bool includeTopBot = false)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new Lordario.XmlCommand.GetSuperconcepts()
                    {
                        Query = dlEnConverter.CNLQueryToDL(KEYSPACE_PFX + dbName, cnlEntityDescription),
                        Direct = direct,
                        IncludeTopBot = includeTopBot,
                        Ordering = getOrdering()
                    }),
                    _defaultPageSize);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }
        }



        /// <summary>
        /// Turns each DL name back into English in place, inside the array taken from the parsed
        /// result. The names are resolved against the job's database, not the name the caller
        /// passed.
        /// </summary>
        public string[] GetSuperConceptsResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    // If the payload is not a StringsVal, reading Result throws, and that error is
                    // wrapped below.
                    var supercons = LordarioCommands.ParseXml(result.Result) as StringsVal;
                    var supconStrings = supercons.Result;
                    for (int i = 0; i < supconStrings.Length; i++)
                    {
                        supconStrings[i] = dlEnConverter.EN(result.CommandDatabase, supconStrings[i], false, WordKind.Normal);
                    }
                    return supconStrings;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// Does the same as GetSuperConcepts, but queues a GetSubconcepts command.
        /// </summary>
        public Guid GetSubconcepts(string dbName, string cnlEntityDescription, bool direct = false, bool includeTopBot = false)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new Lordario.XmlCommand.GetSubconcepts()
                    {
                        Query = dlEnConverter.CNLQueryToDL(KEYSPACE_PFX + dbName, cnlEntityDescription),
                        Direct = direct,
                        IncludeTopBot = includeTopBot,
                        Ordering = getOrdering()
                    }), _defaultPageSize);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }
        }

        /// <summary>
        /// Turns each returned DL name into English in place, like GetSuperConceptsResult. Null is
        /// returned while the job has no result.
        /// </summary>
        public string[] GetSubconceptsResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    var subcons = LordarioCommands.ParseXml(result.Result) as StringsVal;
                    var subconStrings = subcons.Result;
                    for (int i = 0; i < subconStrings.Length; i++)
                    {
                        subconStrings[i] = dlEnConverter.EN(result.CommandDatabase, subconStrings[i], false, WordKind.Normal);
                    }
                    return subconStrings;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }


        /// <summary>
        /// entityKind must be exactly "DataRole" or "Role", case-sensitive, and anything else
        /// throws. Unlike the concept queries, this one passes no page size and no ordering.
        /// </summary>
        public Guid GetSubProperties(string dbName, string property, bool direct, bool includeTopBot, string entityKind)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                EntityKind propertyType;
                switch (entityKind)
                {
                    case "DataRole":
                        propertyType = EntityKind.DataRole;
                        break;
                    case "Role":
                        propertyType = EntityKind.Role;
                        break;
                    default:
                        throw new Exception("the entity kind can be only DataRole or Role.");
                }
                // The property is parsed with the database's prefix-to-namespace map. If it parses
                // to the top node, the ⊤ symbol is sent. Otherwise the property is converted as a
                // past participile form, whereas DescribeProperty converts it as a normal form.
                if (tools.GetEN2DLNode(property, true, true, getPfx2NsSource(KEYSPACE_PFX + dbName)) is Lordario.CNL.DL.Top)
                    property = "⊤";
                else
                {
                    property = dlEnConverter.DL(KEYSPACE_PFX + dbName, property, WordKind.PastParticiple);
                }
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new Lordario.XmlCommand.GetSubProperties()
                    {
                        Property = property,
                        Direct = direct,
                        IncludeTopBot = includeTopBot,
                        PropertyType = propertyType
                    }));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// The returned property names are turned into English in place as normal word forms. Null
        /// means the job has no result yet.
        /// </summary>
        public string[] GetSubPropertiesResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    var supercons = LordarioCommands.ParseXml(result.Result) as StringsVal;
                    var supconStrings = supercons.Result;
                    for (int i = 0; i < supconStrings.Length; i++)
                    {
                        supconStrings[i] = dlEnConverter.EN(result.CommandDatabase, supconStrings[i], false, WordKind.Normal);
                    }
                    return supconStrings;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// The property is turned into a DL name as a normal word form and queued without page size
        /// or ordering.
        /// </summary>
        public Guid DescribeProperty(string dbName, string property)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new DescribeProperty()
                    {
                        Property = dlEnConverter.DL(KEYSPACE_PFX + dbName, property, WordKind.Normal),
                    }));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// Turns both parts of each returned pair into English against the job's database. If the
        /// payload is not a DescribePropertyResult, the error is wrapped below.
        /// </summary>
        public List<Tuple<string, string>> DescribePropertyResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo result;
                if (jobRequester.TryGetJobResult(JobID, out result))
                {
                    return (LordarioCommands.ParseXml(result.Result) as DescribePropertyResult)
                        .PropertySubjectObject
                        .Select(r => new Tuple<string, string>(
                            dlEnConverter.EN(result.CommandDatabase, r.Item1, false, WordKind.Normal),
                            dlEnConverter.EN(result.CommandDatabase, r.Item2, false, WordKind.Normal)))
                            .ToList();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }

        /// <summary>
        /// Checks read access here, because _describeInstances does no access check of its own. It
        /// then asks for both attribute values and related instances.
        /// </summary>
        public Guid DescribeInstances(string dbName, List<string> instances, string[] propertyNames = null)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            return _describeInstances(dbName, instances, InstancePropertyType.Both, propertyNames);
        }
        /// <summary>
        /// Callers must check access first. A null propertyNames becomes an empty array rather than
        /// null, and each instance and property name is turned into a DL name as a normal word
        /// form.
        /// </summary>
        private Guid _describeInstances(string dbName, List<string> instances, InstancePropertyType returnType = InstancePropertyType.Both, string[] propertyNames = null)
        {
            try
            {
                return jobRequester.AddJob(KEYSPACE_PFX + dbName,
                    this.GetLoggedInUsername(),
                    LordarioCommands.ToXml(new DescribeInstances()
                    {
                        Instances = instances.Select(k => dlEnConverter.DL(KEYSPACE_PFX + dbName, k, WordKind.Normal)).ToArray(),
                        ReturnType = returnType,
                        PropertyNames = propertyNames != null ?
                            propertyNames.Select(r => dlEnConverter.DL(KEYSPACE_PFX + dbName, r, WordKind.Normal)).ToArray() :
                            new string[] { },
                        Ordering = getOrdering()
                    }));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex, dbName));
                throw new LordarioException(Ext.GetXmlString(ex, dbName), ex);
            }
        }


        /// <summary>
        /// Folds the flat result rows into one description per instance. Each row is turned into
        /// English first, then its attribute values and related instances are merged into sets
        /// keyed by property. For example, rows (A, p→x), (A, p→x) and (A, p→y) give instance A
        /// with p mapped to x and y, each listed once.
        /// </summary>
        public InstanceDescription[] DescribeInstancesResult(Guid JobID)
        {
            try
            {
                Dictionary<string, Tuple<Dictionary<string, HashSet<string>>, Dictionary<string, HashSet<object>>>> tempResult = new Dictionary<string, Tuple<Dictionary<string, HashSet<string>>, Dictionary<string, HashSet<object>>>>();
                List<InstanceDescription> result = new List<InstanceDescription>();
                Lordario.Dispaching.JobInfo jinfo;
                if (jobRequester.TryGetJobResult(JobID, out jinfo))
                {
                    var res = LordarioCommands.ParseXml(jinfo.Result) as QueryGraphRows;
                    foreach (var tuple in res.Rows)
                    {
                        var tuple1 = dlEnConverter.ToEnRow(jinfo.CommandDatabase, tuple);
                        // The first row for an instance creates its pair of maps. Later rows for
                        // the same instance add to those maps.
                        if (!tempResult.ContainsKey(tuple1.Instance))
                            tempResult.Add(tuple1.Instance, new Tuple<Dictionary<string, HashSet<string>>, Dictionary<string, HashSet<object>>>(new Dictionary<string, HashSet<string>>(), new Dictionary<string, HashSet<object>>()));
                        // In the tuple, Item2 holds the attribute values and Item1 holds the
                        // related instances. Swapping them would mix up the two kinds of data.
                        var attributes = tempResult[tuple1.Instance].Item2;
                        var related = tempResult[tuple1.Instance].Item1;
                        foreach (var pair in tuple1.AttributeValues)
                        {
                            if (!attributes.ContainsKey(pair.Key))
                                attributes.Add(pair.Key, new HashSet<object>());
                            // The value sets drop repeated values, so values that several rows
                            // share appear only once.
                            attributes[pair.Key].Add(pair.Value);
                        }
                        foreach (var pair in tuple1.RelatedInstances)
                        {
                            if (!related.ContainsKey(pair.Key))
                                related.Add(pair.Key, new HashSet<string>());
                            related[pair.Key].Add(pair.Value);
                        }
                    }

                    // Each set is turned into an array as the final descriptions are built.
                    foreach (var pair in tempResult)
                    {
                        result.Add(new InstanceDescription()
                        {
                            Instance = pair.Key,
                            AttributeValues = pair.Value.Item2.ToDictionary(k => k.Key, k => k.Value.ToArray()),
                            RelatedInstances = pair.Value.Item1.ToDictionary(k => k.Key, k => k.Value.ToArray())
                        });
                    }

                    return result.ToArray();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(Ext.GetXmlString(ex));
                throw new LordarioException(Ext.GetXmlString(ex), ex);
            }
        }
    }



}
