/*
 * Holds the ribbon-facing half of the main editor window: startup, ribbon command handlers, pane
 * display, file and e-mail actions, export buttons, and switching Lordario mode on and off.
 * window_Loaded runs the start-up sequence and starts two timers: a one-shot timer that starts the
 * update checks, and the autorecovery timer that saves modified text. Edit commands (undo, redo,
 * copy, cut, paste, select all) go to whichever embedded editor has focus, found by
 * GetFocuesedCnlEditor. Find, replace, format and print always act on the main editor.
 * activateLordarioMode and closeLordarioConnection form a pair that swaps the taxonomy panes,
 * starts or stops the sync thread, and stops or restarts autosave through the shared
 * autorecoveryTimer.
 */
using AppLimit.NetSparkle;
using Drasatro;
using CommandLine;
using FluentEditor2015.LordarioInterop;
using FluentEditor2015.Properties;
using FluentEditor2015.UserSupport;
using Fluent;
using Microsoft.Win32;
using RDotNet;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Lordario;
using static Lordario.CNLClientUtils;
using Lordario.Collections;
using System.Resources;
using Lordario.LogManagement;
using Lordario.OntologyUploader;
using Lordario.UserManagement;
using Path = System.IO.Path;
using Lordario.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Action = System.Action;
using Application = System.Windows.Application;
using Clipboard = Fluent.Clipboard;
using Color = System.Windows.Media.Color;
using ContextMenu = Fluent.ContextMenu;
using ContextMenuItem = Fluent.ContextMenuItem;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using DragEventHandler = System.Windows.Forms.DragEventHandler;
using FileDialog = Microsoft.Win32.FileDialog;
using ToolTipService = System.Windows.Controls.ToolTipService;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Xceed.Wpf.AvalonDock.Layout;


namespace FluentEditor2015
{
    using WpfMenuItem = System.Windows.Controls.MenuItem;

    using WpfMessageBox = System.Windows.MessageBox;





    /// <summary>
    /// Interaction logic for FluentEditor2Window.xaml
    /// </summary>
    public partial class FluentEditor2Window : RibbonWindow, IInvokable
    {
        #region loading and initializing ui
        private void SetFocusToCurWindow()
        {
            // Records this window as the current one; window_Loaded calls it after the recovery
            // and welcome windows are created.
            _currentFluentEditor2Window = this;
        }
        /// <summary>
        /// The order matters: CNL setup, recent connections, mainForm_Load and InitializeTools run
        /// before any file named at start-up is opened. The recovery and welcome windows, proxies
        /// and timers come only after that file has been loaded.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            var reasoner = CurrentReasoner;
            _initializeCNL();
            LoadRecentLordarioConnections();

            mainForm_Load(this, new EventArgs());
            InitializeTools();

            comboBoxFontName.Items.Clear();
            // The font scan is queued on the dispatcher, so it runs after Loaded returns instead
            // of holding up the first render. It measures every installed family.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                int consolasIndex = -1;
                int courierNewIndex = -1;
                foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
                {
                    // Families without a regular style are skipped, because the 16-point Font
                    // below is built in the regular style.
                    if (family.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                    {
                        float widthDiff;
                        using (var font = new System.Drawing.Font(family, 16f))
                        {
                            var wideSize = TextRenderer.MeasureText("WWW", font);
                            // TextRenderer returns integer widths, so the difference is a whole
                            // number and only a difference of 0 passes the test below. That
                            // happens when "WWW" and "..." render equally wide, as in a
                            // fixed-width font; with a proportional font "WWW" is wider and the
                            // font is left out.
                            widthDiff = wideSize.Width - TextRenderer.MeasureText("...", font).Width;
                        }
                        if (Math.Abs(widthDiff) < 3e-45f)
                        {
                            int index = comboBoxFontName.Items.Add(new System.Windows.Controls.TextBlock() { Text = family.Name, Tag = "All Fonts" });
                            if (family.Name.ToLower() == "consolas")
                                consolasIndex = index;
                            if (family.Name.ToLower() == "courier new")
                                courierNewIndex = index;
                        }
                    }
                }
                // Consolas is preferred, then Courier New, then the first listed font. Example:
                // Courier New at index 3 with no Consolas gives index 3. Finding both gives
                // Consolas.
                comboBoxFontName.SelectedIndex = consolasIndex == -1 ? (courierNewIndex == -1 ? 0 : courierNewIndex) : consolasIndex;
            }));

            if (!string.IsNullOrEmpty(App.WhatToLoad))
            {
                try
                {
                    // WhatToLoad is cleared only after a successful open; on FileNotFoundException
                    // it keeps its value, and only that exception is caught here.
                    App.OpenFile(App.WhatToLoad);
                    App.WhatToLoad = "";
                }

                catch (FileNotFoundException)
                {
                    WpfMessageBox.Show("File not found: " + App.WhatToLoad, "File not found", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            if (!string.IsNullOrEmpty(App.ArgumentMessage))
            {
                WpfMessageBox.Show(App.ArgumentMessage, "Error during parsing the arguments.", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The argument error is cleared after it is shown, so it appears once.
                App.ArgumentMessage = null;
            }

            createRecoveryWindow();

            createWelcomeWindow();
            setGlobalProxy(true);
            setLocalProxy(true, null);

            SetFocusToCurWindow();

            // One-shot timer: the first tick after 3 seconds starts the update check, and dt_Tick
            // stops the timer.
            var dt = new DispatcherTimer();
            dt.Tick += dt_Tick;
            dt.Interval = TimeSpan.FromMilliseconds(3000);
            dt.Start();

            // The autosave interval comes from autosaveEveryMiliseconds. activateLordarioMode
            // stops this timer and closeLordarioConnection restarts it.
            autorecoveryTimer = new DispatcherTimer();
            autorecoveryTimer.Tick += autorecovery_Tick;
            autorecoveryTimer.Interval = TimeSpan.FromMilliseconds(autosaveEveryMiliseconds);
            autorecoveryTimer.Start();

            // The flag is set before the message is queued, so a second Loaded on the same
            // instance doesn't queue it again. The box itself is queued on the dispatcher and runs
            // after loading ends.
            if (ShowFEUpdateList && !isNewFeatureWindowShown)
            {
                isNewFeatureWindowShown = true;
                var curVer = App.ApplicationVersion;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxPro.Show(this, NewFeatureList.FE_NEW_FEATURES_INTRO + NewFeatureList.FE_NEW_FEATURES,
                    "New Features in Fluent Editor 2014 R4", MessageBoxButton.OK, MessageBoxImage.Asterisk,
                        "Check out the details in the help section.", HelpWindow.HelpTopic.Main, "Don't show this window again.",
                        DoNotShowFEUpdateList_Checked);
                }));
            }
        }
        /// <summary>
        /// Guards dt_Tick so that CheckForNewVersionOnStartup runs only on the first tick, even if
        /// one more tick fires before Stop takes effect.
        /// </summary>
        bool windowRendered1stTime = false;
        private void dt_Tick(object sender, EventArgs e)
        {
            if (!windowRendered1stTime)
            {
                windowRendered1stTime = true;
                CheckForNewVersionOnStartup();
                (sender as DispatcherTimer).Stop();
            }
        }
        /// <summary>
        /// Saves only while the main editor reports unsaved changes; an unchanged document leaves
        /// the recovery data alone. Lordario mode stops this timer, so no autosave happens there.
        /// </summary>
        private void autorecovery_Tick(object sender, EventArgs e)
        {
            var fn = FilePath;
            if (CnlEditorControl.IsModified)
                AutoRecovery.AtomicAutosave(fn, this);
        }
        #endregion loading and initializing ui

        #region checking for new version
        /// <summary>
        /// Kept in a field so the update loop started below stays reachable after this method
        /// returns.
        /// </summary>
        Sparkle _sparkle;
        private void CheckForNewVersionOnStartup()
        {
            // Sparkle gets an invoker that runs its callbacks synchronously on this window's
            // dispatcher. It also gets a callback whose result is the return value of SetupNew.
            _sparkle = new Sparkle(a => Dispatcher.Invoke(a), () =>
            {
                return this.SetupNew();
            }, App.UpdateFileLocation);

            _sparkle.ShowDiagnosticWindow = false;
            // Forces one check at once, then repeats every 24 hours while the loop runs; the next
            // line makes one more explicit check.
            _sparkle.StartLoop(doInitialCheck: true, forceInitialCheck: true, interval: TimeSpan.FromHours(24));
            Sparkle.CheckForUpdate_extCall();
            // The update-check service (its endpoint in the program's configuration; none: no such check).
            try
            {
                // The generated SOAP client's constructor throws InvalidOperationException when no
                // endpoint is configured; the catch below turns that into a skipped check.
                var appCheckClient = new AppVersionCheck.AppVersionCheckSoapClient();
                appCheckClient.CheckForNewAppVersionCompleted += appCheckClient_CheckForNewAppVersionCompleted;
                appCheckClient.CheckForNewAppVersionAsync(App.ApplicationGlobalID, App.ApplicationVersion, true);
            }
            catch (InvalidOperationException)
            {
            }
            return;
        }
        private void appCheckClient_CheckForNewAppVersionCompleted(object sender, AppVersionCheck.CheckForNewAppVersionCompletedEventArgs e)
        {
            // Results that were cancelled or failed are dropped without a message.
            if (e.Cancelled == false)
            {
                if (e.Error == null)
                {
                    string newVersion = e.Result;
                    // Any difference after trimming opens the dialog, not only a higher version.
                    // Example: "4.1" against "4.1 " shows nothing, while "4.0" against "4.1" shows
                    // it either way round.
                    if (newVersion.Trim() != App.ApplicationVersion.Trim())
                    {
                        // The dialog is queued on the current editor window's dispatcher; its
                        // owner is this window, and it opens modally.
                        CurrentEditor2Window.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            VersionInfoWindow vInfoWindow = new VersionInfoWindow();
                            vInfoWindow.CurrentAppVersion = App.ApplicationVersion;
                            vInfoWindow.AvailableAppVersion = newVersion;
                            vInfoWindow.Owner = this;
                            vInfoWindow.ShowDialog();
                        }));
                    }
                }
            }
        }
        #endregion checking for new version

        /// <summary>
        /// Maps Text onto the window title, so code that sets Text changes the title bar.
        /// </summary>
        public string Text
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }
        /// <summary>
        /// Reads and writes the main editor's whole text; side panes aren't affected.
        /// </summary>
        internal string DocumentText
        {
            get
            {
                return CnlEditorControl.Text;
            }
            set
            {
                CnlEditorControl.Text = value;
            }
        }

        internal ListView listView
        {
            get
            {
                return taxonomyTree.ListView;
            }
        }

        internal ReferenceExplorerView referenceExplorerView
        {
            get
            {
                return refElemList.refElements;
            }
        }

        internal SWRLDebuggerView swrlDebuggerView
        {
            get
            {
                return swrlDebuggerlControl.swrlDebuggerView;
            }
        }

        private void OnScreenTipHelpPressed(object sender, ScreenTipHelpEventArgs e)
        {
            // The help topic is cast to a string and passed to Process.Start, which opens it
            // through the shell; a topic that isn't a string throws InvalidCastException.
            Process.Start((string)e.HelpTopic);
        }

        private void OnSplitClick(object sender, RoutedEventArgs e)
        {

            WpfMessageBox.Show("Split Clicked!!!");
        }

        private void OnUnfreezeClick(object sender, RoutedEventArgs e)
        {
            // Clears the snapped state that OnFreezeClick sets on the aliased Clipboard type.
            Clipboard.IsSnapped = false;
        }

        private void OnFreezeClick(object sender, RoutedEventArgs e)
        {
            Clipboard.IsSnapped = true;
        }

        #region edit ribbon tab event handlers
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the window held in CurrentEditor2Window, which isn't necessarily the window
            // that raised the command.
            CurrentEditor2Window.Close();
        }

        #endregion

        #region panes, display stuff
        private void taxonomyTreeButton_Click(object sender, RoutedEventArgs e)
        {
            // While the taxonomy is enabled, the remote taxonomy browser pane is used in Lordario
            // mode and the local taxonomy pane otherwise. In both cases the pane is activated if
            // already visible, or docked on the right if not.
            if (TaxonomyEnabled)
                if (IsLordarioMode)
                {
                    paneTaxonomyBrowser.Show();
                    if (paneTaxonomyBrowser.IsVisible)
                        paneTaxonomyBrowser.IsActive = true;
                    else
                        paneTaxonomyBrowser.AddToLayout(dockManager, AnchorableShowStrategy.Most | AnchorableShowStrategy.Right);
                }
                else
                {
                    paneTaxonomy.Show();
                    if (paneTaxonomy.IsVisible)
                        paneTaxonomy.IsActive = true;
                    else
                        paneTaxonomy.AddToLayout(dockManager, AnchorableShowStrategy.Most | AnchorableShowStrategy.Right);
                }
            else if (!IsLordarioMode)
            {
                // Reached only when the taxonomy is disabled outside Lordario mode; in Lordario
                // mode with the taxonomy disabled the click does nothing.
                var messageBoxResult = WpfMessageBox.Show(this, "Do you want to open the taxonomy window? Ontology has more than 1000 axioms. " +
                    "It may significantly slow down Fluent Editor when Taxonomy Window is open. We recommend to close it.", "Open Taxonomy Window?", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    TaxonomyEnabled = true;
                    paneTaxonomy.IsActive = true;
                    paneTaxonomy.Show();
                    // The taxonomy worker is woken only when no import is running. That check is
                    // made under ReferenceParserMonitor, with TaxonomyMonitor taken second, inside
                    // it.
                    lock (ReferenceParserMonitor)
                    {
                        if (!wasImporting)
                        {
                            lock (TaxonomyMonitor)
                            {
                                // The flag is set before PulseAll, so a thread woken from
                                // Monitor.Wait on TaxonomyMonitor can see the request.
                                TaxonomyMonitorChange = true;
                                System.Threading.Monitor.PulseAll(TaxonomyMonitor);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the reasoner, materialized-graph and SPARQL panes in that order and returns the
        /// first whose editor has focus. If none has focus it returns the main editor, so the
        /// result is never null. Undo, redo, cut, copy, paste, select all and the cut/copy state
        /// all go through this method.
        /// </summary>
        private FastColoredTextBoxNS.FastColoredTextBox GetFocuesedCnlEditor()
        {
            if (paneReasoner != null && paneReasoner.Content != null && ((paneReasoner.Content as global::FluentEditor2015.ReasonerControl)).CnlEditorControl.Focused)
                return (paneReasoner.Content as global::FluentEditor2015.ReasonerControl).CnlEditorControl;
            if (paneMaterializedGraph != null && paneMaterializedGraph.Content != null && ((paneMaterializedGraph.Content as global::FluentEditor2015.MaterializedGraphControl)).CnlEditorControl.Focused)
                return (paneMaterializedGraph.Content as global::FluentEditor2015.MaterializedGraphControl).CnlEditorControl;
            if (paneSparqlQuery != null && paneSparqlQuery.Content != null && ((paneSparqlQuery.Content as global::FluentEditor2015.SparqlControl)).SparqlTextBoxControl.Focused)
                return (paneSparqlQuery.Content as global::FluentEditor2015.SparqlControl).SparqlTextBoxControl;
            return CnlEditorControl;
        }

        private void reasonerButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneReasoner);
        }

        private void materializedGraphButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneMaterializedGraph);
        }
        private void annotationsButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneAnnotations);
        }

        private void xmlPreviewButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneXmlPreview);
        }

        private void serverButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneServer);
        }

        private void btnCNLDiagram_Click(object sender, RoutedEventArgs e)
        {
            this.openNewDiagram(true);
        }

        public void UpdateDiagramWindowGraph()
        {
            var diagramWindow = this.getDiagramViewControl();
            if (diagramWindow != null)
                diagramWindow.UpdateOntologyGraph();
        }

        private void btnDebugger_Click(object sender, RoutedEventArgs e)
        {
            // Rule debugging is refused under the OWL-DL profile; the method returns before the
            // debugger is cleared or any materialization runs.
            if (MaterializationMode == global::Lordario.Configuration.ReasoningConfiguration.OWLDL)
            {
                MessageBoxPro.Show(this, "In OWL-DL profile SWRL rules cannot be debugged. Please select "
                    + "OWL-RL+ reasoning mode.", "OWL-DL profile incompatible with rule debugging", MessageBoxButton.OK,
                    MessageBoxImage.Information, "Read more about SWRL rules debugging in the help", HelpWindow.HelpTopic.SWRLDebugger);
                return;
            }
            swrlDebuggerlControl.clear();
            (paneMaterializedGraph.Content as MaterializedGraphControl).DoMaterializationOnly(true, true, true, false);
            displayAnchorable(paneSWRLDebugger);
            return;
        }

        private void btnActiveRules_Click(object sender, RoutedEventArgs e)
        {
            if (MaterializationMode == global::Lordario.Configuration.ReasoningConfiguration.OWLDL)
            {
                MessageBoxPro.Show(this, "In OWL-DL profile Active rules cannot be executed. Please select "
                    + "OWL-RL+ reasoning mode.", "OWL-DL profile incompatible with active rule execution", MessageBoxButton.OK,
                    MessageBoxImage.Information, "Read more about actives rules in Fluent Editor in the help", HelpWindow.HelpTopic.ActiveRules);
                return;
            }
            // Like btnDebugger_Click, but with the last materialization argument set to true, and
            // the active-rules pane is shown as well as the debugger pane.
            swrlDebuggerlControl.clear();
            (paneMaterializedGraph.Content as MaterializedGraphControl).DoMaterializationOnly(true, true, true, true);
            displayAnchorable(paneSWRLDebugger);
            displayAnchorable(paneActiveRules);
            return;
        }

        private void btnOpenDebuggerWnd_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneSWRLDebugger);
        }
        private void btnOpenActiveRules_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneActiveRules);
        }

        /// <summary>
        /// Used for the bottom panes: a hidden pane is shown and nothing else is done; a visible
        /// one is activated; any other pane is docked at the bottom. The taxonomy panes are docked
        /// on the right instead.
        /// </summary>
        private void displayAnchorable(Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable la)
        {
            if (la.IsHidden)
            {
                la.Show();
                return;
            }
            if (la.IsVisible)
            {
                la.IsActive = true;
            }
            else
            {
                la.AddToLayout(dockManager, AnchorableShowStrategy.Most | AnchorableShowStrategy.Bottom);
            }
        }


        #endregion panes, display stuff

        #region file ribbon tab event handlers

        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowHelp();
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A document that has never been saved has no path, so Save falls back to Save As.
            if (FilePath == null)
            {
                SaveAs();
                return;
            }
            SaveFile(FilePath, true);
        }
        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled only when there are unsaved changes; it stays disabled while the
            // editor doesn't exist yet during start-up.
            e.CanExecute = CnlEditorControl != null && CnlEditorControl.IsModified;
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAs();
        }

        internal void SendEmail()
        {
            try
            {
                // An empty document is never attached; the user gets a message instead.
                if (this.CnlEditorControl.Text != "")
                {
                    string path = "";
                    if (FilePath == null)
                    {
                        // An unsaved document is written through SaveAsTmp, and the attachment
                        // path is built as the temp folder plus documentName. A saved document is
                        // saved again first, so the attachment holds the current text.
                        SaveAsTmp();
                        path = System.IO.Path.GetTempPath() + documentName;
                    }
                    else
                    {
                        SaveFile(FilePath, true);
                        path = FilePath;
                    }

                    RegistryKey rk = null;
                    RegistryKey skey = null;
                    string mailClient = "";
                    string appFilePath = "";
                    string parameters = "";
                    RegistryView view = RegistryView.Registry64;
                    // A 4-byte pointer means a 32-bit process, which then uses the 32-bit registry
                    // view.
                    if (IntPtr.Size == 4)
                        view = RegistryView.Registry32;

                    rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);
                    // Registry.GetValue returns null when the key is missing, and "none" when the
                    // key exists without a default value. A missing user key falls back to the
                    // machine key; "none" goes on to the client check and ends at the message in
                    // the last branch.
                    var keyValue = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Clients\\Mail", "", "none");


                    if (keyValue == null)
                    {
                        keyValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Clients\\Mail", "", "none");
                        if (keyValue == null)
                        {
                            WpfMessageBox.Show("Cannot send an e-mail. To use this function, either Microsoft Outlook or Mozilla Thunderbird should be installed on your PC.",
                            "Cannot send an e-mail", MessageBoxButton.OK,
                             MessageBoxImage.Warning);
                            return;
                        }
                    }

                    // The default mail client name is lowercased, so the substring tests below
                    // ignore case. Example: a name containing "Outlook" matches the first branch.
                    mailClient = keyValue.ToString().ToLower();


                    if (mailClient.IndexOf("outlook") > -1)
                    {
                        rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                        skey = rk.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.exe");
                        if (skey != null)
                        {
                            // The default value of the App Paths key is read as the program's
                            // path. When that key is missing, the path stays empty and nothing is
                            // launched.
                            appFilePath = (string)skey.GetValue("");
                            string attachment = path;
                            if (appFilePath != "")
                                parameters = " /a \"" + attachment + "\"";
                        }

                    }

                    else if (mailClient.IndexOf("thunderbird") > -1)
                    {
                        rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                        skey = rk.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Thunderbird.exe");
                        if (skey != null)
                        {
                            appFilePath = (string)skey.GetValue("");
                            string attachment = path;
                            if (appFilePath != "")
                                parameters = "-compose \"attachment='file:///" + attachment + "'\"";
                        }

                    }
                    else
                    {
                        WpfMessageBox.Show("Cannot send an e-mail. To use this function, either Microsoft Outlook or Mozilla Thunderbird should be installed on your PC.",
                            "Cannot send an e-mail", MessageBoxButton.OK,
                             MessageBoxImage.Warning);
                        return;
                    }

                    // The client starts only when both a program path and arguments were found.
                    // With UseShellExecute off, the path must point at an executable.
                    if (appFilePath != "" && parameters != "")
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = appFilePath;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = parameters;
                        process.Start();
                    }
                }
                else
                {
                    WpfMessageBox.Show("Your document is empty.", "Your document is empty.", MessageBoxButton.OK,
                             MessageBoxImage.Information);
                }
            }
            catch (Exception)
            {

            }
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Open doesn't show a file dialog; it opens the backstage view on its Open tab.
            this.ribbonBackstage.IsOpen = true;
            ribbonTabControl.SelectedItem = backstageTabItemOpen;

        }
        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetupNew();
        }

        private void CnlEdito_UndoRedoStateChanged(object sender, EventArgs e)
        {
            // Calls setFileName again with the current path each time the editor's undo/redo state
            // changes.
            setFileName(FilePath);

        }
        #endregion file ribbon tab event handlers

        #region home ribbon tab event handlers
        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().Undo();
        }

        private void Undo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetFocuesedCnlEditor().UndoEnabled;
        }

        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().Redo();
        }

        private void Redo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetFocuesedCnlEditor().RedoEnabled;
        }

        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().SelectAll();
        }
        private void Find_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Find and Replace always open on the main editor, even when a side pane's editor has
            // focus.
            CnlEditorControl.ShowFindDialog();
        }

        private void Replace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CnlEditorControl.ShowReplaceDialog();
        }
        #endregion home tab event handlers

        #region print stuff
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // printPrepare runs before each print, so Print and Print Preview go through the same
            // preparation.
            printPrepare();
            // Shows the print dialog only. Print Preview below sets just the preview flag and
            // leaves ShowPrintDialog at the settings' default.
            var settings = new FastColoredTextBoxNS.PrintDialogSettings() { ShowPrintDialog = true, ShowPrintPreviewDialog = false };

            CnlEditorControl.Print(settings);
        }

        private void PrintPreview_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            printPrepare();

            var settings = new FastColoredTextBoxNS.PrintDialogSettings() { ShowPrintPreviewDialog = true };

            CnlEditorControl.Print(settings);
        }
        #endregion print stuff

        #region copy cut paste event handlers
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().Copy();
        }

        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().Cut();
        }
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetFocuesedCnlEditor().Paste();
        }

        private void CanCutCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCutCopy();
        }

        #endregion copy cut stuff

        private void intelisenseButton_Click(object sender, RoutedEventArgs e)
        {
            // The focused editor is cast to CnlEditorControl; if the cast fails, the popup isn't
            // shown.
            var editor = (GetFocuesedCnlEditor()) as CnlEditorControl;
            if (editor != null)
                editor.ShowPopup();
        }

        private void reformatButton_Click(object sender, RoutedEventArgs e)
        {
            CnlEditorControl.Format();
        }

        #region cut copy helpers
        private bool CanCutCopy()
        {
            return GetFocuesedCnlEditor().SelectionLength > 0;
        }

        private void RefreshCutCopy()
        {
            // _canCutCopy remembers the last state, so WPF is asked to re-query CanExecute only on
            // a change. Example: a selection growing from 0 to 5 characters sets it to true and
            // triggers one requery; growing to 8 triggers none; clearing the selection sets it
            // back to false.
            if (GetFocuesedCnlEditor().SelectionLength > 0 && !_canCutCopy)
            {
                _canCutCopy = true;
                CommandManager.InvalidateRequerySuggested();
            }
            else if (GetFocuesedCnlEditor().SelectionLength == 0 && _canCutCopy)
            {
                _canCutCopy = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
        private void CnlEdito_SelectionChangedDelayed(object sender, EventArgs e)
        {
            RefreshCutCopy();
        }
        #endregion cut copy helpers

        #region owl export ribon tab event handlers
        private void ExportHTML_Click(object sender, RoutedEventArgs e)
        {
            SaveAsHtml();
        }
        private void ExportOWL_Click(object sender, RoutedEventArgs e)
        {
            SaveAsOWLXML();
        }

        private void ImportOWL_Click(object sender, RoutedEventArgs e)
        {
            ImportOWL();
        }

        private void ExportRDF_Click(object sender, RoutedEventArgs e)
        {
            SaveAsRDF();
        }
        #endregion owl export stuff

        #region connect to lordario
        public void ExportLordario_Click(object sender, RoutedEventArgs e)
        {
            ExportToLordario export = new ExportToLordario(this);
            // The export writes back a sync version through the out parameter; this handler
            // ignores it.
            long exporterSyncVersion = -1;
            export.StartExporting(out exporterSyncVersion, true);
        }

        private void ReconnectLordario_Click(object sender, RoutedEventArgs e)
        {
            // When the connection fails, the server view is disabled.
            if (!connectToLordario())
                this.serverView.IsEnabled = false;
        }

        public void activateLordarioMode(bool activateDisconnectEvent = false)
        {
            LordarioGroup.Visibility = System.Windows.Visibility.Visible;
            // Shows the Lordario group and selects its first visible item, so the ribbon switches
            // straight to the Lordario commands.
            ribbon.SelectedTabItem = LordarioGroup.FirstVisibleItem;
            StatusBarItemLordarioSync.Visibility = System.Windows.Visibility.Visible;
            StatusBarItemLordario.Visibility = System.Windows.Visibility.Visible;

            LordarioConnectBtn_Ribbon.IsEnabled = false;
            LordarioCloseConnectBtn_Ribbon.IsEnabled = true;
            LordarioClearBtn_Ribbon.IsEnabled = true;
            LordarioSaveBtn_Ribbon.IsEnabled = true;
            LordarioRefreshBtn_Ribbon.IsEnabled = true;

            // Swaps the local taxonomy pane for the remote browser; closeLordarioConnection
            // doesn't swap them back.
            paneTaxonomyBrowser.IsVisible = true;
            paneTaxonomy.IsVisible = false;
            remoteTaxonomyTree.Visibility = System.Windows.Visibility.Visible;
            remoteTaxonomyTree.IsEnabled = true;
            // The browser is created once, with the connection data current at that time, and
            // reused later. Reset runs on every activation.
            if (curTaxonomyBrowser == null)
            {
                curTaxonomyBrowser = new TaxonomyBrowser(tools, currentModuleManager.connData, this);
            }
            curTaxonomyBrowser.Reset();
            remoteTaxonomyTree.SetItemSource(curTaxonomyBrowser.Children);

            taxonomyTree.Visibility = System.Windows.Visibility.Hidden;

            paneServer.IsActive = true;
            serverView.IsEnabled = true;
            paneServer.IsVisible = true;
            setFileName(FilePath, documentName);
            // IsLordarioMode reads this editor flag, so from here on the taxonomy button and other
            // checks treat the window as connected.
            CnlEditorControl.IsLordarioMode = true;
            StartLordarioSyncThread();
            // The disconnect event fires only when the caller asks for it; closeLordarioConnection
            // turns it off again.
            currentModuleManager.connData.fireEvent = activateDisconnectEvent;

            sparqlControl.endPointConnectionString.Content = "Querying Lordario @ " + currentModuleManager.connData.lordarioEndpoint + " : " + currentModuleManager.connData.dbName;
            CnlEditorControl.Format();

            //autosave off in lordario mode
            autorecoveryTimer.Stop();
            // The recovery entry is cleared after the timer stops, so no autosave can write a new
            // entry after the clear.
            AutoRecovery.AtomicClearRecoveryEntry(this);
        }


        public bool IsLordarioMode
        {
            get
            {
                return CnlEditorControl.IsLordarioMode;
            }
        }
        /// <summary>
        /// Undoes activateLordarioMode: the module is cleared, sync stops, the controls are
        /// disabled, and autosave starts again. The method is also called after a failed or
        /// cancelled connect, so it has to work when no connection was made.
        /// </summary>
        private void closeLordarioConnection()
        {
            sparqlControl.endPointConnectionString.Content = " Querying Jena @ editor content";
            // The browser is created only in activateLordarioMode, so it can be null here.
            if (curTaxonomyBrowser != null) curTaxonomyBrowser.Reset();
            CnlEditorControl.IsLordarioMode = false;
            LordarioConnectBtn_Ribbon.IsEnabled = true;
            LordarioCloseConnectBtn_Ribbon.IsEnabled = false;
            LordarioClearBtn_Ribbon.IsEnabled = false;
            LordarioSaveBtn_Ribbon.IsEnabled = false;
            LordarioRefreshBtn_Ribbon.IsEnabled = false;
            serverView.IsEnabled = false;
            remoteTaxonomyTree.IsEnabled = false;
            // Clears the module before refreshing the server view, so the view shows the emptied
            // module.
            currentModuleManager.ClearModule();
            serverView.refreshSignature();
            StatusBarItemLordarioSync.Visibility = System.Windows.Visibility.Collapsed;
            StatusBarItemLordario.Visibility = System.Windows.Visibility.Collapsed;
            currentModuleManager.connData.fireEvent = false;
            StopLordarioSyncThread();
            CnlEditorControl.Format();

            //restore autosave
            autorecoveryTimer.Start();
        }

        public bool connectToLordario()
        {
            // Calls the overload with an out result and discards that value, returning only
            // whether the connection succeeded.
            bool dummy = false;
            return this.connectToLordario(out dummy);
        }

        #endregion connect to lordario
    }
}
