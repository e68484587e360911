/*
 * Part of the main editor window class. It holds a background loop that polls a Lordario database
 * for newer knowledge versions, helpers for the window title, CNL language loading and reference
 * status, and the load-time wiring of the editor, taxonomy, reasoner and other panels to window
 * handlers. The sync loop runs on its own thread, reaches the UI only through the Dispatcher, and
 * shares its exit and check flags with Stop under one lock. Editor text changes mark the parsed
 * paragraph stale and set a dirty flag. A line change, focus loss or typed period then runs the
 * delayed text-changed processing.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using FastColoredTextBoxNS;
using Lordario.CNL.DL;
using System.Linq;
using Lordario.Client;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Win32;

using System.ServiceModel;
using Lordario.OWL;
using Fluent;
using Drasatro.OwlApi.Net;
using FluentEditor2015;
using FluentEditor2015.LordarioInterop;
using Xceed.Wpf.AvalonDock.Layout;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Forms.Integration;
using System.Windows.Documents;
using System.Threading;
using AppLimit.NetSparkle;
using FluentEditor2015.RBox;
using System.Diagnostics;
using System.Windows.Threading;
using FluentEditor2015.RBox.RPlugins;


namespace FluentEditor2015
{
    public partial class FluentEditor2Window : Fluent.RibbonWindow, Lordario.Collections.IInvokable
    {
        #region stuff for lordario mode
        /// <summary>
        /// Exit request for the sync loop; it is read and written only under
        /// LordarioSyncThreadLockObj.
        /// </summary>
        private bool LordarioSyncMonitorExit=false;
        private Thread LordarioSyncThread=null;
        /// <summary>
        /// The loop compares each server version with this value; a greater one marks the module as
        /// out of sync.
        /// </summary>
        private long lastLordarioSyncVersion = 0;
        /// <summary>
        /// Gates the out-of-date notice; both accessors take the same lock as the exit flag, so the
        /// sync thread and UI thread see consistent values.
        /// </summary>
        public bool LordarioCheckSync
        {
            get
            {
                lock (LordarioSyncThreadLockObj)
                {
                    return _lordarioCheckSync;
                }
            }
            set
            {
                lock (LordarioSyncThreadLockObj)
                {
                    _lordarioCheckSync=value;
                }
            }
        }




        /// <summary>
        /// Stops any earlier loop, then starts a polling thread. The thread wakes every 100 ms;
        /// when connected with a user name and database name, it asks for the database's knowledge
        /// version at most every 200 ms. Example: lastLordarioSyncVersion is 5, the server reports
        /// 7 and LordarioCheckSync is true, so the module is marked unsynced, the flag is cleared
        /// and a ResyncNeeded status is posted to the UI.
        /// </summary>
        public void StartLordarioSyncThread()
        {
            this.StopLordarioSyncThread();
            lock (LordarioSyncThreadLockObj)
            {
                if (LordarioSyncMonitorExit)
                    return;
                LordarioSyncMonitorExit = false;
            }
            LordarioSyncThread = new Thread(() =>
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // The local copy starts at the last synced value, so nothing is raised until the
                // server reports a higher one; when the database does not exist or the query
                // throws, the previous value is kept.
                long lordarioVersion = lastLordarioSyncVersion;
                while (true)
                {
                    // The stopwatch is reset only inside this branch, so while disconnected or
                    // missing a user or database name, the check runs on the first 100 ms tick
                    // after the conditions hold.
                    if (sw.ElapsedMilliseconds >= 200 && currentModuleManager.connData.IsConnected && !String.IsNullOrWhiteSpace(currentModuleManager.connData.username) && !String.IsNullOrWhiteSpace(currentModuleManager.connData.dbName))
                    {
                        try
                        {
                            if (currentModuleManager.connData.Lordario.IsDatabaseExist(currentModuleManager.connData.dbName))
                                lordarioVersion = currentModuleManager.connData.Lordario.GetKnowledgeVersion(currentModuleManager.connData.dbName);
                        }
                        catch (Exception e)
                        {
                            // Errors go to the connection data instead of ending the thread, so
                            // polling continues.
                            currentModuleManager.connData.NotifyConnectionException(e);
                        }
                        // The check flag is cleared once the module is marked out of date, so the
                        // status is raised once until something sets LordarioCheckSync again.
                        if (LordarioCheckSync && lordarioVersion > lastLordarioSyncVersion)
                        {
                            currentModuleManager.IsSynced = false;
                            LordarioCheckSync = false;
                            // BeginInvoke queues the status change on the UI thread without
                            // blocking the polling thread.
                            this.Dispatcher.BeginInvoke(new Action(() => SetLordarioStatus(LordarioStatus.ResyncNeeded, "The current module is not up to date")));
                        }
                        sw.Reset();
                        sw.Start();
                    }
                    // The exit flag shares its lock with LordarioCheckSync, so Stop and the loop
                    // see consistent values.
                    lock (LordarioSyncThreadLockObj)
                    {
                        if (LordarioSyncMonitorExit)
                            break;
                    }
                    // The sleep sets how often the exit flag is seen, which matches the 100 ms
                    // that Stop waits in Join.
                    System.Threading.Thread.Sleep(100);
                }
            });
            LordarioSyncThread.Start();
        }

        /// <summary>
        /// Sets the exit flag and waits up to 100 ms for a running or sleeping thread to finish. If
        /// the thread is still in one of those states, it is aborted. The flag is then cleared so
        /// that a later StartLordarioSyncThread runs its loop.
        /// </summary>
        public void StopLordarioSyncThread()
        {
            lock (LordarioSyncThreadLockObj)
            {
                LordarioSyncMonitorExit = true;
            }
            if (LordarioSyncThread != null && (LordarioSyncThread.ThreadState == System.Threading.ThreadState.Running || LordarioSyncThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
                LordarioSyncThread.Join(100);
            if (LordarioSyncThread != null && (LordarioSyncThread.ThreadState == System.Threading.ThreadState.Running || LordarioSyncThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
                LordarioSyncThread.Abort();
            // Dropping the reference makes a later Stop call skip the join and abort.
            LordarioSyncThread = null;
            lock (LordarioSyncThreadLockObj)
            {
                LordarioSyncMonitorExit = false;
            }
        }

        #endregion
        #region utilities

        /// <summary>
        /// Returns null until CnlEditorControl exists, so callers that run early receive null.
        /// </summary>
        internal Lordario.CNL.CNLTools tools { get { return CnlEditorControl != null ? CnlEditorControl.tools : null; } }

        public ReferenceStatus GetRefsStatus()
        {
            return RefsBK.RefStatus;
        }

        public void SetRefsStatus(ReferenceStatus status)
        {
            RefsBK.RefStatus = status;
        }
        public void ClearAmbiguousRefs()
        {
            RefsBK.AmbiguousRefs.Clear();
        }
        /// <summary>
        /// Builds a new list on each call, e.g. "en" becomes "EN CNL".
        /// </summary>
        public List<string> CNLLanguages
        {
            get {
                List<string> r = new List<string>();
                foreach (string lang in langs)
                    r.Add(lang.ToUpper() + " CNL");
                return r;
            }
        }
        /// <summary>
        /// Resets the reference status to OK with an empty ambiguity list and sets the filters of
        /// the open, save, OWL and HTML dialogs. It then registers one CNL factory per language and
        /// applies the saved language setting to the editor, after all factories are registered.
        /// </summary>
        public void _initializeCNL()
        {
            this.RefsBK.RefStatus = ReferenceStatus.OK;
            this.RefsBK.AmbiguousRefs = new List<string>();

            // Set the OpenFileDialog to use the CNL file filter.
            this.openFileDialog.DefaultExt = "*.encnl";
            this.openFileDialog.Filter = "English CNL files (*.encnl)|*.encnl|All files|*.*";
            // Set the save OpenFileDialog to use the OWL/XML file filter. We allow all Rdf and Owl file types.
            this.saveOwlDialog.DefaultExt = "*.xml";
            this.saveOwlDialog.Filter = "Rdf/Xml files (*.rdf, *.xml, *.owl)|*.rdf;*.xml;*.owl|Owl/Xml files (*.xml, *.owl)|*.xml;*.owl|All files|*.*";
            this.saveHtmlFileDialog.DefaultExt = "*.html";
            this.saveHtmlFileDialog.Filter = "Htm files (*.htm)|*.htm|Html files (*.html)|*.html|All files|*.*";

            // Set the SaveFileDialog to use the CNL file filter by default, OWL as second option.

            this.saveFileDialog.DefaultExt = "*.encnl";
            this.saveFileDialog.Filter = "English CNL files (*.encnl)|*.encnl|Rdf/Xml files (*.rdf, *.xml, *.owl)|*.rdf;*.xml;*.owl|Owl/Xml files (*.xml, *.owl)|*.xml;*.owl|Htm files (*.htm)|*.htm|Html files (*.html)|*.html|All files|*.*";




            System.Reflection.Assembly CNLpackage;
            Type CNLFactory;

            // Each language name is loaded as an assembly, and its factory type name is built from
            // the upper-cased name, e.g. "en" gives "Lordario.CNL.EN.CNLFactory".
            foreach (String lang in langs)
            {
                CNLpackage = System.Reflection.Assembly.LoadWithPartialName(lang);
                CNLFactory = CNLpackage.GetType("Lordario.CNL." + lang.ToUpper() + ".CNLFactory");
                // The factory is registered under the language name as given, while its type name
                // uses the upper-cased form.
                Lordario.CNL.CNLTools.RegisterCNLFactory(lang, CNLFactory);
            }
            CnlEditorControl.Language = Properties.Settings.Default.Language;
        }

        private string filePath;
        public String FilePath { get { return filePath; } }
        private string documentName = "";
        internal string DocumentName { get { return documentName; } }

        /// <summary>
        /// Set by every editor text change; SetupNewLine and focus loss read it to decide whether
        /// delayed processing must run.
        /// </summary>
        private bool textWasChanged=false;

        /// <summary>
        /// A non-null path wins, and the document name becomes its file name part, e.g.
        /// "C:\docs\a.encnl" gives "a.encnl". With both arguments null, the previous name is kept.
        /// The title gets an asterisk while the editor is modified, and the user and endpoint are
        /// added when connected.
        /// </summary>
        public void setFileName(string filePath, string documentName = null)
        {
            this.filePath = filePath;
            if (filePath != null || documentName != null)
            {
                this.documentName = filePath != null ? Path.GetFileName(filePath) : documentName;
            }
            this.Text = this.documentName + (CnlEditorControl.IsModified ? "* - " : " - ") + "Fluent Editor";
            if (currentModuleManager != null && currentModuleManager.connData != null && currentModuleManager.connData.IsConnected)
                this.Text += " --- User: " + currentModuleManager.connData.username + " @ " + currentModuleManager.connData.lordarioEndpoint;
        }


        /// <summary>
        /// Appends a newline to the editor text, forgets the path, and takes the empty-document
        /// name from App, which also updates the title.
        /// </summary>
        public void resetFileName()
        {
            this.CnlEditorControl.Text += "\n";
            this.filePath = null;
            setFileName(null, App.GetEmptyDocumentName());
        }
        #endregion
     

        /// <summary>
        /// Wires handlers once the window has loaded. Initialize runs before the reasoner, graph,
        /// annotation, preview, server, SPARQL and SWRL controls are set up. The module manager is
        /// created after them from the current tools, and its connection data starts with fireEvent
        /// off.
        /// </summary>
        private void mainForm_Load(object sender, EventArgs e)
        {
            // The reference manager looks up word forms through the editor, so CnlEditorControl
            // must already exist here.
            this.ReferenceManager = new Lordario.ReferenceManager(word => CnlEditorControl.GetForms(word));
            this.listView.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.listView.Selections += this.listView_Selections;
            this.listView.UnSelections += this.listView_UnSelections;
            this.taxonomyTree.listView1.LoadAnnotations += this.taxonomyTree_LoadAnnotations;
            this.remoteTaxonomyTree.Selections += this.listView_Selections;
            this.remoteTaxonomyTree.UnSelections += this.listView_UnSelections;
            this.remoteTaxonomyTree.AddToModuleClick += this.CnlEditorControl_AddToModuleClick;
            this.remoteTaxonomyTree.LoadAnnotations += this.remoteTaxonomyTree_LoadAnnotations;
            this.remoteTaxonomyTree.TreeExpanding += this.remoteTaxonomyTree_TreeExpanding;
            this.remoteTaxonomyTree.resetTaxonomy += remoteTaxonomyTree_resetTaxonomy;
            // The remote taxonomy tree and the taxonomy browser pane start hidden, and the server
            // view starts disabled.
            this.remoteTaxonomyTree.Visibility = System.Windows.Visibility.Hidden;
            this.paneTaxonomyBrowser.IsVisible = false;
            this.serverView.Selections += this.listView_Selections;
            this.serverView.UnSelections += this.listView_UnSelections;
            curTaxonomy = null;
            curTaxonomyBrowser = null;
            this.Initialize(this.selectedLanguage);
            this.reasonerControl.Initialize(this);
            this.reasonerControl.CnlEditorControl.SelectionChangedDelayed += this.CnlEdito_SelectionChangedDelayed;
            this.reasonerControl.CnlEditorControl.GotFocus += this.CnlEditorControl_GotFocus;
            this.reasonerControl.InstancesLB.MouseDoubleClick += this.Reasoner_Click;
            this.reasonerControl.SubLB.MouseDoubleClick += this.Reasoner_Click;
            this.reasonerControl.SuperLB.MouseDoubleClick += this.Reasoner_Click;
            this.materializedGraphControl.Initialize(this);
            this.materializedGraphControl.CnlEditorControl.SelectionChangedDelayed += this.CnlEdito_SelectionChangedDelayed;
            this.materializedGraphControl.CnlEditorControl.GotFocus += this.CnlEditorControl_GotFocus;
            this.annotationsView.Initialize(this, this.tools);
            this.xmlPreviewControl.Initialize(this);
            this.serverView.Initialize(this);
            this.serverView.IsEnabled = false;

            this.sparqlControl.Initialize(this);
            this.swrlDebuggerlControl.Initialize(this);

            // Built from tools, which is null if CnlEditorControl is missing; setFileName checks
            // the manager for null because it stays null until this line runs.
            currentModuleManager = new LordarioInterop.LordarioModuleManager(this, tools, new LordarioInterop.LordarioInteropConnectionData(tools));
            currentModuleManager.connData.LordarioDisconnected += this.connData_LordarioDisconnected;
            currentModuleManager.connData.fireEvent = false;

            // These editor events lead either to SetupNewLine or to the dirty flag, and together
            // they decide when delayed processing runs.
            CnlEditorControl.TextChanged += new EventHandler<FastColoredTextBoxNS.TextChangedEventArgs>(CnlEditorControl_TextChanged);
            CnlEditorControl.KeyPressed += new KeyPressEventHandler(CnlEditorControl_KeyPressed);
            CnlEditorControl.SelectionChanged += new EventHandler(CnlEditorControl_SelectionChanged);
            CnlEditorControl.MouseClick += new System.Windows.Forms.MouseEventHandler(CnlEditorControl_MouseClick);



            CnlEditorControl.LostFocus += new EventHandler(CnlEditorControl_LostFocus2);

        }

        private void SetupNewLine()
        {
            if (CnlEditorControl.Selection.Start.iLine != oldLine)
            {
                if (textWasChanged)
                    CnlEdito_TextChangedDelayed(this, null);
                oldLine = CnlEditorControl.Selection.Start.iLine;
            }
        }

        void CnlEditorControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.SetupNewLine();

        }

        void CnlEditorControl_SelectionChanged(object sender, EventArgs e)
        {
            this.SetupNewLine();
        }

        void CnlEditorControl_LostFocus2(object sender, EventArgs e)
        {
            // Leaving the editor processes pending edits even without a line change.
            if (textWasChanged)
                CnlEdito_TextChangedDelayed(this, null);

        }
        void CnlEditorControl_KeyPressed(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Typing a period triggers processing at once instead of waiting for a line change or
            // focus loss.
            if (e.KeyChar == '.')
                this.CnlEdito_TextChangedDelayed(sender, null);
        }

        private ReferenceStatus refStat = ReferenceStatus.OK;
        private string startupImportedOWL;
        private bool automaticallyActivating;
        /// <summary>
        /// Marks the parsed paragraph as not ready under its monitor, so code holding the same
        /// monitor does not take an outdated parse. It also sets the dirty flag for SetupNewLine
        /// and focus loss.
        /// </summary>
        void CnlEditorControl_TextChanged(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            lock (this.CurrentParsedParagraphMonitor)
            {
                this.CurrentParsedParagraphReady = false;
            }
            this.textWasChanged = true;
        }

        // highlight selected items for the reasoner
        void Reasoner_Click(object sender, MouseButtonEventArgs e)
        {
            // The cast holds because this handler is attached only to the reasoner's instance, sub
            // and super list boxes.
            System.Windows.Controls.ListBox list = (System.Windows.Controls.ListBox)sender;
            if (list.SelectedItem != null)
            {
                HashSet<string> selections = new HashSet<string>();
                selections.Add(list.SelectedItem.ToString());
                String name = list.Name;
                Lordario.ARS.EntityKind kind = Lordario.ARS.EntityKind.Default;
                // A list whose name contains "Instance" holds individuals; the others use the
                // default kind for the inflection lookup.
                if (name.Contains("Instance"))
                    kind = Lordario.ARS.EntityKind.Individual;
                HashSet<string> infl = getWordInflections(selections, kind);
                // Marks the selected name and its inflected forms in the editor.
                CnlEditorControl.SetMarker(selections, infl);
            }
        }

        private void remoteTaxonomyTree_resetTaxonomy(object sender, EventArgs e)
        {
            // Rebuilds the taxonomy only when a browser exists; otherwise the reset does nothing.
            if (curTaxonomyBrowser != null)
                curTaxonomyBrowser.CreateTaxonomy();
        }






        /// <summary>
        /// The handler body runs on the UI thread and acts only while in Lordario mode. The status
        /// bar item is made visible so the error text is seen.
        /// </summary>
        private void connData_LordarioDisconnected(object sender, Exception ex)
        {
            // Invoke blocks the raising thread until the UI work is done; the deactivation happens
            // only while Lordario mode is on.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (IsLordarioMode)
                {
                    closeLordarioConnection();
                    StatusBarItemLordario.Visibility = System.Windows.Visibility.Visible;
                    SetLordarioStatus(LordarioStatus.Error, "Lordario mode has been deactivated because the connection has been lost. Detailed exception:" + ex.Message);
                }
            }));
        }


        private void taxonomyTree_LoadAnnotations(object sender, LoadAnnotationsArgs e)
        {
            // The pane is activated only when at least one annotation exists, and
            // automaticallyActivating is set just before that activation.
            List<Lordario.CNL.W3CAnnotation> annots = getAnnotationProperty(e.wordToShow, e.type);
            if (annots.Count > 0)
            {
                automaticallyActivating = true;
                this.paneAnnotations.IsActive = true;
                this.annotationsView.showAnnotations(e.wordToShow, e.type.ToString(), annots);
            }
        }

        /// <summary>
        /// Annotations already held by annotMan are shown at once. Otherwise a background task
        /// downloads them, unless the download flag is set.
        /// </summary>
        private void remoteTaxonomyTree_LoadAnnotations(object sender, LoadAnnotationsArgs e)
        {
            string annotEl = e.wordToShow;
            string kind = e.type.ToString();
            if (annotMan.AnnotatedElements.ContainsKey(annotEl))
            {
                automaticallyActivating = true;
                this.paneAnnotations.IsActive = true;
                this.annotationsView.showAnnotations(annotEl, kind, annotMan.AnnotatedElements[annotEl]);
            }
            else
            {
                if (!remoteTaxonomyTreeDownloadingAnnotations)
                {
                    // The task sets the flag itself under lockObjRemoteTaxAnnot and clears it in
                    // finally, so a failed download does not block later ones.
                    System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(new Action(() =>
                      {
                          lock (this.lockObjRemoteTaxAnnot)
                          {
                              remoteTaxonomyTreeDownloadingAnnotations = true;
                          }
                          try
                          {
                              string search = annotEl;
                              // Adds an article when none is present, e.g. "cat" is searched as "a
                              // cat" while "an apple" is kept; results are still read under the
                              // original name.
                              if (!annotEl.StartsWith("a ") && !annotEl.StartsWith("an "))
                                  search = "a " + annotEl;

                              Lordario.CNL.AnnotationManager res = currentModuleManager.GetAnnotationsFromLordario(new List<string> { search });

                              // UI updates go through BeginInvoke; the pane is activated even when
                              // nothing was found.
                              this.Dispatcher.BeginInvoke(new System.Action(() =>
                              {
                                  automaticallyActivating = true;
                                  if (res.AnnotatedElements.Count > 0)
                                  {
                                      annotationsView.showAnnotations(annotEl, kind, res.AnnotatedElements[annotEl]);
                                  }
                                  this.paneAnnotations.IsActive = true;
                              }));
                              
                          }
                          catch (Exception)
                          {
                              // Any download failure is reported in a warning box on the UI
                              // thread.
                              this.Dispatcher.Invoke(new System.Action(() =>
                              {
                                  System.Windows.Forms.MessageBox.Show("An error occurred while downloading the annotations.", "Annotation error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                              }));
                          }
                          finally
                          {
                              lock (this.lockObjRemoteTaxAnnot)
                              {
                                  remoteTaxonomyTreeDownloadingAnnotations = false;
                              }
                          }
                      }));

                    task.Start();
                }
            }

        }
        private void remoteTaxonomyTree_TreeExpanding(object sender, TreeExpandingEventArgs e)
        {
            // Loads the children of the expanding node through the current browser, if there is
            // one.
            if (curTaxonomyBrowser != null)
                curTaxonomyBrowser.AppendConceptChildren(e.node);

        }
            
        /// <summary>
        /// True while a remote annotation download is running; the task changes it only under
        /// lockObjRemoteTaxAnnot.
        /// </summary>
        private bool remoteTaxonomyTreeDownloadingAnnotations = false;
        internal StructuralTaxonomy curTaxonomy;
        internal TaxonomyBrowser curTaxonomyBrowser;

        #region irq
        private System.Threading.Thread InvokeQueueThread;

        private System.Threading.Thread AutoCompleteParserThread;
        private System.Threading.Thread ReferenceParserThread;
        internal Lordario.ReferenceManager ReferenceManager;

        #endregion
        #region waitbox,backgroundworker


        private WaitBox waitBoxDialog = null;
        private System.Windows.Input.Cursor OldCursor = null;
        private int WaitCnt = 0;
        #endregion
        /// <summary>
        /// Holds the last parse result; CnlEditorControl_TextChanged marks it not ready through
        /// CurrentParsedParagraphReady.
        /// </summary>
        internal Lordario.CNL.DL.Paragraph CurrentParsedParagraph = null;


        private bool TaxonomyMonitorChange = false;
        private System.Threading.Thread TaxonomyThread;



        #region importknowledge as owl
        private bool wasImporting = false;
        private int importAction = 0;
        private bool wasUserWarned = false;

        #endregion

        private Lordario.ARS.IOwlNameingConvention namc;

        public bool IsSmartReferenceModeEnabled = false;

        private Drasatro.OwlApi.Net.NetReasonerFactory _currentReasoner;

        public FluentEditor2015.RBox.RPlugins.RPluginFactory RplugFact = null;

        public Dictionary<string, FluentEditor2015.RBox.RPlugins.RPlugin> Rplugins;

        /// <summary>
        /// Field initializers run when the window is created, so these keep the updater's default
        /// footer and header from that moment.
        /// </summary>
        private string old_footer = App.updater.FooterDefaultMessage;
        private string old_header = App.updater.HeaderDefaultMessage;
        private Lordario.Client.CnlReferenceManager referencesMan;

        /// <summary>
        /// The collection starts with a single empty RefTotal entry.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<RefTotal> referenceElemsRoot = new System.Collections.ObjectModel.ObservableCollection<RefTotal> { new RefTotal() };

        /// <summary>
        /// Static, so it is shared by all instances of the window class.
        /// </summary>
        static FluentEditor2Window _currentFluentEditor2Window;


        #region WebExportPipe

        private Class_FE_Protege pipe_FE;
        private string _FE_Protege_Conn_ID = "";


        private static Lordario.ARS.NameingConventionKind protegeNamingConv;


        #endregion



        #region ReferenceExplorer

        DispatcherTimer autorecoveryTimer;

        #endregion


        private bool _canCutCopy = false;

        /// <summary>
        /// Created in mainForm_Load and used by the sync loop, the title update and annotation
        /// downloads.
        /// </summary>
        public LordarioModuleManager currentModuleManager = null;

        private bool validateStarted = false;
        private RibbonTabItem lastSelectedTab;
        private bool _usingProxy = false;
        private bool _btnMoveSelected;
        private bool _btnSelectSelected;
        private bool _btnLayoutForceSelected;

        #region layout
        internal FluentEditor2Window window;
        #endregion

    }
}
