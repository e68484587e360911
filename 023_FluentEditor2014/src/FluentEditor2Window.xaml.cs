/*
 * Loads the ontologies a document references on a background thread, and wires the results and the
 * editing, printing, recent-list and file-reading paths back into the editor window.
 * StartReferenceParserThread runs a worker that takes load and unload commands from ReferenceQueue
 * while holding ReferenceParserMonitor. The worker loads ontologies through ReferenceManager,
 * keeps failed locations in two sorted sets, and posts status and tag changes to the dispatcher.
 * When the queue is empty, it builds an error or warning summary on the UI thread and waits for a
 * pulse. StopReferenceParserThread sets the exit flag and pulses the monitor, and UpdateReferences
 * clears all loaded reference state and wakes the autocomplete parser. ReadFile calls Cleanup
 * first, splits the CNL text from the annotation part, offers a grammar conversion when parsing
 * fails, and limits unregistered users to LicenseManager.MAX_LINE_NUMBER sentences.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using Drasatro;
using Lordario;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Collections;
using Lordario.Configuration;
using Xceed.Wpf.AvalonDock.Layout;
using MessageBox = System.Windows.MessageBox;
using TextChangedEventArgs = FastColoredTextBoxNS.TextChangedEventArgs;
using Maintain;
using Fluent;
using FluentEditor2015.UserSupport;

namespace FluentEditor2015
{
    public partial class FluentEditor2Window : RibbonWindow, IInvokable
    {
        #region References Parser

        /// <summary>
        /// Starts a worker only when ReferenceParserMonitorExit is true, meaning no worker has been
        /// started or the last one was told to stop. Clearing the flag makes a second call return
        /// at once. The worker holds ReferenceParserMonitor for its whole life, except while it
        /// processes a dequeued item and while it waits. Other code that locks the monitor can
        /// therefore run only in those two gaps.
        /// </summary>
        private void StartReferenceParserThread() { //Thread that parses references in the background
            if (!ReferenceParserMonitorExit) return;
            ReferenceParserMonitorExit = false;
            ReferenceParserThread = new System.Threading.Thread(() =>
                {
                    lock (ReferenceParserMonitor)
                    {
                        // One tools instance is created on the worker thread and reused for every
                        // ontology that this thread loads.
                        var tools1 = new CNLTools("EN");
                        // Setting the invariant culture for this thread keeps culture-sensitive
                        // parsing and formatting during loading independent of the user's regional
                        // settings.
                        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                        // create set containing all bad ontologies
                        SortedSet<string> BadReferences = new SortedSet<string>();
                        // BadReferences holds the raw locations of direct references whose load
                        // failed. BadInnerReferences holds direct imports of ontologies that
                        // loaded with an import problem. Both sets live for the whole thread, so
                        // entries pile up until a later load or unload removes them. BadReferences
                        // also serves as the lock for both sets.
                        SortedSet<string> BadInnerReferences = new SortedSet<string>();
                        // Each pass either publishes a summary and waits, when the queue is empty,
                        // or drains the whole queue. The loop ends only through the
                        // ReferenceParserMonitorExit checks.
                        while (true)
                        {
                            //no refs in queue: update error list
                            if (this.ReferenceQueue.Count == 0)
                            {
                                // The summary is built inside the dispatched action, so it reads
                                // the sets on the UI thread under the BadReferences lock. It sees
                                // them as they are when the action runs, not when it was queued.
                                Action doActionError = () =>
                                    {
                                        string errorString = "";
                                        string innerErrorString = "";
                                        // Holds resolved locations whose errors are already in the
                                        // text. An ontology that appears in both sets, or under
                                        // two strings that resolve to the same file, is then
                                        // reported once. A location is added only after it has
                                        // produced at least one exception.
                                        List<string> addedOnto = new List<string>();
                                        lock (BadReferences)
                                        {
                                            foreach (string ontoIRI in BadReferences)
                                            {
                                                string fileNameLocation = ontoIRI;
                                                System.Uri uri = null;
                                                // If TryCreate fails, uri stays null and the raw
                                                // string is used as the location.
                                                System.Uri.TryCreate(ontoIRI, UriKind.RelativeOrAbsolute, out uri); //needs to be done like this, Uri.IsWellFormedUriString doesn't handle relative uri's well
                                                // A relative location is resolved against the folder
                                                // of the saved document. For example, FilePath
                                                // "C:\docs\a.encnl" with "lib\b.owl" gives
                                                // "C:\docs\lib\b.owl". An unsaved document has a
                                                // null FilePath and keeps the raw string.
                                                if (FilePath != null && uri != null && uri.IsAbsoluteUri == false) //file is saved and ontology Uri is not an absolute Uri, therefore it may be a relative one
                                                {
                                                    fileNameLocation = System.IO.Path.GetFullPath(
                                                        System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FilePath), ontoIRI));
                                                }

                                                // The label shown before each message comes from
                                                // FEns2pfx on the raw IRI, while the exception
                                                // lookup uses the resolved location.
                                                string FEOntoIRI = FEns2pfx(ontoIRI);

                                                if (!addedOnto.Contains(fileNameLocation))
                                                {
                                                    var ex = ReferenceManager.GetExceptionsOnImports(fileNameLocation);
                                                    foreach (Exception exno in ex)
                                                    {
                                                        // Removes the first occurrence of the 9-character
                                                        // word "Exception" from the message. For example,
                                                        // "FileNotFoundException: x" becomes "FileNotFound:
                                                        // x". The appended CRLF puts each message on its own
                                                        // line.
                                                        string exnoText = exno.Message + "\r\n";
                                                        int pos = exnoText.IndexOf("Exception");
                                                        if (pos != -1)
                                                            exnoText = exnoText.Substring(0, pos) + exnoText.Substring(pos + 9, exnoText.Length - pos - 9);
                                                        errorString += (FEOntoIRI + ": " + exnoText);
                                                    }
                                                    
                                                    // Only a location that produced exceptions is marked
                                                    // as reported. A location without exceptions is
                                                    // looked up again if it appears later.
                                                    if (ex.Count() > 0)
                                                    {
                                                        addedOnto.Add(fileNameLocation);
                                                    }
                                                }
                                            }

                                            // Counts the inner messages, so the heading for
                                            // indirect references is added only when at least one
                                            // exists.
                                            int counter = 0;
                                            foreach (string ss in BadInnerReferences)
                                            {
                                                string fileNameLocation = ss;
                                                System.Uri uri = null;
                                                System.Uri.TryCreate(ss, UriKind.RelativeOrAbsolute, out uri); //needs to be done like this, Uri.IsWellFormedUriString doesn't handle relative uri's well
                                                if (FilePath != null && uri != null && uri.IsAbsoluteUri == false) //file is saved and ontology Uri is not an absolute Uri, therefore it may be a relative one
                                                {
                                                    fileNameLocation = System.IO.Path.GetFullPath(
                                                        System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FilePath), ss));
                                                }

                                                string FEOntoIRI = FEns2pfx(ss);

                                                if (!addedOnto.Contains(fileNameLocation))
                                                {

                                                    var ex = ReferenceManager.GetExceptionsOnImports(fileNameLocation);
                                                    foreach (Exception exno in ex)
                                                    {
                                                        string exnoText = exno.Message + "\r\n";
                                                        int pos = exnoText.IndexOf("Exception");
                                                        if (pos != -1)
                                                            exnoText = exnoText.Substring(0, pos) + exnoText.Substring(pos + 9, exnoText.Length - pos - 9);

                                                        innerErrorString += (FEOntoIRI + ": " + exnoText);
                                                        counter++;
                                                    }
                                                    if (ex.Count() > 0)
                                                    {
                                                        addedOnto.Add(fileNameLocation);
                                                    }
                                                }
                                            }
                                            if (counter > 0)
                                                innerErrorString = "Error in indirectly referenced ontologies:\r\n" + innerErrorString;

                                            // When a set is non-empty but no exceptions were
                                            // found, a generic message is added. This keeps a
                                            // failed reference from showing as OK.
                                            if ((BadReferences.Count > 0) || (BadInnerReferences.Count > 0))
                                            {
                                                if (errorString + innerErrorString == "") errorString = errorString + "Some error happened during the import of the references.";
                                            }
                                        }
                                        // Direct errors give Error, inner errors alone give
                                        // Warning, and anything else gives OK. The combined text
                                        // is passed on in every case.
                                        if (!string.IsNullOrWhiteSpace(errorString))
                                        {
                                            refStat = ReferenceStatus.Error;
                                        }
                                        else if (!string.IsNullOrWhiteSpace(innerErrorString))
                                        {
                                            refStat = ReferenceStatus.Warning;
                                        }
                                        else
                                        {
                                            refStat = ReferenceStatus.OK;
                                        }
                                        SetReferenceImportStatus(refStat, errorString + innerErrorString);
                                    };

                                // BeginInvoke queues the action without waiting. A blocking Invoke
                                // made here while the monitor is held could wait forever, because
                                // UI code such as UpdateReferences and Cleanup also locks
                                // ReferenceParserMonitor.
                                base.Dispatcher.BeginInvoke(doActionError);

                                // Wait releases the monitor until a Pulse or PulseAll. On waking,
                                // the thread checks the exit flag and then loops to test the queue
                                // again.
                                System.Threading.Monitor.Wait(ReferenceParserMonitor);
                                if (ReferenceParserMonitorExit)
                                    return;
                            }
                            else
                            {
                                // The Processing status is posted once for each batch, before the
                                // first item is dequeued.
                                base.Dispatcher.BeginInvoke(new Action(() => SetReferenceImportStatus(ReferenceStatus.Processing, "")));
                                while (this.ReferenceQueue.Count > 0)
                                {
                                    // The item is dequeued while the monitor is held. The monitor
                                    // is then released for the slow work and taken back in the
                                    // finally block before Count is read again.
                                    var body = this.ReferenceQueue.Dequeue();
                                    // While the lock is released, other threads can lock
                                    // ReferenceParserMonitor, for example to change the queue or
                                    // the reference state.
                                    System.Threading.Monitor.Exit(ReferenceParserMonitor);
                                    try
                                    {
                                        if (body.DoAction == ReferenceCommand.Action.Load)
                                        {
                                            var ontology = body.Ontology;
                                            var prefix = body.Prefix;
                                            try
                                            {
                                                // isBad marks a namespace given without a location.
                                                // NSisEmpty marks an entry with neither, which is
                                                // neither loaded nor tagged.
                                                bool isBad = false;
                                                bool NSisEmpty = false;

                                                // An entry counts as empty only when both the
                                                // namespace and the ontology location are blank.
                                                if (string.IsNullOrWhiteSpace(body.Namespace) || string.IsNullOrEmpty(body.Namespace))
                                                {
                                                    if ((string.IsNullOrEmpty(ontology) || string.IsNullOrWhiteSpace(ontology)))
                                                    {
                                                        NSisEmpty = true;
                                                        //no namespace defined && no ontology link
                                                    }
                                                }

                                                if (!NSisEmpty) {
                                                    
                                                    // With a namespace but no location, tags holding
                                                    // only the base namespace are recorded. No load is
                                                    // tried, and the entry is not added to
                                                    // BadReferences.
                                                    if ((string.IsNullOrEmpty(ontology) || string.IsNullOrWhiteSpace(ontology)))
                                                    {
                                                        isBad = true;
                                                        UpdateTags(body.Prefix, body.Namespace, body.Ontology, new ReferenceManager.ReferenceTags { baseNamespace = body.Namespace }, true);
                                                    }
                                                }


                                                if (!isBad && !NSisEmpty)
                                                {
                                                    // The Uri constructor throws for strings it cannot
                                                    // parse even as relative. The catch below then adds
                                                    // the reference to BadReferences.
                                                    if (FilePath != null && new Uri(body.Ontology, UriKind.RelativeOrAbsolute).IsAbsoluteUri == false) //file is saved and ontology Uri is not an absolute Uri, therefore it may be a relative one
                                                    {
                                                        ontology = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FilePath), ontology));
                                                    }
                                                    

                                                    // This is set on the shared ReferenceManager just
                                                    // before LoadOntology, so it matches the document
                                                    // that is open at load time.
                                                    ReferenceManager.CurrentFilePath = FilePath; //for reading the local files

                                                    // The kind is chosen by the runtime type of the
                                                    // current naming convention.
                                                    // OwlNameingConventionSmartImport gives SmartImport,
                                                    // and any other type gives FreeEnglish.
                                                    var namingConvention = GetOwlNameingConvention() as OwlNameingConventionSmartImport != null
                                                        ? NameingConventionKind.SmartImport
                                                        : NameingConventionKind.FreeEnglish;
                                                    ReferenceManager.ReferenceTags ReferencedTags;
                                                    Paragraph ReferencedDL;
                                                    HashSet<string> _;
                                                    // The call returns whether the load succeeded. Only
                                                    // the true branch uses ReferencedTags, and the out
                                                    // set is discarded.
                                                    if (ReferenceManager.LoadOntology(ReferenceManager.WhatToLoad.CompleteOntology, tools1,
                                                        ontology, out _, out ReferencedTags, out ReferencedDL, null,
                                                        namingConvention, prefix, true, true,
                                                        ReferenceManager.OWLMissingOntologyReferencesStrategy.OntoLoad_IgnoreConvertOnto,
                                                        true, false))
                                                    {
                                                        // This lock covers the whole if/else that follows.
                                                        // If the manager reports an import problem, every
                                                        // direct import value is recorded as a bad inner
                                                        // reference. Otherwise each direct import clears an
                                                        // earlier entry, matched by value first and then by
                                                        // key.
                                                        lock (BadReferences)
                                                        if (ReferenceManager.OWLReferencesProblem)
                                                        {
                                                            foreach (KeyValuePair<string, string> r in ReferenceManager.DirectImports)
                                                                BadInnerReferences.Add(r.Value);
                                                        }
                                                        else
                                                        {
                                                            if (ReferenceManager.DirectImports != null)
                                                                foreach (KeyValuePair<string, string> r in ReferenceManager.DirectImports)
                                                                {
                                                                    if (BadInnerReferences.Contains(r.Value))
                                                                        BadInnerReferences.Remove(r.Value);
                                                                    else if (BadInnerReferences.Contains(r.Key))
                                                                        BadInnerReferences.Remove(r.Key);
                                                                }
                                                        }
                                                        // The raw body.Ontology string is removed, because
                                                        // that is the form the failure paths add.
                                                        lock (BadReferences)
                                                            BadReferences.Remove(body.Ontology);
                                                        // The copy lets prefixes be removed while the loop
                                                        // runs without changing the manager's own
                                                        // dictionary.
                                                        SortedDictionary<string, string> prefixes = new SortedDictionary<string,string>(ReferenceManager.AllReferences);
                                                        //Loop performs continous update of references. Reference tags are stored in tags as tree structure. 
                                                        //After all direct references have been parsed we proceed with those indirect. 
                                                        //After each update of references, respective prefix (direct or indirect) is removed from list so that it remains untouched.
                                                        List<ReferenceManager.ReferenceTags> indirectrefs;
                                                        List<ReferenceManager.ReferenceTags> indirectrefs2;
                                                        // Breadth-first walk over the reference tree. Each
                                                        // pass updates one level and gathers the next
                                                        // level's children. For example, if the ontology
                                                        // imports A and B, and A imports C, the first pass
                                                        // handles A and B, the second handles C, and the
                                                        // third finds an empty list and stops.
                                                        for (indirectrefs = ReferencedTags.referencedTags; indirectrefs.Count > 0; indirectrefs = indirectrefs2)
                                                        {
                                                            indirectrefs2 = new List<ReferenceManager.ReferenceTags>();
                                                            foreach (ReferenceManager.ReferenceTags tags in indirectrefs)
                                                            {
                                                                UpdateTags(tags.FENamespace, tags.baseNamespace, tags.ontologyLocation, tags, false);
                                                                // Removing each handled prefix leaves only the
                                                                // prefixes that the tree did not cover.
                                                                prefixes.Remove(tags.FENamespace);
                                                                indirectrefs2.AddRange(tags.referencedTags);
                                                            }
                                                        }
                                                        foreach (KeyValuePair<string, string> p in prefixes)
                                                        {
                                                            // Prefixes that the manager knows but the tree lacks
                                                            // get placeholder tags with no location and
                                                            // fullyUploaded false.
                                                            UpdateTags(p.Key, p.Value, "", new ReferenceManager.ReferenceTags() { fullyUploaded = false, baseNamespace = p.Value }, false);
                                                        }
                                                        // The direct reference is updated last, with the
                                                        // final argument true, while every indirect one
                                                        // above used false.
                                                        UpdateTags(body.Prefix, body.Namespace, body.Ontology, ReferencedTags, true);
                                                    }
                                                    else
                                                    {
                                                        // On a failed load, the placeholder tags use the
                                                        // resolved location as the base namespace. The raw
                                                        // string goes into BadReferences for the summary.
                                                        UpdateTags(body.Prefix, body.Namespace, body.Ontology, new ReferenceManager.ReferenceTags() { fullyUploaded = false, baseNamespace = ontology }, true);
                                                        lock (BadReferences)
                                                            BadReferences.Add(body.Ontology);
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                // Any exception while loading marks the raw location
                                                // as bad. The continue skips the exit check below,
                                                // but the finally block still takes the monitor back
                                                // before the while condition runs.
                                                lock (BadReferences)
                                                    BadReferences.Add(body.Ontology);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            lock (BadReferences)
                                                BadReferences.Remove(body.Ontology);
                                            //make sure we have namespace right
                                            if (!string.IsNullOrWhiteSpace(body.Namespace) &&
                                                !body.Namespace.EndsWith("/") && !body.Namespace.EndsWith("#") &&
                                                !body.Namespace.Contains("#"))
                                                body.Namespace = body.Namespace + "#";
                                            //add the things
                                            string key = body.Prefix + "\n" + body.Namespace + "\n" + body.Ontology;

                                            // The key joins prefix, normalized namespace and
                                            // location with "\n", the same shape as the indirect
                                            // keys built below. The removal runs on the
                                            // dispatcher, so this worker does not wait for it.
                                            base.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                lock (concurrentActiveTags)
                                                {
                                                    // Indirect entries are removed by walking the stored
                                                    // tree breadth-first, like the load path does. Each
                                                    // child key that is still active is deleted, and the
                                                    // direct key is deleted last.
                                                    if (concurrentActiveTags.ContainsKey(key)) //must be here since reference deactivation will trigger this event on deffered screen. 
                                                    {
                                                        List<ReferenceManager.ReferenceTags> indirectrefs;
                                                        List<ReferenceManager.ReferenceTags> indirectrefs2;
                                                        for (indirectrefs = concurrentActiveTags[key].referencedTags;
                                                            indirectrefs.Count > 0;
                                                            indirectrefs = indirectrefs2)
                                                        {
                                                            indirectrefs2 = new List<ReferenceManager.ReferenceTags>();
                                                            foreach (ReferenceManager.ReferenceTags tags in indirectrefs)
                                                            {
                                                                var dictionaryKeyIndirect = string.Join("\n",
                                                                    new List<string>()
                                                                {tags.FENamespace, tags.baseNamespace, tags.ontologyLocation});

                                                                if (concurrentActiveTags.ContainsKey(dictionaryKeyIndirect))
                                                                {
                                                                    deleteRefElement(dictionaryKeyIndirect);
                                                                    concurrentActiveTags.Remove(dictionaryKeyIndirect);
                                                                }

                                                                indirectrefs2.AddRange(tags.referencedTags);
                                                            }
                                                        }
                                                        deleteRefElement(key);
                                                        concurrentActiveTags.Remove(key);
                                                    }

                                                    // importAction is decremented for every unload,
                                                    // whether or not the key was present. When it
                                                    // reaches zero, importing is marked finished and the
                                                    // taxonomy worker is woken.
                                                    System.Threading.Interlocked.Decrement(ref importAction);
                                                    if (importAction == 0)
                                                    {
                                                        // Both flags are changed under
                                                        // ReferenceParserMonitor, so code holding that
                                                        // monitor sees a consistent pair.
                                                        lock (ReferenceParserMonitor)
                                                        {
                                                            wasImporting = false;

                                                            this.concurrentActiveTagsReady = true; //same as before, allows us to close application without hang
                                                        }

                                                        lock (TaxonomyMonitor)
                                                        {
                                                            // The change flag is set before Pulse, so the
                                                            // taxonomy thread finds a change when it wakes.
                                                            TaxonomyMonitorChange = true;
                                                            System.Threading.Monitor.Pulse(TaxonomyMonitor);
                                                        }
                                                    }
                                                }
                                            }));
                                        }
                                    }
                                    finally
                                    {
                                        // Taking the monitor back here, even after an exception or
                                        // a continue, keeps Count and Dequeue guarded. It also
                                        // lets the enclosing lock statement release a monitor it
                                        // still holds.
                                        System.Threading.Monitor.Enter(ReferenceParserMonitor);
                                    }
                                    // The exit flag is checked between items, so a stop request
                                    // made during a batch takes effect after the current item. Any
                                    // items still queued are left in the queue.
                                    if (ReferenceParserMonitorExit)
                                        return;
                                }

                            }
                        }
                    }
                });
            ReferenceParserThread.Start();
        }

        /// <summary>
        /// Sets the exit flag and calls PulseAll under the lock so a waiting worker wakes and
        /// returns. Join then blocks the caller until the worker ends, which may take a full
        /// ontology load if one is running. The flag stays true, which lets
        /// StartReferenceParserThread start a new worker later.
        /// </summary>
        private void StopReferenceParserThread() {
            lock (ReferenceParserMonitor)
            {
                ReferenceParserMonitorExit = true;
                System.Threading.Monitor.PulseAll(ReferenceParserMonitor);
            }
            if (ReferenceParserThread != null)
                ReferenceParserThread.Join();
        }

        /// <summary>
        /// While it holds the monitor, the worker cannot be between its queue check and the
        /// dequeue. Here the manager's ontologies, the active references, the active tags and the
        /// first root's Refs are all cleared. The autocomplete parser is then flagged and woken.
        /// </summary>
        public void UpdateReferences() { // this forces the references to be parsed again
            lock (ReferenceParserMonitor)
            {
                ReferenceManager.ForgetAllOntologies();
                ActiveReferences.Clear();
                lock (concurrentActiveTagsLock)
                {
                    concurrentActiveTags.Clear();
                    // referenceElemsRoot must have at least one element, or this line throws while
                    // both locks are held.
                    referenceElemsRoot[0].Refs.Clear();
                }
            }

            lock (AutoCompleteParserMonitor)
            {
                AutoCompleteParserMonitorChange = true;
                System.Threading.Monitor.PulseAll(AutoCompleteParserMonitor);
            }
        }

        #endregion


        #region Events


        /// <summary>
        /// Runs after typing settles. It enforces the sentence limit for unregistered users, wakes
        /// the autocomplete parser, and marks the reasoner and graph results and the status bar as
        /// out of date for the edited text.
        /// </summary>
        private void CnlEdito_TextChangedDelayed(object sender, TextChangedEventArgs e) {
            textWasChanged = false;
            //make sure that an unregistered user doesn't type more than the allowed number of sentences
            if (!LicenseManager.Manager.IsRegistered && !string.IsNullOrEmpty(CnlEditorControl.Text))
            {
                var list = tools.splitSentences(CnlEditorControl.Text).ToList<CNLTools.CacheLine>();
                // The warning is shown once each time the text crosses the limit. With a limit of
                // N, going from N+1 to N+2 sentences shows nothing more. Dropping to N clears
                // wasUserWarned, so going back to N+1 warns again.
                if (list.Count > LicenseManager.MAX_LINE_NUMBER && !wasUserWarned)
                {
                    UnregisteredUserWarning w = new UnregisteredUserWarning(this, "Writing a file with more than " + LicenseManager.MAX_LINE_NUMBER + " CNL sentences is allowed only to registered users. If you continue without registering, you will not be able to Export or Save the file you are currently editing.");
                    w.ShowDialog();
                    wasUserWarned = true;
                }
                else if (list.Count <= LicenseManager.MAX_LINE_NUMBER)
                {
                    wasUserWarned = false;
                }
            }
            // The change flag is set under the lock before PulseAll, so the autocomplete worker
            // reparses when it wakes.
            lock (AutoCompleteParserMonitor)
            {
                AutoCompleteParserMonitorChange = true;
                System.Threading.Monitor.PulseAll(AutoCompleteParserMonitor);
            }

            if (reasonerControl != null) //initialized only when some reasoner was selected at least once. To prevent crashing of the old fluent editors, eg. after import menu. 
                reasonerControl.EnableResults(false);
            if (materializedGraphControl != null)
                materializedGraphControl.EnableResults(false);
            // Passing null with ReasoningConfiguration.None clears the validation status, since
            // earlier results no longer match the text.
            SetValidationResultStatusBar(null, ReasoningConfiguration.None); //don't know about reasoner 
        }

        #endregion

        #region Print
        /// <summary>
        /// Highlights the whole text, then saves the current footer and header from the registry
        /// key keyName into fields, with missing values stored as empty. It writes a footer built
        /// from FilePath, or a fixed title for an unsaved document, and writes the header back
        /// unchanged. If the key is missing, the fields stay as they were.
        /// </summary>
        private void printPrepare()
        {
            CnlEditorControl.HighlightAll();
    
                    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyName, true)) {
                        if (registryKey != null) {
                            //footer
                            var oFooter = registryKey.GetValue("footer");
                            old_footer = (oFooter == null) ? "" : oFooter.ToString();
                            //header
                            var oHeader = registryKey.GetValue("header");
                            old_header = (oHeader == null) ? "" : oHeader.ToString();
                            registryKey.SetValue("footer", (FilePath ?? "Fluent Editor 2014") + "&b&d");
                            registryKey.SetValue("header", old_header);
                        }
                    }
           
        }
        /// <summary>
        /// Restores the saved footer and header only when printPrepare stored a footer. It then
        /// sets both fields to null, so a second call does nothing.
        /// </summary>
        private void printClean()
        {
            if (old_footer == null) return;
                
                    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyName, true)) {
                        if (registryKey != null) {
                            //footer
                            registryKey.SetValue("footer", old_footer);
                            //header
                            registryKey.SetValue("header", old_header);
                            old_footer = null;
                            old_header = null;
                        }
                    }
           
        }
        #endregion


        #region LoadRecentList

        /// <summary>
        /// Rebuilds the three static recent lists from settings. Each loop keeps at most 16
        /// entries, because the counter is checked after the add: when i reaches 16, i &gt; 15
        /// stops the loop.
        /// </summary>
        public static void LoadRecentFiles() {
            _recentFileList.Clear();
            _recentFolderList.Clear();
            _recentWebFolderList.Clear();
            int i = 0;
            if (Properties.Settings.Default.RecentFiles != null) {
                foreach (string s in Properties.Settings.Default.RecentFiles)
                {
                    // Each stored full path is split into a file name for the title and a folder
                    // for the path.
                    _recentFileList.Add(new RecentFileItem() { FileTitle = Path.GetFileName(s), FilePath = Path.GetDirectoryName(s) });
                    ++i;
                    if (i > 15) break;
                }
            }
            i = 0;
            if (Properties.Settings.Default.RecentFolders != null) {
                foreach (string s in Properties.Settings.Default.RecentFolders)
                {
                    // Splits at the last path separator. "C:\a\b" gives path "C:\a" and name "b". With
                    // no separator, the path is empty and the whole string is the name.
                    int n = s.LastIndexOf(Path.DirectorySeparatorChar);
                    string path = n >= 0 ? s.Substring(0, n) : "";
                    _recentFolderList.Add(new RecentFolderItem() {FolderPath = path, FolderName = n >= 0 ? s.Substring(n + 1) : s});
                    ++i;
                    if (i > 15) break;
                }
            }
            i = 0;
            if (Properties.Settings.Default.RecentWebLocations != null) {
                foreach (string s in Properties.Settings.Default.RecentWebLocations)
                {
                    // The web location's parent is used as the path. Substring(n) keeps the
                    // leading separator, so for "C:\x\y" the name is "\y". A root path makes
                    // GetDirectoryName return null, and LastIndexOf then throws.
                    string path = Path.GetDirectoryName(s);
                    int n = path.LastIndexOf(Path.DirectorySeparatorChar);
                    _recentWebFolderList.Add(new RecentFolderItem() {FolderPath = path, FolderName = n >= 0 ? path.Substring(n) : path});
                    ++i;
                    if (i > 15) break;
                }
            }
        }

        /// <summary>
        /// Each stored connection has the form "endpoint::db::user", for example "srv::db1::user1".
        /// Only entries that split into exactly three parts are kept, so an endpoint that itself
        /// contains "::" is skipped.
        /// </summary>
        private void LoadRecentLordarioConnections() {
            _recentLordarioConnectionList.Clear();
            if (Properties.Settings.Default.LordarioEndpoint != null) {
                foreach (string s in Properties.Settings.Default.LordarioEndpoint) {
                    var sl = s.Split(new string[] {"::"}, StringSplitOptions.None);
                    if (sl.Length == 3) _recentLordarioConnectionList.Add(new RecentLordarioItem() { Endpoint = sl[0], DbName = sl[1], UserName = sl[2] });
                }
            }
        }
        #endregion

        #region Recent Files

        /// <summary>
        /// If a recovery copy exists, the user is asked first. Yes recovers and returns without
        /// reading the file, while No discards the copy and opens the file normally. Any exception,
        /// including one from recovery or ReadFile, leads to an offer to drop the entry from the
        /// recent list, and the method returns false.
        /// </summary>
        public bool OpenRecentFile(string fileName) {
            try {
                if (AutoRecovery.CheckFileForRecovery(fileName)) { //recovery copy of file exists
                    MessageBoxResult res = MessageBox.Show(
                        "Do you want to recover an unsaved version of " + fileName + "\n? If no, the recovery copy will be discarded.",
                        "Auto recovery", System.Windows.MessageBoxButton.YesNo);

                    if (res == MessageBoxResult.No) {
                        AutoRecovery.RecoverOrDiscard(fileName, this, false);
                    }
                    else {
                        AutoRecovery.RecoverOrDiscard(fileName, this, true);
                        return true;
                    }
                }
                // The name is set before reading, and the file moves to the front of the recent
                // list only after ReadFile returns.
                setFileName(fileName, null);
                ReadFile(fileName);
                AddToRecentFiles(fileName);
                return true;
            }
            catch (Exception) {
                if (System.Windows.Forms.MessageBox.Show("The project: " + fileName +
                                                         " was deleted or moved and therefore it cannot be opened. Do you want to removed it from recent project list?",
                    "Cannot open project", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.OK) {
                    RemoveFromRecentFiles(fileName);
                }
                return false;
            }
        }

        /// <summary>
        /// The path is made absolute so that relative and absolute forms of the same file match.
        /// The file and its folder are removed if present and then inserted at index 0, which moves
        /// them to the front without duplicates. The settings are saved and the shown lists
        /// reloaded. Settings keep every entry, and only LoadRecentFiles limits what is shown.
        /// </summary>
        private void AddToRecentFiles(string fn) {
            fn = Path.GetFullPath(fn);
            string folderName = Path.GetDirectoryName(fn);
            if (Properties.Settings.Default.RecentFiles == null) 
                Properties.Settings.Default.RecentFiles = new StringCollection();
            if (Properties.Settings.Default.RecentFolders == null)
                Properties.Settings.Default.RecentFolders = new StringCollection();

            if (Properties.Settings.Default.RecentFiles.Contains(fn))
                Properties.Settings.Default.RecentFiles.Remove(fn);
            if (Properties.Settings.Default.RecentFolders.Contains(folderName))
                Properties.Settings.Default.RecentFolders.Remove(folderName);

            Properties.Settings.Default.RecentFiles.Insert(0, fn);
            Properties.Settings.Default.RecentFolders.Insert(0, folderName);
            Properties.Settings.Default.Save();
            FluentEditor2Window.LoadRecentFiles(); //Update recent list
        }

        /// <summary>
        /// Removes the exact string it is given, without making it absolute first, and leaves the
        /// folder list unchanged.
        /// </summary>
        private void RemoveFromRecentFiles(string fn) {
            if (Properties.Settings.Default.RecentFiles != null) {
                Properties.Settings.Default.RecentFiles.Remove(fn);
                Properties.Settings.Default.Save();
                FluentEditor2Window.LoadRecentFiles(); //Update recent list
            }
        }

        #endregion


        #region Load Files

        /// <summary>
        /// Resets the editor state for a new document. ActiveReferences and the active tags are
        /// replaced with new instances under their locks before UpdateReferences, which also clears
        /// them, drops the manager's ontologies and wakes the autocomplete parser. UpdateReferences
        /// is skipped while ReferenceManager is null.
        /// </summary>
        public void Cleanup() {
            ClearTaxonomyTree();
            CnlEditorControl.ClearUndo();
            CnlEditorControl.SetMarker(null, null);
            HighlightValidateResults(null, null, null, null, null, null, null, null);
            lock (ReferenceParserMonitor) {
                ActiveReferences = new HashSet<string>();
            }
            lock (concurrentActiveTagsLock) {
                concurrentActiveTags = new Dictionary<string, ReferenceManager.ReferenceTags>();
            }
            if (ReferenceManager != null)
                UpdateReferences();
        }

        /// <summary>
        /// Cleans up, reads the file and splits its text, loads the annotations, tries to parse the
        /// text, and may convert it. It then applies the limit for unregistered users and sets the
        /// editor text. Every path that completes returns true, and errors such as a missing file
        /// come back to the caller as exceptions.
        /// </summary>
        internal bool ReadFile(string fn) { // reads the specified file

            bool wholeFileToValidate = true;
            bool converted = false;
            bool isAborted = false;
            Cleanup();
            // splitting file into parts that have to be validated and parts that should be ignored (this separation is already on the level of the annotation manager)

            StringBuilder cnlPart = new StringBuilder();
            StringBuilder annotPart = new StringBuilder();
            bool isAnnotPart = false;
            int nrOfAxioms = 0;
            // Once a line contains the annotation start marker, that line and every line after it
            // go to annotPart, and no later line returns to the CNL part. nrOfAxioms counts CNL
            // lines, blank ones included, not sentences.
            foreach (string line in File.ReadLines(fn, System.Text.Encoding.UTF8))
            {
                if (line.Contains(AnnotationManager.ANNOTATION_START))
                    isAnnotPart = true;
                if (!isAnnotPart)
                {
                    cnlPart.AppendLine(line);
                    ++nrOfAxioms;
                }
                else
                    annotPart.AppendLine(line);
            }

            string text = cnlPart.ToString();

            // For example, 1001 CNL lines lead to the prompt, while exactly 1000 do not.
            if (nrOfAxioms > 1000)
            {
                System.Windows.Forms.DialogResult r = System.Windows.Forms.MessageBox.Show("Do you want to close the taxonomy window? Imported ontology has more than 1000 axioms. It may significantly slow down Fluent Editor when Taxonomy Window is open. We recommend to close it.", "Close Taxonomy Window?", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (r == System.Windows.Forms.DialogResult.OK)
                {
                    TaxonomyEnabled = false;
                    paneTaxonomy.Hide();
                }
            }

            try
            {
                annotMan.FireNewSubjectEvent = false; // important, when the OWL file is loaded then the Annotation dialog gets newSubjects before the file has been completely parsed
                annotMan.loadW3CAnnotationsFromText(annotPart.ToString(), false);
                annotMan.FireNewSubjectEvent = true;
            }
            catch (Exception)
            {
                // An annotation failure is only reported. Loading goes on with the CNL part.
                System.Windows.Forms.MessageBox.Show("There was some problem while importing the annotations from the file. The file will load but probably some annotation will be missing.", "Problem with annotations", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            // try to parse the file with the current CNL parser. If it works perfectly, then we're done.
            try
            {
                // The parse result is thrown away. Only whether GetDL throws decides if conversion
                // is offered.
                tools.GetDL(text, true, // it's not an API call                            
                            false
                            );
            }
            catch
            {
                DialogResult convert_file_res = System.Windows.Forms.DialogResult.No;
                convert_file_res = System.Windows.Forms.MessageBox.Show("Cannot properly parse file with the current CNL parser. \r\nIf the file is written in the old version of Fluent Editor we can try to update the file to the new version of grammar.\r\nDo you want us to try it?", "Update to the new version?", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (convert_file_res == System.Windows.Forms.DialogResult.Yes)
                {
                    // For each item, Item1 tells whether that statement converted. The output
                    // appends Item2[1], then the statement text, then Item2[2], in that order.
                    var response = maintainer.GetMaintaintedDL(text); // a response consists of a success flag and the DL itself
                    StringBuilder convertedText = new StringBuilder();
                    foreach (var statement in response)
                    {
                        // A failed statement is copied unchanged. A non-blank one marks the file
                        // as not fully converted, which shows the manual-adjustment warning.
                        if (!statement.Item1)
                        {
                            convertedText.Append(statement.Item2[1]);
                            convertedText.Append(statement.Item2[0]);
                            convertedText.Append(statement.Item2[2]);
                            if (!String.IsNullOrWhiteSpace(statement.Item2[0]))
                                wholeFileToValidate = false;
                        }
                        else
                        {
                            // A converted statement is parsed again and turned back into CNL. A
                            // null result at either step stops the whole conversion and leaves the
                            // original text in place.
                            var dlAst = tools.GetDLAst(statement.Item2[0], false); // not an API call, we don't update comptree
                            if (dlAst == null) // aborting conversion
                            {
                                isAborted = true;
                                break;
                            }
                            // Only the first statement of the parsed tree is turned back into
                            // text.
                            var singleStatement = tools.GetENDLFromAst(dlAst.Statements.First(), false, null); // revert it back...
                            if (singleStatement == null) // aborting conversion
                            {
                                isAborted = true;
                                break;
                            }
                            convertedText.Append(statement.Item2[1]);
                            convertedText.Append(singleStatement);
                            convertedText.Append(statement.Item2[2]);
                        }
                    }
                    // After an abort, the text and converted stay unchanged. After a success, even
                    // a partial one, the text is replaced and converted is true, so the document
                    // is not marked unmodified.
                    if (isAborted)
                    {
                        System.Windows.Forms.MessageBox.Show("Automatic conversion failed. Please adjust the file manually.");
                        converted = false;
                    }
                    else
                    {
                        if (!wholeFileToValidate)
                        {
                            System.Windows.Forms.MessageBox.Show("There were some problems during conversion. Please adjust the file manually.");
                        }
                        text = convertedText.ToString();
                        converted = true;
                    }
                }
            }

            // ACTUAL LOADING OF THE FILE

            // make sure that an unregistered user doesn't open more than the allowed number of sentences
            if (!LicenseManager.Manager.IsRegistered)
            {
                // The check uses the final text, which may be the converted one. Above the limit,
                // the document is renamed as a new empty document and its text is replaced by
                // GetUnregisteredText. converted is set true, so it stays modified.
                var list = tools.splitSentences(text).ToList<CNLTools.CacheLine>();
                if (list.Count > LicenseManager.MAX_LINE_NUMBER)
                {
                    wasUserWarned = true;
                    setFileName(null, App.GetEmptyDocumentName());
                    text = LicenseManager.GetUnregisteredText(list);
                    // The dialog is shown only when the window is visible. Otherwise wasUserWarned
                    // is set back to false, so the text-change handler can warn later.
                    if (this.IsVisible)
                    {
                        UnregisteredUserWarning w = new UnregisteredUserWarning(this, "Only the first " + LicenseManager.MAX_LINE_NUMBER + " lines of the file have been opened. Opening a CNL file with more than " + LicenseManager.MAX_LINE_NUMBER + " CNL sentences is allowed only to registered users.");
                        w.ShowDialog();
                    }
                    else
                    {
                        wasUserWarned = false;
                    }
                    converted = true;
                }
                else
                {
                    // For an unregistered user within the limit, this resets converted, so even
                    // converted text is marked unmodified below.
                    converted = false;
                }
            }

            this.CnlEditorControl.Text = text;
            // Marked unmodified only when the shown text was neither converted nor truncated.
            if (!converted) 
                this.CnlEditorControl.AssumeNotModifiedNow();

            return true;
        }

        #endregion

    }
}
