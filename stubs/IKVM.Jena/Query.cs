// Stand-in for the IKVM-converted Jena ARQ query exceptions (com.hp.hpl.jena.query) and the OWL
// API names (org.semanticweb.owlapi.*) the editor (023/025) uses, which are not served.
namespace com.hp.hpl.jena.query
{
    public class QueryException : System.Exception
    {
        public QueryException(string message) : base(message)
        {
        }

        /// <summary>The message, as Java names it.</summary>
        public string getMessage() { return Message; }
    }

    public class QueryParseException : QueryException
    {
        public QueryParseException(string message) : base(message)
        {
        }
    }

    public class QueryExecException : QueryException
    {
        public QueryExecException(string message) : base(message)
        {
        }
    }

    public class QueryCancelledException : QueryExecException
    {
        public QueryCancelledException() : base("Query cancelled")
        {
        }
    }
}

namespace org.semanticweb.owlapi.reasoner
{
    /// <summary>Makes reasoners; named by the editor's reasoner options.</summary>
    public interface OWLReasonerFactory
    {
        string getReasonerName();
    }
}

namespace org.semanticweb.owlapi.util
{
    /// <summary>The version of the OWL API in use: here, the version of this stand-in.</summary>
    public class VersionInfo
    {
        static readonly VersionInfo Instance = new VersionInfo();

        public static VersionInfo getVersionInfo() => Instance;

        public string getVersion() => typeof(VersionInfo).Assembly.GetName().Version.ToString();
    }
}
