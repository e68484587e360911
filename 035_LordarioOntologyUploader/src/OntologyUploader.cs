/*
 * Uploads ontology knowledge into a Lordario database through ILordarioClient, from in-memory CNL
 * sentence lists (UploadCNL) or from a CNL or OWL/RDF file (UploadFromFile, BulkUpload). CNL text
 * goes through ReadAndSegregateCNL, which splits off the References, Namespace and Annotations
 * blocks and classifies every other sentence into a storage manager via parseAndAdd. OWL input
 * goes through LoadReferences, which loads the ontology, merges its prefixes into AllReferences
 * and recursively uploads imports up to MAX_IMPORT_DEPTH. OWL files over 10 MiB are first cut into
 * temporary RDF pieces by UploadBigOWLFile, and each piece re-enters uploadFromFile. Packages are
 * sent with SaveChangesDL and their job ids are polled by the two Wait methods, which record
 * lastJobId so the final knowledge version can be asked for. AllReferences,
 * alreadyUploadedReferences and lastJobId are per-thread; the counters, startDate and rndm are
 * shared statics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using OWLServices;
using Lordario.Client;
using System.IO;
using Lordario.Configuration;
using System.Threading;
using Lordario.CNL;
using Lordario.ARS;
using System.Reflection;
using Lordario.CNL.EN;
using Lordario.CNL.DL;
using Lordario.CNL.Tools;
using Lordario.Client.TransferClasses;
using Tools;
using System.Runtime.Remoting.Messaging;
using StatementType = Lordario.CNL.DL.StatementType;

namespace Lordario.OntologyUploader
{
public static class OntologyUploader
{
    /// <summary>
    /// English CNL toolkit shared by every method here: it parses CNL into DL ASTs, serializes them
    /// back and extracts namespaces from Namespace lines.
    /// </summary>
    private static CNLTools tools = new CNLTools("EN");
    /// <summary>
    /// Matches a header such as "References:" or "Namespace: 'ns' ." at the start of a trimmed
    /// line. When "type" captures more than once, Groups["type"].Value holds the last capture: for
    /// "Foo-Bar:" it is "Bar:". The optional quoted part is kept in m.Value, which
    /// ReadAndSegregateCNL hands on for Namespace lines.
    /// </summary>
    private static Regex AnnotationHunter = new Regex("^(?<type>[A-Z]{1}[a-z]+-)*(?<type>[A-Z]{1}[a-z0-9-]+:)\\s*('(?<namespace>[^']+?)')?\\s*\\.?", RegexOptions.Compiled);
    /// <summary>
    /// Compared with Path.GetExtension through List.Contains, so a match needs the exact case shown
    /// here; CheckFile uses both lists to pick the format.
    /// </summary>
    internal static readonly List<string> owlFileExtensions = new List<string> { ".rdf", ".owl", ".xml" };
    internal static readonly List<string> cnlFileExtensions = new List<string> { ".encnl", ".encdl" };
    /// <summary>
    /// Paths and URIs already uploaded in the current upload. uploadFromFile reads it to skip
    /// repeated imports and cycles, and resets it at import depth 0. UploadCNL also resets it.
    /// </summary>
    [ThreadStatic]
    static List<string> alreadyUploadedReferences = new List<string>();
    /// <summary>
    /// Prefix-to-namespace map built from every reference loaded so far. Each SaveChangesDL call
    /// receives its own copy made by ToDictionary.
    /// </summary>
    [ThreadStatic]
    static SortedDictionary<string, string> AllReferences = new SortedDictionary<string, string>();
    /// <summary>
    /// Seeded from the current millisecond and used only to add jitter to timeout backoff sleeps.
    /// </summary>
    static Random rndm = new Random(DateTime.Now.Millisecond);

    /// <summary>
    /// Incremented by the Wait methods for each job that finishes without failure entries.
    /// uploadFromFile resets it and uses it only in its failure message.
    /// </summary>
    static int numberOfSuccesfullyCommittedPackages;
    static int numberOfAddedPackages;
    static DateTimeOffset startDate;
    /// <summary>
    /// uploadFromFile throws once importDepth exceeds this, so the top file at depth 0 plus three
    /// nested levels of imports are followed.
    /// </summary>
    private const int MAX_IMPORT_DEPTH = 3;
    /// <summary>
    /// Set to each job id the Wait methods poll without a timeout. After waiting it holds the last
    /// job enumerated in the final pass, which is then passed to GetKnowledgeVersionAfterJob.
    /// </summary>
    [ThreadStatic]
    static Guid lastJobId;

    /// <summary>
    /// Turns reference text into a prefix-to-namespace map. For each match a well-formed namespace
    /// wins; otherwise a well-formed location is used when no namespace is given; any other
    /// combination throws. For a repeated prefix the first entry is kept, and whitespace-only input
    /// gives an empty map.
    /// </summary>
    static SortedDictionary<string, string> GetReferencesFromRefStringByPrefix(string refLine)
    {
        var result = new SortedDictionary<string, string>();

        if (string.IsNullOrWhiteSpace(refLine)) return result;
        foreach (Match r in CNLTools.CacheLine.refsRg.Matches(refLine))
        {
            string prefix = null, loca = null, namespac = null;
            CNLTools.GetReferencePieces(r, ref prefix, ref loca, ref namespac);

            if (!result.ContainsKey(prefix))
            {
                if (!string.IsNullOrEmpty(namespac) && LordarioClient.IsUrlWellFormed(namespac))
                {
                    result.Add(prefix, namespac);
                }
                else if (string.IsNullOrEmpty(namespac) && !string.IsNullOrEmpty(loca) && LordarioClient.IsUrlWellFormed(loca))
                {
                    // With no namespace, the location itself becomes the namespace, but only if it
                    // is a well-formed URL.
                    result.Add(prefix, loca);
                }
                else
                {
                    // The first throw reports a malformed namespace or location. The second covers
                    // a reference that gives neither.
                    if ((!string.IsNullOrEmpty(namespac) && !LordarioClient.IsUrlWellFormed(namespac)) || (!string.IsNullOrEmpty(loca) && !LordarioClient.IsUrlWellFormed(loca)))
                        throw new ArgumentException(!string.IsNullOrEmpty(namespac) ? "The namespace " + namespac + " is malformed" : "Cannot use the location " + loca + " as a namespace. In this case you have two options: import the referenced files or define also the namespace (using [prefix] 'namespace' (location)).");
                    else
                        throw new ArgumentException("At least one of the following have to be specified in reference definition: namespace, ontology location");
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Commits CNL sentences to add and to delete in paired packages. Each SaveChangesDL call
    /// carries the next add package and the next delete package, with null for a side that has run
    /// out. Returns (true, -1) without contacting the server when both lists are null or empty. On
    /// success it returns the knowledge version after the last job.
    /// </summary>
    public static UploadResult UploadCNL(ILordarioClient client, string DbName, List<string> toAddLogic, List<string> toDelLogic, bool checkModalities = false, EventHandler loggingHandler = null, int packageSize = 100, string filePath = "")
    {
        // Starts a fresh reference map and upload list, so an earlier upload on this thread does
        // not leak prefixes into this one.
        AllReferences = new SortedDictionary<string, string>();
        bool cleanDatabaseIfExists = true;
        int expectedStatements = 0;
        alreadyUploadedReferences = new List<string>();
        IDumpingStorageFactory dumpingStorageFactory = null;
        // Receives statements parsed from reference ontologies in LoadReferences, separately from
        // the add and delete managers committed below.
        BuffersManager buffersManager = new BuffersManager(packageSize, dumpingStorageFactory);
        int bulkUploadPhase = 0;

        if ((toAddLogic == null || toAddLogic.Count() == 0) && (toDelLogic == null || toDelLogic.Count() == 0))
            return new UploadResult(true, -1);

        startDate = DateTime.UtcNow;
        IClassificationStorageManager addStorageManager = null;
        IClassificationStorageManager delStorageManager = null;

        if (loggingHandler != null)
            loggingHandler(null, new LoggerArguments.LogEventArg("Reading the document.."));

        int numberOfBuffersToCommit = 0;
        string defaultNamespace = null;
        if (toAddLogic != null && toAddLogic.Count > 0)
        {
            // Add sentences are classified into their own manager; refs collects the References
            // block text and defaultNamespace the Namespace line.
            addStorageManager = new BuffersManager(packageSize, null);
            string refs;
            numberOfBuffersToCommit = ReadAndSegregateCNL(new CnlSentencesList(toAddLogic), addStorageManager, out refs, out defaultNamespace);
            // The arguments fill LoadReferences by position: expectedStatements (0) becomes
            // importDepth and cleanDatabaseIfExists (true) becomes uploadImports. Referenced
            // ontologies are therefore uploaded as imports starting from depth 0. LoadReferences
            // returns at once when refs is empty.
            LoadReferences(client, DbName, packageSize, dumpingStorageFactory, expectedStatements, buffersManager, loggingHandler, filePath, refs, false, cleanDatabaseIfExists, bulkUploadPhase);
        }

        int numberOfBuffersToDel = 0;
        if (toDelLogic != null && toDelLogic.Count > 0)
        {
            delStorageManager = new BuffersManager(packageSize, null);
            string refs;
            string delNamespace;
            numberOfBuffersToDel = ReadAndSegregateCNL(new CnlSentencesList(toDelLogic), delStorageManager, out refs, out delNamespace);
            // The add list's namespace takes priority; the delete list's is used only when the add
            // side declared none or was absent.
            if (defaultNamespace == null)
                defaultNamespace = delNamespace;
            LoadReferences(client, DbName, packageSize, dumpingStorageFactory, expectedStatements, buffersManager, loggingHandler, filePath, refs, false, cleanDatabaseIfExists, bulkUploadPhase);
        }

        if (loggingHandler != null)
            loggingHandler(null, new LoggerArguments.LogEventArg("Number of packages to commit: ", numberOfBuffersToCommit >= numberOfBuffersToDel ? numberOfBuffersToCommit : numberOfBuffersToDel));

        if (loggingHandler != null)
            loggingHandler(null, new LoggerArguments.LogEventArg("Committing document into Lordario.."));

        int totalAdded = 0;
        int totalDeleted = 0;
        PendingProcesses pendingProccesses = new PendingProcesses();
        if (loggingHandler != null)
        {
            pendingProccesses.ProccessCompleted += loggingHandler;
        }

        // A missing side gets an empty enumerator, so the pairing loop below needs no null checks.
        var addStorageEnum = addStorageManager != null ? addStorageManager.GetNextSentences(client, pendingProccesses) : new List<string[]>().GetEnumerator();
        var delStorageEnum = delStorageManager != null ? delStorageManager.GetNextSentences(client, pendingProccesses) : new List<string[]>().GetEnumerator();

        bool isAnyMoveNext = true;
        while (isAnyMoveNext)
        {
            // Both enumerators advance on every pass to keep add and delete packages aligned. The
            // loop ends only when both are exhausted.
            bool addMoveNext = addStorageEnum.MoveNext(), delMoveNext = delStorageEnum.MoveNext();
            isAnyMoveNext = addMoveNext || delMoveNext;
            if (!isAnyMoveNext) break;
            int tryN = 0;
            while (true)
            {
                try
                {
                    // SaveChangesDL returns a job id that is tracked in pendingProccesses. Phase 0
                    // is sent because UploadCNL has no bulk phases.
                    pendingProccesses.Add(client.SaveChangesDL(DbName, addMoveNext ? addStorageEnum.Current : null, delMoveNext ? delStorageEnum.Current : null, checkModalities, defaultNamespace, 0,
                    AllReferences.ToDictionary(k => k.Key, k => k.Value)));
                    break;
                }
                catch (Exception e)
                {
                    // Only timeouts, direct or wrapped as the inner exception, are retried; any
                    // other exception leaves the method. The sleep is random in [tryN*10,
                    // tryN*2000) ms: 10 to 1999 ms on the first retry, 30 to 5999 ms on the third.
                    if (e is TimeoutException || e.InnerException is TimeoutException)
                    {
                        int sleepTime = rndm.Next(++tryN * 10, tryN * 2000);
                        OntologyUploaderExceptionLogger.Write(e, sleepTime);
                        // The counter goes back to zero after a sleep longer than one hour, which
                        // restarts the backoff from its shortest range.
                        if (sleepTime > 3600000)
                            tryN = 0;
                        Thread.Sleep(sleepTime);
                        continue;
                    }
                    throw;
                }
            }

            totalAdded += addMoveNext ? addStorageEnum.Current.Count() : 0;
            totalDeleted += delMoveNext ? delStorageEnum.Current.Count() : 0;
        }
        // Blocks until every job has finished; a job reporting failure throws here. lastJobId is
        // also set during this wait.
        WaitForAllProcessesCompleted(client, pendingProccesses);

        long knowledgeVersion = client.GetKnowledgeVersionAfterJob(lastJobId);
        // Both managers are created as BuffersManager above, so these casts hold whenever the
        // manager is not null.
        int totalAddedStatements = addStorageManager != null ? ((BuffersManager)(addStorageManager)).NumberOfAllStatementsToCommit : 0;
        int totalDeletedStatements = delStorageManager != null ? ((BuffersManager)(delStorageManager)).NumberOfAllStatementsToCommit : 0;

        if (loggingHandler != null)
            loggingHandler(null, new LoggerArguments.LogEventArg(string.Format("Operation Successful! Added {0} packages({1} sentences). Removed {2} packages({3} sentences). Total time: {4}.",
                addStorageManager != null ? addStorageManager.GetTotalNumberOfPackages() : 0, totalAddedStatements,
                delStorageManager != null ? delStorageManager.GetTotalNumberOfPackages() : 0, totalDeletedStatements, (DateTimeOffset.UtcNow - startDate).ToString()), true));

        if (loggingHandler != null)
        {
            pendingProccesses.ProccessCompleted -= loggingHandler;
        }

        return new UploadResult(true, knowledgeVersion);
    }

    public static string RemoveTrimmingHash(string ns)
    {
        if (ns != null && ns.EndsWith("#"))
        {
            return ns.Substring(0, ns.Length - 1);
        }
        return ns;
    }

    internal static string GetFilename(string url, string extension)
    {
        if (url.EndsWith("/"))
        {
            return url.Remove(url.Length - 1, 1) + extension;
        }

        return url;
    }

    /// <summary>
    /// Counts lines by streaming the file, so memory use stays flat; UploadBigOWLFile uses the
    /// count to size pieces and report progress.
    /// </summary>
    static long CountLinesInFile(string f)
    {
        long count = 0;
        using (var sr = new StreamReader(f))
        {
            while (sr.ReadLine() != null)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Streams a large RDF/XML file into temporary pieces and uploads each through uploadFromFile,
    /// returning a failed result at the first failed piece. The piece size in end tags is
    /// owlfileSize when the file has more lines than that, else a tenth of its lines: 2,000,000
    /// lines with 50000 gives 50000; 30,000 lines gives 3000. A cut happens only once that many end
    /// tags have been seen and nesting is back at depth zero, so no element is split.
    /// </summary>
    static UploadResult UploadBigOWLFile(ILordarioClient client, string DbName, string filePath, int packageSize, EventHandler loggingMethod, bool checkModalities = false, IDumpingStorageFactory dumpingStorageFactory = null, bool uploadImports = false, int bulkUploadPhase = 0, bool isImportUpload = false, int importDepth = 0, int owlfileSize = 50000)
    {
        loggingMethod(null, new LoggerArguments.LogEventArg("Counting lines of the bigfile owl/rdf."));
        long lines = CountLinesInFile(filePath);

        loggingMethod(null, new LoggerArguments.LogEventArg("Dividing the owl/rdf file into smaller pieces to upload it into Lordario."));
        // Pieces are uploaded with bigOwlFileSize set to a tenth of owlfileSize (50000, then 5000,
        // then 500), so a piece still over 10 MiB is split more finely.
        int expectedStatements = lines > owlfileSize ? owlfileSize : (int)Math.Ceiling(lines / 10.0);

        var settings = new XmlWriterSettings();
        settings.Indent = true;
        // One temp path is reused for every piece; each new writer overwrites the previous piece.
        var tempFile = Path.GetTempFileName() + ".rdf";

        // Depth of open elements below the root: a start tag adds one, an empty element or an end
        // tag takes it back.
        int actualStatements = 0;

        // Attributes of the root element, namespace declarations included. They are copied onto
        // the root of every piece so prefixes still resolve.
        Dictionary<Tuple<string, string, string>, string> rattributes = new Dictionary<Tuple<string, string, string>, string>();
        Tuple<string, string> pattributes = null;

        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // Parsing the DTD lets declared entities expand; a null resolver keeps external DTDs and
        // entities from being fetched.
        readerSettings.DtdProcessing = DtdProcessing.Parse;
        readerSettings.XmlResolver = null;

        int nNuovi = 0;
        int actualOwlFile = 0;

        long lastUploadedKnowledgeVesion = -1;

        bool isOntologyFound = false;
        using (var xmlr = XmlReader.Create(filePath, readerSettings))
        {
            IXmlLineInfo xmlLineInfo = (IXmlLineInfo)xmlr;
            var instream = XmlWriter.Create(tempFile, settings);

            while (xmlr.Read())
            {
                // Only Element, Text, ProcessingInstruction, XmlDeclaration and EndElement nodes
                // are copied; comments, CDATA and whitespace nodes are dropped.
                switch (xmlr.NodeType)
                {
                    case XmlNodeType.Element:
                        // rdf:RDF, or an owl:Ontology met before any root, is treated as the root.
                        // Once isOntologyFound is set, a later owl:Ontology is copied like any
                        // other element.
                        if ((xmlr.LocalName == "RDF" && xmlr.NamespaceURI == "http://www.w3.org/1999/02/22-rdf-syntax-ns#")
                            || (!isOntologyFound && xmlr.LocalName == "Ontology" && xmlr.NamespaceURI == "http://www.w3.org/2002/07/owl#"))
                        {
                            if (xmlr.LocalName == "RDF")
                                instream.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                            else
                                instream.WriteStartElement("owl", "Ontology", "http://www.w3.org/2002/07/owl#");

                            if (xmlr.MoveToFirstAttribute())
                            {
                                rattributes.Add(Tuple.Create(xmlr.Prefix, xmlr.LocalName, xmlr.NamespaceURI), xmlr.Value);
                                while (xmlr.MoveToNextAttribute())
                                {
                                    rattributes.Add(Tuple.Create(xmlr.Prefix, xmlr.LocalName, xmlr.NamespaceURI), xmlr.Value);
                                }
                            }

                            isOntologyFound = true;

                            foreach (var at in rattributes)
                            {
                                instream.WriteAttributeString(at.Key.Item1, at.Key.Item2, at.Key.Item3, at.Value);
                            }
                            break;
                        }

                        // Each ordinary element is copied with its attributes and raises the
                        // depth.
                        instream.WriteStartElement(xmlr.Prefix, xmlr.LocalName, xmlr.NamespaceURI);
                        actualStatements++;

                        instream.WriteAttributes(xmlr, false);
                        // Empty elements have no EndElement node, so they are closed here and the
                        // depth is restored at once.
                        if (xmlr.IsEmptyElement)
                        {
                            instream.WriteEndElement();
                            actualStatements--;
                        }

                        break;

                    case XmlNodeType.Text:
                        instream.WriteString(xmlr.Value);
                        break;

                    case XmlNodeType.ProcessingInstruction:
                    case XmlNodeType.XmlDeclaration:
                        // The first such node is remembered so it can be repeated at the top of
                        // each later piece.
                        instream.WriteProcessingInstruction(xmlr.Name, xmlr.Value);
                        if (pattributes == null)
                            pattributes = Tuple.Create(xmlr.Name, xmlr.Value);
                        break;

                    case XmlNodeType.EndElement:
                        // The source's closing rdf:RDF is not copied, because each piece's root is
                        // closed explicitly when the piece is finished.
                        if (xmlr.LocalName != "RDF" || xmlr.NamespaceURI != "http://www.w3.org/1999/02/22-rdf-syntax-ns#")
                        {
                            instream.WriteEndElement();
                            actualStatements--;
                        }

                        // Counts every end tag, the skipped rdf:RDF one included, toward the piece
                        // size.
                        nNuovi++;
                        if (nNuovi > expectedStatements && actualStatements == 0)
                        {
                            actualStatements = 0;
                            actualOwlFile++;

                            // Closes the piece's root element before the writer is closed, so the
                            // piece is a complete document.
                            instream.WriteEndElement();
                            instream.Close();

                            loggingMethod(null, new LoggerArguments.LogEventArg("Created the " + actualOwlFile + "th rdf/owl document with " + expectedStatements + " lines and exporting it. Progress =" + xmlLineInfo.LineNumber * 100 / lines + "%"));

                            var uploadResult = uploadFromFile(client, DbName, filePath: tempFile, packageSize: packageSize, loggingMethod: loggingMethod, checkModalities: checkModalities, dumpingStorageFactory: dumpingStorageFactory, uploadImports: uploadImports, bulkUploadPhase: bulkUploadPhase, isImportUpload: isImportUpload, importDepth: importDepth, bigOwlFileSize: (int)Math.Ceiling(owlfileSize / 10.0));
                            // Every piece shares the temp path. Removing it lets the next piece
                            // pass uploadFromFile's already-uploaded check instead of returning
                            // early.
                            alreadyUploadedReferences.Remove(tempFile);
                            if (!uploadResult.success)
                                return new UploadResult(false, uploadResult.knowledgeVersion);

                            lastUploadedKnowledgeVesion = uploadResult.knowledgeVersion;

                            nNuovi = 0;

                            instream = XmlWriter.Create(tempFile, settings);
                            // Each new piece repeats the first processing instruction or XML
                            // declaration seen, when the source had one before the first split.
                            if (pattributes != null)
                                instream.WriteProcessingInstruction(pattributes.Item1, pattributes.Item2);
                            // New pieces always open with an rdf:RDF root, even when the source
                            // root was owl:Ontology.
                            instream.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

                            foreach (var at in rattributes)
                            {
                                instream.WriteAttributeString(at.Key.Item1, at.Key.Item2, at.Key.Item3, at.Value);
                            }
                        }

                        break;
                }
            }

            instream.WriteEndElement();
            instream.Close();

            // A nonzero count means end tags came after the last cut, so a final partial piece
            // still has to be sent.
            if (nNuovi > 0)
            {
                loggingMethod(null, new LoggerArguments.LogEventArg("Sending the last owl/rdf document and exporting it."));

                var uploadResult = uploadFromFile(client, DbName, filePath: tempFile, packageSize: packageSize, loggingMethod: loggingMethod, checkModalities: checkModalities, dumpingStorageFactory: dumpingStorageFactory, uploadImports: uploadImports, bulkUploadPhase: bulkUploadPhase, isImportUpload: isImportUpload, importDepth: importDepth, bigOwlFileSize: (int)Math.Ceiling(owlfileSize / 10.0));
                if (!uploadResult.success)
                    return new UploadResult(false, uploadResult.knowledgeVersion);

                lastUploadedKnowledgeVesion = uploadResult.knowledgeVersion;
            }

            File.Delete(tempFile);
        }
        // Returns a successful result once every piece uploaded; callers receive the last
        // knowledge version.
        return new UploadResult(true, lastUploadedKnowledgeVesion);
    }

    /// <summary>
    /// Loads an ontology from a file (isFile) or from a References block (body text) and adds its
    /// statements to storage. It merges its prefixes into AllReferences and, when uploadImports is
    /// set, recursively uploads each referenced import. A failing import is logged and skipped; a
    /// failing load of the source itself throws. Returns at once for a null or empty source.
    /// </summary>
    static void LoadReferences(ILordarioClient client, string DbName, int packageSize, IDumpingStorageFactory dumpingStorageFactory, int importDepth, BuffersManager storage, EventHandler loggingMethod, string filePath, string source, bool isFile, bool uploadImports, int bulkUploadPhase = 0)
    {
        if (string.IsNullOrEmpty(source))
            return;

        // The word mapper returns a one-element list holding the word itself.
        var refsMan = new ReferenceManager(word => new List<string>() { word });

        refsMan.CurrentFilePath = filePath;

        HashSet<string> alreadyImported;
        Dictionary<string, string> imports;
        ReferenceManager.ReferenceTags refsTag;
        Paragraph statements;
        string defaultNamespace;
        NameingConventionKind onConvRelativeNameingConvention = NameingConventionKind.Parent;
        // Namespaces of the RDF, RDFS, OWL, XSD and XML vocabularies without their trailing '#'.
        // References to these are never uploaded as imports.
        HashSet<string> zendmoduleEntities = new HashSet<string>() { "http://www.w3.org/2000/01/rdf-schema", "http://www.w3.org/2002/07/owl", "http://www.w3.org/2001/XMLSchema", "http://www.w3.org/1999/02/22-rdf-syntax-ns", "http://www.w3.org/XML/1998/namespace" };

        ReferenceManager.WhatToLoad what = ReferenceManager.WhatToLoad.File;

        if (!isFile)
            what = ReferenceManager.WhatToLoad.Body;

        if (!refsMan.LoadOntology(
            what,
            tools,
            source,
            out alreadyImported,
            out refsTag,
            out statements,
            renamingManager: null,
            onConvRelativeNameingConvention: onConvRelativeNameingConvention,
            defaultNamespaceOverride: null,
            onlyOntologyName: false,
            allowLocalReferences: false,
            missingReferencesStrategy: ReferenceManager.OWLMissingOntologyReferencesStrategy.LoadFromGraph,
            ignoreImportsinOntology: true, // Imports are handled manually
            ignoreOWLImproperKeyEntities: true,
            failOnMissingOntologies: true
            ))
        {
            // A failed load rethrows the first import exception recorded for the source, or a
            // generic InvalidOperationException when none was recorded.
            var exsImports = refsMan.GetExceptionsOnImports(source);
            if (exsImports.Count() > 0)
                throw exsImports.First();
            else
                throw new InvalidOperationException("Unknown error during import");
        }

        // References accumulate across nested loads; Union keeps pairs from both sides, and for
        // a prefix bound to two different namespaces the binding seen first is kept.
        AllReferences = new SortedDictionary<string, string>(AllReferences.Union(refsMan.AllReferences).GroupBy(k => k.Key).ToDictionary(g => g.Key, g => g.First().Value));
        // Maps a namespace or URI to the location it is loaded from; the loop below resolves
        // references through it.
        imports = refsMan.DirectImports;
        defaultNamespace = refsMan.DefaultNamespace;

        var d2C = new OWL2DLConverter();

        // Runs on every call, nested import loads included, before any statements are added to
        // storage.
        client.CreateDatabaseIfNotExists(DbName, "http://ontology.example/testontology.owl#", grapdb: GraphBackend.InMemory, replicationFactor: 1);
        // Statements of this source enter storage before any import is uploaded.
        parseAndAdd(statements, storage);
        if (uploadImports)
            if (alreadyImported != null)
            {
                // Import errors are only logged here; the loop does not stop the upload.
                foreach (var abName in alreadyImported)
                {
                    var gaps = refsMan.GetErrorsOnImports(abName);
                    if (gaps.Any())
                    {
                        foreach (var gap in gaps)
                        {
                            loggingMethod(null, new LoggerArguments.LogEventArg("[ERROR]" + gap));
                        }
                        loggingMethod(null, new LoggerArguments.LogEventArg(string.Format("[WARNING] There were problems in loading owl references. The file will be exported but reasoning will be limited.")));
                        loggingMethod(null, new LoggerArguments.LogEventArg(string.Format("          Missing references: \n{0}", abName)));
                    }
                }
            }
        // Each reference outside the standard vocabularies and different from this ontology's
        // default namespace (both compared with one trailing '#' removed) is a candidate import.
        foreach (var refe in AllReferences)
        {
            if (!zendmoduleEntities.Contains(RemoveTrimmingHash(refe.Value.Trim())))
            {
                if (RemoveTrimmingHash(refe.Value.Trim()) != RemoveTrimmingHash(defaultNamespace))
                {
                    if (uploadImports)
                    {
                        var originalReference = refe.Value;

                        if (imports.ContainsKey(originalReference) || imports.ContainsKey(GetFilename(originalReference, ".rdf")) || imports.ContainsKey(RemoveTrimmingHash(originalReference)))
                        {
                            if (originalReference.Contains("/#") || !imports.ContainsKey(originalReference))
                                originalReference = RemoveTrimmingHash(originalReference);
                            if (imports.ContainsKey(GetFilename(originalReference, ".rdf")))
                                originalReference = GetFilename(originalReference, ".rdf");

                            // The Uri is built outside the try below, so a location that cannot be
                            // parsed propagates to the caller instead of being logged.
                            var refValue = new Uri(imports[originalReference]);
                            string referenceToFile;
                            // Web locations keep their absolute URI; file locations become local
                            // paths, the same form uploadFromFile records in
                            // alreadyUploadedReferences.
                            if (refValue.IsFile == false)
                            {
                                referenceToFile = refValue.AbsoluteUri;
                            }
                            else
                            {
                                referenceToFile = refValue.LocalPath;
                            }
                            if (!alreadyUploadedReferences.Contains(referenceToFile))
                            {
                                bool success = false;
                                loggingMethod(null, new LoggerArguments.LogEventArg("\n\n[INFO] Uploading Reference " + imports[originalReference] + " into Lordario"));
                                try
                                {
                                    // Imports are uploaded with checkModalities off and their own
                                    // imports followed at depth + 1. Exceeding MAX_IMPORT_DEPTH
                                    // throws and is logged below as a failed reference.
                                    uploadFromFile(client, DbName, filePath: referenceToFile, packageSize: packageSize, loggingMethod: loggingMethod, checkModalities: false, dumpingStorageFactory: dumpingStorageFactory, uploadImports: true, bulkUploadPhase: bulkUploadPhase, isImportUpload: true, importDepth: importDepth + 1);
                                    success = true;
                                }
                                catch (Exception e)
                                {
                                    loggingMethod(null, new LoggerArguments.LogEventArg("[ERROR] There was some problem uploading the Reference " + imports[originalReference] + " into Lordario... reasoning could be limited.\n Exception message: " + e.Message + "\n\n"));
                                }
                                if (success)
                                {
                                    loggingMethod(null, new LoggerArguments.LogEventArg("\n\n[INFO] Uploaded correctly Reference " + imports[originalReference] + " into Lordario.\n\n"));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Entry point for a single file: clears the reference map and uploads at depth 0 with no bulk
    /// phase.
    /// </summary>
    public static UploadResult UploadFromFile(ILordarioClient client, string DbName, string filePath, int packageSize, EventHandler loggingMethod, bool checkModalities = false, IDumpingStorageFactory dumpingStorageFactory = null, bool uploadImports = false)
    {
        AllReferences = new SortedDictionary<string, string>();
        return uploadFromFile(client, DbName, filePath, packageSize, loggingMethod, checkModalities: checkModalities, dumpingStorageFactory: dumpingStorageFactory, uploadImports: uploadImports, bulkUploadPhase: 0);
    }

    /// <summary>
    /// Uploads the same file twice, as phase 1 and then phase 2; only the phase-2 result is
    /// returned. AllReferences is not cleared between phases, and alreadyUploadedReferences is
    /// reset by each depth-0 call, so the second pass does not skip the file.
    /// </summary>
    public static UploadResult BulkUpload(ILordarioClient client, string DbName, string filePath, int packageSize, EventHandler loggingMethod, bool checkModalities = false, IDumpingStorageFactory dumpingStorageFactory = null, bool uploadImports = false)
    {
        AllReferences = new SortedDictionary<string, string>();
        loggingMethod(null, new LoggerArguments.LogEventArg("Starting phase1 of Bulk Upload: computing the modules."));
        uploadFromFile(client, DbName, filePath: filePath, packageSize: packageSize, loggingMethod: loggingMethod, checkModalities: checkModalities, dumpingStorageFactory: dumpingStorageFactory, uploadImports: uploadImports, bulkUploadPhase: 1);

        loggingMethod(null, new LoggerArguments.LogEventArg("Starting phase2 of Bulk Upload: reasoning all conclusions."));
        return uploadFromFile(client, DbName, filePath: filePath, packageSize: packageSize, loggingMethod: loggingMethod, checkModalities: checkModalities, dumpingStorageFactory: dumpingStorageFactory, uploadImports: uploadImports, bulkUploadPhase: 2);

    }

    /// <summary>
    /// Uploads one CNL or OWL file, or an http(s) OWL resource, and returns the knowledge version
    /// after its last job. Returns (true, -1) for a path already uploaded in this upload. On
    /// failure it logs progress and rethrows.
    /// </summary>
    static UploadResult uploadFromFile(ILordarioClient client, string DbName, string filePath, int packageSize, EventHandler loggingMethod, bool checkModalities = false, IDumpingStorageFactory dumpingStorageFactory = null, bool uploadImports = false, int bulkUploadPhase = 0, bool isImportUpload = false, int importDepth = 0, int bigOwlFileSize = 50000)
    {
        if (importDepth == 0)
        {
            alreadyUploadedReferences = new List<string>();
        }
        // The depth check comes before the duplicate check, so too-deep imports throw even when
        // already uploaded.
        if (importDepth > MAX_IMPORT_DEPTH)
            throw new Exception("The owl import in imported ontologies are followed only until the " + MAX_IMPORT_DEPTH + " depth.");
        if (!alreadyUploadedReferences.Contains(filePath))
        {
            alreadyUploadedReferences.Add(filePath);
        }
        else
        {
            return new UploadResult(true, -1);
        }

        var storage = new BuffersManager(packageSize, dumpingStorageFactory);
        var fileFormat = UploadFileFormat.OWL;
        var isWeb = false;

        Uri uri;
        // http and https URIs are marked as web and keep the OWL format without an extension
        // check. Other absolute URIs, such as file URIs or rooted Windows paths, are reduced to
        // their local path. Relative paths are checked as given.
        if (Uri.TryCreate(filePath, UriKind.Absolute, out uri))
        {
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                isWeb = true;
            }
            else
            {
                fileFormat = CheckFile(uri.LocalPath);
                filePath = uri.LocalPath;
            }
        }
        else
            fileFormat = CheckFile(filePath);

        // The shared counters are reset per call, so a nested import call also resets them for its
        // caller.
        numberOfSuccesfullyCommittedPackages = 0;
        startDate = DateTimeOffset.UtcNow;

        string defaultNamespace = null;
        try
        {
            if (fileFormat == UploadFileFormat.CNL)
            {
                loggingMethod(null, new LoggerArguments.LogEventArg("Reading the document.."));

                string refs;
                ReadAndSegregateCNL(new CnlSentencesFile(filePath), storage, out refs, out defaultNamespace);

                // With uploadImports, references are loaded and uploaded. Otherwise only their
                // prefixes are parsed and merged, and there ToDictionary throws if a prefix is
                // already bound to a different namespace.
                if (!string.IsNullOrWhiteSpace(refs) & uploadImports)
                {
                    LoadReferences(client, DbName, packageSize, dumpingStorageFactory, importDepth, storage, loggingMethod, filePath, refs, false, true, bulkUploadPhase);
                }
                else
                {
                    AllReferences = new SortedDictionary<string, string>(AllReferences.Union(GetReferencesFromRefStringByPrefix(refs)).ToDictionary(k => k.Key, k => k.Value));
                }
            }
            else if (fileFormat == UploadFileFormat.OWL)
            {
                long fsize = 0;
                // Web resources keep size 0, so they are never split.
                if (!isWeb)
                {
                    fsize = new FileInfo(filePath).Length;
                }

                // Files over 10 MiB (10,485,760 bytes) go through UploadBigOWLFile. Its result is
                // returned directly because each piece was committed by its own recursive call.
                if (fsize > 10485760)
                {
                    var isOwlFileUploaded = UploadBigOWLFile(client, DbName, filePath, packageSize, loggingMethod, checkModalities, dumpingStorageFactory, uploadImports, bulkUploadPhase, isImportUpload, importDepth, owlfileSize: bigOwlFileSize);

                    loggingMethod(null, new LoggerArguments.LogEventArg(String.Format("BigOWLife successfully uploaded the OWL file in {0}.", TimeSpan.FromMilliseconds((DateTimeOffset.Now - startDate).TotalMilliseconds).ToString())));

                    return isOwlFileUploaded;
                }
                loggingMethod(null, new LoggerArguments.LogEventArg("Reading the document.."));
                // The file path serves both as the current path and as the source to load.
                LoadReferences(client, DbName, packageSize, dumpingStorageFactory, importDepth, storage, loggingMethod, filePath, filePath, true, uploadImports, bulkUploadPhase);
                // Tells the storage that no more statements will arrive, so its last partial
                // package can be handed out.
                storage.AllRead = true;
            }

            loggingMethod(null, new LoggerArguments.LogEventArg("Committing document into Lordario.."));

            var pendingPackages = new PendingPackages();
            pendingPackages.PackageCommitted += loggingMethod;
            numberOfAddedPackages = 0;
            int totalAdded = 0;
            StatementClass previousStatementClasses = StatementClass.Unassigned;
            // Packages come with flags naming the statement classes they hold.
            foreach (var p in storage.GetNextPackage())
            {
                totalAdded += p.Statements.Count;
                numberOfAddedPackages++;

                // Acts as a barrier: when packages holding References give way to packages without
                // them, every pending job is awaited first, so reference knowledge is committed
                // before the rest.
                if (previousStatementClasses.HasFlag(StatementClass.References) && !((p.Info.StatementsClasses).HasFlag(StatementClass.References)))
                    WaitForAllPackagesCompleted(client, pendingPackages);

                int tryN = 0;
                while (true)
                {
                    try
                    {
                        // Empty packages are counted but not sent.
                        if (p.Statements.Count > 0)
                        {
                            pendingPackages.Add(client.SaveChangesDL(DbName, p.Statements.ToArray(), null, checkModalities, defaultNamespace, bulkUploadPhase,
                                                                        AllReferences.ToDictionary(k => k.Key, k => k.Value)),
                                                                        new PackageInfo(p.Info.Size, p.Info.StatementsClasses));
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        // Same timeout backoff as in UploadCNL: random sleep in [tryN*10,
                        // tryN*2000) ms, reset after any sleep over one hour.
                        if (e is TimeoutException || e.InnerException is TimeoutException)
                        {
                            int sleepTime = rndm.Next(++tryN * 10, tryN * 2000);
                            OntologyUploaderExceptionLogger.Write(e, sleepTime);
                            if (sleepTime > 3600000)
                                tryN = 0;
                            Thread.Sleep(sleepTime);
                            continue;
                        }
                        throw;
                    }
                }
                previousStatementClasses = p.Info.StatementsClasses;
            }

            // A job reporting failure throws here and reaches the catch below, which logs it.
            WaitForAllPackagesCompleted(client, pendingPackages);

            long knowledgeVersion = client.GetKnowledgeVersionAfterJob(lastJobId);

            loggingMethod(null, new LoggerArguments.LogEventArg(String.Format("Successfully uploaded {0} packages with total {1} statements in {2}.", numberOfAddedPackages, totalAdded, TimeSpan.FromMilliseconds((DateTimeOffset.Now - startDate).TotalMilliseconds).ToString())));

            pendingPackages.PackageCommitted -= loggingMethod;

            return new UploadResult(true, knowledgeVersion);
        }
        catch (Exception)
        {
            // Reports committed jobs against packages handed out, then rethrows the original
            // exception.
            loggingMethod(null, new LoggerArguments.LogEventArg(String.Format("Failed. Uploaded {0} of total {1} packages in {2}.", numberOfSuccesfullyCommittedPackages, numberOfAddedPackages, TimeSpan.FromMilliseconds((DateTimeOffset.Now - startDate).TotalMilliseconds).ToString())));
            throw;
        }
    }

    /// <param name="filePath">valid extensions are - .rdf, .owl, .xml, .encdl, .encnl</param>
    /// <returns>the format of file (can be RDF/XML or spacefied CNL)</returns>
    static UploadFileFormat CheckFile(string filePath)
    {
        // Extension is checked before existence, so an unknown extension is reported even for a
        // missing file.
        var ext = Path.GetExtension(filePath);

        UploadFileFormat fileFormat;
        if (cnlFileExtensions.Contains(ext)) fileFormat = UploadFileFormat.CNL;
        else if (owlFileExtensions.Contains(ext)) fileFormat = UploadFileFormat.OWL;
        else
            throw new ArgumentException(string.Format("Unrecognised file extension: {0}. Possible formats are: {1}{2}", ext, string.Join(" ", OntologyUploader.owlFileExtensions), " " + string.Join(" ", OntologyUploader.cnlFileExtensions)));

        if (!File.Exists(filePath))
            throw new FileNotFoundException(string.Format("File: {0} doesn't exist.", filePath));

        return fileFormat;
    }

    /// <summary>
    /// Reads knowledge from the input source
    /// </summary>
    /// <param name="source">input sentences</param>
    /// <param name="storage">storage receiving the classified statements</param>
    /// <param name="references">out paramater - Requested references prefixes/URIs</param>
    /// <param name="defaultNamespace">out paramater - default namespace, if declared</param>
    /// <returns>number of packages to commit</returns>
    static int ReadAndSegregateCNL(IOntologyUploaderInputFormat source, IClassificationStorageManager storage, out string references, out string defaultNamespace)
    {
        // Blocks of any annotation type other than References, Namespace and Annotations are read
        // and discarded.
        references = "";
        defaultNamespace = null;

        string inputFileLine;
        string included = "";

        using (var inputEnumerator = source.GetInputEnumerator())
            while (inputEnumerator.MoveNext())
            {
                inputFileLine = inputEnumerator.Current;
                if (string.IsNullOrWhiteSpace(inputFileLine)) continue;

                inputFileLine = inputFileLine.Trim();

                // Lines are trimmed before matching, so indented headers are recognised too.
                var m = AnnotationHunter.Match(inputFileLine);
                if (m.Success)
                {
                    var type = m.Groups["type"].Value;
                    if (type == null) throw new ArgumentException("Internal error.");

                    // The last "type" capture is used, e.g. "References:".
                    var stype = annotationTypeToStatementClass(type);

                    if (stype == StatementClass.Namespace)
                    {
                        // Only the matched header text is used, so the namespace must sit on the
                        // Namespace line itself.
                        defaultNamespace = tools.GetNamespaceFromNamespaceLine(m.Value);
                    }
                    else
                    {
                        string sum = "";
                        do
                        {
                            inputFileLine = inputEnumerator.Current.Trim();
                            sum += inputFileLine + "\n";
                            if (inputFileLine == "." || inputFileLine.EndsWith("."))
                            {
                                if (stype == StatementClass.References)
                                    references += sum;
                                else if (stype == StatementClass.DLAnnotations)
                                    included += sum;
                                break;
                            }
                        } while (inputEnumerator.MoveNext()) ;
                    }
                }
                else
                {

                    // ok, maybe this line is an npormal file-part...
                    if (!inputFileLine.EndsWith("."))
                    {
                        // only read on if not complete statement on line. Otherwise, this is multistatement line (statement1. statement2.)
                        while (inputEnumerator.MoveNext())
                        {
                            // Continuation lines are joined with one space: "Every cat" and "is an
                            // animal." become "Every cat is an animal.". If the input ends first,
                            // the partial sentence is still parsed.
                            string newLine = inputEnumerator.Current.Trim();
                            inputFileLine = string.Format("{0} {1}", inputFileLine, newLine);
                            if (newLine.EndsWith("."))
                                break;
                        }
                    }
                    parseAndAdd(tools.GetEN2DLAst(inputFileLine, true), storage);
                }
            }

        // Annotation text is parsed once at the end, and every DL annotation axiom is classified
        // as its own one-statement paragraph.
        if (!string.IsNullOrWhiteSpace(included))
        {
            var ma = new AnnotationManager();
            // Each annotated name is converted to its DL form as a constant-kind word before the
            // axioms are built.
            ma.loadW3CAnnotationsFromText(included, false, x => ENNameingConvention.ToDL(new EnName() { id = x }, endict.WordKind.Constant).id);
            foreach (var el in ma.getDLAnnotationAxioms())
            {
                foreach (var ax in el.Value)
                {
                    parseAndAdd(new Paragraph() { Statements = new List<Statement>() { ax } }, storage);
                }
            }
        }

        storage.AllRead = true;
        // AllRead is set first, so the count includes the last partial package.
        return storage.GetTotalNumberOfPackages();
    }

    /// <summary>
    /// Polls the pending jobs until none remain and throws the first failure result of any finished
    /// job. Finished jobs are gathered and removed only after each pass, so the collection is not
    /// changed while it is being enumerated. Passes are spaced 75 ms apart.
    /// </summary>
    internal static void WaitForAllPackagesCompleted(ILordarioClient client, PendingPackages packages)
    {
        short numberOfExceptions = 0;
        while (packages.RemainingCount != 0)
        {
            var readyJobs = new List<Guid>();
            foreach (var j in packages)
            {
                try
                {
                    if (client.IsProcessCompleted(j))
                    {
                        var result = client.StatusOfProcess(j).Where(i => i.Failture);
                        if (result.Count() > 0)
                            throw new Exception(result.First().Result);
                        numberOfSuccesfullyCommittedPackages++;
                        readyJobs.Add(j);
                    }
                    lastJobId = j;
                }
                catch (Exception e)
                {
                    // A timeout backs off as in the upload loops and then moves to the next job;
                    // the timed-out job is polled again in the next pass. The backoff counter is
                    // not reset by later successes.
                    if (e is TimeoutException || e.InnerException is TimeoutException)
                    {
                        int sleepTime = rndm.Next(++numberOfExceptions * 10, numberOfExceptions * 2000);
                        OntologyUploaderExceptionLogger.Write(e, sleepTime);
                        if (sleepTime > 3600000)
                            numberOfExceptions = 0;
                        Thread.Sleep(sleepTime);
                        continue;
                    }
                    throw;
                }
            }
            Thread.Sleep(75);
            readyJobs.ForEach(j => packages.Remove(j));
        }
    }

    /// <summary>
    /// Same polling as WaitForAllPackagesCompleted, but over PendingProcesses and without the 75 ms
    /// pause between passes.
    /// </summary>
    internal static void WaitForAllProcessesCompleted(ILordarioClient client, PendingProcesses processes)
    {
        short numberOfExceptions = 0;
        while (processes.Count != 0)
        {
            var readyJobs = new List<Guid>();
            foreach (var j in processes)
            {
                try
                {
                    if (client.IsProcessCompleted(j))
                    {
                        var result = client.StatusOfProcess(j).Where(i => i.Failture);
                        if (result.Count() > 0)
                            throw new Exception(result.First().Result);
                        numberOfSuccesfullyCommittedPackages++;
                        readyJobs.Add(j);
                    }
                    lastJobId = j;
                }
                catch (Exception e)
                {
                    if (e is TimeoutException || e.InnerException is TimeoutException)
                    {
                        int sleepTime = rndm.Next(++numberOfExceptions * 10, numberOfExceptions * 2000);
                        OntologyUploaderExceptionLogger.Write(e, sleepTime);
                        if (sleepTime > 3600000)
                            numberOfExceptions = 0;
                        Thread.Sleep(sleepTime);
                        continue;
                    }
                    throw;
                }
            }
            readyJobs.ForEach(j => processes.Remove(j));
        }
    }

    /// <summary>
    /// Classifies each statement by its StatementAttr type and adds its serialized DL text to
    /// storage. Rules go to Rules, member lists to Instances, DL annotation axioms to
    /// DLAnnotations, concept descriptions and axioms to Concepts. Other informational statements
    /// are skipped, and any other type throws.
    /// </summary>
    static void parseAndAdd(Paragraph para, IClassificationStorageManager storage, bool doubleDLENRoundTrip = false)
    {
        foreach (var x in para.Statements)
        {
            Statement stat = x;

            // When enabled, statements other than annotations are sent through DL, English and
            // back to DL. Among DL annotation axioms only those whose subject is a concept are
            // converted, and only in their subject, where doubled single quotes are turned into a
            // double quote first.
            if (doubleDLENRoundTrip && !(x is Annotation))
            {
                if (!(stat is DLAnnotationAxiom))
                {
                    var nPara = new Paragraph() { Statements = new List<Statement>() { stat } };
                    var en = tools.GetENDLFromAst(tools.GetDLAst(tools.SerializeDLAst(nPara, false), true), false);
                    var dl = tools.SerializeDLAst(tools.GetEN2DLAst(en, true), false);
                    nPara = tools.GetDLAst(dl, true);
                    stat = nPara.Statements[0];
                }
                else if (stat is DLAnnotationAxiom)
                {
                    if ((stat as DLAnnotationAxiom).subjKind == EntityKind.Concept.ToString())
                    {
                        DLAnnotationAxiom daxiom = stat as DLAnnotationAxiom;
                        var en = tools.GetENDLFromAst(tools.GetDLAst(daxiom.subject.Replace("''", "\""), true), false);
                        var dl = tools.SerializeDLAst(tools.GetEN2DLAst(en, true), false);
                        daxiom.subject = tools.SerializeDLAst(tools.GetDLAst(dl, true), false);
                        stat = daxiom;
                    }
                }
            }

            // Looks the attribute up on the runtime type, inherited ones included; a statement
            // class without it throws.
            var atr = stat.GetType().GetCustomAttributes(typeof(StatementAttr), true).FirstOrDefault() as StatementAttr;

            if (atr == null)
                throw new InvalidOperationException(string.Format("Statement: {0} has no StatementType definied !", stat.GetType()));

            StatementClass containingType;
            if (atr.type == StatementType.Rule)
            {
                containingType = StatementClass.Rules;
            }
            else if (atr.type == StatementType.MemberList)
            {
                containingType = StatementClass.Instances;
            }
            else if (atr.type == StatementType.Informational && stat is DLAnnotationAxiom)
            {
                containingType = StatementClass.DLAnnotations;
            }
            else if (atr.type == StatementType.ConceptDescription || atr.type == StatementType.Axiom)
            {
                containingType = StatementClass.Concepts;
            }
            else if (atr.type == StatementType.Informational)
            {
                continue;
            }
            else
                throw new NotImplementedException(string.Format("Type: {0} is not implemented yet.", atr.type));

            // Each statement is serialized alone, so every storage entry holds exactly one
            // statement.
            var statement = tools.SerializeDLAst(new Paragraph() { Statements = new List<Statement>() { stat } }, false);
            storage.Add(containingType, statement);
        }
    }

    /// <summary>
    /// Maps an annotation header to its class by prefix. Anything unrecognised becomes Comment,
    /// whose blocks ReadAndSegregateCNL discards.
    /// </summary>
    private static StatementClass annotationTypeToStatementClass(string statement)
    {
        if (statement.StartsWith("References:")) return StatementClass.References;
        if (statement.StartsWith("Namespace:")) return StatementClass.Namespace;
        if (statement.StartsWith("Annotations:")) return StatementClass.DLAnnotations;

        return StatementClass.Comment;
    }
}
}
