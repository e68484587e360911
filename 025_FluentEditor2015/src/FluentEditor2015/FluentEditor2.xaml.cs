/*
 * Coordinates the editor window's background worker threads with the UI dispatcher: a batching
 * action queue, an autocomplete vocabulary builder and a taxonomy builder. Each worker sleeps on
 * its own monitor until a flag changes, and each is stopped by setting an exit flag and pulsing.
 * The same code answers the editor control's autocompletion and word-marker requests, taking words
 * from the local vocabulary sets or the active reference tags and inflecting them through
 * CnlEditorControl.Morphology. Annotation lookups classify a word within its sentence, convert it
 * to a DL name and gather reference annotations (External = true) together with locally stored
 * ones (External = false). Workers hand UI work back through Dispatcher.BeginInvoke, and the wait
 * cursor is reference counted so nested busy sections restore it only once.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Fluent;
using System.Media;
using Lordario.ARS;
namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for FluentEditor2Window.xaml
    /// </summary>
    public partial class FluentEditor2Window : RibbonWindow, Lordario.Collections.IInvokable
    {

        #region Invokable
        /// <summary>
        /// Starts the worker that drains InvokeQueue in batches and runs each batch on the
        /// dispatcher thread; producers are expected to enqueue under the InvokeQueue lock and
        /// pulse it.
        /// </summary>
        private void StartInvokeQueueThread()
        {
            // The exit flag also means "not running", so a second call while the worker is alive
            // does nothing.
            if (!InvokeQueueThreadExit)
                return;
            InvokeQueueThreadExit = false;
            InvokeQueueThread = new Thread(new ThreadStart(delegate()
            {
                // The worker holds the InvokeQueue lock for its whole life, except inside
                // Monitor.Wait and around the dispatch of each batch.
                lock (InvokeQueue)
                {
                    // This sets the culture for the worker thread only; the queued actions run on
                    // the dispatcher thread, not here.
                    Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                    while (true)
                    {
                        // The worker sleeps until a producer pulses the queue, then checks the
                        // exit flag after every wake-up so StopInvokeQueueThread can end an idle
                        // worker.
                        while (InvokeQueue.Count == 0)
                        {
                            System.Threading.Monitor.Wait(InvokeQueue);
                            if (InvokeQueueThreadExit)
                                return;
                        }
                        while (InvokeQueue.Count > 0)
                        {
                            // Snapshots the pending actions and empties the shared queue, so this
                            // batch belongs to the closure below and later enqueues start a fresh
                            // batch.
                            Queue<Action> executedQueue = new Queue<Action>(InvokeQueue);
                            InvokeQueue.Clear();
                            // Releases the lock while the batch is handed to the dispatcher, so
                            // producers are not blocked; the finally block takes it back before
                            // InvokeQueue is read again.
                            System.Threading.Monitor.Exit(InvokeQueue);
                            try
                            {
                                // Declared as null first so that the lambda can refer to itself
                                // and reschedule the rest of the batch.
                                Action doQueue = null;
                                doQueue = () =>
                                {
                                    // The wait cursor stays on while a chunk runs; the counter in
                                    // ShowWaitDialog keeps nested calls balanced.
                                    ShowWaitDialog();
                                    try
                                    {
                                        // Runs at most 100 actions per dispatcher turn. Example: a
                                        // batch of 250 actions runs as 100, then 100, then 50
                                        // across three separate dispatcher invocations.
                                        int n = 0;
                                        while (n < 100)
                                        {
                                            n++;
                                            if (executedQueue.Count == 0)
                                                break;
                                            executedQueue.Dequeue()();
                                        }
                                        // When actions remain, pending window messages are pumped
                                        // three times and the remainder is re-posted, so the UI
                                        // can repaint between chunks.
                                        if (executedQueue.Count > 0)
                                        {
                                            for (int j = 0; j < 3; j++)
                                                System.Windows.Forms.Application.DoEvents();
                                            Dispatcher.BeginInvoke(doQueue, new object[0]);
                                        }
                                    }
                                    finally
                                    {
                                        HideWaitDialog();
                                    }
                                };
                                // The first chunk is posted asynchronously; the worker does not
                                // wait for it to finish.
                                Dispatcher.BeginInvoke(doQueue);
                                // Paces batches to at most one every half second; actions enqueued
                                // during the pause are gathered into the next batch.
                                Thread.Sleep(500);
                            }
                            finally
                            {
                                System.Threading.Monitor.Enter(InvokeQueue);
                            }
                            // Checked after the lock is reacquired so a stop request made while a
                            // batch was being dispatched ends the worker.
                            if (InvokeQueueThreadExit)
                                return;
                        }
                    }
                }
            }));
            InvokeQueueThread.Start();
        }
        /// <summary>
        /// Sets the exit flag under the queue lock and wakes every waiter, then blocks until the
        /// worker returns.
        /// </summary>
        private void StopInvokeQueueThread()
        {
            lock (InvokeQueue)
            {
                InvokeQueueThreadExit = true;
                System.Threading.Monitor.PulseAll(InvokeQueue);
            }
            // Join waits for the current batch loop to notice the flag; actions already posted to
            // the dispatcher still run.
            if (InvokeQueueThread != null)
                InvokeQueueThread.Join();
        }
        private void CnlEdito_Disposed(object sender, EventArgs e)
        {
            // Disposing the editor control stops the background work through StopAll.
            StopAll();
        }

        /// <summary>
        /// Clears the editor markers of the given selections; a null selection leaves the markers
        /// unchanged.
        /// </summary>
        private void listView_UnSelections(object sender, ListViewEventArgs e)
        {
            if (e.selections != null)
            {
                CnlEditorControl.ClearMarker(e.selections);
            }
        }

        /// <summary>
        /// Returns every inflected surface form of the given entity names so that all spellings of
        /// a selected entity can be marked. Kinds other than Concept, NamedIndividual, Role and
        /// DataRole yield an empty set.
        /// </summary>
        public HashSet<string> getWordInflections(HashSet<string> entities, EntityKind kind)
        {
            HashSet<string> res = new HashSet<string>();
            if (kind == EntityKind.Concept)
            {

                // Concepts are nouns, so both the normal and the plural noun forms are collected.
                res.UnionWith(CnlEditorControl.Morphology(entities, "", (string)"NormalForm", false));
                res.UnionWith(CnlEditorControl.Morphology(entities, "", (string)"PluralFormNoun", false));
            }
            else if (kind == EntityKind.NamedIndividual)
            {
                // Individuals take only the normal form, with the flag set to true, as in the
                // "instance" autocompletion request below.
                res.UnionWith(CnlEditorControl.Morphology(entities, "", (string)"NormalForm", true));
            }
            else if (kind == EntityKind.Role || kind == EntityKind.DataRole)
            {
                // Each role is inflected separately because a trailing "⁻" mark has to be stripped
                // from each name before inflection.
                foreach (string r in entities)
                {
                    string entityNormalForm = r;

                    //check end with ⁻
                    if (entityNormalForm.EndsWith("⁻"))
                    {
                        // remove last char
                        entityNormalForm = entityNormalForm.Substring(0, entityNormalForm.Length - 1);
                    }

                    // Roles and data roles are treated as verbs: normal form, plural verb form,
                    // simple past and past participle.
                    res.UnionWith(CnlEditorControl.Morphology(new string[] { entityNormalForm }, "", (string)"NormalForm", false));
                    res.UnionWith(CnlEditorControl.Morphology(new string[] { entityNormalForm }, "", (string)"PluralFormVerb", false));
                    res.UnionWith(CnlEditorControl.Morphology(new string[] { entityNormalForm }, "", (string)"SimplePast", false));
                    res.UnionWith(CnlEditorControl.Morphology(new string[] { entityNormalForm }, "", (string)"PastParticiple", false));
                }
            }
            return res;
        }

        /// <summary>
        /// A null selection clears all markers; otherwise the selected names are marked together
        /// with all of their inflected forms.
        /// </summary>
        private void listView_Selections(object sender, ListViewEventArgs e)
        {
            if (e.selections == null)
            {
                CnlEditorControl.SetMarker(null, null);
                return;
            }

            HashSet<string> ret = getWordInflections(e.selections, e.kind);
            CnlEditorControl.SetMarker(e.selections, ret);
        }

        private void mainForm_Activated(object sender, EventArgs e)
        {
            printClean();
        }

        #endregion

        /// <summary>
        /// Starts the background workers; each start method returns early when its worker is
        /// already running, so repeated calls do not spawn duplicates.
        /// </summary>
        internal void Initialize(string selectedLanguage)
        {
            
            // Its body is empty; the wait state is only the cursor counter in ShowWaitDialog and
            // HideWaitDialog.
            StartWaitBoxDialogThread();
            StartAutocompleteThread(selectedLanguage);
            StartReferenceParserThread();
            StartInvokeQueueThread();
            startTaxonomyThread();
        }

        #region concurrentActiveTagsReady
        /// <summary>
        /// Guarded by concurrentActiveTagsLock, the same lock the reference-tag readers below take,
        /// so the flag and the tag collection are read consistently.
        /// </summary>
        public bool concurrentActiveTagsReady
        {
            get { lock (concurrentActiveTagsLock) { return _concurrentActiveTagsReady; } }
            private set { lock (concurrentActiveTagsLock) { _concurrentActiveTagsReady = value; } }
        }
        #endregion

        #region Annotation

        /// <summary>
        /// Decides what kind of entity the word el is within sentence. It returns true with
        /// entKind, wordKind and a display string when classified; otherwise it returns false and
        /// the outputs keep their defaults (Concept, Unknown, empty string).
        /// </summary>
        public bool findWordKindFromSentence(string sentence, string el, out EntityKind entKind, out Lordario.CNL.EN.endict.WordKind wordKind, out string wordKindStr)
        {
            bool foundEntity = false;
            entKind = EntityKind.Concept;
            wordKind = Lordario.CNL.EN.endict.WordKind.Unknown;
            wordKindStr = "";

            // The else branch covers both keyword elements and empty or whitespace sentences; both
            // produce the "CNL keyword" label and a false result.
            if (!Lordario.CNL.EN.KeyWords.Me.isKeyword(el) && !string.IsNullOrEmpty(sentence) && !string.IsNullOrWhiteSpace(sentence))
            {
                // An initial capital letter alone marks the word as a named individual, labelled
                // "Instance".
                if (Char.IsUpper(el[0]))
                {
                    foundEntity = true;
                    wordKindStr = "Instance";
                    entKind = EntityKind.NamedIndividual;
                    wordKind = Lordario.CNL.EN.endict.WordKind.Unknown;
                }
                else if (sentence.IndexOf(el) == 0)
                {
                    // A word at the very start of the sentence is taken as a concept.
                    entKind = EntityKind.Concept;
                    wordKind = Lordario.CNL.EN.endict.WordKind.Unknown;
                    foundEntity = true;
                }
                else if (sentence.Contains(el))
                {

                    // The leading space makes the search find the word at a word boundary.
                    // Example: el "owns" in "Every man owns a car" becomes " owns" and is found at
                    // index 9.
                    if (!sentence.StartsWith(el))
                    {
                        el = " " + el;
                    }
                    int indexOfSubString = sentence.IndexOf(el);
                    if (indexOfSubString == -1)
                    {
                        return false;
                    }

                    // The text before the word drives the grammar prediction. In the example,
                    // morphologyStr is "Every man", which is passed as "Every man " with a
                    // trailing space.
                    string morphologyStr = sentence.Substring(0, indexOfSubString);
                    string suffix = "";
                    // A following "by" is passed as a suffix. Example: "eaten" in "Every cat is
                    // eaten by a dog" gives postfix "by a dog" and suffix "by".
                    if(indexOfSubString + el.Length < sentence.Length)
                    {
                        string postfix = sentence.Substring(indexOfSubString + el.Length).Trim();
                        if (postfix.StartsWith("by"))
                        {
                            suffix = "by";
                        }
                    }

                    // The returned pair carries a kind name in Key and a word-kind name in Value;
                    // a null Value leaves the word unclassified and the result false.
                    KeyValuePair<string, string> morphologyItem = tools.GetMorphologyAndTypeOfNextName(morphologyStr + " ", suffix);

                    if (morphologyItem.Value != null)
                    {
                        wordKindStr = morphologyItem.Key;
                        // The display label has its first letter upper-cased, for example
                        // "concept" becomes "Concept".
                        wordKindStr = Char.ToUpper(wordKindStr[0]) + wordKindStr.Substring(1);

                        bool found = false;
                        string tempType = null;
                        // The same capitalised name is then parsed into EntityKind; a name that
                        // does not parse leaves entKind unchanged.
                        if(morphologyItem.Key != null)
                        {
                            char ch = morphologyItem.Key.First();
                            tempType = ch.ToString().ToUpper() + morphologyItem.Key.Substring(1);
                        }
                        foreach (var type in Enum.GetValues(typeof(EntityKind)))
                        {
                            EntityKind type2;
                            if (Enum.TryParse(tempType, out type2))
                            {
                                entKind = type2;
                                found = true;
                                break;
                                
                            }
                        }

                        // Value is parsed into the dictionary WordKind. Either successful parse
                        // sets found, and found makes the method return true.
                        foreach (var type in Enum.GetValues(typeof(Lordario.CNL.EN.endict.WordKind)))
                        {
                            Lordario.CNL.EN.endict.WordKind type2;
                            if (Enum.TryParse(morphologyItem.Value, out type2))
                            {
                                wordKind = type2;
                                found = true;
                                break;
                                
                            }
                        }
                        if (found)
                        {
                            foundEntity = true;
                        }
                    }
                }
                else
                {
                    foundEntity = false;
                }
            }
            else
            {
                wordKindStr = "CNL keyword";
            }
            return foundEntity;
        }



        /// <summary>
        /// Returns the annotations of a word in its sentence, plus its kind label and a normalised
        /// spelling through elReformatted. Reference annotations come first, marked External; local
        /// annotations from annotMan follow, marked not External.
        /// </summary>
        public List<Lordario.CNL.W3CAnnotation> getAnnotationProperty(string sentence, string el, out string elKindStr, out string elReformatted)
        {
            List<Lordario.CNL.W3CAnnotation> annotations = new List<Lordario.CNL.W3CAnnotation>();
            elKindStr = "";

            Lordario.CNL.EN.endict.WordKind wordKind;
            EntityKind entityKind;
            // This conversion of the raw word is kept as the lookup key for local annotations when
            // the word cannot be classified.
            Lordario.CNL.DL.DlName dlName = Lordario.CNL.EN.ENNameingConvention.ToDL(new Lordario.CNL.EN.EnName { id = el }, Lordario.CNL.EN.endict.WordKind.Unknown);

            // A successful classification supplies the word kind that the DL conversion needs.
            if (findWordKindFromSentence(sentence, el, out entityKind, out wordKind, out elKindStr))
            {
                foreach (string r in sentence.Split(new char[] { ' ' }))
                {
                    // This picks the first sentence token that is el, followed by no further letter
                    // or digit, without being part of a hyphenated compound, so the token's own form
                    // is used for the name conversion. Only the ".\r\n" ending is stripped from the token.
                    if (r.StartsWith(el) && (r.Length == el.Length || !Char.IsLetterOrDigit(r[el.Length])) && (!(r.Contains(el + "-")) && !(r.Contains("-" + el))))
                    {
                        el = r.Replace(".\r\n", "");
                        break;
                    }
                }
                // Recomputed from the word's actual token and its detected word kind, so inflected
                // forms map to the same DL name.
                dlName = Lordario.CNL.EN.ENNameingConvention.ToDL(new Lordario.CNL.EN.EnName { id = el }, wordKind);

                // Converts back to English in neutral form. The instance flag is set only when the
                // word was labelled "Instance", which gives the spelling returned through
                // elReformatted.
                el = Lordario.CNL.EN.ENNameingConvention.FromDL(dlName, Lordario.CNL.EN.endict.WordKind.Unknown, elKindStr == "Instance" ? true : false).id;              
                // Reference annotations are looked up with the detected entity kind, and each
                // annotation type name is converted from DL to English.
                annotations = ReferenceManager.getAnnotationForEntity(dlName, entityKind, FEpfx2ns).Select(dlEl => new Lordario.CNL.W3CAnnotation(false) { Language = dlEl.Language, Value = dlEl.Value, Type = Lordario.CNL.EN.ENNameingConvention.FromDL(new Lordario.CNL.DL.DlName { id = dlEl.Type }, Lordario.CNL.EN.endict.WordKind.Unknown, false).id, External = true }).ToList();
            }
            else if (Lordario.CNL.EN.KeyWords.Me.isKeyword(el))
            {
                // Keyword elements that could not be classified get their label here and no
                // annotations.
                elKindStr = "CNL Keyword";
            }
            // Local annotations are keyed by DL name id, so they are found whether or not
            // classification succeeded.
            if (annotMan.ContainsAnnotationSubject(dlName.id))
            {
                List<Lordario.CNL.W3CAnnotation> annots = annotMan.GetAnnotations(dlName.id);

                annotations.AddRange((from annot in annots
                                      select new Lordario.CNL.W3CAnnotation(false) { Language = annot.Language, Value = annot.Value, Type = Lordario.CNL.EN.ENNameingConvention.FromDL(new Lordario.CNL.DL.DlName { id = annot.Type }, Lordario.CNL.EN.endict.WordKind.Unknown, false).id, External = false }).ToList());
            }
            // When classification fails, el comes back unchanged.
            elReformatted = el;
            return annotations;
        }

        /// <summary>
        /// Variant used when the entity kind is already known, as for taxonomy nodes. It skips the
        /// sentence analysis and converts the name with an unknown word kind.
        /// </summary>
        public List<Lordario.CNL.W3CAnnotation> getAnnotationProperty(string el, EntityKind type)
        {
            List<Lordario.CNL.W3CAnnotation> result = new List<Lordario.CNL.W3CAnnotation>();
            Lordario.CNL.DL.DlName dlName = Lordario.CNL.EN.ENNameingConvention.ToDL(new Lordario.CNL.EN.EnName { id = el }, Lordario.CNL.EN.endict.WordKind.Unknown);
            // Reference annotations are marked External; local annotations from annotMan are
            // appended after them, marked not External.
            List<Lordario.CNL.W3CAnnotation> referenceAnnotations = ReferenceManager.getAnnotationForEntity(dlName, type, FEpfx2ns);
            result = referenceAnnotations.Select(dlEl => new Lordario.CNL.W3CAnnotation(false) { Language = dlEl.Language, Value = dlEl.Value, Type = Lordario.CNL.EN.ENNameingConvention.FromDL(new Lordario.CNL.DL.DlName { id = dlEl.Type }, Lordario.CNL.EN.endict.WordKind.Unknown, false).id, External = true }).ToList();

            if (annotMan.ContainsAnnotationSubject(dlName.id))
            {
                referenceAnnotations = annotMan.GetAnnotations(dlName.id);
                result.AddRange(referenceAnnotations.Select(dlEl => new Lordario.CNL.W3CAnnotation(false) { Language = dlEl.Language, Value = dlEl.Value, Type = Lordario.CNL.EN.ENNameingConvention.FromDL(new Lordario.CNL.DL.DlName { id = dlEl.Type }, Lordario.CNL.EN.endict.WordKind.Unknown, false).id, External = false }).ToList());
            }
            return result;
        }

        /// <summary>
        /// Statement annotations are keyed by the DL statement text itself and come only from the
        /// local annotation store, so an unknown statement yields an empty list.
        /// </summary>
        public List<Lordario.CNL.W3CAnnotation> getAnnotationPropertyForStatements(string DLStmt)
        {
            List<Lordario.CNL.W3CAnnotation> result = new List<Lordario.CNL.W3CAnnotation>();            
            if (annotMan.ContainsAnnotationSubject(DLStmt))
            {
                List<Lordario.CNL.W3CAnnotation> referenceAnnotations = annotMan.GetAnnotations(DLStmt);
                result.AddRange(referenceAnnotations.Select(dlEl => new Lordario.CNL.W3CAnnotation(false) { Language = dlEl.Language, Value = dlEl.Value, Type = Lordario.CNL.EN.ENNameingConvention.FromDL(new Lordario.CNL.DL.DlName { id = dlEl.Type }, Lordario.CNL.EN.endict.WordKind.Unknown, false).id, External = false }).ToList());
            }
            return result;
        }

        #endregion
        #region FE NS/PFX -> NS/PFX

        /// <summary>
        /// Resolves a prefix to its namespace through the prefix manager. A null prefix gets a
        /// fixed default namespace, and an unknown prefix gets a placeholder namespace built from
        /// the prefix and ending in "#".
        /// </summary>
        private string FEpfx2ns(string pfx)
        {
            if (pfx == null)
            {
                return "http://fenamespace.example/#";
            }
            var prefixS = getFEpfx2nsManager(false, null, true);
            if (prefixS.ContainsKey(pfx))
            {
                // A known namespace gets "#" appended only when it neither ends in "/" nor
                // contains "#" anywhere, so namespaces ending in "#" or "/" are returned
                // unchanged.
                if (!(prefixS[pfx].Item1.EndsWith("#") || prefixS[pfx].Item1.EndsWith("/") || prefixS[pfx].Item1.Contains("#")))
                {
                    return prefixS[pfx].Item1 + "#";
                }
                return prefixS[pfx].Item1;
            }
            else
            {
                return "http://unknown.example/unknown.owl/" + pfx + "#";
            }
        }

        /// <summary>
        /// Reverse lookup from a namespace to its prefix. Null gives an empty string, and an
        /// unregistered namespace is returned unchanged rather than as a prefix.
        /// </summary>
        private string FEns2pfx(string ns)
        {
            if (ns == null)
            {
                return "";
            }
            var namespaceS = getFEns2pfxManager(false, null, true);
            if (namespaceS.ContainsKey(ns))
            {
                return namespaceS[ns].Item1;
            }
            else
            {
                return ns;
            }
        }
        #endregion

        /// <summary>
        /// Returns the local concepts, or a single placeholder token when there are none, so
        /// autocompletion always has a candidate.
        /// </summary>
        private IEnumerable<string> getConcepts()
        {
            if (concepts.Count == 0)
                return new string[] { "<noun>" };
            return concepts;
        }

        /// <summary>
        /// Merges object roles and data roles. Each group falls back to its own placeholder, so
        /// having no object roles but two data roles gives "&lt;verb&gt;" plus those two.
        /// </summary>
        private IEnumerable<string> getAllRoles()
        {
            HashSet<string> res = new HashSet<string>();
            if (objectroles.Count == 0)
                res.Add("<verb>");
            else
                res.UnionWith(objectroles);
            if (dataroles.Count == 0)
                res.Add("<attribute>");
            else
                res.UnionWith(dataroles);
            return res;
        }

        private IEnumerable<string> getDataRoles()
        {
            if (dataroles.Count == 0)
                return new string[] { "<attribute>" };
            return dataroles;
        }

        private IEnumerable<string> getDatatypes()
        {
            if (datatypes.Count == 0)
                return new string[] { "<datatype>" };
            return datatypes;
        }

        private IEnumerable<string> getInstances()
        {
            if (instances.Count == 0)
                return new string[] { "<Proper-Name>" };
            return instances;
        } 

        /// <summary>
        /// The reference readers merge the tags of every active reference under
        /// concurrentActiveTagsLock and return an empty set when nothing is active; unlike the
        /// local getters they add no placeholders.
        /// </summary>
        private IEnumerable<string> getRefConcepts()
        {
            HashSet<string> res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.concepts);
                }               
            }
            return res;
        }

        /// <summary>
        /// Object roles and data roles of all active references are combined into one set, so names
        /// shared between references appear once.
        /// </summary>
        private IEnumerable<string> getAllRefRoles()
        {
            HashSet<string> res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.roles);
                }
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.dataroles);
                }               
            }
            return res;
        }

        private IEnumerable<string> getRefDataRoles()
        {
            HashSet<string> res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.dataroles);
                }               
            }
            return res;
        }

        private IEnumerable<string> getRefInstances()
        {
            HashSet<string> res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.instances);
                }               
            }
            return res;
        }
        private IEnumerable<string> getRefDatatypes()
        {
            HashSet<string> res = new HashSet<string>();
            lock (concurrentActiveTagsLock)
            {
                foreach (KeyValuePair<string, Lordario.ReferenceManager.ReferenceTags> reference in concurrentActiveTags)
                {
                    res.UnionWith(reference.Value.datatypes);
                }                
            }
            return res;
        }

        /// <summary>
        /// Fills e.Data with inflected candidates for the requested category. LoadExternal chooses
        /// between the reference tags and the local vocabulary; an unknown e.What leaves e.Data
        /// untouched.
        /// </summary>
        internal void CnlEdito_LoadAutocompletion(object sender, Drasatro.CnlEditorControl.LoadAutoCompletionEventArgs e)
        {
                if (e.LoadExternal == false)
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
                            // Instances are inflected with the flag set to true, matching the
                            // NamedIndividual case in getWordInflections.
                            e.Data = CnlEditorControl.Morphology(getInstances(), e.Start, e.Form, true);
                            break;
                        case "datatype":
                            e.Data = CnlEditorControl.Morphology(getDatatypes(), e.Start, e.Form, false);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Reference branch: the same categories, drawn from the active reference tags
                    // instead of the local sets.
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
                            // Datatypes come from the local set in both branches, placeholder
                            // included.
                            e.Data = CnlEditorControl.Morphology(getDatatypes(), e.Start, e.Form, false);
                            break;
                        default:
                            break;
                    }
                }
        }

        #region Wait Dialog

        /// <summary>
        /// Its body is empty; calling it has no effect.
        /// </summary>
        public void StartWaitBoxDialogThread()
        {
        }

        /// <summary>
        /// Nestable busy indicator: only the first call saves the current cursor and shows the wait
        /// cursor, and later calls only increment the counter. Each call must be paired with
        /// HideWaitDialog.
        /// </summary>
        public void ShowWaitDialog()
        {
            if (WaitCnt == 0)
            {
                OldCursor = this.Cursor;
                this.Cursor = System.Windows.Input.Cursors.Wait;
            }
            WaitCnt++;            
        }

        /// <summary>
        /// The saved cursor is restored only when the counter returns to zero, so inner busy
        /// sections do not end the outer one.
        /// </summary>
        public void HideWaitDialog()
        {
            WaitCnt--;
            if (WaitCnt == 0)
            {
                this.Cursor = OldCursor;
            }
        }


        #endregion
        /// <summary>
        /// Blocks until CurrentParsedParagraphReady is set, then evaluates validate while still
        /// holding the monitor, so the check sees a paragraph that cannot change until the method
        /// returns.
        /// </summary>
        internal bool WaitForCurrentParsedParagraphReady(Func<bool> validate)
        {
            lock (CurrentParsedParagraphMonitor)
            {
                // On the dispatcher thread a blocking wait would stop message processing, so the
                // lock is released and pending messages are pumped until the flag is set.
                if (Thread.CurrentThread.ManagedThreadId == base.Dispatcher.Thread.ManagedThreadId)
                {
                    while (!CurrentParsedParagraphReady)
                    {
                        System.Threading.Monitor.Exit(CurrentParsedParagraphMonitor);
                        try { System.Windows.Forms.Application.DoEvents(); }
                        finally { System.Threading.Monitor.Enter(CurrentParsedParagraphMonitor); }
                    }
                }
                else
                {
                    // Other threads sleep on the monitor and depend on whoever sets the ready flag
                    // to pulse it.
                    while (!CurrentParsedParagraphReady)
                        System.Threading.Monitor.Wait(CurrentParsedParagraphMonitor);
                }
                return validate();
            }
        }

        #region AutocompleteThread
        /// <summary>
        /// Starts the worker that rebuilds the shared autocompletion dictionary from the current
        /// vocabulary of the chosen language whenever it is signalled.
        /// </summary>
        private void StartAutocompleteThread(string language)
        {
            if (!AutoCompleteParserMonitorExit)
                return;
            AutoCompleteParserMonitorExit = false;
              AutoCompleteParserThread = new Thread(new ThreadStart(() =>
             {
                // A single name provider is created per worker and reused for every rebuild.
                var np = new CNL.NET.Optimizations.NameProvider();

                 while (true)
                 {
                     
                     lock (AutoCompleteParserMonitor)
                     {
                         // Either exit flag ends the worker; they are checked again after every
                         // wait.
                         if(CurrentParsedParagraphMonitorExit || AutoCompleteParserMonitorExit)
                             return;
                         if (!AutoCompleteParserMonitorChange && !CurrentParsedParagraphCobraRePaint)
                         {
                             // Sleeps until a change, a repaint request, a timeout error on
                             // cnlASeson, or exit.
                             while (!AutoCompleteParserMonitorChange && !AutoCompleteParserMonitorExit && !CurrentParsedParagraphCobraRePaint && !cnlASeson.timeout_Error)
                             {
                                 Monitor.Wait(AutoCompleteParserMonitor);
                                 if (CurrentParsedParagraphMonitorExit || AutoCompleteParserMonitorExit)
                                     return;
                             }
                         }
                         // The change flag is cleared before the rebuild, so a change signalled
                         // during the rebuild triggers one more round.
                         AutoCompleteParserMonitorChange = false;
                     }
                     lock (CurrentParsedParagraphMonitor)
                     {
                         if (CurrentParsedParagraphMonitorExit || AutoCompleteParserMonitorExit)
                             return;
                         // With no parsed paragraph yet, the worker signals the parser monitor and
                         // waits once for the paragraph monitor before continuing.
                         if (CurrentParsedParagraph == null)
                         {
                             Monitor.Pulse(CurrentParsedParagraphMonitor_AcParser);
                             Monitor.Wait(CurrentParsedParagraphMonitor);
                             if (CurrentParsedParagraphMonitorExit || AutoCompleteParserMonitorExit)
                                 return;
                         }
                     }
                     if (CurrentParsedParagraphMonitorExit || AutoCompleteParserMonitorExit)
                         return;
                     IEnumerable<Lordario.CNL.DL.DlName> nodes = null;
                     // Only these four language names select a vocabulary; any other name leaves
                     // nodes null, so the shared results are cleared and stay empty.
                     if(language == @"English")
                          nodes = tools.currentVoc_EN;
                     else if(language == @"Deutsch")
                         nodes = tools.currentVoc_DE;
                     else if (language == @"Italiano")
                         nodes = tools.currentVoc_IT;
                     else if (language == @"Português")
                         nodes = tools.currentVoc_PT;

                     var processedElements = new Dictionary<string, AutoCompletionItem>();
                     // The shared dictionary is emptied before the slow rebuild, so readers never
                     // see entries from the previous vocabulary.
                     lock (SharedAutoCompleteResults_AcParser)
                     {
                         if (SharedAutoCompleteResults == null)
                             SharedAutoCompleteResults = new Dictionary<string, AutoCompletionItem>();
                         else
                             SharedAutoCompleteResults.Clear();
                     }
                     if (nodes != null)
                     {
                         foreach (var node in nodes)
                         {
                             // Each call extends the accumulated dictionary and returns it, so
                             // results build up across all vocabulary names.
                             processedElements = np.reformatAllUpTo(node.id, Lordario.CNL.EN.endict.WordKind.Unknown, processedElements);
                         }
                         // The finished results are copied in under the lock, so readers see
                         // either an empty dictionary or the complete new set.
                         lock (SharedAutoCompleteResults_AcParser)
                         {
                             if (SharedAutoCompleteResults == null)
                                 SharedAutoCompleteResults = new Dictionary<string, AutoCompletionItem>();
                             else
                                 SharedAutoCompleteResults.Clear();
                             foreach (var kv in processedElements)
                                 SharedAutoCompleteResults.Add(kv.Key, kv.Value);
                         }
                     }
                 }
             }
             ));

             AutoCompleteParserThread.Start();
        }
        #endregion

        #region TaxonomyThread
        /// <summary>
        /// Starts the worker that rebuilds the taxonomy from the current parsed paragraph whenever
        /// TaxonomyMonitorChange is set and pulsed, then merges the result into the shown tree on
        /// the dispatcher thread.
        /// </summary>
        private void startTaxonomyThread()
        {
            if (!TaxonomyMonitorExit)
                return;
            TaxonomyMonitorExit = false;
            TaxonomyThread = new Thread(new ThreadStart(delegate()
            {
                while (true)
                {
                    lock (TaxonomyMonitor)
                    {
                        // Exit is checked before and after each wait, so a stop request is noticed
                        // whether or not the worker was asleep.
                        while (!TaxonomyMonitorChange)
                        {
                            if (TaxonomyMonitorExit)
                                return;
                            Monitor.Wait(TaxonomyMonitor);
                            if (TaxonomyMonitorExit)
                                return;
                        }
                        // Cleared inside the lock, so a change signalled during the rebuild starts
                        // another round.
                        TaxonomyMonitorChange = false;
                    }
                    // A fresh taxonomy is built on the worker thread from the current reasoner,
                    // naming convention, mappings and prefix manager; only the merge runs on the
                    // UI thread.
                    var tax = new Lordario.OWL.StructuralTaxonomy(
                        CurrentReasoner,
                        _currentFluentEditor2Window.GetOwlNameingConvention(),
                        "",
                        _currentFluentEditor2Window.GetOwlMapping(),
                        _currentFluentEditor2Window.GetInvOwlMapping(),
                        _currentFluentEditor2Window.getFEpfx2nsManager(false, null, true)
                        );
                    // Waits until the paragraph is ready; if it is then null, this round does
                    // nothing.
                    if (WaitForCurrentParsedParagraphReady(
                        ()=> CurrentParsedParagraph != null))
                    {                       
                        tax.Add(CurrentParsedParagraph);
                        if (TaxonomyEnabled)
                        {
                            try
                            {
                                // On a reasoner failure the message is shown on the UI thread and
                                // the taxonomy is attached again in structural mode.
                                tax.Attach(IsStructural);
                            }
                            catch (Exception ex)
                            {
                                this.Dispatcher.BeginInvoke(new Action(
                                    delegate()
                                    {
                                        System.Windows.Forms.MessageBox.Show(ex.Message, "Reasoner Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                                    }));
                                IsStructural = true;
                                tax.Attach(IsStructural);
                            }
                            bool merged = false;
                            // The merge into curTaxonomy touches bound UI lists, so it runs on the
                            // dispatcher; the worker waits below until it finishes.
                            this.Dispatcher.BeginInvoke(new Action(
                                delegate()
                                {
                                    // The first round creates the displayed taxonomy, binds the
                                    // list view to its children and then merges, all under the
                                    // wait cursor.
                                    if (curTaxonomy == null)
                                    {
                                        curTaxonomy = new Lordario.OWL.StructuralTaxonomy(
                                            CurrentReasoner,
                                            _currentFluentEditor2Window.GetOwlNameingConvention(),
                                            "",
                                            _currentFluentEditor2Window.GetOwlMapping(),
                                            _currentFluentEditor2Window.GetInvOwlMapping(),
                                            _currentFluentEditor2Window.getFEpfx2nsManager(false, null, true)
                                            );
                                        // The displayed taxonomy gets this window as its invoker.
                                        curTaxonomy.SetInvokable(this);
                                        curTaxonomy.Attach(IsStructural);
                                        ShowWaitDialog();
                                        try
                                        {
                                            listView.SetItemSource(curTaxonomy.Children);
                                            curTaxonomy.Merge(tax);
                                        }
                                        finally
                                        {
                                            HideWaitDialog();
                                        }
                                    }
                                    else
                                    {
                                        // Later rounds merge into the existing tree, refresh the
                                        // diagram and rebind the list view.
                                        curTaxonomy.Merge(tax);
                                        UpdateDiagramWindowGraph();
                                        listView.SetItemSource(curTaxonomy.Children);
                                    }
                                    // Highlighting is turned on only when this round was attached
                                    // in non-structural mode.
                                    taxonomyTree.Highlighted = !IsStructural;
                                    // Sets merged under TaxonomyMonitor2 and pulses, so the worker
                                    // waiting below resumes.
                                    lock (TaxonomyMonitor2)
                                    {
                                        merged = true;
                                        Monitor.Pulse(TaxonomyMonitor2);
                                    }
                                    // Each round defaults back to structural mode once it has
                                    // merged.
                                    IsStructural = true;
                                }));
                            // Because merged is read under the same lock the UI callback sets it
                            // under, a pulse sent before the worker reaches Wait is not lost. An
                            // exit request breaks out of the outer loop and ends the thread.
                            lock (TaxonomyMonitor2)
                            {
                                if (TaxonomyMonitorExit)
                                    break;
                                if (!merged)
                                    Monitor.Wait(TaxonomyMonitor2);
                                if (TaxonomyMonitorExit)
                                    break;
                            }
                        }
                        else
                        {
                            #region Remote taxonomy
                            if (IsLordarioMode)
                            {
                                // In the remote branch the browser is created and bound to the
                                // remote tree only once; its node annotations are refreshed every
                                // round.
                                if (curTaxonomyBrowser == null)
                                {
                                    curTaxonomyBrowser = new TaxonomyBrowser(tools, currentModuleManager.connData, this);
                                    curTaxonomyBrowser.CreateTaxonomy();
                                    remoteTaxonomyTree.SetItemSource(curTaxonomyBrowser.Children);
                                }
                            
                                curTaxonomyBrowser.updateAnnotationPropertyForNodes(annotMan);
                            }
                            #endregion
                        }

                        // Annotation
                        if (curTaxonomy != null)
                        {
                            if (!IsLordarioMode)
                            {
                                if (TaxonomyEnabled)
                                {
                                    // Keys and node lists are copied before iteration, so later
                                    // changes to the node collections do not affect this pass.
                                    List<string> flatListOfNodesKeys = curTaxonomy.flatListOfNodes.Keys.ToList();
                                    
                                    for (int i = 0; i < flatListOfNodesKeys.Count; i++)
                                    {
                                        // Exit is checked once per key, so a stop request does not
                                        // wait for the whole annotation pass.
                                        lock (TaxonomyMonitor)
                                        {
                                            if (TaxonomyMonitorExit)
                                                return;
                                        }

                                        string taxElKey = flatListOfNodesKeys[i];
                                        foreach (CNL.NET.TaxonomyNode taxNode in curTaxonomy.flatListOfNodes[taxElKey].ToList())
                                        {
                                            // Each node's annotation flag is set on the dispatcher
                                            // thread. A node counts as annotated when its name and
                                            // kind have at least one reference or local
                                            // annotation.
                                            this.Dispatcher.BeginInvoke(new Action(
                                                delegate()
                                                {
                                                    if (getAnnotationProperty(taxElKey, taxNode.Kind).Count > 0)
                                                    {
                                                        taxNode.HasAnnotation = true;
                                                    }
                                                    else
                                                    {
                                                        taxNode.HasAnnotation = false;
                                                    }
                                                }));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }));
            TaxonomyThread.Start();
        }
        /// <summary>
        /// Sets the exit flag and wakes the worker on both monitors, whether it waits for a change
        /// or for the UI merge, then blocks until it returns.
        /// </summary>
        private void StopTaxonomyThread()
        {
            lock (TaxonomyMonitor)
            {
                TaxonomyMonitorExit = true;
                Monitor.PulseAll(TaxonomyMonitor);
            }
            lock (TaxonomyMonitor2)
            {
                Monitor.PulseAll(TaxonomyMonitor2);
            }
            if (TaxonomyThread != null)
                TaxonomyThread.Join();
        }
        #endregion

    }
}
