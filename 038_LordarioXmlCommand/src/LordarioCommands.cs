/*
 * Defines the data-contract command and result types exchanged as XML, plus a static registry that
 * maps each registered type to its own DataContractSerializer. The static constructor fills the
 * registry before any other member of LordarioCommands runs, and RegisterType can add more types
 * later. ParseXml walks an XML string and deserializes the first element that some registered
 * serializer recognises as its root element. ToXml does the reverse, but only for objects whose
 * exact runtime type is registered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using Lordario.ARS;

namespace Lordario.XmlCommand
{
    /// <summary>
    /// Used only as the single member of EmptyCommand, so a command that needs no arguments is told
    /// apart by this value alone; the serializer writes enum values by member name.
    /// </summary>
    public enum EmptyCommandType {CreateSchema, CreateGraphSchema, DropGraphDb, TruncateGraphSchema, CreateDatabaseStart, CreateDatabaseFinish, deleteproc, deletedata};

    [DataContract]
    public class EmptyCommand { [DataMember] public EmptyCommandType CmdType { get; set; } }
    [DataContract]
    public class DescribeProperty { [DataMember] public string Property { get; set; } }
    [DataContract]
    public class DescribePropertyResult { [DataMember] public List<Tuple<string,string>> PropertySubjectObject { get; set; } }
    [DataContract]
    public class CheckModality { [DataMember] public string ModalExpr { get; set; } [DataMember] public string NewScript { get; set; } }

    [DataContract]
    public class ExecuteInternalRule { [DataMember] public string[] Rules { get; set; } [DataMember] public string[][] NewABox { get; set; } }
   
    /// <summary>
    /// Plain fields rather than properties; DataContractSerializer handles both the same way once
    /// they carry [DataMember].
    /// </summary>
    [DataContract]
    public class ReadModule 
    {
        [ DataMember ]
        public string[] Signature;
        /// <summary>
        /// DataContractSerializer does not run field initializers when it deserializes, but 0 is
        /// also the CLR default, so a missing element still yields 0.
        /// </summary>
        [ DataMember ]
        public int ReasoningRadius = 0; 
    }
   
    [DataContract]
    public class ModuleScript { [DataMember] public string[] Script { get; set; } } 
   
    /// <summary>
    /// As with ReadModule, every initializer here equals the CLR default (false or 0), so objects
    /// built in code and objects deserialized without these elements start with the same values.
    /// </summary>
    [DataContract]
    public class SaveChanges 
    {
        [DataMember]
        public string[] ToAdd;
        [DataMember]
        public string[] ToDel;
        [DataMember]
        public bool IsPureDL = false;
        [DataMember]
        public bool checkModalities = false;
        [DataMember]
        public int bulkUploadPhase = 0;
        [DataMember]
        public bool IsRepair = false;
    }

    [DataContract]
    public class QueryGraph
    {
        [DataMember]
            public string Query;
        [DataMember]
            public string[] Roles;
        [DataMember]
            public string[] Attributes;
        [DataMember]
            public bool Direct;
        [DataMember]
            public string Ordering;
    }
    
    [DataContract]
    public class QueryGraphRows
    {
        [DataMember]
            public QueryGraphRow[] Rows;   
    }
    /// <summary>
    /// AttributeValues holds values typed as Object, so the serializer must know each runtime type
    /// in advance; DateTimeOffset is listed here so such values can be written and read back.
    /// </summary>
    [DataContract]
        [KnownType(typeof(DateTimeOffset))]
    public class QueryGraphRow
    {
        [DataMember]
            public string Instance { get; set; }

        [DataMember]
            public Dictionary<string, string> RelatedInstances { get; set; }
        
        [DataMember]
            public Dictionary<string, Object> AttributeValues { get; set; }

        /// <summary>
        /// EntityKind comes from Lordario.ARS and is serialized as part of each row.
        /// </summary>
        [DataMember]
        public EntityKind entKind;
    }
        [DataContract]
    public class SparqlQueryGraphSelect
        {
            [DataMember]
            public string Query { get; set; }

            [DataMember]
            public int MaxResults { get; set; }

            [DataMember]
            public int MaxQueryTime { get; set; }
        }

        [DataContract]
    public class SparqlQueryEndpoint
        {
            [DataMember]
            public string Query { get; set; }

            [DataMember]
            public int MaxResults { get; set; }

            [DataMember]
            public int MaxQueryTime { get; set; }

            [DataMember]
            public SparqlQueryResultFormat OutFormat { get; set; }
        }
    /// <summary>
    /// Carried by SparqlQueryEndpoint.OutFormat and serialized by member name like the other enums
    /// in this file.
    /// </summary>
    public enum SparqlQueryResultFormat {XML, JSON, BINARY, CSV, TSV };

        [DataContract]
    public class SparqlEndpointResult
        {
            [DataMember]
            public string QueryResult { get; set; }

            [DataMember]
            public string OutputFormat { get; set; }

            [DataMember]
            public string MimeType { get; set; }
        }
        [DataContract]
        public class ReferencesForSentences
        {
            [DataMember]
            public string[] CnlEntity { get; set; }
        }
        [DataContract]
        public class ReferencesForSentencesResult
        {
            [DataMember]
            public Dictionary<string, string> References { get; set; }
        }
    [DataContract]
        public class QueryGraphRowsSparqlQueryGraphSelectRows
        {
    
            /// <summary>
            /// Starts as null, so an object built in code has no column list until one is assigned.
            /// </summary>
            [DataMember]
             public List<string> ColumnNames = null;

            [DataMember]
            public QueryGraphRowsSparqlQueryGraphSelectRow[] Rows { get; set; }
        }

        /// <summary>
        /// Same reason as QueryGraphRow: Columns stores Object values, so DateTimeOffset has to be
        /// declared as a known type.
        /// </summary>
        [DataContract]
        [KnownType(typeof(DateTimeOffset))]
        public class QueryGraphRowsSparqlQueryGraphSelectRow
        {

            [DataMember]
            public Dictionary<string, Object> Columns { get; set; }
        }

    [DataContract]
    public class ConstraintRows
    {
        [DataMember]
            public ConstraintRow[] Rows;   
    }
    [DataContract]
    public class ConstraintRow
    {
        [DataMember]
            public string Concept { get; set; }

        [DataMember]
            public List<string> DlSent { get; set; }
        
    }

    [DataContract]
    public class SparqlQueryGraphAsk
        {
            [DataMember]
            public string Query { get; set; }
        }
    
    [DataContract]
    public class BoolVal
    {
        [DataMember]
            public bool Value { get; set; }
    }

    [DataContract]
    public class StringsVal
    {
        [DataMember]
            public string[] Result { get; set; }
    }

    [DataContract]
    public class ObjectsVal
    {
        [DataMember]
            public Object[] Result { get; set; }
    }
    [DataContract]
    public class GetAnnotations
    {
        [DataMember]
        public List<string> Signature { get; set; }
        [DataMember]
        public string AnnotationName { get; set; }
        [DataMember]
        public string Language { get; set; }
    }

    [DataContract]
    public class GetInstances
    {
        [DataMember]
            public string Query { get; set; }
    }
    
    [DataContract]
    public class GetSuperconcepts
    {
        [DataMember]
            public string Query { get; set; }
        [DataMember]
            public bool Direct { get; set; }
        [DataMember]
            public bool IncludeTopBot { get; set; }
        [DataMember]
            public string Ordering { get; set; }
    }
    [DataContract]
    public class GetSubconcepts
    {
        [DataMember]
            public string Query { get; set; }
        [DataMember]
            public bool Direct { get; set; }
        [DataMember]
            public bool IncludeTopBot { get; set; }
        [DataMember]
            public string Ordering { get; set; }
    }

    [DataContract]
    public class GetSubProperties
    {
        [DataMember]
            public string Property { get; set; }
        [DataMember]
            public bool Direct { get; set; }
        [DataMember]
            public bool IncludeTopBot { get; set; }

        [DataMember]
            public EntityKind PropertyType { get; set; }
    }
    
    [DataContract]
    public class GetConstraints
    {
        [DataMember]
            public List<string> concepts { get; set; }
        [DataMember]
            public List<string> conceptsQueries { get; set; }
        
    }

    /// <summary>
    /// A flags-style enum: Role is 1, Attribute is 2 and All is 1 | 2 = 3. The lower-case names and
    /// Both are aliases with the same numeric values as Role, Attribute and All.
    /// </summary>
    public enum InstancePropertyType {Role=0x1, Attribute=0x2, All = 0x1 | 0x2, roles = Role, attributes = Attribute, Both = All};
    [DataContract]
    public class DescribeInstances
    {
        [DataMember]
            public string[] Instances { get; set; }
        [DataMember]
            public InstancePropertyType ReturnType { get; set; }
        [DataMember]
            public string[] PropertyNames { get; set; }
        [DataMember]
            public string Ordering { get; set; }
    }

    [DataContract]
    public class GetRuleGraph
    {
        [DataMember]
        public String ruleToStart { get; set; }
    }

    [DataContract]
    public class RuleGraphRows
    {
        [DataMember]
        public RuleGraphRow[] graph;
    }

    [DataContract]
    public class RuleGraphRow
    {
        [DataMember]
        public String leftSide;
        [DataMember]
        public String rightSide;
        [DataMember]
        public String linkLabel;
    }
    /// <summary>
    /// Has no members, so its serialized form is only its root element; the element name alone
    /// identifies the request.
    /// </summary>
    [DataContract]
    public class GetServerVersion
    {
    }
    [DataContract]
    public class ServerVersion
    {
        [DataMember]
        public Version LordarioServerVersion {get;set;}
    }
    /// <summary>
    /// Every type that should go through ParseXml or ToXml must be in serialziers; unregistered
    /// types are skipped on input and produce no object on output.
    /// </summary>
    public static  class LordarioCommands
    {
        /// <summary>
        /// Keyed by exact Type. ParseXml reads only the values and ToXml looks up by obj.GetType(),
        /// so a subclass of a registered type is not found here.
        /// </summary>
        static Dictionary<Type, DataContractSerializer> serialziers = new Dictionary<Type, DataContractSerializer>();
        
        /// <summary>
        /// Runs once, before the first access to any member of the class, so every built-in type is
        /// already registered when ParseXml or ToXml is first called.
        /// </summary>
        static LordarioCommands()
         {
            RegisterType(typeof(CheckModality));
            RegisterType(typeof(ExecuteInternalRule));
            RegisterType(typeof(ReadModule));
            RegisterType(typeof(ModuleScript));
            RegisterType(typeof(SaveChanges));
            RegisterType(typeof(QueryGraph));
            RegisterType(typeof(QueryGraphRows));
            RegisterType(typeof(SparqlQueryEndpoint));
            RegisterType(typeof(SparqlEndpointResult));
            RegisterType(typeof(SparqlQueryGraphSelect));
            RegisterType(typeof(QueryGraphRowsSparqlQueryGraphSelectRows));
            RegisterType(typeof(SparqlQueryGraphAsk));
            RegisterType(typeof(BoolVal));
            RegisterType(typeof(ConstraintRow));
            RegisterType(typeof(ConstraintRows));
            RegisterType(typeof(GetAnnotations));
            RegisterType(typeof(ReferencesForSentences));
            RegisterType(typeof(ReferencesForSentencesResult));
            RegisterType(typeof(GetSuperconcepts));
            RegisterType(typeof(GetSubconcepts));
            RegisterType(typeof(GetSubProperties));            
            RegisterType(typeof(GetInstances));
            RegisterType(typeof(GetConstraints));
            RegisterType(typeof(DescribeInstances));
            RegisterType(typeof(ObjectsVal));
            RegisterType(typeof(StringsVal));
            RegisterType(typeof(StringsVal));
            RegisterType(typeof(GetServerVersion));
            RegisterType(typeof(ServerVersion));
            RegisterType(typeof(GetRuleGraph));
            RegisterType(typeof(RuleGraphRow));
            RegisterType(typeof(RuleGraphRows));
            RegisterType(typeof(EmptyCommand));
            RegisterType(typeof(DescribeProperty));
            RegisterType(typeof(DescribePropertyResult));
         }

        /// <summary>
        /// Registering the same type a second time does nothing, because ContainsKey skips the Add;
        /// the first serializer for a type is kept.
        /// </summary>
        public static void RegisterType(Type tpy)
        {
            if (!serialziers.ContainsKey(tpy))
                serialziers.Add(tpy, new DataContractSerializer(tpy));
        }
            
        /// <summary>
        /// Returns the first registered object found in document order, or null when no element
        /// matches any registered serializer. Malformed XML makes reader.Read throw instead of
        /// returning null.
        /// </summary>
        public static object ParseXml(String xml)
        {
        using ( XmlReader reader = XmlReader.Create(new StringReader(xml)) )
        {
            while ( reader.Read() )
            {
                // Attributes, text and end tags are passed over; only start elements can begin a
                // serialized object.
                if ( reader.NodeType == XmlNodeType.Element ) //Looking at an element node.
                {
                    // Every serializer is tried against the same element. If two registered
                    // contracts shared a root name and namespace, whichever the dictionary
                    // enumerates first would win.
                    foreach ( DataContractSerializer ser in serialziers.Values )
                        {
                            // IsStartObject only inspects the current element's name and namespace
                            // against the contract's root; it does not move the reader, so a
                            // failed check leaves the position unchanged for the next serializer.
                            if ( ser.IsStartObject(reader) ) //The element has a command name.
                            {
                                // ReadObject consumes the whole element and returns at once, so
                                // any later elements in the string are ignored.
                                return (ser.ReadObject(reader));
                            }
                        }
                    
                }
            }
        }
        // Reached when every element was checked without a match, including when the string holds
        // no elements at all.
        return null;
        }
        /// <summary>
        /// obj must not be null, since its runtime type is read before anything is written. For a
        /// registered type the result is that serializer's XML text; otherwise no object is
        /// written.
        /// </summary>
        public static String ToXml(Object obj)
        {
            StringBuilder sb = new StringBuilder();
            // Disposing the writer at the end of the using block flushes its buffered output into
            // sb, so sb is read only after the block closes.
            using ( XmlWriter writer = XmlWriter.Create(sb) )
            {
                // Looks up the exact runtime type; a type missing from serialziers is skipped
                // without an exception.
                if (serialziers.ContainsKey(obj.GetType()))
                    serialziers[obj.GetType()].WriteObject(writer,obj);
            }
            return sb.ToString();
        }
    }
}
