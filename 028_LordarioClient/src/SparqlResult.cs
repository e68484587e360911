/*
 * Serializable shapes for SPARQL work: tabular results made of column names and rows of
 * name-to-value dictionaries, raw endpoint output with its format and MIME type, and the query
 * input with its limits.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Lordario.CNL;
using static Lordario.CNL.DL.Statement;

namespace Lordario.Client
{
    [DataContract]
    public class SparqlRow
    {
        [DataMember]
        public Dictionary<string, object> Columns { get; set; }  
    }

    [DataContract]
    public class SparqlResult
    {
        [DataMember]
        public string[] ColumnNames { get; set; }

        [DataMember]
        public SparqlRow[] Rows { get; set; }
    }

    [DataContract]
    public class SparqlEndpointResult
    {
        [DataMember]
        public string QueryResult { get; set; }
        [DataMember]
        public string OutputFormat { get; set; }
        [DataMember]
        public string MimeType { get; set; }

        /// <summary>
        /// Copies the three text fields of the XmlCommand result type into this contract type.
        /// Because the conversion is explicit, callers must write a cast.
        /// </summary>
        public static explicit operator SparqlEndpointResult(Lordario.XmlCommand.SparqlEndpointResult tmp)
        {
            return new SparqlEndpointResult {QueryResult = tmp.QueryResult, MimeType = tmp.MimeType, OutputFormat = tmp.OutputFormat};
        }  
    }

    [DataContract]
    public class InputParametersForSparqlQuery
    {
        [DataMember]
        public string QuerySelect { get; set; }

        [DataMember]
        public int MaxResults { get; set; }

        [DataMember]
        public int MaxQueryTime { get; set; }
    }
}
