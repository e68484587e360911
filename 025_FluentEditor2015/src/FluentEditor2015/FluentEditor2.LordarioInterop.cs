/*
 * Connects the editor to a Lordario server and keeps the open module in step with it. Connect
 * fills the shared module manager's connection data, Refresh downloads the remote module and lets
 * the user accept remote changes, and Save compares local edits, checks them against the
 * database's reasoning profile and exports them. During the compare and export dialogs the code
 * clears the LordarioCheckSync flag and sets it again afterwards, and it records
 * lastLordarioSyncVersion after each successful sync. The rest handles font and line-number
 * settings, the docked diagram tabs (guarded by lockAnchorable and looked up by title), and the
 * context menu that appears when a reference in the editor is clicked.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Reflection;
using static Drasatro.CnlEditorControl;
using System.Windows.Controls;
using Lordario.CNL;
using Lordario.Client;
using Lordario.ARS;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using FluentEditor2015.Properties;
using Fluent;
using FluentEditor2015.RBox;
using FluentEditor2015.RBox.RPlugins;
using WinForms = System.Windows.Forms;
using System.Windows.Forms.Integration;
using Lordario.CNL.EN;
using FluentEditor2015.LordarioInterop;
using Lordario.UserManagement;
using System.ServiceModel;
using Lordario.CNL.DL;
using Lordario.Executing.HermiTClient;
using Xceed.Wpf.AvalonDock.Layout;
using Lordario.Configuration;
using Lordario.Collections;

namespace FluentEditor2015
{
    public partial class FluentEditor2Window : RibbonWindow, IInvokable
    {
        #region Lordario Interop
        /// <summary>
        /// Shows the connection dialog and returns true only when the user confirms it;
        /// overwriteDbContent reports the dialog's choice to overwrite the database. With isExport
        /// the dialog is pre-filled from a fresh module manager instead of the current one, and the
        /// window does not enter Lordario mode.
        /// </summary>
        public bool connectToLordario(out bool overwriteDbContent, bool isExport = false)
        {
            // The out parameter is assigned first so it is already false on every failure path.
            overwriteDbContent = false;

            LordarioModuleManager currMM = currentModuleManager;
            if (isExport)
            {
                // Export builds its own manager so the dialog starts from new connection data
                // instead of the open session's data.
                currMM = new LordarioModuleManager(this, tools, new LordarioInteropConnectionData(tools));
            }

            LordarioConnect connect = new LordarioConnect(this, currMM.connData, isExport);
            // Sync checking stays off while the dialog is open; in this method it is turned back
            // on only on the non-export success path.
            LordarioCheckSync = false;

            // ShowDialog returns a nullable bool, so Nullable.Equals treats both false and null
            // (closed without a result) as not confirmed.
            if (Nullable.Equals(connect.ShowDialog(), true))
            {
                currentModuleManager.connData = connect.CurrentConnectionData;
                overwriteDbContent = connect.overwriteDb;
                // Recent connections are keyed as "endpoint::database::user", so the same endpoint
                // with another database or user is stored as a separate entry.
                string currentConnection = currentModuleManager.connData.lordarioEndpoint + "::" + currentModuleManager.connData.dbName + "::" + currentModuleManager.connData.username;

                // The Contains check keeps the saved list free of duplicates, so the settings are
                // only written when a new combination appears.
                if (!Settings.Default.LordarioEndpoint.Contains(currentConnection))
                {
                    Settings.Default.LordarioEndpoint.Add(currentConnection);
                    Settings.Default.Save();
                }

                // The recent-connections list is reloaded after the save so a newly added entry
                // shows up at once.
                LoadRecentLordarioConnections();
                // The status is set to Connected, which shows the endpoint and user, and then
                // straight to Synced, because a new connection starts out matching the server.
                SetLordarioStatus(LordarioStatus.Connected, "Connected to Lordario @" + currentModuleManager.connData.lordarioEndpoint + " with username: " + currentModuleManager.connData.username);
                SetLordarioStatus(LordarioStatus.Synced, null);


                if (!isExport)
                {

                    //Foreground the Fluent Editor Window to the user
                    this.Activate();

                    activateLordarioMode(true);
                    // The server's current knowledge version becomes the baseline. Later syncs
                    // replace it, so it must be read before sync checking is turned back on.
                    lastLordarioSyncVersion = currentModuleManager.connData.Lordario.GetKnowledgeVersion(currentModuleManager.connData.dbName);
                    LordarioCheckSync = true;
                }


                return true;
            }
            else
            {
                // An error message means the dialog failed rather than being cancelled. Only then
                // are the server connection closed and the error status shown, before the general
                // cleanup below.
                if (!string.IsNullOrEmpty(connect.errorMessage))
                {
                    currentModuleManager.connData.CloseLordarioConnection();                    
                    SetLordarioStatus(LordarioStatus.Error, connect.errorMessage);
                }
                closeLordarioConnection();
                return false;
            }
        }

        private void LordarioCloseConnection_Click(object sender, RoutedEventArgs e)
        {
            closeLordarioConnection();            
        }

        /// <summary>
        /// Resets every view tied to the module in turn: the module manager, the annotations, the
        /// editor text, the server signature view and the taxonomy browser.
        /// </summary>
        private void LordarioClearModule_Click(object sender, RoutedEventArgs e)
        {
            currentModuleManager.ClearModule();
            annotMan.clearAnnotations();
            CnlEditorControl.Text = "";
            serverView.refreshSignature();
            curTaxonomyBrowser.ClearModule();            
        }

        /// <summary>
        /// Adds a word to the server-side module. When the click came with a sentence, the word's
        /// kind is worked out from that sentence, and the shortest matching identifier from the
        /// sentence's signature is chosen as the name to add.
        /// </summary>
        private void CnlEditorControl_AddToModuleClick(object sender, AddToModuleClickEventArgs e)
        {
            EntityKind type;
            string lightestSubstring = "";
            if (e.sentence != null)
            {
                endict.WordKind wordType;
                string relatedEntry;
                findWordKindFromSentence(e.sentence, e.wordToAdd, out type, out wordType, out relatedEntry);
                // The sentence is parsed into a DL tree so that its signature (kind and name
                // pairs) can be compared with the clicked word.
                Paragraph dlTest = tools.GetEN2DLAst(e.sentence, false, false, null);

                if (dlTest != null)
                {
                    // 1000 acts as the starting upper bound; only a candidate that leaves fewer
                    // leftover characters replaces it.
                    int minLength = 1000;
                    // Example: wordToAdd "big-cat" with same-kind names "cat" and "big-cat".
                    // Removing "cat" leaves "big-" (4 characters), while removing "big-cat" leaves
                    // "" (0 characters), so "big-cat" wins. Replace removes every occurrence of
                    // the name.
                    foreach (Tuple<EntityKind, string> curUri in tools.GetDLAstSignature(dlTest, true)) //prefer Id with fewest additional characters in name
                    {
                        if (curUri.Item1 == type && e.wordToAdd.Contains(curUri.Item2))
                        {
                            string tmpStr = e.wordToAdd.Replace(curUri.Item2, "");
                            if (tmpStr.Length < minLength)
                            {
                                minLength = tmpStr.Length;
                                lightestSubstring = curUri.Item2;
                            }
                        }
                    }
                    // When no same-kind name occurs in the word, the whole word is used.
                    if (string.IsNullOrEmpty(lightestSubstring))
                    {
                        lightestSubstring = e.wordToAdd;
                    }
                }
            }
            else
            {
                // Without a sentence, the kind comes straight from the event arguments and the
                // word is added as it is.
                lightestSubstring = e.wordToAdd;
                type = e.type;
            }
            serverView.addToModule(lightestSubstring, type);
        }

        /// <summary>
        /// Reports whether the server holds sentence or annotation changes not yet present locally.
        /// It checks only when the module is marked unsynced and the download succeeded; otherwise
        /// it returns false.
        /// </summary>
        public bool IsRefreshReallyNeeded()
        {
            object[] options;
            // downloadModuleWaitBox fills options in a fixed order: downloaded sentences, the
            // change comparison, the remote annotation manager, the remote reference manager and
            // the new sync version. The casts below depend on that order.
            if (!currentModuleManager.IsSynced && currentModuleManager.downloadModuleWaitBox(this, null, out options, true))
            {
                List<string> downloaded = (List<string>)options[0];
                Dictionary<ChangeType, List<string>> comparison = (Dictionary<ChangeType, List<string>>)options[1];
                AnnotationManager remoteAnnotMan = (AnnotationManager)options[2];
                CnlReferenceManager remoteRefMan = (CnlReferenceManager)options[3];
                long newLordarioSyncVersion = (long)options[4];

                // Only the four remote change kinds count here; local-only differences do not make
                // a refresh necessary.
                return (comparison.ContainsKey(ChangeType.AddedRemotely) || comparison.ContainsKey(ChangeType.DeletedRemotely) || comparison.ContainsKey(ChangeType.AnnotationAddedRemotely) || comparison.ContainsKey(ChangeType.AnnotationDeletedRemotely));
            }

            return false;
        }

        /// <summary>
        /// Refresh downloads and compares the module only when it is not already marked synced. Any
        /// failure along the way ends in one generic message box.
        /// </summary>
        private void LordarioRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                object[] options;
                if (!currentModuleManager.IsSynced && currentModuleManager.downloadModuleWaitBox(this, null, out options, true))
                {
                    List<string> downloaded = (List<string>)options[0];
                    Dictionary<ChangeType, List<string>> comparison = (Dictionary<ChangeType, List<string>>)options[1];
                    AnnotationManager remoteAnnotMan = (AnnotationManager)options[2];
                    CnlReferenceManager remoteRefMan = (CnlReferenceManager)options[3];
                    long newLordarioSyncVersion = (long)options[4];
                    

                    // When the server has sentence or annotation changes, the user reviews them in
                    // the compare dialog with the save flag set to false. Otherwise only the
                    // version and status are brought up to date.
                    if (comparison.ContainsKey(ChangeType.AddedRemotely) || comparison.ContainsKey(ChangeType.DeletedRemotely) || comparison.ContainsKey(ChangeType.AnnotationAddedRemotely) || comparison.ContainsKey(ChangeType.AnnotationDeletedRemotely))
                    {
                        // Sync checking is paused while the compare dialog is open and turned back
                        // on after it closes, whatever the user chose.
                        LordarioCheckSync = false;
                        RemoteLocalKnowledgeChanges remoteLocalChanges = new RemoteLocalKnowledgeChanges(this, comparison, false);

                        // Only an accepted dialog replaces the local sync state with the
                        // downloaded sentences, annotations, references and comparison, and stores
                        // the new version.
                        if (Nullable.Equals(remoteLocalChanges.ShowDialog(), true))
                        {
                            currentModuleManager.setCurrentSyncState(downloaded, remoteAnnotMan, remoteRefMan, comparison);
                            lastLordarioSyncVersion = newLordarioSyncVersion;
                            SetLordarioStatus(LordarioStatus.Synced, null);
                            currentModuleManager.IsSynced = true;
                        }
                        else if (!currentModuleManager.IsSynced)
                        {
                            SetLordarioStatus(LordarioStatus.ResyncNeeded, "The current module is not up to date");
                        }

                        LordarioCheckSync = true;
                    }
                    else
                    {
                        // With no remote changes the local module already matches, so the newer
                        // version number is just recorded.
                        lastLordarioSyncVersion = newLordarioSyncVersion;
                        SetLordarioStatus(LordarioStatus.Synced, null);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("There was some problem while refreshing the content from Lordario", "Problem while refereshing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Save works only on a module marked synced; an unsynced module gets a prompt to refresh
        /// first. The download compares the local module with the server, and any exception,
        /// including the ambiguous-prefix one below, ends in one generic message box.
        /// </summary>
        private void LordarioSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                object[] options;

                // false here is the opposite of Refresh's true; with it the comparison reports
                // local additions and deletions.
                if (currentModuleManager.IsSynced && currentModuleManager.downloadModuleWaitBox(this, null, out options, false))
                {
                    List<string> downloaded = (List<string>)options[0];
                    Dictionary<ChangeType, List<string>> comparison = (Dictionary<ChangeType, List<string>>)options[1];

                    // Any local change to sentences, annotations or references opens the compare
                    // dialog. With none, the user is told nothing will be saved.
                    if (comparison.ContainsKey(ChangeType.AddedLocally) || comparison.ContainsKey(ChangeType.DeletedLocally) || comparison.ContainsKey(ChangeType.AnnotationAddedLocally) || comparison.ContainsKey(ChangeType.AnnotationDeletedLocally) || comparison.ContainsKey(ChangeType.ReferencesAddedLocally) || comparison.ContainsKey(ChangeType.ReferencesDeletedLocally))
                    {

                        RemoteLocalKnowledgeChanges remoteLocalChanges = new RemoteLocalKnowledgeChanges(this, comparison, true);
                        // options[5] holds the database's reasoning configuration. Added sentences
                        // are profile-checked only when that setting's text matches
                        // Materialization.
                        if (comparison.ContainsKey(ChangeType.AddedLocally) && options[5].ToString() == ReasoningConfiguration.Materialization.ToString())
                        {
                            // validateProfile runs in short-circuit mode on the sentences to be
                            // added. Item1 tells whether they all fit the profile, and Item2 is
                            // the set later passed to the dialog's markers.
                            Tuple<bool, HashSet<string>, Dictionary<string, SortedSet<string>>> validationResult = reasonerControl.validateProfile(ProfileValidationOptions.ShortCircuit, true, remoteLocalChanges.ToAdd, true);
                            if (!validationResult.Item1)
                            {
                                if (ShowMaterializationMessage)
                                {
                                    // The warning is sent through the window's Dispatcher so it
                                    // shows on the UI thread. Its checkbox handler lets the user
                                    // turn off ShowMaterializationMessage for the session.
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBoxPro.Show(this, "Some sentences you are trying to add to the database are outside OWL2 RL+ profile. Your database uses OWL RL+ materialization mode. If you save changes, the reasoning maybe incomplete.", 
                                                            "OWL2 RL+ profile violation", MessageBoxButton.OK, MessageBoxImage.Exclamation, "Read help about materialization mode", HelpWindow.HelpTopic.Materialization, 
                                                            "Do not show the warning for this session again.", new RoutedEventHandler(DoNotShowMaterializationMessage_Checked));
                                    }));
                                }
                                // Item2 goes into the sixth marker slot of the "to add" box. The
                                // other marker slots are cleared with null.
                                remoteLocalChanges.txtToAdd.SetValidMarkers(null, null, null, null, null, validationResult.Item2, null, null);
                            }
                        }
                        if (Nullable.Equals(remoteLocalChanges.ShowDialog(), true))
                        {
                            // Sentences, annotations and references are merged into one set, and a
                            // second set holds all removals. Using HashSet drops duplicates before
                            // export.
                            HashSet<string> resultSet = new HashSet<string>(remoteLocalChanges.ToAdd);
                            resultSet.UnionWith(remoteLocalChanges.ToAddAnnotations);
                            resultSet.UnionWith(remoteLocalChanges.ToAddReferences);

                            HashSet<string> resultSetRemove = new HashSet<string>(remoteLocalChanges.ToRemove);
                            resultSetRemove.UnionWith(remoteLocalChanges.ToRemoveAnnotations);
                            resultSetRemove.UnionWith(remoteLocalChanges.ToRemoveReferences);

                            // Sync checking is paused during the export. The finally block turns
                            // it back on even when the prefix check or the export throws.
                            LordarioCheckSync = false;
                            long newSyncVersion = -1;
                            try
                            {
                            // Ambiguous prefixes stop the export before anything is sent; the
                            // exception travels to the outer catch and its generic message.
                            if (GetRefsStatus() == ReferenceStatus.AmbiguousPrefix)
                            {
                                throw new Exception("The file contains ambiguous prefixes. Knowledge can not be exported to Lordario.");
                            }

                            ExportToLordario exportToLordario = new ExportToLordario(this, resultSet.ToList<string>(), resultSetRemove.ToList<string>());
                            if (exportToLordario.StartExporting(out newSyncVersion))
                            {
                                // After a successful export the local baseline is rebuilt: removed
                                // sentences are taken out of the downloaded list first, then the
                                // additions are merged in.
                                downloaded = downloaded.Except(remoteLocalChanges.ToRemove).ToList<string>();
                                downloaded = downloaded.Union(remoteLocalChanges.ToAdd).ToList<string>();
                                CnlReferenceManager newRefMan = new CnlReferenceManager();
                                // The new reference manager is built from the editor's current
                                // prefix-to-namespace map, so the stored state matches what was
                                // just exported.
                                newRefMan.AddReferences(getFEpfx2nsManager(true), true);
                                currentModuleManager.setCurrentSyncState(downloaded, annotMan, newRefMan, comparison);
                                // Annotations are marked unmodified so they do not show up as
                                // local changes on the next save.
                                annotMan.AssumeNotModifiedNow();
                                lastLordarioSyncVersion = newSyncVersion;
                            }
                            }
                            finally
                            {
                                LordarioCheckSync = true;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("No changes were detected in the module you are editing, nothing will be saved.", "No Changes Detected", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else if (!currentModuleManager.IsSynced)
                {
                    MessageBox.Show("You need to refresh the knowledge before", "Resync Needed", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }
            catch (Exception)
            {
                MessageBox.Show("There was some problem while saving the content to Lordario", "Problem while Saving", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void LordarioHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.LordarioMode);
        }
        #endregion

        private void zoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Applies the selected font family and size to the main editor and copies the same Font
        /// into the reasoner and materialized-graph editors, so all three stay identical.
        /// </summary>
        private void comboBoxFontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            float fSize = 12;
            try
            {
                // The handler can fire during loading or before both combos have a selection. When
                // the size text does not parse as a float, nothing changes and the default of 12
                // is never used.
                if (IsLoaded && comboBoxFontName != null && comboBoxFontSize != null && comboBoxFontName.SelectedValue != null && comboBoxFontSize.SelectedValue != null && 
                    float.TryParse(((TextBlock)comboBoxFontSize.SelectedValue).Text, out fSize))
                {
                    // Any exception from building the font is swallowed, leaving the previous font
                    // in place.
                    CnlEditorControl.Font = new Font(((TextBlock)comboBoxFontName.SelectedValue).Text, fSize);
                    reasonerControl.CnlEditorControl.Font = CnlEditorControl.Font;
                    materializedGraphControl.CnlEditorControl.Font = CnlEditorControl.Font;
                }
            }
            catch (Exception)
            {
            }
        }

        private void showLineNumerButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing it with true maps the indeterminate (null)
            // state to hiding line numbers.
            CnlEditorControl.ShowLineNumbers = showLineNumerButton.IsChecked == true;
        }

        private void buttonGrowFont_Click(object sender, RoutedEventArgs e)
        {
            // The index is clamped so growing stops at the last size in the list; shrinking below
            // stops at index 0.
            if (comboBoxFontSize.SelectedIndex < comboBoxFontSize.Items.Count - 1)
            {
                comboBoxFontSize.SelectedIndex = comboBoxFontSize.SelectedIndex + 1;
            }
        }

        private void buttonShrinkFont_Click(object sender, RoutedEventArgs e)
        {
            if (comboBoxFontSize.SelectedIndex > 0)
            {
                comboBoxFontSize.SelectedIndex = comboBoxFontSize.SelectedIndex - 1;
            }
        }

        private void buttonUpdateReferences_Click(object sender, RoutedEventArgs e)
        {
            UpdateReferences();
        }

        /// <summary>
        /// Opens the help topic suggested for the violation. When the suggestion is
        /// WordkindNotFound, the RL mode topic is shown instead.
        /// </summary>
        private void CnlEditorControl_HelpPressed(object sender, HelpPressedEventArgs e)
        {
            HelpWindow.HelpTopic goTo = HelpWindow.GetSuggestion(e.violationType);
            if (goTo != HelpWindow.HelpTopic.WordkindNotFound)
            {
                HelpWindow.ShowHelp(goTo);
            }
            else
            {
                HelpWindow.ShowHelp(HelpWindow.HelpTopic.RLmode);
            }
        }

        /// <summary>
        /// When the main tab becomes active, every other tab in the document pane is deselected and
        /// deactivated.
        /// </summary>
        public void MainTab_isActive(object sender, EventArgs e) 
        {
            LayoutAnchorable layoutAnchorableFPR = (LayoutAnchorable)sender;
            if (layoutAnchorableFPR.IsActive)
            {
                deselectAllTabs(layoutAnchorableFPR);
            }
        }

        /// <summary>
        /// Shows the Diagram ribbon group and selects its first visible item while a diagram tab is
        /// active. When the tab loses focus, it hides the group and returns the ribbon to the Home
        /// tab.
        /// </summary>
        public void DiagramTab_isDiagramActive(object sender, EventArgs e)
        {
            LayoutAnchorable layoutAnchorableFPR = (LayoutAnchorable)sender;
            if (layoutAnchorableFPR.IsActive)
            {
                deselectAllTabs(layoutAnchorableFPR);
                DiagramGroup.Visibility = System.Windows.Visibility.Visible;
                ribbon.SelectedTabItem = DiagramGroup.FirstVisibleItem;

                // Materialize is enabled only for the document's own diagram; reference diagrams,
                // titled with the reference prefix, keep it disabled.
                if (layoutAnchorableFPR.Title.Equals(doc_Diagram_String))
                {
                    btnDiagram_Materialize.IsEnabled = true;
                }
                else
                {
                    btnDiagram_Materialize.IsEnabled = false;
                }
            }
            else
            {
                DiagramGroup.Visibility = System.Windows.Visibility.Collapsed;
                ribbon.SelectedTabItem = homeTabItem;
            }
        }

        /// <summary>
        /// Passing null deselects every tab; otherwise every tab except activeOne is cleared. Tabs
        /// are compared by reference.
        /// </summary>
        public void deselectAllTabs(LayoutAnchorable activeOne = null)
        {
            lock (lockAnchorable)
            {
                foreach (LayoutAnchorable layoutAnchorableFPR2 in documentPane.Children)
                {
                    // Each tab is cleared of both selection and activation, so only activeOne can
                    // still appear active.
                    if (activeOne == null || activeOne != layoutAnchorableFPR2)
                    {
                        layoutAnchorableFPR2.IsSelected = false;
                        layoutAnchorableFPR2.IsActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// find specific window inside document pane using wndName
        /// return true if found window has been opened; otherwise return false.
        /// </summary>
        /// <param name="wndName"></param>
        /// <returns></returns>
        public bool findExistingTab(String wndName)
        {
            lock (lockAnchorable)
            {
                foreach (LayoutAnchorable layoutAnchorableFPR2 in documentPane.Children)
                {
                    if (layoutAnchorableFPR2.Title.Equals(wndName))
                    {                        
                        // A hidden tab is shown again before it is selected, so reopening a
                        // diagram brings back the existing tab instead of creating another one.
                        if (layoutAnchorableFPR2.IsHidden) {
                            layoutAnchorableFPR2.Show();
                        }
                        layoutAnchorableFPR2.IsSelected = true;
                        layoutAnchorableFPR2.IsActive = true;
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Get activated DiagramViewControl
        /// return activated diagramView; null if no activated diagram exist.
        /// </summary>
        /// <returns></returns>
        public DiagramViewControl getDiagramViewControl()
        {
            lock (lockAnchorable)
            {
                foreach (LayoutAnchorable layoutAnchorableFPR2 in documentPane.Children)
                {
                    if (layoutAnchorableFPR2.Title.Equals(doc_Diagram_String) || layoutAnchorableFPR2.Title.StartsWith(ref_Diagram_StringPrefix))
                    {
                        if (layoutAnchorableFPR2.IsActive)
                        {
                            // Diagram tabs wrap their control in a Border, as built by
                            // createDiagramWnd; the as cast yields null if the child is some other
                            // control.
                            return ((Border)layoutAnchorableFPR2.Content).Child as DiagramViewControl;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// To create diagam window
        /// </summary>
        /// <param name="prefix"></param>
        public void openNewDiagram(bool isDiagram, string prefix = null)
        {
            // Diagrams need either a computed taxonomy or a materialized reasoner. Without either,
            // the user is asked to wait and no tab is created.
            if (curTaxonomy == null && !reasonerControl.IsMaterialized)
            {
                MessageBox.Show(this, "File is not loaded completely yet...", "Please wait...", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            deselectAllTabs();

            // The tab title acts as the key: the document diagram has a fixed title, and a
            // reference diagram is titled with the reference prefix followed by the prefix itself.
            String wndName = "";
            if (prefix != null)
            {
                wndName = ref_Diagram_StringPrefix + prefix;
            }
            else
            {
                wndName = doc_Diagram_String;
            }
            // An existing tab with the same title is reused, so each diagram has at most one tab.
            if (findExistingTab(wndName))
            {
                return;
            }

            LayoutAnchorable layoutAnchorableFPR = new LayoutAnchorable(); 
            layoutAnchorableFPR.Content = createDiagramWnd(isDiagram, prefix);
            // The handlers are attached before the tab is added: one keeps the Diagram ribbon
            // group in step with activation, and the other disposes of the tab once it is hidden.
            layoutAnchorableFPR.IsActiveChanged += new EventHandler(DiagramTab_isDiagramActive);
            layoutAnchorableFPR.IsVisibleChanged += new EventHandler(layoutFPR_Hidden);
            layoutAnchorableFPR.Title = wndName;
            layoutAnchorableFPR.CanFloat = false;
            layoutAnchorableFPR.CanHide = true;
            layoutAnchorableFPR.CanClose = true;
            layoutAnchorableFPR.CanAutoHide = false;
            layoutAnchorableFPR.IsSelected = true;
            layoutAnchorableFPR.IsActive = true;
            String iconpath = "/Images/2014/Diagram_Window16.png"; 
            layoutAnchorableFPR.IconSource = new BitmapImage(new Uri(iconpath, UriKind.Relative));

            documentPane.Children.Add(layoutAnchorableFPR);            
        }

        /// <summary>
        /// To create diagram window with prefix!= null for displaying the given prefixes reference diagram
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public Border createDiagramWnd(bool isDiagram, string prefix = null)
        {
            Border bdA = new Border();
            DiagramViewControl dialogDV = new DiagramViewControl(isDiagram, prefix);
          
            if (isDiagram)
            {
                dialogDV.Name = "wnd_CNLDiagram";
            }
            else
            {
                dialogDV.Name = "wnd_RefDiagram";
            }
            // Initialize receives this window before the control is shown inside the Border.
            dialogDV.Initialize(this);

            bdA.Child = dialogDV;

            return bdA;
        }
        /// <summary>
        /// Closes a diagram tab once it has been hidden while not selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layoutFPR_Hidden(object sender, EventArgs e)
        {
            LayoutAnchorable layoutFPR = (LayoutAnchorable)sender as LayoutAnchorable;
            if (layoutFPR.IsSelected == false)
            {
                if (layoutFPR.IsHidden == true)
                {
                    // Deactivating the tab and calling the activation handler directly hides the
                    // Diagram ribbon group and returns the ribbon to Home.
                    layoutFPR.IsActive = false;
                    DiagramTab_isDiagramActive(layoutFPR, e);

                    // Clearing the content and removing the tab from its parent means
                    // findExistingTab will not find it, so the next openNewDiagram builds a new
                    // diagram.
                    layoutFPR.Content = null;

                    // Detach from the parent
                    var parent = layoutFPR.Parent;
                    if (parent != null)
                    {
                        parent.RemoveChild(layoutFPR);
                    }
                }

            }
        }

        #region CnlEditorControl ReferenceClick Event

        /// <summary>
        /// Builds a WinForms context menu for a clicked reference: open or import the referenced
        /// file, validate it, add it to the collection, draw it, show its diagram, browse for a
        /// replacement, and pick from the .encnl files under the current file's folder.
        /// </summary>
        private void CnlEditorControl_ReferenceClick(object sender, ReferenceClickEventArgs e)
        {
            List<WinForms.MenuItem> menuItems = new List<WinForms.MenuItem>();                   
            
            try
            {
                bool wasDone = false;
                string fullPath = e.OntologyUri;
                // A relative reference is resolved against the current file's folder. For example,
                // "..\lib\a.encnl" next to "C:\w\doc\main.encnl" becomes "C:\w\lib\a.encnl".
                if (FilePath != null && !new Uri(e.OntologyUri, UriKind.RelativeOrAbsolute).IsAbsoluteUri)
                {
                    fullPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(FilePath), fullPath));
                }
                if (File.Exists(fullPath) && Path.GetExtension(fullPath) == ".encnl")
                {
                    menuItems.Add(new WinForms.MenuItem("Open In New Window", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            // Starts another instance of the running executable with the quoted
                            // path as its argument.
                            Process.Start(Assembly.GetEntryAssembly().Location, "\"" + fullPath + "\"");
                        })));

                    wasDone = false; 
                }
                if (!wasDone)
                {
                    menuItems.Add(new WinForms.MenuItem("Import In a New FE Window", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            Process.Start(Assembly.GetEntryAssembly().Location, "\"" + fullPath + "\"");
                        })));
                }
            }
            catch { }
            // These items come after the try block, so they are added even when resolving the path
            // threw and the open and import items were skipped.
            menuItems.Add(new WinForms.MenuItem("Validate!", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            ValidateReference(e, false);
                        })));

            menuItems.Add(new WinForms.MenuItem("Add to the Collection", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            ValidateReference(e, true);
                        })));

            menuItems.Add(new WinForms.MenuItem("Draw this reference!", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            // When a validation is running, the click does nothing. The flag is
                            // read under validateLock.
                            lock (validateLock)
                            {
                                if (validateStarted)
                                {
                                    return;
                                }
                            }

                            // Drawing needs the parsed reference trees; until reference parsing
                            // finishes, the lookup below cannot be served.
                            if (!concurrentActiveTagsReady)
                            {
                                MessageBox.Show(this, "Fluent Editor is currently parsing the references in the file. Please wait the reference parsing to finish before attempting to draw the reference.", "Cannot draw while parsing reference", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }

                            // The reference's parsed tree is turned back into controlled-English
                            // text, which is the script input for the drawing plugin.
                            Paragraph parsedRef = ReferenceManager.LoadedDlAsts[e.OntologyUri];
                            String refENWords = tools.GetENDLFromAst(parsedRef, false, null);
                                                        
                            // Only one R script runs at a time. The engine state is set to running
                            // before the plugin is chosen, so a second click is refused in the
                            // meantime.
                            if (RPluginFactory.EngineBlock.GetState().Equals(EngineBlock.States.IsRunning))
                            {
                                MessageBox.Show("An script is already executing in background, please wait until it's done!");
                                return;
                            }
                            RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsRunning);

                            lock (safeExecution)
                            {
                                // The first plugin whose name contains "draw", ignoring case, is
                                // used.
                                String drawrPledName = Rplugins.Keys.FirstOrDefault((i) => i.ToLower().Contains("draw"));
                                if (drawrPledName != null)
                                {
                                    RPluginRun(drawrPledName, refENWords);
                                }
                                else
                                {
                                    // With no drawing plugin, the state is reset to finished so
                                    // that later scripts are not blocked.
                                    RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                                    SetRLordarioStatus(RLordarioStatus.Error, "No R plug-in draws references.");
                                }
                            }
                            
                        })));

            menuItems.Add(new WinForms.MenuItem("Diagram of this reference", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            openNewDiagram(false, e.Prefix);
                        })));

            menuItems.Add(new WinForms.MenuItem("Browse...", new EventHandler(
                        delegate(object sn, EventArgs ev)
                        {
                            // When the chosen file shares a drive root with the current file, the
                            // reference is stored as a relative path; otherwise, or for an unsaved
                            // file, the absolute path is used.
                            if (openFileDialog.ShowDialog() == WinForms.DialogResult.OK)
                            {
                                if (FilePath != null)
                                {
                                    Uri current = new Uri(FilePath);
                                    string currentRoot = Path.GetPathRoot(FilePath);
                                    string selectedRoot = Path.GetPathRoot(openFileDialog.FileName);
                                    if (currentRoot == selectedRoot)
                                    {
                                        // MakeRelativeUri returns an escaped, forward-slash path.
                                        // Example: main at "C:\d\main.encnl" and selection
                                        // "C:\d\sub\x y.encnl" give "sub/x%20y.encnl", which
                                        // becomes ".\sub\x y.encnl".
                                        string relUrip = current.MakeRelativeUri(new Uri(openFileDialog.FileName)).ToString();
                                        string relativeToParentFolderPath = Uri.UnescapeDataString(relUrip).Replace(@"/", @"\");
                                        e.OntologyUri = Path.Combine(@".\", relativeToParentFolderPath);
                                    }
                                    else
                                    {
                                        e.OntologyUri = openFileDialog.FileName;
                                    }
                                }
                                else
                                {
                                    e.OntologyUri = openFileDialog.FileName;
                                }
                                // A reference without a prefix gets the file name without its
                                // extension, for example "x y" for "x y.encnl".
                                if (string.IsNullOrEmpty(e.Prefix))
                                {
                                    e.Prefix = Path.GetFileNameWithoutExtension(e.OntologyUri);
                                }
                                // The namespace is wrapped in single quotes before the callback
                                // hands the edited arguments back to the editor.
                                e.Namespace = "'" + e.Namespace + "'";
                                e.Callback(e);
                            }
                        })));

            if (FilePath != null)
            {
                menuItems.Add(new WinForms.MenuItem("-"));
                string fileDir = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrWhiteSpace(fileDir))
                {
                    // recurse fills items with the .encnl files in pth and a submenu for each
                    // subfolder. delt tracks the same location as a path relative to the current
                    // file's folder. It returns true when it added nothing.
                    recurse = (pth, delt, items) =>
                    {
                        bool res = true;
                        foreach (string directory in Directory.GetDirectories(pth))
                        {
                            List<WinForms.MenuItem> childItems = new List<WinForms.MenuItem>();
                            // A subfolder is added only when its recursive call returned false, so
                            // folders without usable files never appear in the menu.
                            if (!recurse(Path.Combine(pth, Path.GetFileName(directory)), Path.Combine(delt, Path.GetFileName(directory)), childItems))
                            {
                                WinForms.MenuItem subItem = new WinForms.MenuItem(Path.GetFileName(directory), childItems.ToArray());
                                items.Add(subItem);
                                res = false;
                            }
                        }
                        // Only the top directory level is searched here; deeper levels come from
                        // the recursive calls above.
                        foreach (string file in Directory.GetFiles(pth, "*.encnl"))
                        {
                            // The file being edited is left out, so a document cannot reference
                            // itself from this list.
                            if (file != FilePath)
                            {
                                // The loop variable is copied so the handler uses its own file
                                // name.
                                String nfile = file;
                                items.Add(new WinForms.MenuItem(Path.GetFileName(file), new EventHandler(
                                    delegate(object sn, EventArgs ev)
                                    {
                                        if (string.IsNullOrEmpty(e.Prefix))
                                        {
                                            e.Prefix = Path.GetFileNameWithoutExtension(nfile);
                                        }
                                        // The reference becomes the relative path, for example
                                        // ".\sub\x.encnl" for x.encnl in the sub folder.
                                        e.OntologyUri = Path.Combine(delt, Path.GetFileName(nfile));
                                        e.Callback(e);
                                    })));
                                res = false;
                            }
                        }
                        return res;
                    };
                    // The walk starts at the current file's folder with ".\" as the relative base.
                    // The separator added above stays even if no files are found.
                    recurse(fileDir, @".\", menuItems);
                }
            }

            // The menu opens at the click's X and Y coordinates, relative to the editor control.
            WinForms.ContextMenu ctxMen = new WinForms.ContextMenu(menuItems.ToArray());
            ctxMen.Show(this.CnlEditorControl, new System.Drawing.Point(e.X, e.Y));
        }

        #endregion
    }
}
