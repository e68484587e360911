/*
 * Keeps a set of prefix-to-namespace references, each optionally tied to an ontology location. It
 * reads them from reference text or SPARQL PREFIX lines and writes them back as a References
 * block. Mapping's Equals treats two mappings as equal when they share either the prefix or the
 * namespace. Its constant hash code makes the HashSet compare each new mapping with every stored
 * one, so a set does not hold two mappings with the same prefix or namespace. The private
 * addReference overloads rely on that rejection to detect conflicts, and Compare and
 * RemoveReferences use the same loose equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using Lordario.CNL;

namespace Lordario.Client
{  

    [DataContract]
    public class Mapping
    {
        [DataMember]
        public string Prefix { get; private set; }

        [DataMember]
        public string Namespace { get; private set; }

        [DataMember]
        public string OntologyLocation { get; private set; }

        /// <summary>
        /// Both prefix and namespace must be non-blank or an ArgumentException is raised; the
        /// ontology location defaults to empty.
        /// </summary>
        public Mapping(string prefix, string namespce, string ontoLocation = "")
        {
            if (string.IsNullOrWhiteSpace(prefix)) throw new ArgumentException("Prefix can not be null, empty or whitespace!");
            if (string.IsNullOrWhiteSpace(namespce)) throw new ArgumentException("Namespace can not be null, empty or whitespace!");

            // Square brackets are stripped, so a prefix written as [abc] is stored as abc, the
            // form ToString wraps in brackets again.
            Prefix = prefix.Replace("[", string.Empty).Replace("]", string.Empty);
            Namespace = namespce;
            OntologyLocation = ontoLocation;
        }

        /// <summary>
        /// Produces the line form Serialize writes, for example [ex] 'urn:a', or [ex] 'urn:a'
        /// ('a.encnl') when a location is set.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(OntologyLocation))
                return string.Format("[{0}] '{1}'", Prefix, Namespace);
            else
                return string.Format("[{0}] '{1}' ('{2}')", Prefix, Namespace, OntologyLocation);
        }

        public string ToSparqlPrefixString()
        {
            return string.Format("PREFIX {0}: <{1}>", Prefix, Namespace);
        }

        /// <summary>
        /// Two mappings with the same prefix but different namespaces, or the reverse, count as
        /// equal; comparing with a non-Mapping throws rather than returning false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Mapping)
                return Prefix == (obj as Mapping).Prefix || Namespace == (obj as Mapping).Namespace;
            else
                throw new ArgumentException(string.Format("Can not check equality of: {0} and {1}", GetType().ToString(), obj.GetType().ToString()));
        }

        /// <summary>
        /// A constant hash puts every mapping in one bucket, so HashSet and LINQ set operations
        /// call Equals for each pair, which gives the prefix-or-namespace matching.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }    

    public class CnlReferenceManager : IEnumerable<Mapping>
    {
        /// <summary>
        /// Matches one reference per line: optional spaces, a bracketed prefix, a namespace up to
        /// any '(', '|' or '[', an optional parenthesised ontology, then line end or a dot;
        /// Multiline lets ^ and $ match at every line.
        /// </summary>
        public static Regex refsRg = new Regex(@"^\s*\[(?<pfx>[^\]]*)\]\s*(?<ns>[^\(|\[]*)(\((?<ont>[^\|\[)]*)\))?\s*($|(?<dot>\.))",
                            RegexOptions.Compiled | RegexOptions.Multiline);

        /// <summary>
        /// Matches lines like PREFIX ex: &lt;urn:a&gt;, only for prefixes of lowercase ASCII
        /// letters, with the closing bracket ending the line.
        /// </summary>
        private static Regex _sparqlPfxRG = new Regex(@"PREFIX\s+(?<pfx>[a-z]+):\s+<(?<ns>[^<>]+)>\s*$", RegexOptions.Compiled | RegexOptions.Multiline);

        public int Count { get { return _references.Count; } }

        private HashSet<Mapping> _references { get; set; }
        /// <summary>
        /// Extension put back on ontology paths that end in .encnl in any letter case.
        /// </summary>
        private string _externext = ".encnl";

        public CnlReferenceManager()
        {
            _references = new HashSet<Mapping>();
        }

        /// <summary>
        /// The given set is copied, so later changes to refs do not reach this manager.
        /// </summary>
        public CnlReferenceManager(HashSet<Mapping> refs)
        {
            _references = new HashSet<Mapping>(refs);
        }

        public void LoadFromString(string refLine)
        {
            int startOfRef = 0;
            // Text up to the first colon is skipped when the word References appears, as in
            // Serialize output; with no colon IndexOf gives -1 and parsing starts at 0.
            if (refLine.Contains("References"))
                startOfRef = refLine.IndexOf(':') + 1;

            // Reused for every match and filled by reference each time.
            String ont = default(string), pfx = default(string), ns = default(string);

            foreach (Match mth in refsRg.Matches(refLine.Substring(startOfRef)))
            {
                CNLTools.GetReferencePieces(mth, ref pfx, ref ont, ref ns);
                
                // A quoted value such as 'a''b' becomes a'b: outer quotes are dropped and doubled
                // quotes undone.
                if (ont.StartsWith("'") && ont.Length > 2)
                    ont = ont.Substring(1, ont.Length - 2).Replace("''", "'").Trim();

                // Case-insensitive, so dir\x.ENCNL becomes dir/x.encnl.
                if (ont.ToLower().EndsWith(".encnl"))
                    ont = PathToIRIString(ont.Substring(0, ont.Length - ".encnl".Length) + _externext);

                if (ns.StartsWith("'") && ns.Length > 2)
                    ns = ns.Substring(1, ns.Length - 2).Replace("''", "'").Trim();

                // With no namespace, one is derived from the ontology: ./animals.encnl gives
                // animals.
                if (string.IsNullOrEmpty(ns))
                    ns = ont.Replace("./", "").Replace(_externext, "");

                // Without a prefix the namespace itself serves as the prefix.
                if (string.IsNullOrEmpty(pfx))
                    pfx = ns;

                // Only the exact lowercase xml is renamed, to xml1234.
                if (pfx == "xml")
                    pfx += "1234";

                // A conflicting prefix or namespace throws ArgumentException; an exact repeat is
                // ignored.
                addReference(ns, pfx, ont, true);
            }
        }

        /// <summary>
        /// Adds a reference to the manager. If the prefix or the namespace is already present 
        /// in another record an exception is thrown.
        /// </summary>
        /// <param name="ns">Namespece to add</param>
        /// <param name="pfx">Prefix to add</param>
        /// <param name="onto">Ontology to add</param>
        /// <param name="throwException">Whether to throw exceptions when a conflicting reference is found</param>
        /// <returns>True if the reference is new, false otherwise</returns>
        private bool addReference(string ns, string pfx, string onto, bool throwException = true)
        {
            // Add fails when any stored mapping shares the prefix or namespace, and the checks
            // below tell a repeat from a conflict. With [a] 'x' stored, adding [b] 'x' throws on
            // the namespace, while adding [a] 'x' with another ontology returns false and keeps
            // the old ontology.
            if (!_references.Add(new Mapping(pfx, ns, onto)))
            {
                var nSpaceHit = _references.FirstOrDefault(r => r.Namespace == ns);
                if (nSpaceHit != null  && nSpaceHit.Prefix != pfx && throwException)
                    throw new ArgumentException(string.Format("The namespace {0} is already associated with prefix {1}.", ns, nSpaceHit.Prefix));
                
                var prfxHit = _references.FirstOrDefault(r => r.Prefix == pfx);
                if (prfxHit != null && prfxHit.Namespace != ns && throwException)
                    throw new ArgumentException(string.Format("The prefix {0} is already associated with namespace {1}.", prfxHit.Prefix, ns));
               
                // Reached for exact repeats, or for conflicts when throwException is false; the
                // set is unchanged either way.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a reference to the manager. If the prefix or the namespace is already present
        /// in another record an exception is thrown.
        /// </summary>
        /// <param name="referenceToAdd"></param>
        /// <returns>True if the reference is new, false otherwise</returns>
        private bool addReference(Mapping referenceToAdd)
        {
            // Same checks as the other overload, but conflicts always throw, as a plain Exception.
            if (!_references.Add(referenceToAdd))
            {
                var nSpaceHit = _references.FirstOrDefault(r => r.Namespace == referenceToAdd.Namespace);
                if (nSpaceHit != null && nSpaceHit.Prefix != referenceToAdd.Prefix)
                    throw new Exception(string.Format("The namespace {0} is already associated with prefix {1}.", 
                        referenceToAdd.Namespace, nSpaceHit.Prefix));

                var prfxHit = _references.FirstOrDefault(r => r.Prefix == referenceToAdd.Prefix);
                if (prfxHit != null && prfxHit.Namespace != referenceToAdd.Namespace)
                    throw new Exception(string.Format("The prefix {0} is already associated with namespace {1}.", 
                        prfxHit.Prefix, referenceToAdd.Namespace));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns how many mappings were new; the first conflict throws, leaving those added
        /// before it in place.
        /// </summary>
        public int AddReferences(HashSet<Mapping> refsToAdd)
        {
            int refsAdded = 0;
            foreach (var r in refsToAdd)
                refsAdded += addReference(r) ? 1 : 0;
            return refsAdded;
        }
        
        public void AddReferences(CnlReferenceManager refMan)
        {
            AddReferences(refMan._references);
        }

        /// <summary>
        /// Each key is a prefix; its tuple holds the namespace, then the ontology location.
        /// </summary>
        public void AddReferences(Dictionary<string, Tuple<string, string>> pfx2NsToAppend, bool throwException = true)
        {
            foreach (var pfxNS in pfx2NsToAppend)
                addReference(pfxNS.Value.Item1, pfxNS.Key, pfxNS.Value.Item2, throwException);
        }

        public void AddReferencesSparqlPrefixesFormat(string sparqlPrefixes)
        {
            if (sparqlPrefixes != null)
            foreach (Match mth in _sparqlPfxRG.Matches(sparqlPrefixes))
            {
                // Entries whose prefix or namespace is already known are skipped rather than
                // thrown on, and the ontology is left null.
                if (!_references.Any(r => r.Namespace == mth.Groups["ns"].Value) &&
                   !_references.Any(r => r.Prefix == mth.Groups["pfx"].Value)) 
                    addReference(mth.Groups["ns"].Value, mth.Groups["pfx"].Value, null, true);
            }
        }

        /// <summary>
        /// Clears the references.
        /// </summary>
        public void ClearAll()
        {
            _references = new HashSet<Mapping>();
        }

        /// <summary>
        /// Writes References: followed by one ToString line per mapping, each after CRLF, and a
        /// closing dot; an empty manager gives an empty string.
        /// </summary>
        public string Serialize()
        {
            if (_references.Count > 0)
            {
                StringBuilder sb = new StringBuilder("References:");
                foreach (var p in _references) sb.AppendFormat("\r\n{0}", p.ToString());
                sb.Append(".");
                return sb.ToString();
            }
            else
                return string.Empty;
        }

        public string Pfx2Ns(string pfx)
        {
            // Linear scan; null when no mapping has this prefix.
            var hit = _references.Where(r => r.Prefix == pfx).FirstOrDefault();
            if (hit != null) return hit.Namespace;
            else return null;
        }

        public string Ns2Pfx(string ns)
        {
            var hit = _references.Where(r => r.Namespace == ns).FirstOrDefault();
            if (hit != null) return hit.Prefix;
            else return null;
        }

        /// <summary>
        /// Differences use Mapping.Equals, so a mapping counts as added only if no current mapping
        /// shares its prefix or namespace; changing only the namespace of prefix ex shows up in
        /// neither manager.
        /// </summary>
        public FEReferenceManagerDiff Compare(CnlReferenceManager refMan)
        {
            return new FEReferenceManagerDiff
            {
                AddedReferencesManager = new CnlReferenceManager(new HashSet<Mapping>(refMan._references.Except(_references))),
                RemovedReferencesManager = new CnlReferenceManager(new HashSet<Mapping>(_references.Except(refMan._references)))
            };
        }

        public void RemoveReferences(CnlReferenceManager removeMan)
        {
            foreach (Mapping Mapping in removeMan._references)
            {
                // Removes the stored mapping that shares a prefix or namespace with the given one,
                // not only an identical one.
                _references.Remove(Mapping);
            }
        }

        /// <summary>
        /// Turns backslashes into slashes; splitting at the last '#' or '/' and rejoining both
        /// halves keeps the rest, so C:\onto\a.encnl comes out as C:/onto/a.encnl.
        /// </summary>
        private string PathToIRIString(string s)
        {
            s = s.Replace('\\', '/');
            string lowpart = string.Empty;
            string highpart = string.Empty;
            int ind = s.LastIndexOf('#');
            if (ind != -1 && ind < s.Length)
            {
                highpart = s.Substring(ind + 1);
                lowpart = s.Substring(0, ind + 1);
            }
            else
            {
                int dashind = s.LastIndexOf('/');
                if (dashind != -1 && dashind < s.Length)
                {
                    highpart = s.Substring(dashind + 1);
                    lowpart = s.Substring(0, dashind + 1);
                }
                else
                {
                    highpart = null;
                    lowpart = s;
                }
            }
            return string.Format("{0}{1}", lowpart, highpart);
        }


        /// <summary>
        /// Yields mappings in the set's enumeration order, which HashSet does not define.
        /// </summary>
        public IEnumerator<Mapping> GetEnumerator()
        {
            foreach (Mapping p in _references) 
                yield return p;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Result of Compare: mappings found only in the other manager, and mappings found only in this
    /// one.
    /// </summary>
    public class FEReferenceManagerDiff
    {
        public CnlReferenceManager AddedReferencesManager;
        public CnlReferenceManager RemovedReferencesManager;
    }
}
