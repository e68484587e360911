/*
 * Turns English entity descriptions into DL terms, queues annotation, attribute, role and
 * constraint jobs through jobRequester, and reads their results back by job ID. Each request
 * method returns a Guid that the caller passes to its paired Result method. That method parses the
 * job's command or result XML, or queries Cassandra tables in the job's keyspace, and converts DL
 * names back to English. Database names are always prefixed with KEYSPACE_PFX to form the
 * keyspace. Processor install and uninstall, agent message reads and direct subject lookups by
 * annotation value or name run without a job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using System.ServiceModel;
using Lordario.UserManagement;
using Lordario.LogManagement;
using Lordario.Dispaching;
using Lordario.XmlCommand;
using Lordario.CNL.UI;
using Lordario.Common;
using Lordario.Data;
using Cassandra.Data.Linq;
using Cassandra;
using Lordario.Splitting;
using Lordario.Dispatching.Cassandra;
using System.ServiceModel.Activation;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Graph.Cassandra;
using Lordario.Configuration;
using Cassandra.Scaffolding;
using Lordario.CNL.EN;

namespace Lordario.Client
{
    /// <summary>
    /// main task is to create and request jobs for the client.
    /// </summary>
    public partial class LordarioClient : IDisposable
    {

        /// <summary>
        /// Converts each description to a DL subject and records an already finished job that holds
        /// a GetAnnotations command. GetAnnotationsForSignatureResult later reads this command back
        /// and runs the actual query, so the request step does no database read.
        /// </summary>
        public Guid GetAnnotationsForSignature(string dbName, List<string> cnlEntityDescription)
        {
            // Only an empty list that is not null is rejected here.
            if (cnlEntityDescription != null && cnlEntityDescription.Count < 1)
                throw new ArgumentException("Signature can not be empty!");

            List<string> SigEntities = new List<string>();

            foreach (string sign in cnlEntityDescription)
            {
                // A description with an indefinite article, such as "a red car", is cut to its
                // last word, "car", and converted as a noun without going through the CNL parser.
                if (sign.StartsWith("a ") || sign.StartsWith("an "))
                {
                    SigEntities.Add(dlEnConverter.DL(KEYSPACE_PFX + dbName, sign.Split(' ').Last(), endict.WordKind.NOUN));
                    continue;
                }


                // Any other description is parsed as CNL into a DL syntax tree, using the
                // database's prefix-to-namespace map to resolve names.
                var ast = tools.GetEN2DLAst(sign, false, true, getPfx2NsSource(KEYSPACE_PFX + dbName));

                if (ast != null)
                {
                    // Line breaks are removed so the serialized DL expression stays on one line
                    // before it is expanded to a full URI.
                    string result = tools.SerializeDLAst(ast).Replace("\r\n", "").Replace("\n", "");
                    var uri = ToFullUriDL(KEYSPACE_PFX + dbName, new[] { result }, GetDefaultNamespace(dbName), GetUserAccess(GetLoggedInUsername(), KEYSPACE_PFX + dbName)).First();
                    // Double quotes in the URI become pairs of single quotes before the value is
                    // stored in the signature list.
                    SigEntities.Add(uri.Replace("\"", "''"));
                }
                else
                {
                    // When the parser returns no tree, the whole text is converted as a single
                    // noun.
                    SigEntities.Add(dlEnConverter.DL(KEYSPACE_PFX + dbName, sign, endict.WordKind.NOUN));
                }
            }
            // The name stays null and the language stays ANY, so the result step matches every
            // annotation of the signature subjects.
            string annotationName = null;
            var language = Language.ANY;

            return jobRequester.AddFinishedJob(KEYSPACE_PFX + dbName,
                                               GetLoggedInUsername(),
                                               LordarioCommands.ToXml(new GetAnnotations
                                               {
                                                   Signature = SigEntities,
                                                   AnnotationName = annotationName,
                                                   Language = Enum.GetName(typeof(Language), language)
                                               }));
        }


        /// <summary>
        /// Returns null until jobRequester reports a result for the job. It then rebuilds the
        /// GetAnnotations command from the job and queries annotation_by_subject in the job's
        /// keyspace at LocalQuorum consistency.
        /// </summary>
        public List<AnnotationResult> GetAnnotationsForSignatureResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo job;
                if (jobRequester.TryGetJobResult(JobID, out job))
                {
                    var table = tracingSession.GetTable<annotation_by_subject>(keyspace: job.CommandDatabase);

                    var getAnnotations = LordarioCommands.ParseXml(job.Command) as GetAnnotations;

                    var signatureDL = getAnnotations.Signature;
                    var annotation_name = getAnnotations.AnnotationName;
                    var language = getAnnotations.Language;

                    IEnumerable<annotation_by_subject> rows = null;
                    List<AnnotationResult> AnnotationResult = new List<AnnotationResult>();
                    // Picks the query shape. With a name and a specific language, it filters on
                    // subject, name and language. With a name and ANY, it filters on subject and
                    // name. Without a name, it filters on subject only, and any language filter is
                    // applied to the rows below.
                    if (!string.IsNullOrWhiteSpace(annotation_name))
                    {
                        if (language != "ANY")
                        {

                            rows = table.Where(x => signatureDL.Contains(x.subject) && x.annotation_name == annotation_name && x.language == language).SetConsistencyLevel(ConsistencyLevel.LocalQuorum).Execute(); //select every with the matching subject 

                        }
                        else
                            rows = table.Where(x => signatureDL.Contains(x.subject) && x.annotation_name == annotation_name).SetConsistencyLevel(ConsistencyLevel.LocalQuorum).Execute(); //select every with the matching subject 
                    }
                    else
                        rows = table.Where(x => signatureDL.Contains(x.subject)).SetConsistencyLevel(ConsistencyLevel.LocalQuorum).Execute(); //select every with the matching subject 


                    AnnotationResult = new List<AnnotationResult>();
                    foreach (var row in rows)
                    {
                        // A row is kept when the language is ANY or matches the row's language
                        // exactly. Without a name, the query returns every language, and only this
                        // check narrows the result.
                        if ((language != "ANY" && row.language == language) || language == "ANY")
                            AnnotationResult.Add(dlEnConverter.ToENAnnotation(job.CommandDatabase, row.subject, row.subject_type, row.annotation_name, row.annotation, row.language));
                    }

                    return AnnotationResult;

                }

                return null;
            }
            catch (Exception ex)
            {
                // The failure is traced and then rethrown as a LordarioException that carries the
                // exception's XML form.
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Delegates to _describeInstances, asking for attribute properties and passing the
        /// optional names through.
        /// </summary>
        public Guid GetAttributes(string dbName, List<string> cnlEntityDescription, string[] attributeNames = null)
        {
            return _describeInstances(dbName, cnlEntityDescription, InstancePropertyType.attributes, attributeNames);
        }



        /// <summary>
        /// Only the first instance description is used. When no result exists, an empty dictionary
        /// is returned, so callers see the same thing whether the job is unfinished or found
        /// nothing.
        /// </summary>
        public Dictionary<string, object[]> GetAttributesResult(Guid JobID)
        {
            var instanceDescription = DescribeInstancesResult(JobID);
            if (instanceDescription != null && instanceDescription.Length > 0)
                return instanceDescription[0].AttributeValues;

            return new Dictionary<string, object[]>();
        }


        /// <summary>
        /// Checks QUERY access for the logged-in user before queuing, which GetAttributes does not
        /// do.
        /// </summary>
        public Guid GetRoles(string dbName, List<string> cnlEntityDescription, string[] roleNames = null)
        {
            CheckLoggedUserAccess(AccessLevel.QUERY, dbName);
            return _describeInstances(dbName, cnlEntityDescription, InstancePropertyType.roles, roleNames);
        }


        /// <summary>
        /// As with attributes, only the first description's related instances are returned, and an
        /// empty dictionary stands for no result.
        /// </summary>
        public Dictionary<string, string[]> GetRolesResult(Guid JobID)
        {
            var instanceDescription = DescribeInstancesResult(JobID);
            if (instanceDescription != null && instanceDescription.Length > 0)
                return instanceDescription[0].RelatedInstances;

            return new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Queues a GetConstraints job after the QUERY access check. Each concept is converted
        /// twice, once to a canonical name and once to a DL query, so the two lists line up by
        /// index.
        /// </summary>
        public Guid GetConstraints(string dbName, List<string> concepts)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.QUERY, dbName);
                return jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(),
                    LordarioCommands.ToXml(
                        new GetConstraints()
                            {
                                concepts = concepts.Select(x => dlEnConverter.EngToCanon(KEYSPACE_PFX + dbName, x)).ToList(),
                                conceptsQueries = concepts.Select(x => dlEnConverter.CNLQueryToDL(dbName, x)).ToList()
                            }), 0);
            }
            catch (Exception ex)
            {
                // The database name goes into the XML error text so that the trace shows which
                // database failed.
                System.Diagnostics.Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }


        /// <summary>
        /// Returns null until the job has a result. It then parses the ConstraintRows XML and folds
        /// every DL sentence into one ConstraintResult per English concept, grouping related
        /// concepts and relations by modality.
        /// </summary>
        public List<ConstraintResult> GetConstraintsResult(Guid JobID)
        {
            try
            {
                Lordario.Dispaching.JobInfo job;
                if (jobRequester.TryGetJobResult(JobID, out job))
                {
                    var rows = ((LordarioCommands.ParseXml(job.Result)) as ConstraintRows).Rows;
                    List<ConstraintResult> values = new List<ConstraintResult>();
                    foreach (var row in rows)
                    {
                        // One visitor is made per row and reused for each of its sentences. Its
                        // Modality, Concept, RelatedConcept and Relation are read right after each
                        // Visit call.
                        Lordario.CNL.DL.ModalityVisitor visitor = new Lordario.CNL.DL.ModalityVisitor(tools, getNs2PfxSource(job.CommandDatabase));
                        foreach (var dlSent in row.DlSent)
                        {
                            var ast = tools.GetDLAst(dlSent);
                            visitor.Visit(ast);

                            var modality = visitor.Modality;
                            // Matching is done on the English concept name, so sentences from
                            // different rows that name the same concept merge into one result.
                            var existed = values.FirstOrDefault(x => x.Concept == dlEnConverter.EN(job.CommandDatabase, visitor.Concept));
                            if (existed == null)
                            {
                                var val = new ConstraintResult()
                                {
                                    Concept = dlEnConverter.EN(job.CommandDatabase, visitor.Concept),
                                    ThirdElement = new Dictionary<Lordario.CNL.DL.Statement.Modality, List<string>>(),
                                    Relations = new Dictionary<Lordario.CNL.DL.Statement.Modality, List<string>>()
                                };

                                // ThirdElement and Relations always receive the same modality key
                                // together. For example, the first sentence for a concept with
                                // modality M adds the related concept and the relation at index 0
                                // of both lists.
                                val.ThirdElement.Add(modality, new List<string> { visitor.RelatedConcept });
                                val.Relations.Add(modality, new List<string> { visitor.Relation });
                                values.Add(val);
                            }
                            else
                            {
                                // Both dictionaries are extended together, so ThirdElement[m][i]
                                // and Relations[m][i] always describe the same sentence.
                                if (!existed.ThirdElement.ContainsKey(modality))
                                {
                                    existed.ThirdElement.Add(modality, new List<string>());
                                    existed.Relations.Add(modality, new List<string>());
                                }
                                existed.ThirdElement[modality].Add(visitor.RelatedConcept);
                                existed.Relations[modality].Add(visitor.Relation);
                            }
                        }

                    }

                    return values;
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
        /// Installs a processor.
        /// </summary>
        /// <param name="name">Name of a processor</param>
        /// <param name="path">a path to the folder with processor modules</param>
        public void InstallProcessor(string name, string path)
        {
            try
            {
                // The processor folder is zipped into memory, and the stream's buffer is handed to
                // jobRequester under the given name.
                MemoryStream s = new MemoryStream();
                ZipTools.ZipFiles(path, s);
                jobRequester.InstallProcessor(name, s.GetBuffer());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                // Unlike the query methods, this rethrow carries only the plain exception message,
                // not its XML form.
                throw new LordarioException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Uninstalls a processor.
        /// </summary>
        /// <param name="name">Name of a processor</param>
        public void UninstallProcessor(string name)
        {
            try
            {
                jobRequester.UninstallProcessor(name);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.Message, ex);
            }
        }


        /// <summary>
        /// Reads agent messages partitioned by day, newest day first. A negative limit means no
        /// limit. The from and till bounds act on whole days, and either bound is ignored when it
        /// is left at its default value.
        /// </summary>
        public List<AgentMessage> GetAgentsMessages(string dbName, DateTimeOffset from, DateTimeOffset till, int limit)
        {
            try
            {
                var addLimit = limit >= 0;
                var table = tracingSession.GetTable<CassandraUtils.CommonTables.agents_messages>(keyspace: KEYSPACE_PFX + dbName);

                List<AgentMessage> messages = new List<AgentMessage>();


                // The distinct day partition keys are read first and sorted newest first in
                // memory, because the per-day queries below run one partition at a time.
                var preRows = tracingSession.Execute(@"SELECT DISTINCT day" + " FROM " + table.GetQuotedTableName() + ";");
                List<DateTimeOffset> days = new List<DateTimeOffset>();
                foreach (var preRow in preRows.GetRows())
                {
                    days.Add(preRow.GetValue<DateTimeOffset>("day"));
                }
                days = days.OrderByDescending(d => d).ToList();


                foreach (var day in days)
                {
                    // Days later than till are skipped. Because the days are sorted newest first,
                    // the first day that ends by from (day plus one day is at or before from)
                    // means every remaining day is older, so the loop stops. For example, with
                    // from set to noon on the 5th, the 5th is kept because it ends on the 6th, and
                    // the 4th stops the loop because it ends at midnight on the 5th.
                    if (till != default(DateTimeOffset) && day > till)
                        continue;
                    if (from != default(DateTimeOffset) && day.AddDays(1) <= from)
                        break;

                    var query =
                        tracingSession.Prepare(@"SELECT *" + " FROM " + table.GetQuotedTableName() + "" + @" WHERE day = ?;")
                            .Bind(day);

                    foreach (var row in tracingSession.Execute(query))
                    {
                        if (addLimit)
                        {
                            // The limit is decremented before each add. With a limit of 2, two
                            // rows are added (the limit becomes 1, then 0), and the third row
                            // drives it to -1 and breaks. Each later day then breaks again on its
                            // first row.
                            if (--limit < 0)
                                break;

                            messages.Add(new AgentMessage()
                            {
                                Date = row.GetValue<TimeUuid>("time").GetDate(),
                                Message = row.GetValue<string>("message")
                            });
                        }
                        else
                        {
                            messages.Add(new AgentMessage()
                            {
                                Date = row.GetValue<TimeUuid>("time").GetDate(),
                                Message = row.GetValue<string>("message")
                            });
                        }
                    }
                }

                return messages;

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Looks up subjects directly in subject_by_annotation_value, with no job. An optional
        /// annotation name and language narrow the query, and the name is first converted to its DL
        /// noun form.
        /// </summary>
        public List<AnnotationResult> GetSubjectByAnnotationValue(string dbName, string annotation, string annotation_name = null, Language language = Language.ANY)
        {
            var table = tracingSession.GetTable<subject_by_annotation_value>(keyspace: KEYSPACE_PFX + dbName);

            var annotationValue = annotation;
            var annotationLanguage = language;
            IEnumerable<subject_by_annotation_value> rows = null;
            if (!string.IsNullOrWhiteSpace(annotation_name))
            {
                // The name is converted only when one is given, because the query compares it with
                // stored DL names.
                annotation_name = dlEnConverter.DL(KEYSPACE_PFX + dbName, annotation_name, endict.WordKind.NOUN);
                if (annotationLanguage != Language.ANY)
                {
                    rows =
                        table.Where(
                            x =>
                            x.annotation == annotationValue && x.annotation_name == annotation_name && x.language == Enum.GetName(typeof(Language), annotationLanguage))
                            .Execute();     //select every with the matching subject 

                }
                else
                    rows = table.Where(x => x.annotation == annotationValue && x.annotation_name == annotation_name).Execute();     //select every with the matching subject 
            }
            else
                rows = table.Where(x => x.annotation == annotationValue).Execute();
            List<AnnotationResult> AnnotationResult = new List<AnnotationResult>();
            foreach (var row in rows)
            {
                // A specific language is compared by its enum name. This check also covers the
                // query without a name, where the language was not part of the filter.
                if ((annotationLanguage != Language.ANY && row.language == Enum.GetName(typeof(Language), annotationLanguage)) || annotationLanguage == Language.ANY)
                    AnnotationResult.Add(dlEnConverter.ToENAnnotation(KEYSPACE_PFX + dbName, row.subject, row.subject_type, row.annotation_name, row.annotation, row.language));
            }

            return AnnotationResult;
        }

        /// <summary>
        /// Looks up subjects by annotation name in subject_by_annotation_name, with no job. The
        /// value and the language are optional filters.
        /// </summary>
        public List<AnnotationResult> GetSubjectByAnnotationName(string dbName, string annotation_name, string annotation = null, Language language = Language.ANY)
        {
            var table = tracingSession.GetTable<subject_by_annotation_name>(keyspace: KEYSPACE_PFX + dbName);

            var annotationName = annotation_name;
            var annotationValue = annotation;
            var annotationLanguage = language;

            // Unlike the lookup by value, the name is always converted to DL here, because it is
            // the required key of the query.
            annotationName = dlEnConverter.DL(KEYSPACE_PFX + dbName, annotationName, endict.WordKind.NOUN);

            IEnumerable<subject_by_annotation_name> rows = null;
            if (!string.IsNullOrWhiteSpace(annotationValue))
            {
                if (annotationLanguage != Language.ANY)
                {
                    rows =
                        table.Where(
                            x =>
                            x.annotation_name == annotationName && x.annotation == annotationValue && x.language == Enum.GetName(typeof(Language), annotationLanguage))
                            .Execute(); //select every with the matching subject 
                }
                else
                    rows = table.Where(x => x.annotation_name == annotationName && x.annotation == annotationValue).Execute();     //select every with the matching subject 
            }
            else
                rows = table.Where(x => x.annotation_name == annotationName).Execute();
            List<AnnotationResult> AnnotationResult = new List<AnnotationResult>();
            foreach (var row in rows)
            {
                // Rows pass when the language is ANY or when the row's language equals the enum
                // name of the requested language.
                if ((annotationLanguage != Language.ANY && row.language == Enum.GetName(typeof(Language), annotationLanguage)) || annotationLanguage == Language.ANY)
                    AnnotationResult.Add(dlEnConverter.ToENAnnotation(KEYSPACE_PFX + dbName, row.subject, row.subject_type, row.annotation_name, row.annotation, row.language));
            }
            return AnnotationResult;
        }



    }
}
