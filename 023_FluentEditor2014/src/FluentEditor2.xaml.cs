using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using Fluent;
using System.Runtime.Serialization.Formatters.Binary;
using Lordario;
using Lordario.CNL.Analysis;
using System.Globalization;
using System.Threading;
using Lordario.ARS;
using Lordario.CNL.EN;
using Lordario.CNL;
using Lordario.CNL.semantic;
using Lordario.CNL.DL;
using Lordario.CNL.EN.struc;
using Lordario.Collections;
using RDotNet;
using Drasatro;
using Lordario.CNL.EN.endict;
using FluentEditor2014.Properties;
using ListView = System.Windows.Forms.ListView;

namespace FluentEditor2014
{
    using System.Windows.Forms;

    public partial class FluentEditor2Window : IInvokable
    {
        private void annotMan_NewAnnotationSubject(object sender)
        {
            if (curTaxonomy != null)
            {
                lock (TaxonomyMonitor)
                {
                    TaxonomyMonitorChange = true;
                    Monitor.Pulse(TaxonomyMonitor);
                }
            }
        }

        public void Invoke(Action act)
        {
            lock (InvokeQueue)
            {
                InvokeQueue.Enqueue(act);
                Monitor.PulseAll(InvokeQueue);
            }
        }

        private void StopAll()
        {
            StopAutocompleteThread();
            StopReferenceParserThread();
            StopInvokeQueueThread();
            StopLordarioSyncThread();
            StopTaxonomyThread();
        }

        /// <summary>
        /// The background threads are stopped and pending actions discarded before the state is
        /// reset. The reset and the restart of the threads run later on the UI thread.
        /// </summary>
        private void ClearTaxonomyTree()
        {
            StopAll();
            ClearInvoke();
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    curTaxonomy = null;
                    curTaxonomyBrowser = null;
                    Initialize(selectedLanguage);
                }));
        }

        public void DoTreeReasoning()
        {
            IsStructural = false;
            UpdateReferences();
        }

        private void ClearInvoke()
        {
            lock (InvokeQueue)
            {
                InvokeQueue.Clear();
                Monitor.PulseAll(InvokeQueue);
            }
        }

        /// <summary>
        /// Worker that drains InvokeQueue on its own thread but runs every action on the UI thread
        /// through the Dispatcher. Does nothing if a worker is already running, because
        /// InvokeQueueThreadExit is false only while one exists.
        /// </summary>
        private void StartInvokeQueueThread()
        {
             if (!InvokeQueueThreadExit) return;
             InvokeQueueThreadExit = false;
             InvokeQueueThread = new Thread(() =>
             {
                 // The worker holds the queue lock at all times except while it hands a batch to
                 // the UI, so Invoke and ClearInvoke can only touch the queue while it waits or
                 // during that hand-off.
                 lock (InvokeQueue)
                 {                                         
                     Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                     while (true)
                     {
                         if (InvokeQueue.Count == 0)
                         {
                             // Wait releases the lock until Invoke, ClearInvoke or
                             // StopInvokeQueueThread pulses. A wake-up with an empty queue and no
                             // exit request falls through the inner loop and waits again.
                             Monitor.Wait(InvokeQueue);
                             if (InvokeQueueThreadExit) break;
                         }
                         while (InvokeQueue.Count > 0)
                         {
                             // The batch is copied and the shared queue emptied, so actions queued
                             // while this batch runs form the next batch instead of joining this
                             // one.
                             Queue<Action> executedQueue = new Queue<Action>(InvokeQueue);
                             InvokeQueue.Clear();
                             // The lock is released before handing off, because queued actions and
                             // callers of Invoke on the UI thread must be able to take the lock
                             // without waiting for the worker.
                             Monitor.Exit(InvokeQueue);
                             try
                             {                                 
                                 Action start = null;
                                 // The delegate refers to itself so that it can reschedule the
                                 // rest of the batch after each slice of 100 actions.
                                 start = () =>
                                     {
                                         // Each slice raises the wait counter and the finally
                                         // lowers it, so the wait cursor stays on while any slice
                                         // is running, even if an action throws.
                                         ShowWaitDialog();
                                         try
                                             {
                                                 for (int i = 0; i < 100; i++) // we don't have to process more than 100 items at one time. Then we need to updae the GUI
                                                 {
                                                     if (executedQueue.Count == 0) //not while loop. After 100 invokes the remaining invokes need to be added to the queue!
                                                         break;
                                                     Action curraction = executedQueue.Dequeue();
                                                     curraction();                                                     
                                                 }
                                                 // When more than 100 actions were in the batch, the
                                                 // remainder runs in a later dispatcher callback
                                                 // rather than in this one. For example, 250 actions
                                                 // run as slices of 100, 100 and 50, with pending UI
                                                 // work pumped between slices.
                                                 if (executedQueue.Count > 0)
                                                 {
                                                     for (int i = 0; i < 3; i++) // we iterate multiple times as we need to get into the synchronous invoke queue
                                                         {
                                                             System.Windows.Forms.Application.DoEvents();
                                                         }
                                                         // The same closure is posted again and keeps
                                                         // dequeuing from the same batch. executedQueue is
                                                         // only ever touched on the UI thread from here on.
                                                         Dispatcher.BeginInvoke(start);
                                                 }
                                                 return;
                                             }
                                             finally
                                                 {
                                                 HideWaitDialog();
                                             }
                                     };
                                 // The post is asynchronous, so the worker does not wait for the
                                 // batch to finish. The next batch can be posted while earlier
                                 // slices are still queued on the Dispatcher.
                                 Dispatcher.BeginInvoke(start);
                                 Thread.Sleep(500); //we need to give the GUI some time to do something within the execution of the start method - and as it is asynchronous, every retriggering of our GUI thread itself will process the remaining subactions with a lower priority! That is, the processing of the queue will happen asynchron when the GUI sees open processing slots!
                             }
                             finally
                             {
                                 // The lock is taken back in a finally so the enclosing lock block
                                 // always exits holding the monitor it entered with, even if
                                 // posting the batch throws.
                                 Monitor.Enter(InvokeQueue);
                             }

                             // An exit request seen after a batch ends the thread at once, and
                             // anything still in the queue is dropped.
                             if (InvokeQueueThreadExit) return;
                         }
                     }
                 }
             });
             InvokeQueueThread.Start();
        }

        /// <summary>
        /// The flag is set and the worker woken under the lock, so the worker cannot miss the pulse
        /// between checking the queue and calling Wait. Join then blocks the caller until the
        /// worker has left its loop.
        /// </summary>
        private void StopInvokeQueueThread()
        {
            lock (InvokeQueue)
            {
                InvokeQueueThreadExit = true;
                Monitor.PulseAll(InvokeQueue);
            }
            if (InvokeQueueThread != null) InvokeQueueThread.Join();
        }

        private void CnlEdito_Disposed(object sender, EventArgs e)
        {
            StopAll();
        }

        private void listView_UnSelections(object sender, ListViewEventArgs e)
        {
            if (e.selections == null) return;
            CnlEditorControl.ClearMarker(e.selections);
        }

        public HashSet<string> getWordInflections(HashSet<string> entities, EntityKind kind)
        {
            var newTerms = new HashSet<string>();
            if (kind == EntityKind.CONCEPT)
            {
                newTerms.UnionWith(CnlEditorControl.Morphology(entities, "", "NormalForm", false));
                newTerms.UnionWith(CnlEditorControl.Morphology(entities, "", "PluralFormNoun", false));
            }
            else if (kind == EntityKind.INSTANCE)
            {
                newTerms.UnionWith(CnlEditorControl.Morphology(entities, "", "NormalForm", true));
            }
            else if (kind == EntityKind.ROLE || kind == EntityKind.DROLE)
            {
                // A trailing "⁻" marks an inverse role. It is stripped so the morphology sees the
                // plain verb.
                foreach (var ent in entities)
                {
                    var eni = ent;
                    if (eni.EndsWith("⁻")) eni = eni.Substring(0, eni.Length - 1);
                    newTerms.UnionWith(CnlEditorControl.Morphology(new[] { eni }, "", "NormalForm", false));
                    newTerms.UnionWith(CnlEditorControl.Morphology(new[] { eni }, "", "PluralFormVerb", false));
                    newTerms.UnionWith(CnlEditorControl.Morphology(new[] { eni }, "", "SimplePast", false));
                    newTerms.UnionWith(CnlEditorControl.Morphology(new[] { eni }, "", "PastParticiple", false));
                }
            }
            return newTerms;
        }

        private void listView_Selections(object sender, ListViewEventArgs e)
        {
            if (e.selections == null)
            {
                CnlEditorControl.SetMarker(null, null);
                return;
            }

            var newTerms = getWordInflections(e.selections, e.kind);

            CnlEditorControl.SetMarker(e.selections, newTerms);
        }

        private void mainForm_Activated(object sender, EventArgs e)
        {
            printClean();
        }

        internal void Initialize(string selectedLanguage)
        {
            StartWaitBoxDialogThread();
            StartAutocompleteThread(selectedLanguage);
            StartReferenceParserThread();
            StartInvokeQueueThread();
            startTaxonomyThread();
        }

        public bool concurrentActiveTagsReady
        {
            get
            {
                lock (concurrentActiveTagsLock)
                {
                    return _concurrentActiveTagsReady;
                }
            }
            private set
            {
                lock (concurrentActiveTagsLock)
                {
                    _concurrentActiveTagsReady = value;
                }
            }
        }

        /// <summary>
        /// Guesses the kind of word el is from its place in sentence. Returns false when the kind
        /// cannot be found. A CNL keyword also returns false, with wordKindStr set to "CNL
        /// keyword". el must be non-empty when it is not a keyword and the sentence is not blank,
        /// because its first character is read.
        /// </summary>
        public bool findWordKindFromSentence(string sentence, string el, out EntityKind entKind, out WordKind wordKind, out string wordKindStr)
        {
            bool found = false;
            entKind = EntityKind.CONCEPT;
            wordKind = WordKind.INSTANCE;
            wordKindStr = "";
            // if word is a keyword in controlled english, then i do not need to get morphological information of this word, because it is not a class, instance, or property name
            if (!KeyWords.Me.isKeyword(el) && !string.IsNullOrEmpty(sentence) && !string.IsNullOrWhiteSpace(sentence))
            {
                var first = el[0];
                // A word starting with a capital letter is taken to be an instance name.
                if (char.IsUpper(first))
                {
                    found = true;
                    wordKindStr = "Instance";
                    entKind = EntityKind.INSTANCE;
                    wordKind = WordKind.INSTANCE;
                }
                else if (sentence.IndexOf(el) == 0)
                {
                    entKind = EntityKind.CONCEPT;
                    wordKind = WordKind.INSTANCE;
                    found = true;
                }
                else if (sentence.Contains(el))
                {
                    // A leading space is added so the search matches a whole word start and not
                    // the tail of a longer word.
                    if (!sentence.StartsWith(el))
                        el = " " + el;
                    var eli = sentence.IndexOf(el);
                    if (eli == -1) return false;

                    var rest = sentence.Substring(0, eli);
                    string next = "";
                    // Only a following "by" is passed on to the morphology lookup. All other
                    // following text is ignored.
                    if (eli + el.Length < sentence.Length)
                    {
                        var sent = sentence.Substring(eli + el.Length).Trim();
                        if (sent.StartsWith("by"))
                            next = "by";
                    }
                    // The text before the word plus a trailing space is given to the grammar
                    // lookup, which reports what kind of name comes next. The key is the entity
                    // kind and the value is the word kind.
                    var kindStrValues = tools.GetMorphologyAndTypeOfNextName(rest + " ", next);
                    if (kindStrValues.Value != null)
                    {
                        wordKindStr = kindStrValues.Key;
                        wordKindStr = wordKindStr[0].ToString().ToUpper() +
                                      wordKindStr.Substring(1);
                        var foundKind = false;
                        string loKind = null;
                        // The key is capitalised so that it can match an EntityKind member name.
                        // Both foreach loops parse the same string on every pass, so each one has
                        // at most one effective try.
                        if (kindStrValues.Key != null)
                            loKind = kindStrValues.Key.First().ToString().ToUpper() +
                                     kindStrValues.Key.Substring(1);
                        foreach (var item in Enum.GetValues(typeof(EntityKind)))
                        {
                            EntityKind enumLevel;
                            if (Enum.TryParse(loKind, out enumLevel))
                            {
                                entKind = enumLevel;
                                foundKind = true;
                                break;
                            }
                        }

                        foreach (var item in Enum.GetValues(typeof(WordKind)))
                        {
                            WordKind enumLevel;
                            if (Enum.TryParse(kindStrValues.Value, out enumLevel))
                            {
                                wordKind = enumLevel;
                                foundKind = true;
                                break;
                            }
                        }

                        // found is true if either enum parse succeeded, even when the other one
                        // kept its default.
                        if (foundKind)
                            found = true;
                    }
                    else
                    {
                        found = false; // totaly another word
                    }
                }
                else
                {	// totaly another word
                    found = false;
                }
            }
            else
            {
                wordKindStr = "CNL keyword";
            }
            return found;
        }

        /// <summary>
        /// Returns the annotations for a word in a sentence, taken both from the reference manager
        /// and from the local annotation manager. elReformatted gets the word as it was matched in
        /// the sentence, in its normalised form.
        /// </summary>
        public List<W3CAnnotation> getAnnotationProperty(string sentence, string el, out string elKindStr,
                                                          out string elReformatted)
        {
            var nodeProps = new List<W3CAnnotation>();
            elKindStr = "";
            WordKind kind;
            EntityKind entKind;
            if (findWordKindFromSentence(sentence, el, out entKind, out kind, out elKindStr))
            {
                // Picks the first space-separated token that contains el but is not part of a
                // hyphenated compound, and strips a trailing ".\r\n" from it.
                var el_S = sentence.Split(' ');
                foreach (var s in el_S)
                    if (s.Contains(el) && !s.Contains(el + "-") && !s.Contains("-" + el))
                    {
                        el = s.Replace(".\r\n", "");
                        break;
                    }
                // A round trip through the DL name normalises the English form, so that it matches
                // the keys the annotation manager uses.
                var dlEntName = ENNameingConvention.ToDL(new EnName() { id = el }, kind);
                el = ENNameingConvention.FromDL(dlEntName, WordKind.INSTANCE, false).id;
                var propsDL = ReferenceManager.getAnnotationForEntity(dlEntName, entKind, FEpfx2ns);
                nodeProps = propsDL.Select(dlEl => new W3CAnnotation
                    {
                        Language = dlEl.language,
                        Value = dlEl.value,
                        Type = ENNameingConvention.FromDL(new DlName() { id = dlEl.annotName }, WordKind.INSTANCE, false).id,
                        External = true
                    }).ToList();
            }
            else if (KeyWords.Me.isKeyword(el))
            {
                elKindStr = "CNL Keyword";
            }
            // Local annotations are added even when the kind could not be found, so a keyword or
            // unknown word can still carry them.
            if (annotMan.HasAnnotation(el))
            {
                nodeProps.AddRange(annotMan.GetAnnotations(el));
            }
            elReformatted = el;

            return nodeProps;

        }

        /// <summary>
        /// The same lookup for a word whose entity kind is already known. The word is always
        /// converted as an instance word kind.
        /// </summary>
        public List<W3CAnnotation> getAnnotationProperty(string el, EntityKind type)
        {
            var nodeProps = new List<W3CAnnotation>();
            var dlEntName = ENNameingConvention.ToDL(new EnName() { id = el }, WordKind.INSTANCE);
            el = ENNameingConvention.FromDL(dlEntName, WordKind.INSTANCE, false).id;
            var propsDL = ReferenceManager.getAnnotationForEntity(dlEntName, type, FEpfx2ns);
            
            nodeProps = propsDL.Select(dlEl => new W3CAnnotation
            {
                Language = dlEl.language,
                Value = dlEl.value,
                Type = ENNameingConvention.FromDL(new DlName() { id = dlEl.annotName }, WordKind.INSTANCE, false).id,
                External = true
            }).ToList();
          
            if (annotMan.HasAnnotation(el))
            {
                nodeProps.AddRange(annotMan.GetAnnotations(el));
            }
            return nodeProps;
        }

        /// <summary>
        /// Maps a prefix to its namespace. A namespace with no "#" or trailing "/" gets "#"
        /// appended. A null prefix or an unknown prefix maps to a placeholder namespace, so the
        /// result is never null.
        /// </summary>
        private string FEpfx2ns(string pfx)
        {
            if (pfx == null) return "http://default-namespace.example/#";
            var nsMan = getFEpfx2nsManager(false, null, true);
            if (nsMan.ContainsKey(pfx))
            {
                if (!nsMan[pfx].Item1.EndsWith("#") && !nsMan[pfx].Item1.EndsWith("/") && !nsMan[pfx].Item1.Contains("#"))
                {
                    return nsMan[pfx].Item1 + "#";
                }
                else return nsMan[pfx].Item1;
            }
            return "http://unknown-namespace.example/unknown.owl/" + pfx + "#";
        }

        /// <summary>
        /// Inverse lookup. An unknown namespace is returned unchanged, and null gives an empty
        /// string.
        /// </summary>
        private string FEns2pfx(string ns)
        {
            if (ns == null) return "";
            var nsMan = getFEns2pfxManager(false, null, true);
            if (nsMan.ContainsKey(ns))
            {
                return nsMan[ns].Item1;
            }
            return ns;
        }

        /// <summary>
        /// When no known terms exist, a placeholder such as "&lt;noun&gt;" is returned so the
        /// autocompletion list shows what kind of word is expected.
        /// </summary>
        private IEnumerable<string> getConcepts()
        {
            if (concepts.Count == 0) return new[] { "<noun>" };
            return concepts;
        }

        private IEnumerable<string> getAllRoles()
        {
            var res = new HashSet<string>();
            if (objectroles.Count == 0) res.Add("<verb>");
            else res.UnionWith(objectroles);
            if (dataroles.Count == 0) res.Add("<attribute>");
            else res.UnionWith(dataroles);
            return res;
        }

        private IEnumerable<string> getDataRoles()
        {
            if (dataroles.Count == 0) return new[] { "<attribute>" };
            return dataroles;
        }

        private IEnumerable<string> getDatatypes()
        {
            if (datatypes.Count == 0) return new[] { "<datatype>" };
            return datatypes;
        }

        private IEnumerable<string> getInstances()
        {
            if (instances.Count == 0) return new[] { "<Proper-Name>" };
            return instances;
        }

        /// <summary>
        /// Reference term getters merge the sets of every active tag under concurrentActiveTagsLock
        /// and return a copy, so callers never enumerate the shared collections.
        /// </summary>
        private IEnumerable<string> getRefConcepts()
        {
            var res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.concepts);
                }
            }
            return res;
        }

        private IEnumerable<string> getAllRefRoles()
        {
            var res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.roles);
                }
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.dataroles);
                }
            }
            return res;
        }

        private IEnumerable<string> getRefDataRoles()
        {
            var res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.dataroles);
                }
            }
            return res;
        }

        private IEnumerable<string> getRefInstances()
        {
            var res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.instances);
                }
            }
            return res;
        }

        private IEnumerable<string> getRefDatatypes()
        {
            var res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (var rt in concurrentActiveTags)
                {
                    res.UnionWith(rt.Value.datatypes);
                }
            }
            return res;
        }

        /// <summary>
        /// Fills autocompletion data by term category, from either local terms or referenced terms.
        /// Datatypes always come from the local list. An unknown category leaves e.Data untouched.
        /// </summary>
        internal void CnlEdito_LoadAutocompletion(object sender, CnlEditorControl.LoadAutoCompletionEventArgs e)
        {
            if (!e.LoadExternal)
            {
                switch (e.What)
                {
                    case "datarole":
                        e.Data = CnlEditorControl.Morphology(getDataRoles(), e.Start, e.Form, false);
                        break;
                    case "role":
                        e.Data = CnlEditorControl.Morphology(getAllRoles(), e.Start, e.Form, false);
                        break;
                    case "concept":
                        e.Data = CnlEditorControl.Morphology(getConcepts(), e.Start, e.Form, false);
                        break;
                    case "instance":
                        e.Data = CnlEditorControl.Morphology(getInstances(), e.Start, e.Form, true);
                        break;
                    case "datatype":
                        e.Data = CnlEditorControl.Morphology(getDatatypes(), e.Start, e.Form, false);
                        break;
                }
            }            
            else
            {
                switch (e.What)
                {
                    case "datarole":
                        e.Data = CnlEditorControl.Morphology(getRefDataRoles(), e.Start, e.Form, false);
                        break;
                    case "role":
                        e.Data = CnlEditorControl.Morphology(getAllRefRoles(), e.Start, e.Form, false);
                        break;
                    case "concept":
                        e.Data = CnlEditorControl.Morphology(getRefConcepts(), e.Start, e.Form, false);
                        break;
                    case "instance":
                        e.Data = CnlEditorControl.Morphology(getRefInstances(), e.Start, e.Form, true);
                        break;
                    case "datatype":
                        e.Data = CnlEditorControl.Morphology(getDatatypes(), e.Start, e.Form, false);
                        break;
                }
            }
        }

        public void StartWaitBoxDialogThread()
        {
        }

        /// <summary>
        /// Counts nested waits, so only the first Show saves the cursor and only the matching last
        /// Hide restores it. Calls must be paired and made on the UI thread.
        /// </summary>
        public void ShowWaitDialog()
        {
            if (WaitCnt == 0)
            {
                OldCursor = Cursor;
                Cursor = System.Windows.Input.Cursors.Wait;
            }         
            WaitCnt++;
        }

        public void HideWaitDialog()
        {
            WaitCnt--;
            if (WaitCnt == 0)
            {
                Cursor = OldCursor;
            }
            
        }

        /// <summary>
        /// Blocks until CurrentParsedParagraphReady, then runs validate under the lock.
        /// </summary>
        internal bool WaitForCurrentParsedParagraphReady(Func<bool> validate)
        {
            lock (CurrentParsedParagraphMonitor)
            {
                // Off the UI thread a plain monitor wait is used.
                if (Thread.CurrentThread.ManagedThreadId != Dispatcher.Thread.ManagedThreadId)
                {
                    while (!CurrentParsedParagraphReady)
                    {
                        Monitor.Wait(CurrentParsedParagraphMonitor);
                    }
                }
                else
                {
                    // On the UI thread a wait would block the message pump. The loop instead
                    // releases the lock and pumps messages until the flag is set, busy-polling as
                    // it goes.
                    while (!CurrentParsedParagraphReady)
                    {
                        Monitor.Exit(CurrentParsedParagraphMonitor);
                        try
                        {
                            System.Windows.Forms.Application.DoEvents();
                        }
                        finally
                        {
                            Monitor.Enter(CurrentParsedParagraphMonitor);
                        }
                    }
                }
                return validate();
            }
        }
    }
}
