/*
 * Keeps a module signature (the CNL entities chosen for a module) and a record of the module's
 * state at the last synchronization with the Lordario server, and merges local editor edits with
 * remote changes. Each signature edit goes through OnSignatureChange, which rebuilds the regex the
 * editor uses for highlighting. The get…Changes methods diff the editor text, its annotations and
 * its references against the currentSync fields. setCurrentSyncState then stores the new remote
 * state and calls syncWithFE to rewrite the editor text and the window's annotation manager. Until
 * the first successful setCurrentSyncState, the sync fields are empty, so every editor sentence
 * counts as added locally; ClearModule returns everything to that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Lordario.Client;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.CNL.EN;

namespace FluentEditor2015.LordarioInterop {
    public partial class LordarioModuleManager {

        /// <summary>
        /// Owning editor window; its CnlEditorControl text is both read for diffs and overwritten
        /// by syncWithFE.
        /// </summary>
        private FluentEditor2Window wnd;
        /// <summary>
        /// Splits editor text into CacheLine sentences and parses CNL into DL ASTs for signature
        /// extraction.
        /// </summary>
        private CNLTools tools;

        /// <summary>
        /// Returns the internal list itself, so changes made through it bypass OnSignatureChange
        /// and do not update highlighting.
        /// </summary>
        public List<string> Signature { get { return signature; } }

        /// <summary>
        /// Entities in insertion order; the add methods keep it free of duplicates.
        /// </summary>
        private List<string> signature = new List<string>();
        /// <summary>
        /// Signature entries plus the inflections of every entity with a known kind; rebuilt from
        /// scratch on each signature change.
        /// </summary>
        private HashSet<string> wordsToHighlight = new HashSet<string>();
        /// <summary>
        /// Kind recorded the first time an entity is added with one; only these entities get their
        /// inflections highlighted.
        /// </summary>
        private Dictionary<string, EntityKind> wordsType = new Dictionary<string, EntityKind>();

        public LordarioInteropConnectionData connData;

        /// <summary>
        /// Start of a highlight match: a word boundary not preceded by a hyphen or an opening
        /// square bracket, so parts of hyphenated or bracketed names are not matched.
        /// </summary>
        private static string MODBEG = @"\b(?<![\-\[])";
        /// <summary>
        /// End of a highlight match: a lookahead that stops a match from running on into a longer
        /// word or name.
        /// </summary>
        private static string MODEND = @"(?![\w-\]])";
        /// <summary>
        /// Lookahead that requires an even number of apostrophes between the match and the end of
        /// the text, so words inside single-quoted strings are not highlighted.
        /// </summary>
        private static string OUTSIDEQUOTE = @"(?=(?:[^']*'[^']*')*[^']*$)";
        /// <summary>
        /// UTC time of the last setCurrentSyncState call that received a non-null module.
        /// </summary>
        public DateTime? LastSync { get; private set; }

        /// <summary>
        /// Public flag; ClearModule resets it to true.
        /// </summary>
        public bool IsSynced = true;
        // global data from last synchronization (lazy computation at each synchronization)
        private List<string> currentSyncModule = new List<string>();
        /// <summary>
        /// Annotations as of the last sync; setCurrentSyncState appends to it rather than replacing
        /// it, and syncWithFE copies it into the window's annotation manager.
        /// </summary>
        private AnnotationManager currentSyncAnnotationManager = new AnnotationManager();
        /// <summary>
        /// References as of the last sync, built up by setCurrentSyncState and serialized by
        /// syncWithFE as the reference statement of the text.
        /// </summary>
        private CnlReferenceManager currentSyncReferenceManager = new CnlReferenceManager();

        /// <summary>
        /// Re-splits the editor text on every read and keeps only lines that are not blank, not
        /// annotations and not references; duplicates are kept, but the diff methods fold them into
        /// sets.
        /// </summary>
        public List<string> currentFESentences {
            get {
                List<CNLTools.CacheLine> lines = tools.splitSentences(wnd.CnlEditorControl.Text).ToList();
                List<string> fesentences = new List<string>();
                foreach (CNLTools.CacheLine cl in lines) {
                    if (!String.IsNullOrEmpty(cl.text) && !String.IsNullOrWhiteSpace(cl.text)  && !cl.isAnnotation && !cl.isReference) {
                        fesentences.Add(cl.text);
                    }
                }
                return fesentences;
            }
        }

        /// <summary>
        /// Replaces the process-wide certificate callback once, before the first instance is
        /// created: a server certificate is accepted only when SslPolicyErrors is None.
        /// </summary>
        static LordarioModuleManager() {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (object senderII, X509Certificate cert, X509Chain chain, SslPolicyErrors error) => { return error == SslPolicyErrors.None; };
        }

        /// <summary>
        /// The sync fields start empty, so diffs made before the first sync treat all editor
        /// sentences as local additions.
        /// </summary>
        public LordarioModuleManager(FluentEditor2Window wnd, CNLTools tools, LordarioInteropConnectionData connData) {
            this.wnd = wnd;
            this.tools = tools;
            this.connData = connData;
        }

        /// <summary>
        /// Resets the signature, highlight data and all last-sync state; InSignature is emptied and
        /// HighlightAll runs before InModule is set to null, so the editor drops highlighting of
        /// the old signature.
        /// </summary>
        public void ClearModule() {
            signature = new List<string>();
            currentSyncModule = new List<string>();
            currentSyncAnnotationManager = new AnnotationManager();
            currentSyncReferenceManager = new CnlReferenceManager();
            wordsToHighlight = new HashSet<string>();
            wordsType = new Dictionary<string, EntityKind>();
            wnd.CnlEditorControl.InSignature = new List<string>();
            wnd.CnlEditorControl.HighlightAll();
            wnd.CnlEditorControl.InModule = null;
            IsSynced = true;
        }

        /// <summary>
        /// Also clears the connection data, so a later getReferences will throw until a connection
        /// is established again.
        /// </summary>
        public void ClearAll() {
            ClearModule();
            connData.Clear();
        }

        /// <summary>
        /// Method launches highlighting of words in CNL text editor that are currently units of signature.
        /// </summary>
        private void OnSignatureChange() {

            // Rebuilt rather than updated, so words removed from the signature stop being
            // highlighted.
            wordsToHighlight = new HashSet<string>();
            wordsToHighlight.UnionWith(signature);

            // Only entities that have a recorded kind get inflected forms; entities added without
            // a kind are highlighted by their exact text alone.
            foreach (KeyValuePair<string, EntityKind> kv in wordsType) {
                addFlexiToHighlighting(kv.Key, kv.Value);
            }

            // Highlight only words in signature
            wnd.CnlEditorControl.InModule = new Regex(MODBEG + "(" + string.Join("|", wordsToHighlight.Select(
                                       k => Regex.Escape(Regex.Replace(k, "^an? ", String.Empty)))) + ")" + MODEND + OUTSIDEQUOTE, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
            // The regex above joins every highlight word as an escaped alternative after a leading
            // "a " or "an " is stripped, e.g. "a cat" becomes "cat"; it is case-insensitive and
            // captures nothing.
            wnd.CnlEditorControl.InSignature = wordsToHighlight.ToList();
        }

        /// <summary>
        /// True if any inflection of the entity for the given kind is in the signature, e.g. a
        /// plural form of a word whose singular was added.
        /// </summary>
        public bool IsWordInSignature(string cnlEntity, EntityKind kind) {
            foreach (string s in wnd.getWordInflections(new HashSet<string>() { cnlEntity }, kind)) {
                if (signature.Contains(s)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only extends wordsToHighlight; the regex is rebuilt by OnSignatureChange, which calls
        /// this for each typed entity before building the pattern.
        /// </summary>
        public void addFlexiToHighlighting(string cnlEntity, EntityKind kind) {
            HashSet<string> entities = wnd.getWordInflections(new HashSet<string>() { cnlEntity }, kind);
            wordsToHighlight.UnionWith(entities);
        }

        /// <summary>
        /// Duplicate adds are ignored, and a kind already recorded for the entity is not replaced;
        /// highlighting is always rebuilt.
        /// </summary>
        public void addToSignature(string cnlEntity, EntityKind kind) {
            if (!signature.Contains(cnlEntity)) {
                signature.Add(cnlEntity);
            }
            if (!wordsType.ContainsKey(cnlEntity)) {
                wordsType.Add(cnlEntity, kind);
            }
            OnSignatureChange();
        }

        /// <summary>
        /// Adds the entity without recording a kind, so none of its inflections are highlighted.
        /// </summary>
        private void addToSignature(string cnlEntity) {
            if (!signature.Contains(cnlEntity)) {
                signature.Add(cnlEntity);
            }
            OnSignatureChange();
        }

        /// <summary>
        /// Highlighting is rebuilt once per element, not once for the whole list.
        /// </summary>
        public void addToSignature(List<string> cnlEntities) {
            foreach (string kind in cnlEntities) {
                addToSignature(kind);
            }
        }

        /// <summary>
        /// Removes the entity and its recorded kind; removing an absent entity only rebuilds
        /// highlighting.
        /// </summary>
        public void removeFromSignature(string cnlEntity) {
            if (signature.Contains(cnlEntity)) {
                signature.Remove(cnlEntity);
            }
            if (wordsType.ContainsKey(cnlEntity)) {
                wordsType.Remove(cnlEntity);
            }
            OnSignatureChange();
        }

        public void removeFromSignature(List<string> cnlEntities) {
            foreach (string kind in cnlEntities) {
                removeFromSignature(kind);
            }
        }

        /// <summary>
        /// Each string is loaded into a scratch CnlReferenceManager, and the collected references
        /// are then removed from the last-sync references; null input changes nothing.
        /// </summary>
        private void UpdateReferences(List<string> refRemovedRemotely) {
                if (refRemovedRemotely != null) {
                    // remove remote references
                    CnlReferenceManager refManRD = new CnlReferenceManager();
                    foreach (string re in refRemovedRemotely) {
                        refManRD.LoadFromString(re);
                    }
                    currentSyncReferenceManager.RemoveReferences(refManRD);
                }
        }

        /// <summary>
        /// Returns false and leaves all state unchanged when module is null. Otherwise it stores
        /// the remote module as the new baseline, merges the remote annotations and references plus
        /// the editor's own prefix references, and only then runs syncWithFE, which serializes the
        /// updated references into the text.
        /// </summary>
        public bool setCurrentSyncState(List<string> module, AnnotationManager remoteAnnotMan, CnlReferenceManager refMan, Dictionary<ChangeType, List<string>> changes) {
            // update the global data with remote last states and compute the change that have to be made to the local text
            if (module != null) {
                LastSync = DateTime.UtcNow;
                currentSyncModule = module;
                currentSyncAnnotationManager.appendAnnotations(remoteAnnotMan);
                currentSyncReferenceManager.AddReferences(refMan);
                currentSyncReferenceManager.AddReferences(wnd.getFEpfx2nsManager(true));

                syncWithFE(changes);
                return true;
            }
            return false;
        }

        /// <summary>
        /// All text edits build up in newText, which replaces the editor text at the end; the
        /// changes map only holds keys whose lists are non-empty.
        /// </summary>
        private void syncWithFE(Dictionary<ChangeType, List<string>> changes) {
            string newText = wnd.CnlEditorControl.Text;
            // Set when references were deleted on either side or added remotely; it forces the
            // text to be rebuilt with the reference statement regenerated.
            bool updateReferences = false;

            // delete all the annotations and all the references and then add the new ones
            if (changes.ContainsKey(ChangeType.ReferencesDeletedRemotely) || changes.ContainsKey(ChangeType.ReferencesDeletedLocally)) {
                // remove local references
                HashSet<string> refRemovedAll = new HashSet<string>();
                // Local and remote deletions go into one set, so a reference deleted on both sides
                // is removed only once.
                if (changes.ContainsKey(ChangeType.ReferencesDeletedLocally)) {
                    refRemovedAll.UnionWith(changes[ChangeType.ReferencesDeletedLocally]);
                }

                if (changes.ContainsKey(ChangeType.ReferencesDeletedRemotely)) {
                    refRemovedAll.UnionWith(changes[ChangeType.ReferencesDeletedRemotely]);
                }

                // Deletes them from currentSyncReferenceManager, whose serialization later becomes
                // the reference statement.
                UpdateReferences(refRemovedAll.ToList());
                updateReferences = true;
            }

            // Remote reference additions were already merged in setCurrentSyncState; here they
            // only trigger a rewrite of the reference statement.
            if (changes.ContainsKey(ChangeType.ReferencesAddedRemotely)) {
                updateReferences = true;
            }

            // Local additions are pooled with remote ones before comparing with the editor, so
            // sentences the editor already contains are not added a second time.
            if (changes.ContainsKey(ChangeType.AddedRemotely)) {
                // needed to prevent to be added twice the same sentence in the text (this piece of code wasn't needed in the old version due to the control to prevent that two remote user current position could not be the same)
                List<string> r = new List<string>();
                if (changes.ContainsKey(ChangeType.AddedLocally)) {
                    r.AddRange(changes[ChangeType.AddedLocally]);
                }

                if (changes.ContainsKey(ChangeType.AddedRemotely)) {
                    r.AddRange(changes[ChangeType.AddedRemotely]);
                }
                // Except also removes duplicates, so a sentence listed in both local and remote
                // additions is prepended only once.
                List<string> newSent = r.Except(currentFESentences).ToList();
                
                if (newSent.Count > 0) { // update FE in case of added remote sentences
                    // prepend to the text
                    String txt = "";
                    // Example: with new sentences "A" and "B" the prefix is "A\nB\n", placed ahead
                    // of the existing text.
                    newSent.ForEach(x => txt += x + "\n");
                    newText = txt + newText;
                }
            }

            // Empty unless DeletedRemotely is present, so a rebuild caused only by reference
            // changes keeps every sentence.
            List<string> refRemoved = new List<string>();
            if (changes.ContainsKey(ChangeType.DeletedRemotely) || updateReferences) {
                if (changes.ContainsKey(ChangeType.DeletedRemotely)) {
                    refRemoved = changes[ChangeType.DeletedRemotely];
                }
                // build the text without the removed sentences
                string result = "";
                // Holds the first reference line found, which is later replaced with the new
                // serialized references.
                CNLTools.CacheLine refSentence = null;

                // Splits newText, so sentences prepended above are part of this pass.
                foreach (CNLTools.CacheLine s in tools.splitSentences(newText)) {
                    // if there are new reference the reference statement is replaced
                    if (updateReferences && s.isAnnotation && s.isReference) {
                        // Only the first reference line is ever reached, because the loop stops
                        // there.
                        if (refSentence != null) {  // there was already a previous reference statement to be deleted
                            wnd.CnlEditorControl.ChangeLineContent(s, "");
                        }
                        refSentence = s;
                        // Stopping here drops the reference line and everything after it from
                        // result; the new reference block is appended below.
                        break; // references must be the last statement of the document, 
                    }

                    //remove the lines that have been removed remotely
                    if (!refRemoved.Contains(s.line.Replace("\n", "").Replace("\r", "")))
                        result += s.line;
                }

                // The serialized reference block is appended even when only sentences were deleted
                // remotely, so the rebuilt text always ends with the current references.
                newText = result + "\n" + currentSyncReferenceManager.Serialize() + "\n";

                //add eventual new references
                if (updateReferences) {
                    // These edits go to the editor control directly, while newText is still
                    // assigned to the editor text at the end of the method.
                    if (refSentence != null) {
                        wnd.CnlEditorControl.ChangeLineContent(refSentence, currentSyncReferenceManager.Serialize());
                    }
                    else {
                        wnd.CnlEditorControl.Text += "\r\n" + currentSyncReferenceManager.Serialize();
                    }
                }
            }

            // The window's annotation manager is rebuilt only when some annotation change exists;
            // for deletions, the last-sync annotations are trimmed first.
            if (changes.ContainsKey(ChangeType.AnnotationAddedLocally) || changes.ContainsKey(ChangeType.AnnotationAddedRemotely) || changes.ContainsKey(ChangeType.AnnotationDeletedLocally) || changes.ContainsKey(ChangeType.AnnotationDeletedRemotely)) {
                if (changes.ContainsKey(ChangeType.AnnotationDeletedRemotely) || changes.ContainsKey(ChangeType.AnnotationDeletedLocally)) {

                    // Scratch manager that parses the serialized deleted annotations of both
                    // sides, so they can be matched by element.
                    AnnotationManager remAM = new AnnotationManager();
                    // remove the annotations removed RemoteLocally
                    if (changes.ContainsKey(ChangeType.AnnotationDeletedRemotely))  {
                        foreach (string an in changes[ChangeType.AnnotationDeletedRemotely]) {
                            remAM.loadW3CAnnotationsFromText(an);
                        }
                    }

                    if (changes.ContainsKey(ChangeType.AnnotationDeletedLocally))  {
                        foreach (string an in changes[ChangeType.AnnotationDeletedLocally]) {
                            remAM.loadW3CAnnotationsFromText(an);
                        }
                    }

                    // delete all the annotation removed locally
                    foreach (KeyValuePair<string, List<W3CAnnotation>> anli in remAM.AnnotatedElements) {
                        // Passing null as the new value removes each annotation from the last-sync
                        // manager.
                        foreach (W3CAnnotation an in anli.Value) {
                            currentSyncAnnotationManager.UpdateAnnotation(anli.Key, an, null);
                        }
                    }
                }

                // Cleared before appending, so the window ends up with exactly the last-sync
                // annotations, including annotations merged from the remote side.
                wnd.annotMan.clearAnnotations();
                wnd.annotMan.appendAnnotations(currentSyncAnnotationManager);
            }

            // Replaces the whole editor text.
            wnd.CnlEditorControl.Text = newText;
        }

        // computed the changes from the local text
        private HashSet<string> sentencesAddedToSyncModule(List<string> module) {
            // Set difference module minus last-sync module; duplicate sentences fold into one.
            // Example: last sync {A,B}, module {B,C} gives {C}.
            HashSet<string> added = new HashSet<string>(module);
            added.ExceptWith(currentSyncModule);

            return added;
        }

        /// <summary>
        /// Additions in the editor since the last sync.
        /// </summary>
        private HashSet<string> sentencesAddedToSyncModuleLocally() {
            return sentencesAddedToSyncModule(currentFESentences);
        }

        // computed the changes from the Remote module
        private HashSet<string> sentencesDeletedFromSyncModule(List<string> module) {
            // Set difference last-sync module minus module. Example: last sync {A,B}, module {B,C}
            // gives {A}.
            HashSet<string> deleted = new HashSet<string>(currentSyncModule);
            deleted.ExceptWith(module);
            return deleted;
        }

        /// <summary>
        /// Deletions in the editor since the last sync.
        /// </summary>
        private HashSet<string> sentencesDeletedFromSyncModuleLocally() {
            return sentencesDeletedFromSyncModule(currentFESentences);
        }

        /// <summary>
        /// Compares both the editor and the remote module against the last-sync module. Example:
        /// last sync {A,B}, editor {A,C}, remote {B,D} gives AddedLocally {C}, DeletedLocally {B},
        /// AddedRemotely {D}, DeletedRemotely {A}.
        /// </summary>
        private Dictionary<ChangeType, List<string>> findChangedSentences(List<string> module) {

            // find the sentences added lacally
            HashSet<string> addedLocalSentences = sentencesAddedToSyncModuleLocally();
            //find the sentences added remotely
            HashSet<string> addedRemotelySentences = sentencesAddedToSyncModule(module);

            // Intersect is lazy, so it is evaluated afresh each time ExceptWith enumerates it,
            // using the set contents at that moment.
            var conflictingAddSentences = addedLocalSentences.Intersect(addedRemotelySentences);

            // remove the conflicting sentences
            addedRemotelySentences.ExceptWith(conflictingAddSentences);
            addedLocalSentences.ExceptWith(conflictingAddSentences);

            //find the sentences deleted locally
            HashSet<string> deletedLocalSentences = sentencesDeletedFromSyncModuleLocally();

            //find the sentences deleted remotely
            HashSet<string> deletedRemotelySentences = sentencesDeletedFromSyncModule(module);

            // compute the remote and local conflicting sentences
            var conflictingDeletedSentences = addedLocalSentences.Intersect(addedRemotelySentences);

            // remove the conflicting sentences
            deletedRemotelySentences.ExceptWith(conflictingDeletedSentences);
            deletedLocalSentences.ExceptWith(conflictingDeletedSentences);

            // A key is added only when its set is non-empty, so the callers' ContainsKey checks
            // mean "has changes", and each loop runs only after its key exists.
            Dictionary<ChangeType, List<string>> changes = new Dictionary<ChangeType, List<string>>();

            if (addedLocalSentences.Count > 0) {
                changes.Add(ChangeType.AddedLocally, new List<string>());
            }
            foreach (string a in addedLocalSentences) {
                changes[ChangeType.AddedLocally].Add(a);
            }
            if (deletedLocalSentences.Count > 0) {
                changes.Add(ChangeType.DeletedLocally, new List<string>());
            }
            foreach (string a in deletedLocalSentences) {
                changes[ChangeType.DeletedLocally].Add(a);
            }


            if (addedRemotelySentences.Count > 0) {
                changes.Add(ChangeType.AddedRemotely, new List<string>());
            }
            foreach (string a in addedRemotelySentences) {
                changes[ChangeType.AddedRemotely].Add(a);
            }
            if (deletedRemotelySentences.Count > 0) {
                changes.Add(ChangeType.DeletedRemotely, new List<string>());
            }
            foreach (string a in deletedRemotelySentences) {
                changes[ChangeType.DeletedRemotely].Add(a);
            }

            return changes;
        }

        /// <summary>
        /// Puts the element into the signature only for the getModuleChanges call, then removes it
        /// again; the removal also drops any kind recorded for that element.
        /// </summary>
        public Dictionary<ChangeType, List<string>> getModuleChangesOnAdd(string cnlElementToAdd, out List<string> module) {
            addToSignature(cnlElementToAdd);
            Dictionary<ChangeType, List<string>> changes = getModuleChanges(out module);
            removeFromSignature(cnlElementToAdd);

            return changes;
        }

        /// <summary>
        /// Mirror of getModuleChangesOnAdd; the element is added back through the overload without
        /// a kind, so its inflections are no longer highlighted afterwards.
        /// </summary>
        public Dictionary<ChangeType, List<string>> getModuleChangesOnRemove(string cnlElementToRemove, out List<string> module) {
            removeFromSignature(cnlElementToRemove);
            Dictionary<ChangeType, List<string>> changes = getModuleChanges(out module);
            addToSignature(cnlElementToRemove);

            return changes;
        }

        /// <summary>
        /// gets changes that happened in the annotation manager after last synchronization
        /// currentSyncAnnotationManager is updated at synchronization.
        /// </summary>
        internal Dictionary<ChangeType, List<string>> getLocalAnnotChanges() {
            // Keys appear only for non-empty change lists.
            Dictionary<ChangeType, List<string>> changes = new Dictionary<ChangeType, List<string>>();
            // An unmodified window manager yields no changes, without running the comparison.
            if (wnd.annotMan.isModified) {
                // The last-sync annotations are the baseline: AddedAnnotations become local
                // additions and RemovedAnnotations become local deletions, serialized per element
                // key pair.
                AnnotationManagerDiff diff = currentSyncAnnotationManager.Compare(wnd.annotMan);
                foreach (KeyValuePair<Tuple<string, string>, List<W3CAnnotation>> net in diff.AddedAnnotations) {
                    if (!changes.ContainsKey(ChangeType.AnnotationAddedLocally)) {
                        changes.Add(ChangeType.AnnotationAddedLocally, new List<string>());
                    }
                    changes[ChangeType.AnnotationAddedLocally].AddRange(AnnotationManager.SerializeAnnotations(net.Key.Item1, net.Key.Item2, net.Value));
                }
                foreach (KeyValuePair<Tuple<string, string>, List<W3CAnnotation>> net in diff.RemovedAnnotations) {
                    if (!changes.ContainsKey(ChangeType.AnnotationDeletedLocally)) {
                        changes.Add(ChangeType.AnnotationDeletedLocally, new List<string>());
                    }
                    changes[ChangeType.AnnotationDeletedLocally].AddRange(AnnotationManager.SerializeAnnotations(net.Key.Item1, net.Key.Item2, net.Value));
                }
            }
            return changes;
        }

        /// <summary>
        /// gets the remote annotationManager that will be compared to currentSyncAnnotationManager
        /// </summary>
        internal AnnotationManager getRemoteAnnot(List<string> remoteMod) {
            // An empty module returns an empty manager without parsing anything.
            if (remoteMod.Count == 0) return new AnnotationManager();
            // get the changed annotations
            Paragraph mod = tools.GetEN2DLAst(String.Join("\n", remoteMod).ToString());

            // Pairs of entity kind and DL name for every entity used in the remote sentences.
            var dlSignature = tools.GetDLAstSignature(mod);
            List<string> lsSig = new List<string>();
            foreach (Tuple<EntityKind, string> dl2 in dlSignature) {
                string name = ENNameingConvention.FromDL(new DlName() { id = dl2.Item2 }).id;
                // Concept names are given the indefinite article unless they already have one,
                // e.g. "cat" becomes "a cat"; other kinds keep the converted name unchanged.
                if (dl2.Item1 == EntityKind.CONCEPT && !(name.StartsWith("a ") || name.StartsWith("an "))) {
                    name = "a " + name;
                }
                lsSig.Add(name);
            }
            // The list of English names is passed to GetAnnotationsFromLordario, and its result is
            // returned.
            return GetAnnotationsFromLordario(lsSig);
        }

        private Task downloadAnnotationsTask;

        internal Dictionary<ChangeType, List<string>> getAnnotChangesFromLastSync(AnnotationManager remoteAnnotations) {
            Dictionary<ChangeType, List<string>> changes = new Dictionary<ChangeType, List<string>>();


            // With no remote annotations no diff is made, so an empty remote set never produces
            // deletions.
            if (remoteAnnotations.AnnotatedElements.Count == 0) {
                return changes; // return empty dictionary. No remote annotation
            }

            // Same comparison as getLocalAnnotChanges, but the entries are labeled as remote
            // changes.
            AnnotationManagerDiff diff = currentSyncAnnotationManager.Compare(remoteAnnotations);
            foreach (KeyValuePair<Tuple<string, string>, List<W3CAnnotation>> net in diff.AddedAnnotations) {
                if (!changes.ContainsKey(ChangeType.AnnotationAddedRemotely)) {
                    changes.Add(ChangeType.AnnotationAddedRemotely, new List<string>());
                }
                changes[ChangeType.AnnotationAddedRemotely].AddRange(AnnotationManager.SerializeAnnotations(net.Key.Item1, net.Key.Item2, net.Value));
            }
            foreach (KeyValuePair<Tuple<string, string>, List<W3CAnnotation>> net in diff.RemovedAnnotations) {
                if (!changes.ContainsKey(ChangeType.AnnotationDeletedRemotely)) {
                    changes.Add(ChangeType.AnnotationDeletedRemotely, new List<string>());
                }
                changes[ChangeType.AnnotationDeletedRemotely].AddRange(AnnotationManager.SerializeAnnotations(net.Key.Item1, net.Key.Item2, net.Value));

            }

            return changes;
        }

        /// <summary>
        /// Only the remote-added sentences are parsed, so annotations are requested only for
        /// entities used in them.
        /// </summary>
        internal AnnotationManager getRemoteAnnotOnAdd(Dictionary<ChangeType, List<string>> changes) {
            AnnotationManager remoteAnnot = new AnnotationManager();

            // no change done
            if (changes.Count == 0) {
                return remoteAnnot;
            }

            List<string> remAdd = new List<string>();

            // Other change kinds are ignored here.
            foreach (KeyValuePair<ChangeType, List<string>> ch in changes) {
                if (ch.Key == ChangeType.AddedRemotely) {
                    foreach (string ad in ch.Value) {
                        remAdd.Add(ad);
                    }
                }
            }
            // get the changed annotations
            if (remAdd.Count == 0) return remoteAnnot; // no remote addition
            // Names are built the same way as in getRemoteAnnot, including the "a " prefix for
            // concepts.
            Paragraph mod = tools.GetEN2DLAst(String.Join("\n", remAdd).ToString());
            var dlSignature = tools.GetDLAstSignature(mod);
            List<string> lsSig = new List<string>();
            foreach (Tuple<EntityKind, string> dl in dlSignature) {
                string name = ENNameingConvention.FromDL(new DlName() { id = dl.Item2 }).id;
                if (dl.Item1 == EntityKind.CONCEPT && !(name.StartsWith("a ") || name.StartsWith("an "))) {
                    name = "a " + name;
                }
                lsSig.Add(name);
            }

            // No request is made when the new sentences name no entities.
            if (lsSig.Count > 0) {
                remoteAnnot = GetAnnotationsFromLordario(lsSig);
            }

            return remoteAnnot;
        }

        /// <summary>
        /// Sends the module sentences together with a serialized block of their annotations and
        /// turns the returned mappings into a reference manager.
        /// </summary>
        internal CnlReferenceManager getReferences(List<string> module, AnnotationManager annotMan) {
            CnlReferenceManager refMan = new CnlReferenceManager();
            // Checked before the connection, so an empty module yields no references and no
            // exception even when disconnected.
            if (module.Count == 0) return refMan; // no mappings for empty ontology

            if (connData.IsConnected) {
                Paragraph mod = tools.GetEN2DLAst(String.Join("\n", module).ToString());
                var dlSignature = tools.GetDLAstSignature(mod);
                AnnotationManager am = new AnnotationManager();
                // Each entity's annotations are taken from the given manager and filed under its
                // English name with the kind's text as the second key.
                foreach (Tuple<EntityKind, string> dl in dlSignature) {
                    string element = ENNameingConvention.FromDL(new DlName() { id = dl.Item2 }).id;
                    am.appendAnnotations(element, dl.Item1.ToString(), annotMan.GetAnnotations(element));
                }
                // A copy is made so the caller's module list is not changed; the annotation block
                // is sent as the last entry.
                List<string> mod2 = new List<string>(module);
                mod2.Add(am.SerializeAnnotations());
                // Mappings come back as a set, so duplicates collapse before they are added to
                // refMan.
                HashSet<Mapping> maps = connData.Lordario.GetMappingsForCnl(connData.dbName, mod2.ToArray());
                refMan.AddReferences(maps);
            }   
            else {
                // Raised only when the module is non-empty and the connection flag is false.
                throw new LordarioException("Lost connection to Lordario");
            }

            return refMan;
        }

        /// <summary>
        /// An empty reference set returns no changes, so remote deletion of every reference is
        /// never reported.
        /// </summary>
        internal Dictionary<ChangeType, List<string>> getReferencesChangesFromLastSync(CnlReferenceManager refMan) {
            Dictionary<ChangeType, List<string>> changes = new Dictionary<ChangeType, List<string>>();

            if (refMan.Count == 0) {
                return changes; // return empty dictionary. No reference completion with lordario
            }

            // Mappings are reported by their ToString form, which is also what UpdateReferences
            // later loads back.
            FEReferenceManagerDiff diff = currentSyncReferenceManager.Compare(refMan);
            foreach (Mapping net in diff.AddedReferencesManager) {
                if (!changes.ContainsKey(ChangeType.ReferencesAddedRemotely)) {
                    changes.Add(ChangeType.ReferencesAddedRemotely, new List<string>());
                }
                changes[ChangeType.ReferencesAddedRemotely].Add(net.ToString());
            }
            foreach (Mapping net in diff.RemovedReferencesManager) {
                if (!changes.ContainsKey(ChangeType.ReferencesDeletedRemotely)) {
                    changes.Add(ChangeType.ReferencesDeletedRemotely, new List<string>());
                }
                changes[ChangeType.ReferencesDeletedRemotely].Add(net.ToString());
            }

            return changes;
        }

        /// <summary>
        /// gets changes that happened in the references after last synchronization
        /// currentSyncReferenceManager is updated at synchronization
        /// </summary>
        internal Dictionary<ChangeType, List<string>> getLocalReferencesChanges() {
            Dictionary<ChangeType, List<string>> changes = new Dictionary<ChangeType, List<string>>();

            CnlReferenceManager refMan = new CnlReferenceManager();
            // Baseline comparison uses the prefix references currently declared in the editor, the
            // same source setCurrentSyncState merges at sync time.
            refMan.AddReferences(wnd.getFEpfx2nsManager(true), true);

            // Added and removed mappings are labeled as local changes; a key appears only when it
            // has entries.
            FEReferenceManagerDiff diff = currentSyncReferenceManager.Compare(refMan);
            foreach (Mapping net in diff.AddedReferencesManager) {
                if (!changes.ContainsKey(ChangeType.ReferencesAddedLocally)) {
                    changes.Add(ChangeType.ReferencesAddedLocally, new List<string>());
                }
                changes[ChangeType.ReferencesAddedLocally].Add(net.ToString());
            }
            foreach (Mapping net in diff.RemovedReferencesManager) {
                if (!changes.ContainsKey(ChangeType.ReferencesDeletedLocally)) {
                    changes.Add(ChangeType.ReferencesDeletedLocally, new List<string>());
                }
                changes[ChangeType.ReferencesDeletedLocally].Add(net.ToString());
            }
            return changes;
        }

        /// <summary>
        /// Shows a modal wait box that downloads the module; returns true with the worker's result
        /// array, false with an empty array otherwise.
        /// </summary>
        public bool downloadModuleWaitBox(System.Windows.Window wndShowing, string selectedItem, out object[] result, bool isRefresh=false) {
            result = new object[0];

            // The wait box receives the selected item, this manager and the refresh flag in that
            // order, along with the GETMODULE work type.
            WaitBoxLordario wtd = new WaitBoxLordario(new object[] { selectedItem, this, isRefresh }, WorkType.GETMODULE);
            wtd.Owner = wndShowing;

            wtd.Open = true;
            bool? res = wtd.ShowDialog();
            // Status is set to Connected after the dialog closes, whatever the outcome.
            wnd.SetLordarioStatus(LordarioStatus.Connected);
            // ShowDialog returns a nullable bool; only an explicit true counts as success.
            if (res.HasValue && res.Value) {
                result = wtd.workingThread.Result;
                return true;
            }
            else {
                // A failed dialog whose worker error carries exactly this timeout message is
                // turned into a TimeoutException; other failures just return false.
                if (res.HasValue && wtd.workingThread.ErrorException.Message == "The request to the Lordario Server has timed out.") {
                    throw new TimeoutException("The request to the Lordario Server has timed out.");
                }
            }
            return false;
        }
        /// <summary>
        /// Lock object shared by the getter and setter of otherUser.
        /// </summary>
        private Object otherUserSet = new Object();

        /// <summary>
        /// Reads and writes happen under the same lock, so threads never see a half-finished update
        /// of the backing field.
        /// </summary>
        public string otherUser {
            get {
                string ret;
                lock (otherUserSet) { ret = _otherUser; }
                return ret;
            }
            set {
                lock (otherUserSet) { _otherUser = value; }

            }
        }

        /// <summary>
        /// Empty until set.
        /// </summary>
        private string _otherUser = "";
    }
}
