/*
 * Part of LordarioClient that answers namespace-mapping questions and runs fast graph queries
 * against a database. Mapping methods first check that the database exists and that the logged-in
 * user has access, then read or clear the per-database local prefix map in _ns2pfxByDb or the
 * global mappings manager. GetMappingsForCnl scans CNL sentences for prefixes and bracketed IRIs
 * and resolves each through _pfx2ns or _ns2pfx. The fast query methods check read access, build a
 * new CassandraGraphManager for each call and pass it the keyspace name, which is dbName prefixed
 * with KEYSPACE_PFX. Ext turns exceptions into nested XML, used for tracing and for
 * LordarioException messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Activation;
using System.Web.Configuration;
using System.Xml.Serialization;
using Cassandra;
using Lordario.Configuration;
using Lordario.Dispaching;
using Lordario.LogManagement;
using Lordario.UserManagement;
using Lordario.XmlCommand;
using OwlIntegration;
using System.ServiceModel;
using Lordario.LogManagement.Cassandra;
using Lordario.UserManagement.Cassandra;
using Lordario.Dispatching.Cassandra.WithCache;
using Lordario.Splitting.Cassandra;
using Lordario.Graph.Cassandra;
using Lordario.OwlIntegration.Cassandra;
using Lordario.Dispatching.Cassandra;
using Lordario.Solution.Cassandra;
using Lordario.OWL;
using Lordario.OWL.OWLXmlTools;
using System.Xml;
using Lordario.ARS;
using Lordario.CNL;
using System.Diagnostics;
using System.Collections.Concurrent;
using Lordario.CNL.EN;
using Lordario.Clauses;
using Lordario.CNLPartsClassification;

namespace Lordario.Client
{
    public partial class LordarioClient : ILordarioClient, IUserManager, ILogManagerReader, IDisposable
    {
        private static class ServerClientCompatibility
        {
            public static bool AreServerAndClientCompatible(Version serverVersion, Version clientVersion)
            {
                // Major versions must match and the server minor must be at least the client
                // minor; build and revision are ignored. For example, server 2.3 with client 2.1
                // is compatible, server 2.0 with client 2.1 is not, and server 3.0 with client 2.5
                // is not.
                if (serverVersion.Major == clientVersion.Major && serverVersion.Minor >= clientVersion.Minor)
                {
                    return true;
                }

                return false;
            }
        }

        private class DatabaseAlreadyExistsException : Exception
        {
            public DatabaseAlreadyExistsException(string msg) : base(msg)
            {
            }
        }

        #region UserManagement

        /// <summary>
        /// Local scope only needs Read access and drops the cached local prefix map, while any
        /// other scope needs Master access and clears the persisted global mappings.
        /// </summary>
        public void RemoveAllMappings(string dbName, MappingType scope = MappingType.Local)
        {
            if (!IsDatabaseExist(dbName))
                throw new ArgumentException(String.Format("Database: {0} does not exist.", dbName));

            if (scope  == MappingType.Local)
            {
                CheckAccess(dbName, AccessLevel.Read, String.Format("User: {0} does not have access to database: {1}",GetLoggedInUsername() , dbName) );
                ConcurrentDictionary<string, string> temp;
                // The removed result is discarded, and nothing is thrown if no map was cached. The
                // next GetAllMappings call rebuilds the entry through GetOrAdd with
                // _initializeLocalNs2Pfx.
                _ns2pfxByDb.TryRemove(KEYSPACE_PFX + dbName, out temp);
                return;
            }
                
            
            //For global namespaces the current user needs the Master access level
            CheckAccess(dbName, AccessLevel.Master, String.Format("You need access level: Master to change the Global namespaces. Your access level to database: {0} is: {1}",dbName, GetUserAccess(GetLoggedInUsername(),dbName).ToString()));
            
            getDefaultMappingsManager(KEYSPACE_PFX + dbName).RemoveAll();
        }

        /// <summary>
        /// The result is built only from the local map of the database, which is created on first
        /// use. Each entry becomes a Mapping with the dictionary value first and the key second,
        /// the same order GetMappingsForCnl uses.
        /// </summary>
        public HashSet<Mapping> GetAllMappings(string dbName)
        {
            if (!IsDatabaseExist(dbName))
                throw new ArgumentException(String.Format("Database: {0} does not exist.", dbName));
            CheckAccess(dbName, AccessLevel.Read, String.Format("User: {0} does not have access to database: {1}",GetLoggedInUsername() , dbName) );
            var ret = new HashSet<Mapping>();

            //Init the global ones.
            var _nm = getDefaultMappingsManager(KEYSPACE_PFX + dbName);

            //Get the Set of local namespaces
            foreach (var m in _ns2pfxByDb.GetOrAdd(KEYSPACE_PFX + dbName, _initializeLocalNs2Pfx).AsEnumerable())
            {
                ret.Add(new Mapping(m.Value, m.Key));
            }

            return ret;
        }

        /// <summary>
        /// Returns a namespace-to-prefix dictionary for the prefixes and IRIs found in the
        /// sentences. A null array gives an empty result. When two sentences yield the same
        /// namespace, the first one found is kept.
        /// </summary>
        private Dictionary<string, string> _extractReferencesFromCNL(string dbName, string[] cnlEntities)
        {
            if (cnlEntities == null) return new Dictionary<string, string>();

            var ret = new Dictionary<string, string>();

            for (var idx = 0; idx < cnlEntities.Length; idx++)
            {
                // Sentences that open with these section headers are rejected outright, and no
                // partial result is returned.
                if (cnlEntities[idx].StartsWith("Comment:") || cnlEntities[idx].StartsWith("References:"))
                {
                    throw new ArgumentException("Given CNL can not contain any of following sections: Comment, References");
                }
                else if (cnlEntities[idx].StartsWith(AnnotationManager.ANNOTATION_START))
                {
                    var annManager = new AnnotationManager();
                    annManager.loadW3CAnnotationsFromText(cnlEntities[idx]);
                    foreach (var namespaceDef in annManager.getPfx2NsDefinedInLoadedAnnotations())
                    {
                        try
                        {
                            // Only bare prefixes are looked up; a key that starts with "<" or ends
                            // with ">" is a full IRI and is skipped.
                            if (!namespaceDef.Key.StartsWith("<") && !namespaceDef.Key.EndsWith(">"))
                            {
                                var ns = _pfx2ns(KEYSPACE_PFX + dbName, namespaceDef.Key);
                                if (!ret.ContainsKey(ns))
                                {
                                    ret.Add(ns, namespaceDef.Key);
                                }
                            }

                        }
                        catch (ArgumentException) // Allow the creation of new ones.
                        {
                        }
                    }
                    foreach (var pfx in annManager.getUnknownPrefixesInAnnotations())
                    {
                        try
                        {
                            if (!pfx.StartsWith("<") && !pfx.EndsWith(">"))
                            {
                                var ns = _pfx2ns(KEYSPACE_PFX + dbName, pfx);
                                if (!ret.ContainsKey(ns))
                                {
                                    ret.Add(ns, pfx);
                                }
                            }

                        }
                        catch (ArgumentException) // Allow the creation of new ones.
                        {
                        }
                    }
                }
                else
                {
                    // For an ordinary sentence, every prefix that tools finds in it is resolved
                    // the same way as the prefixes in the annotation branch.
                    foreach (var pfx in tools.getPrefixFromCNL(cnlEntities[idx]))
                    {
                        try
                        {
                            if (!pfx.StartsWith("<") && !pfx.EndsWith(">"))
                            {
                                var ns = _pfx2ns(KEYSPACE_PFX + dbName, pfx);
                                if (!ret.ContainsKey(ns))
                                {
                                    ret.Add(ns, pfx);
                                }
                            }

                        }
                        catch (ArgumentException) // Allow the creation of new ones.
                        {
                        }
                    }

                    var splitted = new EnName() { id = cnlEntities[idx] }.Split();
                    if (!String.IsNullOrWhiteSpace(splitted.term))
                    {
                        if (splitted.term.Contains("<"))
                        {
                            //get rid of <>
                            var IriKey = splitted.term.Substring(1, splitted.term.Length - 2);
                            var IriRes = _ns2pfx(KEYSPACE_PFX + dbName, IriKey);
                            if (IriKey != IriRes && !ret.ContainsKey(IriKey)) ret.Add(IriKey,IriRes);
                        }
                    }



                }

            }

            return ret;
        }

        public HashSet<Mapping> GetMappingsForCnl(string dbName, string[] sentences)
        {
            if (!IsDatabaseExist(dbName))
                throw new ArgumentException(String.Format("Database: {0} does not exist.", dbName));
            CheckAccess(dbName, AccessLevel.Read, String.Format("User: {0} does not have access to database: {1}",GetLoggedInUsername() , dbName) );
            // The existence check sits outside the try, so a missing database surfaces as a plain
            // ArgumentException. Everything after it is traced and rethrown as LordarioException
            // carrying the XML form, with the original as the inner exception.
            try
            {
                var ret = new HashSet<Mapping>();

                // Each namespace-to-prefix entry becomes a Mapping with the prefix first and the
                // namespace second.
                foreach (var m in _extractReferencesFromCNL(dbName, sentences))
                {
                    ret.Add(new Mapping(m.Value, m.Key));
                }

                return ret;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }
        #endregion UserManagement
        /// <summary>
        /// The graph manager gets the shared session, tools and converter, plus
        /// getDefaultMappingsManager and getNs2PfxSource as method groups rather than values, so
        /// the manager can call them itself for whichever keyspace it handles.
        /// </summary>
        public InstanceDescription[] DescribeInstancesFast(string dbName, List<string> instances)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            var factGraphManager = new CassandraGraphManager(tracingSession,tools,getDefaultMappingsManager ,getNs2PfxSource,dlEnConverter);
            return factGraphManager.DescribeInstancesFast(KEYSPACE_PFX + dbName, instances);
        }

        public List<ConstraintResult> GetConstraintsFast(string dbName, List<string> descr)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            
            var factGraphManager = new CassandraGraphManager(tracingSession,tools, getDefaultMappingsManager, getNs2PfxSource, dlEnConverter);
            
            return factGraphManager.GetConstraintsFast(KEYSPACE_PFX + dbName, descr);
        }

        /// <summary>
        /// Maps the _ordering field to a text token; any value outside the three listed cases also
        /// yields "NONE".
        /// </summary>
        private string getOrdering()
        {
            switch (_ordering)
            {
                case Ordering.Ascending: return "ASC";
                case Ordering.Descending: return "DESC";
                case Ordering.None: return "NONE";
            }

            return "NONE";
        }

        /// <summary>
        /// One-to-one translation between the two kind enums. A kind with no case here throws a
        /// plain Exception rather than an ArgumentException.
        /// </summary>
        private EntityKind EntKindToEntityKind(EntKind knd)
        {
            switch (knd)
            {
                case EntKind.Concept: return EntityKind.Concept;
                case EntKind.DataRole: return EntityKind.DataRole;
                case EntKind.DataType: return EntityKind.DataType;
                case EntKind.Instance: return EntityKind.Instance;
                case EntKind.Role: return EntityKind.Role;
                case EntKind.SWRLVariable: return EntityKind.SWRLVariable;
            }
            throw new Exception("The entKind given is not known.");
        }

        /// <summary>
        /// The IRI is first turned into a DL name for the given kind, then into English using the
        /// database keyspace. Concepts get an "a " article, and the instance flag is true only for
        /// instances.
        /// </summary>
        public string Iri2Cnl(string dbName, string iri, EntKind type)
        {

            var dlkind = EntKindToEntityKind(type);

            var dl = OWLPathUriTools.Iri2Dl(iri, dlkind);

            return (dlkind == EntityKind.Concept ? "a " : "" ) + dlEnConverter.EN(KEYSPACE_PFX + dbName, dl, dlkind == EntityKind.Instance);
        }

        /// <summary>
        /// Read access is checked before the lookup; the attribute and value are handed to the
        /// graph manager unchanged.
        /// </summary>
        public string[] GetInstancesByAttributeFast(string dbName, string attribute, object value)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            var factGraphManager = new CassandraGraphManager(tracingSession, tools, getDefaultMappingsManager, getNs2PfxSource, dlEnConverter);
            return factGraphManager.GetInstancesByAttributeFast(KEYSPACE_PFX + dbName, attribute, value);
        }

        /// <summary>
        /// includeTopBot and direct are forwarded as given; both default to false.
        /// </summary>
        public Dictionary<string, List<string>> GetSubconceptsFast(string dbName, List<string> concepts, bool includeTopBot = false, bool direct = false)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            var factGraphManager = new CassandraGraphManager(tracingSession, tools, getDefaultMappingsManager, getNs2PfxSource, dlEnConverter);
            return factGraphManager.GetSubConceptsFast(KEYSPACE_PFX + dbName, concepts,includeTopBot, direct);
        }

        public Dictionary<string, List<string>> GetSuperConceptsFast(string dbName, List<string> entities, bool includeTopBot = false, bool direct = false)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);
            var factGraphManager = new CassandraGraphManager(tracingSession, tools, getDefaultMappingsManager, getNs2PfxSource, dlEnConverter);
            return factGraphManager.GetSuperConceptsFast(KEYSPACE_PFX + dbName, entities, includeTopBot, direct);
        }
    }

    /// <summary>
    /// Class for extension methods used here
    /// </summary>
    public static class Ext
    {
        /// <summary>
        /// Produces text of the form
        /// &lt;exception&gt;&lt;message/&gt;&lt;source/&gt;&lt;dbName/&gt;&lt;stack/&gt;&lt;innerException&gt;…&lt;/innerException&gt;&lt;/exception&gt;,
        /// nesting one innerException element per level of the chain. When dbName is given it is
        /// repeated at every level. The writer is disposed before the StringWriter is read so that
        /// all output is flushed.
        /// </summary>
        public static string GetXmlString(this Exception exception, string dbName = null)
        {
            if (exception == null) throw new ArgumentNullException("exception");

            var sw = new StringWriter();

            using (var writer = XmlWriter.Create(sw))
            {
                WriteException(writer, "exception", exception, dbName);
            }

            return sw.ToString();
        }

        private static void WriteException(XmlWriter writer, string name, Exception exception, string dbName)
        {

            // The recursion stops here when the inner exception is null, so the chain ends without
            // an empty element.
            if (exception == null) return;
            writer.WriteStartElement(name);
            writer.WriteElementString("message", exception.Message);
            writer.WriteElementString("source", exception.Source);
            if (dbName != null)
                writer.WriteElementString("dbName", dbName);
            writer.WriteElementString("stack", exception.StackTrace);
            WriteException(writer, "innerException", exception.InnerException, dbName);
            writer.WriteEndElement();
        }
    }


}
