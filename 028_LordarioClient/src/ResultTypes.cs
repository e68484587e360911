using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace Lordario.Client
{
    /// <summary>A stored statement in English with the names it uses, by kind.</summary>
    [DataContract]
    public class StatementResult
    {
        [DataMember]
        public string Statement { get; set; }
        [DataMember]
        public StatementType Type { get; set; }
        [DataMember]
        public HashSet<string> Concepts { get; set; }
        [DataMember]
        public HashSet<string> Instances { get; set; }
        [DataMember]
        public HashSet<string> Roles { get; set; }
        [DataMember]
        public HashSet<string> DataRoles { get; set; }
    }

    /// <summary>The English pattern of a sentence and the SPARQL query that finds what fits it.</summary>
    [DataContract]
    public class QueryForResult
    {
        [DataMember]
        public string Pattern { get; set; }
        [DataMember]
        public string SparqlQuery { get; set; }
    }

    /// <summary>The kind of entity an IRI names (Iri2Cnl).</summary>
    [DataContract]
    public enum EntKind
    {
        [EnumMember]
        Concept,
        [EnumMember]
        Role,
        [EnumMember]
        DataRole,
        [EnumMember]
        DataType,
        [EnumMember]
        Instance,
        [EnumMember]
        SWRLVariable
    }

    public static class ZipTools
    {
        /// <summary>Writes the files of a folder and its subfolders into a zip archive on the stream.</summary>
        public static void ZipFiles(string path, Stream output)
        {
            using (var zip = new ZipOutputStream(output) { IsStreamOwner = false })
            {
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(file.Substring(path.Length).TrimStart(Path.DirectorySeparatorChar))));
                    using (var f = File.OpenRead(file))
                        f.CopyTo(zip);
                    zip.CloseEntry();
                }
            }
        }
    }
}
