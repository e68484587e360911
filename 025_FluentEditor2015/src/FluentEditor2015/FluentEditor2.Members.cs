// The members of the main window that its pieces (023 FluentEditor2Window*.cs, FluentEditor2.xaml.cs;
// 025 FluentEditor2*.xaml.cs) use and none defines: the state the worker threads share, the
// document's file jobs (new, save, save as, export, import), the reference, Lordario and R status,
// the options (proxy, Protégé, reasoner) and the window's dialogs. Written from the callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CNL.NET.Optimizations;
using Lordario.CNL.EN;
using Drasatro.OwlApi.Net;
using FluentEditor2015.LordarioInterop;
using FluentEditor2015.Properties;
using FluentEditor2015.UserSupport;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Configuration;
using Forms = System.Windows.Forms;

namespace FluentEditor2015
{
    /// <summary>The state of the R plug-ins shown in the status bar.</summary>
    public enum RLordarioStatus { OK, Processing, Error }

    public partial class FluentEditor2Window
    {
        /// <summary>
        /// Building the components comes first, then the window records itself in the static
        /// current-window field, so the static Sparkle and CurrentEditor2Window read whichever
        /// window was constructed last.
        /// </summary>
        public FluentEditor2Window()
        {
            InitializeComponent();
            _currentFluentEditor2Window = this;
            // F1 over a ribbon screen tip opens its help topic in the active window only.
            Activated += (s, e) => Fluent.ScreenTip.HelpPressed += OnScreenTipHelpPressed;
            // Activated and Deactivated alternate, so the static HelpPressed event holds this
            // window's handler only while the window is active; without the removal, each
            // activation would add one more handler and a single F1 press would open the topic
            // several times.
            Deactivated += (s, e) => Fluent.ScreenTip.HelpPressed -= OnScreenTipHelpPressed;
        }

        #region state shared with the worker threads
        /// <summary>
        /// Each worker has a monitor object and an Exit flag. StopAutocompleteThread shows how they
        /// are used for the autocomplete parser: the flag is set while holding the monitor's lock,
        /// then the monitor is pulsed so that a waiting thread wakes and reads the flag.
        /// </summary>
        private readonly Queue<Action> InvokeQueue = new Queue<Action>();
        private bool InvokeQueueThreadExit = true;
        private readonly object TaxonomyMonitor = new object();
        private readonly object TaxonomyMonitor2 = new object();
        private bool TaxonomyMonitorExit = true;
        private readonly object ReferenceParserMonitor = new object();
        private bool ReferenceParserMonitorExit = true;
        private readonly object AutoCompleteParserMonitor = new object();
        private bool AutoCompleteParserMonitorExit = true;
        private bool AutoCompleteParserMonitorChange = false;
        private readonly object CurrentParsedParagraphMonitor = new object();
        private readonly object CurrentParsedParagraphMonitor_AcParser = new object();
        /// <summary>
        /// Unlike the other Exit flags, which start true, this one starts false.
        /// </summary>
        private bool CurrentParsedParagraphMonitorExit = false;
        private bool CurrentParsedParagraphReady = false;
        private bool CurrentParsedParagraphCobraRePaint = false;
        /// <summary>
        /// This field is null until it is assigned, and it has its own lock object on the next
        /// line.
        /// </summary>
        private Dictionary<string, AutoCompletionItem> SharedAutoCompleteResults;
        private readonly object SharedAutoCompleteResults_AcParser = new object();
        private readonly object LordarioSyncThreadLockObj = new object();
        private readonly object concurrentActiveTagsLock = new object();
        private Dictionary<string, Lordario.ReferenceManager.ReferenceTags> concurrentActiveTags = new Dictionary<string, Lordario.ReferenceManager.ReferenceTags>();
        private bool _concurrentActiveTagsReady;
        /// <summary>
        /// This set holds reference prefixes: getFEpfx2nsManager keeps only the prefixes found here
        /// when onlyActive is true.
        /// </summary>
        private HashSet<string> ActiveReferences = new HashSet<string>();
        private readonly object validateLock = new object();
        private readonly object safeExecution = new object();
        private readonly object lockAnchorable = new object();
        private readonly object lockObjRemoteTaxAnnot = new object();
        internal readonly object lockForWndID = new object();
        private bool _lordarioCheckSync;
        private readonly AutoCompletionSession cnlASeson = new AutoCompletionSession();
        internal Queue<ReferenceCommand> ReferenceQueue = new Queue<ReferenceCommand>();

        internal bool IsStructural = true;
        internal bool TaxonomyEnabled = true;
        internal string selectedLanguage = "English";
        private int oldLine = -1;
        private bool isNewFeatureWindowShown = false;
        internal bool recoveredAfterCrash = false;
        internal bool CanClose = true;
        /// <summary>Lists the .encnl files below a folder as menu items (set where the reference menu is built).</summary>
        private Func<string, string, List<System.Windows.Forms.MenuItem>, bool> recurse;
        #endregion

        /// <summary>
        /// Stops the autocomplete parser thread and blocks the caller until that thread has
        /// returned. If no thread was ever started, only the flag is set and the monitors are
        /// pulsed.
        /// </summary>
        private void StopAutocompleteThread()
        {
            lock (AutoCompleteParserMonitor)
            {
                AutoCompleteParserMonitorExit = true;
                // Monitor.PulseAll must be called while holding the lock on the same object, or it
                // throws SynchronizationLockException; that is why it sits inside the lock block.
                System.Threading.Monitor.PulseAll(AutoCompleteParserMonitor);
            }
            // The thread may be waiting on this second monitor instead. Pulsing it as well wakes
            // the thread so it can read the exit flag; otherwise the Join below could wait on a
            // thread that never wakes.
            lock (CurrentParsedParagraphMonitor)
            {
                System.Threading.Monitor.PulseAll(CurrentParsedParagraphMonitor);
            }
            // Join has no timeout, so this call returns only once the thread's method ends.
            if (AutoCompleteParserThread != null)
                AutoCompleteParserThread.Join();
        }

        /// <summary>The update checker of the window that checks (the current one).</summary>
        public static AppLimit.NetSparkle.Sparkle Sparkle
        {
            // This property is static, so it answers for the current window and returns null
            // before any window has been constructed.
            get { return _currentFluentEditor2Window == null ? null : _currentFluentEditor2Window._sparkle; }
        }

        /// <summary>
        /// btnLayout_Click sets this value; it is true while the force-directed layout is the
        /// selected one.
        /// </summary>
        public bool IsBtnLayoutForceSelected { get { return _btnLayoutForceSelected; } }

        /// <summary>An editor of a pane took the focus: the cut and copy buttons follow it.</summary>
        private void CnlEditorControl_GotFocus(object sender, EventArgs e)
        {
            RefreshCutCopy();
        }

        #region vocabulary of the document (filled by the reference parser)
        private HashSet<string> concepts = new HashSet<string>();
        private HashSet<string> objectroles = new HashSet<string>();
        private HashSet<string> dataroles = new HashSet<string>();
        private HashSet<string> instances = new HashSet<string>();
        private HashSet<string> datatypes = new HashSet<string>();
        #endregion

        /// <summary>
        /// The value is null while tools is null, so callers must check the result before using it.
        /// </summary>
        internal Lordario.CNL.AnnotationManager annotMan { get { return tools == null ? null : tools.annotMan; } }
        private readonly Maintain.Maintainer maintainer = new Maintain.Maintainer();
        private readonly ReferencesBookkeeping RefsBK = new ReferencesBookkeeping();
        private static readonly string[] langs = { "en" };
        private const string keyName = @"Software\Microsoft\Internet Explorer\PageSetup";
        private const string doc_Diagram_String = "Document Diagram";
        private const string ref_Diagram_StringPrefix = "Diagram of ";
        internal KeyValueHolder totaleSWRLDebugResult = new KeyValueHolder();

        /// <summary>
        /// The dialogs are created once per window and reused, so properties set on them, such as
        /// FileName, persist from one showing to the next.
        /// </summary>
        private readonly Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();
        internal readonly Forms.SaveFileDialog saveFileDialog = new Forms.SaveFileDialog();
        internal readonly Forms.SaveFileDialog saveOwlDialog = new Forms.SaveFileDialog();
        internal readonly Forms.SaveFileDialog saveHtmlFileDialog = new Forms.SaveFileDialog();

        #region recent lists
        /// <summary>
        /// These collections are static, so every window in the process shares the same four lists,
        /// and the public properties hand out those same instances.
        /// </summary>
        private static readonly ObservableCollection<RecentFileItem> _recentFileList = new ObservableCollection<RecentFileItem>();
        private static readonly ObservableCollection<RecentFolderItem> _recentFolderList = new ObservableCollection<RecentFolderItem>();
        private static readonly ObservableCollection<RecentFolderItem> _recentWebFolderList = new ObservableCollection<RecentFolderItem>();
        private static readonly ObservableCollection<RecentLordarioItem> _recentLordarioConnectionList = new ObservableCollection<RecentLordarioItem>();
        public static ObservableCollection<RecentFileItem> RecentFileList { get { return _recentFileList; } }
        public static ObservableCollection<RecentFolderItem> RecentFolderList { get { return _recentFolderList; } }
        public static ObservableCollection<RecentFolderItem> RecentWebFolderList { get { return _recentWebFolderList; } }
        public static ObservableCollection<RecentLordarioItem> RecentLordarioConnectionList { get { return _recentLordarioConnectionList; } }
        #endregion

        #region window instances
        public static FluentEditor2Window CurrentEditor2Window { get { return _currentFluentEditor2Window; } }

        public string FE_Protege_Conn_ID
        {
            get { return _FE_Protege_Conn_ID; }
            set { _FE_Protege_Conn_ID = value; }
        }
        #endregion

        #region options
        /// <summary>
        /// 5 × 60 × 1000 = 300,000 ms, which is five minutes. The field is static and public, so a
        /// change to it applies to every window.
        /// </summary>
        public static int autosaveEveryMiliseconds = 5 * 60 * 1000;
        public bool ShowFEUpdateList { get { return Settings.Default.ShowFEUpdateLists; } }
        /// <summary>
        /// Each set writes the settings to storage at once, and so do the Protégé properties below.
        /// </summary>
        public bool ShowMaterializationMessage
        {
            get { return Settings.Default.ShowMaterializationMessages; }
            set { Settings.Default.ShowMaterializationMessages = value; Settings.Default.Save(); }
        }
        /// <summary>
        /// This is a plain field, not a setting, so each new window starts in OWL_RL_PLUS until
        /// MaterializationMode_Click changes the mode.
        /// </summary>
        public ReasoningConfiguration MaterializationMode = ReasoningConfiguration.OWL_RL_PLUS;

        /// <summary>The reasoners that can be chosen (by name); every one reasons through the Lordario reasoner.</summary>
        public readonly Dictionary<string, NetReasonerFactory> loadedReasoners = new Dictionary<string, NetReasonerFactory>
        {
            { "HermiT", new NetReasonerFactory("HermiT", "1.3.8", "The HermiT OWL reasoner.") }
        };

        /// <summary>
        /// The getter loads the reasoner lazily from the saved name; a null name counts as
        /// "HermiT". TryGetValue leaves _currentReasoner null when the saved name isn't a key of
        /// loadedReasoners. In that case the HermiT factory is returned without being cached, so
        /// the lookup runs again on the next get.
        /// </summary>
        public NetReasonerFactory CurrentReasoner
        {
            get
            {
                if (_currentReasoner == null)
                    loadedReasoners.TryGetValue(Settings.Default.CurrentReasoner ?? "HermiT", out _currentReasoner);
                return _currentReasoner ?? loadedReasoners["HermiT"];
            }
            set
            {
                _currentReasoner = value;
                // Setting null stores a null name, which the getter then reads back as HermiT.
                Settings.Default.CurrentReasoner = value == null ? null : value.getReasonerName();
                Settings.Default.Save();
            }
        }

        public bool UsingProxy { get { return _usingProxy; } }

        public string getProxyIP() { return Settings.Default.ProxyIP; }
        public string getProxyPort() { return Settings.Default.ProxyPort; }

        /// <summary>Sets the program's web proxy from the settings (none when the proxy is off).</summary>
        public void setGlobalProxy(bool reset)
        {
            // UsingProxy is true only when the proxy is enabled and an IP is set. UseSystemProxy
            // is checked first and wins: the system proxy is installed even while UsingProxy is
            // false.
            _usingProxy = Settings.Default.ProxyEnabled && !string.IsNullOrEmpty(Settings.Default.ProxyIP);
            if (Settings.Default.UseSystemProxy)
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            else if (_usingProxy)
            {
                // The address is the IP followed by ":" and the port; when the port setting is
                // empty, only the IP is used.
                var proxy = new WebProxy(Settings.Default.ProxyIP + (string.IsNullOrEmpty(Settings.Default.ProxyPort) ? "" : ":" + Settings.Default.ProxyPort));
                // Credentials are attached only when a user name is set. The stored password is
                // passed through PasswordEncoder.Decrypt before it is used.
                if (!string.IsNullOrEmpty(Settings.Default.ProxyUser))
                    proxy.Credentials = new NetworkCredential(Settings.Default.ProxyUser, PasswordEncoder.Decrypt(Settings.Default.ProxyPass));
                WebRequest.DefaultWebProxy = proxy;
            }
            else
                WebRequest.DefaultWebProxy = null;
        }

        /// <summary>References are loaded through the program's proxy (setGlobalProxy), so a reference manager needs nothing more.</summary>
        public void setLocalProxy(bool reset, Lordario.ReferenceManager referenceManager)
        {
            // With reset false the call changes nothing; with reset true it applies the proxy
            // settings again for the whole program.
            if (reset) setGlobalProxy(reset);
        }

        public static string ProtegePath
        {
            get { return Settings.Default.ProtegePath; }
            set { Settings.Default.ProtegePath = value; Settings.Default.Save(); }
        }
        public static string ProtegePluginEnabled
        {
            get { return Settings.Default.EnableProtegePlugin; }
            set { Settings.Default.EnableProtegePlugin = value; Settings.Default.Save(); }
        }
        public static int ProtegePortNum
        {
            get { return Settings.Default.ProtegePortNum; }
            set { Settings.Default.ProtegePortNum = value; Settings.Default.Save(); }
        }
        public static string ProtegeNamingConvStr
        {
            get { return Settings.Default.ProtegeNamingConv; }
            // The new string is stored before getProtegeNamingConvEnum runs, because that method
            // reads it from the settings; this keeps the cached protegeNamingConv in step with the
            // setting.
            set { Settings.Default.ProtegeNamingConv = value; protegeNamingConv = getProtegeNamingConvEnum(); Settings.Default.Save(); }
        }
        public static bool MustRestartFEProtege = false;
        public static bool CurrentPortIsValid = true;
        public static readonly ProtegeServer_Manager ProtegeServerMgr = new ProtegeServer_Manager();

        public static NameingConventionKind getProtegeNamingConvEnum()
        {
            return ProtegeOptionManager.NamingConvention(Settings.Default.ProtegeNamingConv);
        }

        /// <summary>
        /// Runs the Protégé server while the plug-in is enabled; else stops it. A port it can't
        /// listen on (none set, or taken) is marked invalid, so the options check it again.
        /// </summary>
        public void startProtegePlugin()
        {
            // The comparison is exact and case-sensitive: any value other than "Yes", null
            // included, stops the server.
            if (ProtegePluginEnabled != "Yes")
            {
                ProtegeServerMgr.Stop();
                return;
            }
            try
            {
                // Only these two exception types mark the port invalid; any other exception from
                // Start reaches the caller.
                ProtegeServerMgr.Start(ProtegePortNum);
                CurrentPortIsValid = true;
            }
            catch (ArgumentOutOfRangeException)
            {
                CurrentPortIsValid = false;
            }
            catch (System.Net.Sockets.SocketException)
            {
                CurrentPortIsValid = false;
            }
        }

        public void stopProtegePlugin()
        {
            ProtegeServerMgr.Stop();
        }

        public void DoNotShowMaterializationMessage_Checked(object sender, RoutedEventArgs e)
        {
            ShowMaterializationMessage = false;
        }

        private void DoNotShowFEUpdateList_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.ShowFEUpdateLists = false;
            Settings.Default.Save();
        }
        #endregion

        #region naming and namespaces
        /// <summary>
        /// The convention is built on the first call and then kept, so a later change to the import
        /// setting doesn't affect this window. Any value other than "SmartImport" selects camel
        /// case.
        /// </summary>
        public IOwlNameingConvention GetOwlNameingConvention()
        {
            if (namc == null)
                namc = Settings.Default.ImportNamingConvention == "SmartImport" ? new OwlNameingConventionSmartImport() : new OwlNameingConventionCamelCase();
            return namc;
        }

        public string GetDefaultNamespace()
        {
            // The result comes from the first sentence that starts with "Namespace:" once leading
            // spaces are trimmed. It is null when tools or the editor is missing, or when no such
            // sentence exists.
            var line = tools == null || CnlEditorControl == null ? null : tools.splitSentences(CnlEditorControl.Text).FirstOrDefault(l => l.text.TrimStart().StartsWith("Namespace:"));
            return line == null ? null : tools.GetNamespaceFromNamespaceLine(line.text);
        }

        /// <summary>DL name → OWL name for the names the naming convention changes (none for the conventions here).</summary>
        public Dictionary<string, string> GetOwlMapping() { return new Dictionary<string, string>(); }
        public Dictionary<string, string> GetInvOwlMapping() { return new Dictionary<string, string>(); }

        /// <summary>Prefix → (namespace, location) of the document's references (and, with the active ones, their tags).</summary>
        public Dictionary<string, Tuple<string, string>> getFEpfx2nsManager(bool onlyActive = false, string skip = null, bool withDefault = false)
        {
            // Every reference sentence is parsed from the text after its first colon; if there is
            // no colon, IndexOf returns -1 and the whole text is parsed. When a prefix appears
            // more than once, the later entry overwrites the earlier one.
            var res = new Dictionary<string, Tuple<string, string>>();
            if (tools == null || CnlEditorControl == null) return res;
            foreach (var line in tools.splitSentences(CnlEditorControl.Text).Where(l => l.isReference))
                foreach (System.Text.RegularExpressions.Match m in CNLTools.ParseReferences(line.text.Substring(line.text.IndexOf(':') + 1)))
                {
                    string pfx = null, ont = null, ns = null;
                    CNLTools.GetReferencePieces(m, ref pfx, ref ont, ref ns);
                    ont = ont.Trim('\'');
                    // When a reference has no explicit namespace, its location also serves as the
                    // namespace. For example, prefix p with location 'x' and no namespace yields
                    // res["p"] = ("x", "x") once the quotes are trimmed.
                    ns = string.IsNullOrEmpty(ns) ? ont : ns.Trim('\'');
                    if (pfx != skip && (!onlyActive || ActiveReferences.Contains(pfx)))
                        res[pfx] = Tuple.Create(ns, ont);
                }
            // The default namespace is stored under the empty prefix with an empty location, and
            // only when a Namespace: line exists.
            if (withDefault && GetDefaultNamespace() != null) res[""] = Tuple.Create(GetDefaultNamespace(), "");
            return res;
        }

        /// <summary>Namespace → (prefix, location), the reverse of getFEpfx2nsManager.</summary>
        public Dictionary<string, Tuple<string, string>> getFEns2pfxManager(bool onlyActive = false, string skip = null, bool withDefault = false)
        {
            var res = new Dictionary<string, Tuple<string, string>>();
            foreach (var p in getFEpfx2nsManager(onlyActive, skip, withDefault))
                res[p.Value.Item1] = Tuple.Create(p.Key, p.Value.Item2);
            return res;
        }

        /// <summary>The DL of the references loaded for the document.</summary>
        public IEnumerable<Paragraph> GetReferencedAst()
        {
            // ToList builds a new list, so the caller holds a fixed set of references rather than
            // a view of LoadedDlAsts. A missing ReferenceManager yields an empty list rather than
            // null.
            return ReferenceManager == null ? new List<Paragraph>() : ReferenceManager.LoadedDlAsts.Values.ToList();
        }
        #endregion
    }
}
