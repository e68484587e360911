/*
 * Hosts the "Who-Or-What …" query box and holds the OWLReasoningService that the owner window also
 * uses for materialization, SPARQL queries, name rendering, profile validation and modality
 * checks. A typed query is parsed into a DL subsumption; its concept is then sent to the reasoner
 * for instances, superconcepts, subconcepts and equivalents. ExecuteReasoner rebuilds the reasoner
 * from the main document plus all referenced documents when the parsed paragraph differs from the
 * last one used, then runs a job and a drawing callback under a progress window. The reasoner,
 * ReasonerParagraph, consistent and modalities fields carry state between these calls. Initialize
 * must supply the owner window before any query, since most members dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lordario.Executing.HermiTClient;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.CNL.EN;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using Lordario.ARS;
using System.Collections.ObjectModel;
using com.hp.hpl.jena.query;
using System.Collections.Specialized;
using FastColoredTextBoxNS;
using System.Drawing;
using Lordario.Configuration;
using System.Threading;
using System.CodeDom.Compiler;
using System.Windows.Input;
using Paragraph = Lordario.CNL.DL.Paragraph;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for ReasonerControl.xaml
    /// </summary>
    public partial class ReasonerControl : UserControl
    {
        /// <summary>
        /// Fixed, non-editable prefix of every query; TextChanged restores it when it is removed,
        /// and Initialize styles it as a keyword.
        /// </summary>
        static string begining = "Who-Or-What ";
        /// <summary>
        /// Shared style that TextChanged reapplies to the prefix after restoring it.
        /// </summary>
        public static TextStyle keywordStyle = new TextStyle(Brushes.Blue, null, System.Drawing.FontStyle.Italic);
        /// <summary>
        /// Matches one reference line per text line (Multiline makes ^ and $ work per line): a
        /// bracketed prefix, then a namespace that runs up to '(', '|' or '[', then an optional
        /// parenthesised location, then either end of line or a dot. For "[ex] someNs (someLoc)."
        /// the pfx group is "ex", ns is "someNs ", ont is "someLoc" and dot is ".".
        /// </summary>
        static Regex refsRg = new Regex(@"^\s*\[(?<pfx>[^\]]*)\]\s*(?<ns>[^\(|\[]*)(\((?<ont>[^\|\[)]*)\))?\s*($|(?<dot>\.))",
            RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Thrown inside the reasoning job when the referenced documents are not yet parsed, so
        /// ProcessReasonerException can show a wait message instead of an error report.
        /// </summary>
        class ConcurrentTagsNotReady : Exception
        {
            public ConcurrentTagsNotReady(string msg) : base(msg) { }
        }


        /// <summary>
        /// Owner window that supplies the parsed document, references, naming settings and language
        /// tools; null until Initialize runs.
        /// </summary>
        FluentEditor2Window fluentWnd;
        /// <summary>
        /// innerCall is set before the prefix text is assigned, so the TextChanged event raised by
        /// that assignment is swallowed and does not disable the button or parse the prefix.
        /// </summary>
        public ReasonerControl()
        {
            innerCall = true;
            InitializeComponent();
            innerCall = true;
            CnlEditorControl.Text = begining;

            // Query mode is turned on, and the popup's quotation-mark event is wired to run the
            // reasoning directly.
            CnlEditorControl.QueryMode = true;
            CnlEditorControl.PopupQueryQoutationMark += new EventHandler<EventArgs>(CnlEditorControl_PopupQueryQoutationMark);

            // Results start disabled; because resEn starts true, this call actually performs the
            // switch to the grey control background.
            EnableResults(false);
        }

        void CnlEditorControl_PopupQueryQoutationMark(object sender, EventArgs e)
        {
            DoReasoning();
        }

        /// <summary>
        /// Tracks the current enabled look of the three result lists so EnableResults only repaints
        /// on a real change.
        /// </summary>
        bool resEn = true;
        /// <summary>
        /// Only the list backgrounds change (window colour when enabled, control colour when
        /// disabled); the list contents are left as they are.
        /// </summary>
        public void EnableResults(bool en)
        {
            if (resEn == en) return;
            resEn = en;
            InstancesLB.Background = en ? System.Windows.SystemColors.WindowBrush : System.Windows.SystemColors.ControlBrush; ;
            SuperLB.Background = en ? System.Windows.SystemColors.WindowBrush : System.Windows.SystemColors.ControlBrush; ;
            SubLB.Background = en ? System.Windows.SystemColors.WindowBrush : System.Windows.SystemColors.ControlBrush; ;
        }


        /// <summary>
        /// Must be called once the owner exists; autocompletion, the Reasoner property and every
        /// reasoning call use fluentWnd.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            fluentWnd = owner; 

            var l = new List<Statement>();

            Paragraph p = new Paragraph(null);
            p.Statements = new List<Statement>(l);

            // The editor is told the prefix length, and the prefix range on the first line is
            // coloured as a keyword.
            CnlEditorControl.MinEmptyPrefixLength = begining.Length;
            Range range = new Range(CnlEditorControl, new Place(0, 0), new Place(begining.Length, 0));
            TextStyle style = new TextStyle(Brushes.Blue, null, System.Drawing.FontStyle.Italic);
            range.SetStyle(style);

            // The recent and pinned query collections in user settings are created when missing,
            // so the history panel always gets non-null collections to read and fill.
            if (Properties.Settings.Default.RecentReasoner == null)
                Properties.Settings.Default.RecentReasoner = new StringCollection();

            if (Properties.Settings.Default.PinnedReasoner == null)
                Properties.Settings.Default.PinnedReasoner = new StringCollection();

            TheHistory.SettLast = Properties.Settings.Default.RecentReasoner;
            TheHistory.SettPinned = Properties.Settings.Default.PinnedReasoner;

            // The history panel writes a chosen query back into this editor.
            TheHistory.TextBoxRefference = CnlEditorControl;
        }

        /// <summary>
        /// Delegates to the owner window's completion source; before Initialize an empty list is
        /// supplied instead, so the editor still gets data.
        /// </summary>
        private void CnlEditorControl_LoadAutocompletion(object sender, Drasatro.CnlEditorControl.LoadAutoCompletionEventArgs e)
        {
            if (fluentWnd != null)
                fluentWnd.CnlEdito_LoadAutocompletion(sender, e);
            else
                e.Data = new List<string>();
        }

        private void CnlEditorControl_UndoRedoStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Holds the current reasoning service lazily; it stays null until first requested through
        /// Reasoner or replaced by ExecuteReasoner, and IsReasonerActivated reports exactly that
        /// non-null state.
        /// </summary>
        Lazy<OWLReasoningService> reasoner = null;
        /// <summary>
        /// On first access this creates a lazy reasoner over an empty knowledge base with the
        /// owner's current naming, namespace and mapping settings. The service itself is only built
        /// when Value is read, so merely reading this property (as validateProfile does for SWRL
        /// rules) already activates the reasoner.
        /// </summary>
        Lazy<OWLReasoningService> Reasoner
        {
            get
            {
                if (reasoner == null)
                {
                    var l = new List<Statement>();

                    Paragraph kb = new Paragraph(null);
                    kb.Statements = new List<Statement>(l);

                    reasoner = new Lazy<OWLReasoningService>(() => {
                        return new OWLReasoningService(kb, false, fluentWnd.CurrentReasoner, fluentWnd.GetOwlNameingConvention(), fluentWnd.GetDefaultNamespace(), fluentWnd.GetOwlMapping(), fluentWnd.GetInvOwlMapping(),fluentWnd.getFEpfx2nsManager(), false);
                    });
                }
                return reasoner;
            }
        }

        /// <summary>
        /// Goes through the Reasoner property, so it works before any query has run, falling back
        /// to the empty knowledge base.
        /// </summary>
        public string GetOntologyID()
        {
            return Reasoner.Value.GetOntologyID();
        }

        /// <summary>
        /// One-shot flag: when set, the next TextChanged call clears it and returns, ignoring the
        /// text change the control itself made.
        /// </summary>
        bool innerCall = false;
        /// <summary>
        /// Consistency of the knowledge base last loaded by ExecuteReasoner; reused when the
        /// reasoner is not rebuilt.
        /// </summary>
        bool consistent;

        private void CnlEditorControl_TextChanged(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            // Any text containing '^' is left alone by this handler, before the innerCall flag is
            // even looked at.
            if(CnlEditorControl.Text.Contains('^'))
                return;

            if (innerCall)
            {
                innerCall = false;
                return;
            }

            // If the user deleted or altered the prefix, the whole text is replaced by the prefix
            // alone. innerCall is set first so the change event raised by that replacement is
            // skipped, and the prefix is restyled.
            if (!CnlEditorControl.Text.StartsWith(begining))
            {
                innerCall = true;
                CnlEditorControl.SelectAll();
                CnlEditorControl.SelectedText = begining;

                Range range = new Range(CnlEditorControl, new Place(0, 0), new Place(begining.Length, 0));
                range.SetStyle(keywordStyle);
                return;
            }

            // Every edit parses the query and greys out the results, so old answers no longer look
            // current; the Reason button is enabled only when the text parses.
            string s = CnlEditorControl.Text;
            var par = fluentWnd.tools.GetEN2DLAst(s);
            EnableResults(false);

            doReasoningBtn.IsEnabled = par != null;
        }

        /// <summary>
        /// Returns one match per reference line in str, using the groups described on refsRg.
        /// </summary>
        public static MatchCollection ParseReferences(string str)
        {
            return refsRg.Matches(str);
        }

        /// <summary>
        /// The parsed document the current reasoner was built from; null means the next
        /// ExecuteReasoner must rebuild it, and ShowMe's completion treats null as "nothing to
        /// draw".
        /// </summary>
        Paragraph ReasonerParagraph;

        /// <summary>
        /// Clearing ReasonerParagraph forces the next ExecuteReasoner to rebuild the reasoner. The
        /// two flags are cleared on the existing service so a later Materialize recomputes. Reading
        /// Value creates the service if the lazy has not been evaluated yet.
        /// </summary>
        public void DeleteMaterialization()
        {
            ReasonerParagraph = null;

            if (reasoner != null)
                if (reasoner.Value != null)
                {
                    reasoner.Value.IsMaterializedTbox = false;
                    reasoner.Value.IsMaterializedAbox = false;
                }
        }
        
        /// <summary>
        /// False while no reasoner exists; otherwise reading Value may build the service before the
        /// ABox flag is returned.
        /// </summary>
        public bool IsMaterialized {
            get {
                if (reasoner == null) return false;
                return reasoner.Value.IsMaterializedAbox;
            }
        }
        /// <summary>
        /// Needs reasoner to be non-null already. The three one-shot debug/run switches replace the
        /// service's own flags only for this run, and the saved values are written back at the end.
        /// With forceRecompute, an existing ABox materialization is dropped first, which also
        /// clears ReasonerParagraph.
        /// </summary>
        public void Materialize(bool forceRecompute = false, bool debugSWRLRuleOnce = false, bool debugActiveRuleOnce = false, bool runActiveRuleOnce = false)
        {
            if (forceRecompute)
            {
                if (reasoner.Value.IsMaterializedAbox)
                    DeleteMaterialization();
            }

            var d = reasoner.Value.debugSWRL;
            var e = reasoner.Value.debugExeRules;
            var v = reasoner.Value.runExeRules;

            reasoner.Value.debugSWRL = debugSWRLRuleOnce;
            reasoner.Value.debugExeRules = debugActiveRuleOnce;
            reasoner.Value.runExeRules = runActiveRuleOnce;

            // In OWL-RL+ mode the document is checked against the strict RL profile without
            // highlighting or markers. A violation only shows an optional warning on the UI
            // thread; materialization still goes ahead, with an access object built from the owner
            // and RL+ as the second mode.
            if (fluentWnd.MaterializationMode == ReasoningConfiguration.OWLRLPlus)
            {
                if (!validateProfile(ProfileValidationOptions.RLStrict, false, null, false).Item1)
                {
                    if (fluentWnd.ShowMaterializationMessage)
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBoxPro.Show(fluentWnd, "Some sentences are outside RL+ profile. The materialization mode is set to OWL-RL+. The reasoning of materialized graph may be limited. The warning can be turned off permamently in the Options window.", "OWL RL+ profile violation", MessageBoxButton.OK, MessageBoxImage.Warning,
                                "Read more about various materialization modes in the help section.", HelpWindow.HelpTopic.Materialization, "Do not show the warning for this file.", fluentWnd.DoNotShowMaterializationMessage_Checked);
                        }));
                }
                reasoner.Value.TheAccessObject = new LordarioExecutor.LordarioAP(fluentWnd);
                reasoner.Value.Materialization(ReasoningMode.Hermit, ReasoningMode.OwlRlPlus, false);
            }
            else if (fluentWnd.MaterializationMode == ReasoningConfiguration.Hermit)
            {
                reasoner.Value.Materialization(ReasoningMode.Hermit, ReasoningMode.Hermit);
            }
            else 
            {
                throw new NotImplementedException();
            }

            reasoner.Value.debugSWRL = d;
            reasoner.Value.debugExeRules = e;
            reasoner.Value.runExeRules = v;
        }


        /// <summary>
        /// Runs on the current reasoner with the owner's prefix-to-namespace manager, so prefixed
        /// names in the query resolve the same way as in the editor.
        /// </summary>
        public OWLReasoningService.SparqlRowset SparqlQuery(string query)
        {
            return reasoner.Value.SparqlQuery(query,fluentWnd.getFEpfx2nsManager());
        }

        public bool IsReasonerActivated
        {
            get
            {
                return reasoner != null;
            }
        }

        /// <summary>
        /// Builds a SPARQL query for the instances of concept n, returning through the out
        /// parameters how the given roles and attributes map to query variables. The fixed 0 and -1
        /// arguments are passed to the transform as they are.
        /// </summary>
        public string GetInstancesOfSparql(Node n, List<string> roles, List<string> attributes,
                                          out Dictionary<string, string> roleBinding, out Dictionary<string, string> attributeBinding, out string defaultIntance, bool useTypeOf = false, bool direct = true)
        {
            
            return reasoner.Value.SparqlTransform.ConvertToGetInstancesOf(n, roles, attributes,
                                                       out roleBinding, out attributeBinding, out defaultIntance, 0, -1, useTypeOf, direct);
        }

        /// <summary>
        /// Builds "PREAMBLE SELECT ?v ?o WHERE {&lt;individual&gt; ?v ?o }", listing every
        /// predicate and object where the instance is the subject.
        /// </summary>
        public string GetDescribeInstanceSparql(string instance)
        {
            return Lordario.SPARQL.Transform.PREAMBLE
                   + "SELECT ?v ?o WHERE {" +
                   reasoner.Value.SparqlTransform.ToOwlName(instance, Lordario.ARS.EntityKind.Individual) +
                   " ?v ?o }";
        }

        /// <summary>
        /// Mirror of GetDescribeInstanceSparql with the instance as the object, so it lists
        /// incoming triples.
        /// </summary>
        public string GetDescribeInstanceSparqlInv(string instance)
        {
            return Lordario.SPARQL.Transform.PREAMBLE
                   + "SELECT ?v ?o WHERE { ?o ?v " +
                   reasoner.Value.SparqlTransform.ToOwlName(instance, Lordario.ARS.EntityKind.Individual) +
                   " }";
        }

        /// <summary>
        /// Always converts as a concept name, whatever the input denotes.
        /// </summary>
        public string DLFromCnl(string cnl)
        {
            DlName dl = ENNameingConvention.ToDL(new EnName() { id = cnl }, endict.WordKind.Concept);
            return dl.id;
        }

        /// <summary>
        /// The type string selects the entity kind: "instance" gives Individual, "concept" gives
        /// Class, and any other value gives ObjectProperty. A null rendering becomes an empty
        /// string.
        /// </summary>
        public string DLFromUri(string uri, string type)
        {
            string s = reasoner.Value.renderEntityFromUri(uri, type == "instance" ? Lordario.ARS.EntityKind.Individual : (type == "concept" ? Lordario.ARS.EntityKind.Class : Lordario.ARS.EntityKind.ObjectProperty));
                          
            if (s == null) return "";
            return s;
        }



        /// <summary>
        /// Only the type "instance" changes the conversion flag; every other type is converted the
        /// same way.
        /// </summary>
        public string CnlFromDL(string dl, string type)
        {
            var en = ENNameingConvention.FromDL(new DlName() { id = dl }, type == "instance");
            return en.id;
        }

        /// <summary>
        /// Combines DLFromUri's lookup with CnlFromDL; an unrenderable URI yields "" rather than a
        /// converted name.
        /// </summary>
        public string CnlFromUri(string uri, string type)
        {
            string dl = reasoner.Value.renderEntityFromUri(uri, type == "instance" ? Lordario.ARS.EntityKind.Individual : (type == "concept" ? Lordario.ARS.EntityKind.Class : Lordario.ARS.EntityKind.ObjectProperty));
            if (dl == null) return "";
            var en = ENNameingConvention.FromDL(new DlName() { id = dl }, type == "instance");

            return en.id; ;
        }

        /// <summary>
        /// Each inner list of instance names from the reasoner is turned into normal-form English
        /// by the morphology tool. The final true argument is used here for instances, while the
        /// concept queries below pass false.
        /// </summary>
        public List<List<string>> GetInstancesOf(Node node, bool direct)
        {
            return reasoner.Value.GetInstancesOf(node, direct).Select(new Func<List<string>, List<string>>(l => {
                var cn = new List<string>(fluentWnd.tools.Morphology(l, "", "NormalForm", true));
                return cn;
            })).ToList();
        }

        /// <summary>
        /// Same transformation as GetInstancesOf, applied to superconcept lists.
        /// </summary>
        public List<List<string>> GetSuperconceptsOf(Node node, bool direct)
        {
            return reasoner.Value.GetSuperConcepts(node, direct).Select(new Func<List<string>, List<string>>(l =>
            {
                var cn = new List<string>(fluentWnd.tools.Morphology(l, "", "NormalForm", false));
                return cn;
            })).ToList();
        }

        /// <summary>
        /// Equivalents come back as one flat list rather than groups.
        /// </summary>
        public List<string> GetEquivalentConcepts(Node node)               
        {
            return new List<string>(fluentWnd.tools.Morphology(reasoner.Value.GetEquivalentConcepts(node), "", "NormalForm", false));
        }

        public List<List<string>> GetSubconceptsOf(Node node, bool direct)
        {
            return reasoner.Value.GetSubConcepts(node, direct).Select(new Func<List<string>, List<string>>(l =>
            {
                var cn = new List<string>(fluentWnd.tools.Morphology(l, "", "NormalForm", false));              
                return cn;
            })).ToList();
        }

        private void CnlEditorControl_Disposed(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_SelectionChanged(object sender, EventArgs e)
        {
        }

        private void CnlEditorControl_ReferenceClick(object sender, Drasatro.CnlEditorControl.ReferenceClickEventArgs e)
        {

        }

        private void CnlEditorControl_SelectedDLChanged(object sender, Drasatro.CnlEditorControl.SelectedDLEventArgs e)
        {
        }

        private void CnlEditorControl_GotFocus(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The history dropdown is hidden whenever the editor loses focus.
        /// </summary>
        private void CnlEditorControl_LostFocus(object sender, EventArgs e)
        {
            TheHistory.Visibility = Visibility.Hidden;

        }

        private void CnlEditorControl_Enter(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_MouseLeave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Keys are ignored while a hint is shown, and a key the history panel handles is consumed
        /// there. Ctrl alone with Space opens completion; Return with no modifiers runs the query.
        /// After any other key the history is hidden and its selection cleared.
        /// </summary>
        private void CnlEditorControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (CnlEditorControl.isHint()) return;

            if(TheHistory.HandleKey(e.KeyCode)) return;

            if (Keyboard.Modifiers == (ModifierKeys.Control))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Space)
                {
                    CnlEditorControl.ShowPopup();
                    e.Handled = true;
                }
            }
            else if (e.KeyData == System.Windows.Forms.Keys.Return)
            {
                DoReasoning();
            }

            TheHistory.Visibility = Visibility.Hidden;
            TheHistory.UnsellectAll();
        }

        /// <summary>
        /// Parses the query, records it in history, builds the three display questions, then runs
        /// the reasoner and fills the lists. Nothing runs until the referenced documents report
        /// ready. The first statement is taken as a Subsumption, and its right side D is the
        /// concept asked about.
        /// </summary>
        private void DoReasoning()
        {
            string cnl = CnlEditorControl.Text;

            var par = fluentWnd.tools.GetEN2DLAst(cnl);
            // Results are enabled only for a query that parses; on failure the method does nothing
            // else.
            EnableResults(par != null);

            if (par != null)
            {
                AddToQueries();

                if (!fluentWnd.ReferencesAreReady())
                    return;

                {
                    // The placeholder "<?>" stands for the unknown. The first question asks which
                    // instances fall under D, and its English form heads the instance list.
                    var s = new Subsumption(null,
                        new InstanceSet(null, new InstanceList(null, new NamedInstance(null, new ID(null) { yytext = "<?>" }))),
                         (par.Statements.First() as Subsumption).D);

                    string instQ = fluentWnd.tools.GetENDLFromAst(s);
                    InstancesTB.Inlines.Clear();

                    InstancesTB.Inlines.Add(new Run(instQ) { FontWeight = FontWeights.SemiBold });

                    // The second question places an unknown concept under D, so it heads the
                    // subconcept list.
                    s = new Subsumption(null,
                            new Atomic(null, new ID(null) { yytext = "<?>" }), (par.Statements.First() as Subsumption).D);
                    string superQ = fluentWnd.tools.GetENDLFromAst(s); ;
                    SubTB.Inlines.Clear();
                    SubTB.Inlines.Add(new Run(superQ) { FontWeight = FontWeights.SemiBold });

                    // The third question places D under an unknown concept, so it heads the
                    // superconcept list.
                    s = new Subsumption(null,
                                (par.Statements.First() as Subsumption).D, new Atomic(null, new ID(null) { yytext = "<?>" }));
                    string subQ = fluentWnd.tools.GetENDLFromAst(s); ;
                    SuperTB.Inlines.Clear();
                    SuperTB.Inlines.Add(new Run(subQ) { FontWeight = FontWeights.SemiBold });

                    List<List<string>> instances = new List<List<string>>();
                    List<List<string>> superconcepts = new List<List<string>>();
                    List<List<string>> subconcepts = new List<List<string>>();

                    List<string> equivs = new List<string>();

                    // Reasoning starts only once the owner has a parsed paragraph. The job fills
                    // the four local collections, and the drawing callback that runs after the
                    // progress window reads them. All three lookups pass direct = false.
                    if (fluentWnd.WaitForCurrentParsedParagraphReady(() => { return fluentWnd.CurrentParsedParagraph != null; }))
                    {
                        ExecuteReasoner(new System.Action<List<Statement>>((modalities) =>
                        {
                            instances = GetInstancesOf((par.Statements.First() as Subsumption).D, false);
                            superconcepts = GetSuperconceptsOf((par.Statements.First() as Subsumption).D, false);
                            subconcepts = GetSubconceptsOf((par.Statements.First() as Subsumption).D, false);
                            equivs = GetEquivalentConcepts((par.Statements.First() as Subsumption).D);
                        }), new System.Action(() =>
                        {
                            {
                                InstancesLB.Items.Clear();
                                // Every group is flattened into the list, and the count shown is
                                // the number of list items.
                                foreach (var x in instances)
                                    foreach (var y in x)
                                        InstancesLB.Items.Add(y);

                                InstancesTB.ToolTip = "Total: " + InstancesLB.Items.Count + " instances found.";
                                InstancesTB.Inlines.Add(new Italic(new Run(" Total: " + InstancesLB.Items.Count + " instances found.")));

                                SuperLB.Items.Clear();
                                // Equivalent concepts are put at the top of both the superconcept
                                // and subconcept lists, and the totals include them. For example,
                                // 2 equivalents and 3 superconcepts give "Total: 5 superconcepts
                                // found."
                                foreach (var x in equivs)
                                    SuperLB.Items.Add(x);
                                foreach (var x in superconcepts)
                                    foreach (var y in x)
                                        SuperLB.Items.Add(y);

                                SuperTB.ToolTip = "Total: " + SuperLB.Items.Count + " superconcepts found.";
                                SuperTB.Inlines.Add(new Italic(new Run(" Total: " + SuperLB.Items.Count + " superconcepts found.")));

                                SubLB.Items.Clear();
                                foreach (var x in equivs)
                                    SubLB.Items.Add(x);
                                foreach (var x in subconcepts)
                                    foreach (var y in x)
                                        SubLB.Items.Add(y);

                                SubTB.ToolTip = "Total: " + SubLB.Items.Count + " subconcepts found.";
                                SubTB.Inlines.Add(new Italic(new Run(" Total: " + SubLB.Items.Count + " subconcepts found.")));
                            }

                            // The warning is shown after the results are drawn, when the knowledge
                            // base contains SWRL built-ins.
                            if (reasoner.Value.ContainsSWRLBuiltIns)
                            {
                                MessageBox.Show("SWRL Builtins found. Reasoner ignored them therefore results might be incomplete. \r\nComplete results are avaliable either in Materialized Graph (Tab) \r\nor SPARQL (Tab) where rule-based materialization is performed", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first sentence of the main editor that parses, is not an annotation,
        /// and has a modality other than Must. Sentences for which RewriteSentence returns
        /// non-null, and sentences that fail to parse, are skipped. An empty document gives false.
        /// </summary>
        public bool containsModalities()
        {
            foreach (var cl in fluentWnd.tools.splitSentences(fluentWnd.CnlEditorControl.Text))
            {
                string err;
                if (fluentWnd.tools.RewriteSentence(cl.text, out err) != null) continue;
                var par = fluentWnd.tools.GetEN2DLAst(cl.text, true);
                if (par == null) continue;
                var spar = OWLReasoningService.SimplifyDL(par);

                var st = spar.Statements[0];
                if (st is Annotation) continue;
                if (st.modality == Statement.Modality.Must) continue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks each main-editor sentence, or only those listed in optionalSentences, against the
        /// chosen profile. errList maps a sentence to its messages and errMod to its kinds. Modal
        /// sentences are recorded in errList as well, so any modal sentence makes isWithinProfile
        /// false even though it counts only as a warning. Markers are returned only when
        /// returnMarkers is set.
        /// </summary>
        public Tuple<bool, HashSet<string>, Dictionary<string, SortedSet<string>>> validateProfile(ProfileValidationOptions validationMode, bool returnMarkers = false, List<string> optionalSentences = null, bool highlightValidationResults = true)
        {
            var errs = new HashSet<string>();
            var warns = new HashSet<string>();

            Dictionary<string, SortedSet<string>> errList = new Dictionary<string, SortedSet<string>>();
            Dictionary<string, SortedSet<string>> errMod = new Dictionary<string, SortedSet<string>>();

            foreach (var l in fluentWnd.tools.splitSentences(fluentWnd.CnlEditorControl.Text))
            {
                if (optionalSentences != null)
                {
                    if (!optionalSentences.Contains(l.text)) continue;
                }

                string err;
                // Sentences for which RewriteSentence returns non-null, unparsable sentences, and
                // annotations are not validated.
                if (fluentWnd.tools.RewriteSentence(l.text, out err) != null)
                    continue;

                var par = fluentWnd.tools.GetEN2DLAst(l.text, true);
               
                if (par == null) continue;
                var spar = OWLReasoningService.SimplifyDL(par);

                var st = spar.Statements[0];
                if (st is Annotation) continue;
                if (st.modality != Statement.Modality.Must)
                {
                    // The warns check keeps a repeated sentence text from being added to errList
                    // twice, since Dictionary.Add would throw on the duplicate key.
                    if(!warns.Contains(l.text))
                    {
                        string msg = "Modal expressions are not a part of OWL2.";
                        warns.Add(l.text);
                        errList.Add(l.text, new SortedSet<string> { msg });
                        errMod.Add(l.text, new SortedSet<string> { "modal" });
                    }
                    continue;
                }

                if (st is SwrlStatement)
                {
                    // Under RLStrict a SWRL rule is judged only by StatementIsValidInRLPlus and
                    // never reaches the OWL profile check. This access goes through the Reasoner
                    // property, which creates a reasoner if none exists.
                    if (validationMode == ProfileValidationOptions.RLStrict)
                    {
                        if (Reasoner.Value.StatementIsValidInRLPlus(st) || errs.Contains(l.text))
                            continue;
                        errs.Add(l.text);
                        errList.Add(l.text, new SortedSet<string>() { "This SWRL rule is not in OWL-RL+" });
                        errMod.Add(l.text, new SortedSet<string>() { "swrl" });
                        continue;
                    }
                    else if (validationMode == ProfileValidationOptions.ELStrict || validationMode == ProfileValidationOptions.None)
                    {
                        if (!errs.Contains(l.text))
                        {
                            errs.Add(l.text);
                            errList.Add(l.text, new SortedSet<string>() { "SWRL rules are not in profile" });
                            errMod.Add(l.text, new SortedSet<string>() { "swrl" });
                        }
                    }
                    else throw new NotImplementedException("Method validateProfile not implemented for this profile");
                }

                // The conversion's return value is discarded; the profile checker reads
                // Lordario.OWLConverter.ontology, which the code relies on this call to have set
                // for the current sentence, so the two steps must stay in this order.
                Lordario.OWLConverter.GetOWLXML(spar, true, ".rdf", fluentWnd.GetInvOwlMapping(), null, fluentWnd.getFEpfx2nsManager());
    
                Tuple<string, string> msgs;
                // The None mode is validated with the RL checker.
                if (validationMode == ProfileValidationOptions.RLStrict || validationMode == ProfileValidationOptions.None)
                    msgs = OWLServices.ProfileChecker.validateRl(Lordario.OWLConverter.ontology);
                else if (validationMode == ProfileValidationOptions.ELStrict)
                    msgs = OWLServices.ProfileChecker.validateEl(Lordario.OWLConverter.ontology);
                else
                    throw new NotImplementedException("Method validateProfile not implemented for this profile");

                // A non-empty first message counts as a violation. The message and its kind are
                // merged into any existing sets for the sentence, but only when the sentence is
                // not already in errs, so each sentence gets at most one profile message.
                if (msgs.Item1.Length > 0 && !errs.Contains(l.text))
                {
                    errs.Add(l.text);

                    if (!errList.ContainsKey(l.text))
                        errList.Add(l.text, new SortedSet<string>() { msgs.Item1 });
                    else
                        errList[l.text].Add(msgs.Item1);

                    if (!errMod.ContainsKey(l.text))
                        errMod.Add(l.text, new SortedSet<string>() { msgs.Item2 });
                    else
                        errMod[l.text].Add(msgs.Item2);                   
                }
            }

            bool isWithinProfile = errList.Count == 0;

            // The owner receives the error map, the error and warning sentence sets and the kind
            // map; the first four arguments are left null.
            if (highlightValidationResults)
                fluentWnd.HighlightValidateResults(null, null, null, null, errList, errs, warns, errMod);


            // Only RLStrict validation updates the status bar, and it does so asynchronously on
            // the application dispatcher.
            if (validationMode == ProfileValidationOptions.RLStrict)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        fluentWnd.SetValidationResultStatusBar(isWithinProfile, ReasoningConfiguration.OWLRLPlus);
                    }));

            if (returnMarkers)
            {
                return Tuple.Create(isWithinProfile, errs, errList);
            }
            else 
            { 
                return Tuple.Create(isWithinProfile, (HashSet<string>)null, (Dictionary<string,SortedSet<string>>)null); 
            }
        }

        /// <summary>
        /// Checks the modal statements collected by ExecuteReasoner. Each entity name is sorted
        /// into ok, hint, warn or err, and msgs maps each flagged entity to the sentences that
        /// mention it. Nothing happens while the owner has no parsed paragraph.
        /// </summary>
        public void DoValidate()
        {

            if (fluentWnd.WaitForCurrentParsedParagraphReady(() => { return fluentWnd.CurrentParsedParagraph != null; }))
            {
                HashSet<string> ok = new HashSet<string>();
                HashSet<string> hint = new HashSet<string>();
                HashSet<string> warn = new HashSet<string>();
                HashSet<string> err = new HashSet<string>();
                Dictionary<string, SortedSet<string>> msgs = new Dictionary<string, SortedSet<string>>();

                
                ExecuteReasoner(new System.Action<List<Statement>>((modalities) =>
                {                                                                         
                    foreach (var st in modalities)
                    {
                        var txt = fluentWnd.tools.GetENDLFromAst(st);
                        List<List<string>> ok0 = new List<List<string>>();
                        List<List<string>> msg0 = new List<List<string>>();

                        // CheckModality fills ok0 with entity groups that pass and msg0 with those
                        // that are flagged. The overall result decides which severity set receives
                        // the normalised msg0 names.
                        var result = reasoner.Value.CheckModality(st, out ok0, out msg0);
                        foreach (var l in ok0)
                            ok.UnionWith(fluentWnd.tools.Morphology(l, "", "NormalForm"));

                        switch (result)
	                    {
		                    case OWLReasoningService.ModalityCheckResult.Error:
                                foreach (var l in msg0)
                                    err.UnionWith(fluentWnd.tools.Morphology(l, "", "NormalForm"));
                                break;
                            case OWLReasoningService.ModalityCheckResult.Warning:
                                foreach (var l in msg0)
                                    warn.UnionWith(fluentWnd.tools.Morphology(l, "", "NormalForm"));
                                break;
                            case OWLReasoningService.ModalityCheckResult.Hint:
                                foreach (var l in msg0)
                                    hint.UnionWith(fluentWnd.tools.Morphology(l, "", "NormalForm"));
                                break;
	                    }

                        // Every flagged name, whatever its severity, is linked to the English text
                        // of this statement so the highlight can show which sentences caused it.
                        foreach (var l in msg0) 
                        {
                            var rl = fluentWnd.tools.Morphology(l, "", "NormalForm");
                            foreach (var r in rl)
                            {
                                if (!msgs.ContainsKey(r)) msgs.Add(r, new SortedSet<string>());
                                msgs[r].Add(txt);
                            }
                        }
                    }


                }), new System.Action(()=>
                    {
                        // Severity precedence is error over warning over hint over ok. For
                        // example, a name found both ok and as a warning ends up only in warn, and
                        // a name that is both a hint and an error ends up only in err.
                        ok.ExceptWith(err);
                        ok.ExceptWith(warn);
                        ok.ExceptWith(hint);
                        hint.ExceptWith(warn);
                        hint.ExceptWith(err);
                        warn.ExceptWith(err);
                        
                        // When nothing was classified, all highlights are cleared by passing only
                        // nulls.
                        if (ok.Count == 0 && err.Count == 0 && warn.Count == 0 && hint.Count == 0)
                        {
                            fluentWnd.HighlightValidateResults(null, null, null, null, null, null, null, null);
                            return;
                        }
                        fluentWnd.HighlightValidateResults(ok, hint, warn, err, msgs, null, null, null);

                    }));

            }
        }

        private void doReasoningBtn_Click(object sender, RoutedEventArgs e)
        {
            DoReasoning();
        }

        /// <summary>
        /// The editor text is passed through RewriteSentence, and the string returned through its
        /// out parameter is what goes into the history.
        /// </summary>
        private void AddToQueries()
        {
            string s;

            fluentWnd.tools.RewriteSentence(CnlEditorControl.Text, out s);

            TheHistory.AddToQueries(s);
            TheHistory.Refresh();
        }

        private ObservableCollection<Element> queries = new ObservableCollection<Element>();
        private ObservableCollection<Element> pinned = new ObservableCollection<Element>();

        /// <summary>
        /// Modal (non-Must) statements of the main and referenced documents, split off when
        /// ExecuteReasoner rebuilds the reasoner. They are kept for later calls that reuse it and
        /// are handed to the job.
        /// </summary>
        List<Statement> modalities = new List<Statement>();

        /// <summary>
        /// The host height follows the font: the measured height of a sample string with ascenders
        /// and descenders plus 10 pixels. The button is kept one pixel shorter.
        /// </summary>
        private void CnlEditorControl_FontChanged(object sender, EventArgs e)
        {
            CnlEditorControlHost.Height = System.Windows.Forms.TextRenderer.MeasureText("HijgW?", CnlEditorControl.Font).Height + 10;
            doReasoningBtn.Height = CnlEditorControlHost.Height - 1;
        }

        /// <summary>
        /// Returns what WaitForCurrentParsedParagraphReady reports for the condition that the
        /// current parsed paragraph differs from the one the reasoner was built from.
        /// </summary>
        public bool InvalidResults
        {
            get
            {
                return fluentWnd.WaitForCurrentParsedParagraphReady(() => { return fluentWnd.CurrentParsedParagraph != ReasonerParagraph; });
            }
        }

        /// <summary>
        /// Guards against overlapping runs: ExecuteReasoner returns at once while it is false, and
        /// it is set back to true on completion or on abort.
        /// </summary>
        bool IsReady = true;

        /// <summary>
        /// Runs jobx, passing the modal statements, inside a progress window, and afterwards calls
        /// drawthem when the knowledge base is consistent, or shows an explanation dialog when it
        /// is not. The reasoner is rebuilt only when the parsed paragraph has changed since the
        /// last run. Errors clear ReasonerParagraph and are reported through
        /// ProcessReasonerException.
        /// </summary>
        public void ExecuteReasoner(System.Action<List<Statement>> jobx, System.Action drawthem)
        {
            if (!IsReady)
                return;

            IsReady = false;  

            bool abort = false;

            // The cancel action sets abort, which the reasoner's progress handler turns into a
            // TimeoutException at its next progress report, and frees IsReady straight away.
            var progWnd = new OperationProgressWnd(new System.Action(() =>
                {
                    abort = true;
                    IsReady = true;
                }));
            progWnd.Owner = fluentWnd;

            progWnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // UI work inside this job is marshalled through the progress window's or the owner's
            // dispatcher.
            var job = new System.Action(() =>
            {
                try
                {
                    if (!fluentWnd.concurrentActiveTagsReady)
                        throw new ConcurrentTagsNotReady("The reference parsing has not finished. Please wait until Fluent Editor finishes parsing the references to reason over the ontology.");

                    ObservableCollection<KeyValueHolder> list = new ObservableCollection<KeyValueHolder>();
                    bool debuggerEnabled = false;

                    Paragraph par = null;

                    // The condition stores the current paragraph in par and asks for a rebuild
                    // when it differs from ReasonerParagraph. When no rebuild happens, the
                    // previous reasoner, modalities and consistent value are reused.
                    if (fluentWnd.WaitForCurrentParsedParagraphReady(() => { par = fluentWnd.CurrentParsedParagraph; return fluentWnd.CurrentParsedParagraph != ReasonerParagraph; }))
                    {
                        modalities = new List<Statement>();
                        var ls = new List<Statement>();
                        // Only Must statements, from the main document and from every referenced
                        // document, go into the knowledge base; all others are collected as
                        // modalities for the job.
                        foreach (var p in par.Statements)
                        {
                            if (p.modality == Statement.Modality.Must)
                                ls.Add(p);
                            else
                                modalities.Add(p);
                        }

                        foreach (var refPar in fluentWnd.GetReferencedAst())
                        {
                            foreach (var p in refPar.Statements)
                            {
                                if (p.modality == Statement.Modality.Must)
                                    ls.Add(p);
                                else
                                    modalities.Add(p);
                            }
                        }

                        Paragraph kb = new Paragraph(null);
                        kb.Statements = new List<Statement>(ls);

                        // The new lazy replaces the old reasoner, and it is forced a few lines
                        // below by reading IsConsistent. That read constructs the service with the
                        // progress and debug handlers attached.
                        reasoner = new Lazy<OWLReasoningService>(() =>
                        {
                            OWLReasoningService aReasoner = new OWLReasoningService(kb, false, fluentWnd.CurrentReasoner, fluentWnd.GetOwlNameingConvention(), fluentWnd.GetDefaultNamespace(), fluentWnd.GetOwlMapping(), fluentWnd.GetInvOwlMapping(),fluentWnd.getFEpfx2nsManager(), false);
                            // When SWRL debugging is on, the owner's previous debug result tree is
                            // emptied on the UI thread before reasoning starts.
                            if (aReasoner.debugSWRL)
                            {


                                fluentWnd.Dispatcher.Invoke(new Action(() =>
                                    {
                                        fluentWnd.totaleSWRLDebugResult.SubItems.Clear();
                                        fluentWnd.totaleSWRLDebugResult.Value = "";
                                    }));


                            }
                            aReasoner.Progress = new EventHandler<OWLReasoningService.ProgressEventArgs>((o, ea) =>
                                {
                                    // Throwing here is how a user abort leaves the reasoning run;
                                    // the TimeoutException is caught at the end of the job, which
                                    // closes the window.
                                    if (abort) throw new System.TimeoutException();
                                    progWnd.Dispatcher.BeginInvoke(new System.Action(() =>
                                        {
                                            // A progress report with Maximum 0 is a text message
                                            // and updates the label; otherwise it moves the
                                            // progress bar.
                                            CnlEditorControl.HidePopup(); if (ea.Maximum == 0)
                                                progWnd.ProgressLabel.Content = ea.Message;
                                            else
                                            {
                                                progWnd.ProgressBar.Maximum = ea.Maximum;
                                                progWnd.ProgressBar.Value = ea.Value;
                                            }
                                        }));
                                });

                            // Each debug trace is parsed back into English as a "Rule" entry with
                            // its variable bindings. debuggerEnabled makes the job publish the
                            // collected list at the end.
                            aReasoner.DebugTrace = new EventHandler<OWLReasoningService.DebugTraceEventArgs>((s, e) =>
                                {
                                    debuggerEnabled = true;

                                    fluentWnd.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        string r = fluentWnd.tools.GetENDLFromAst(fluentWnd.tools.GetDLAst(e.TraceMessage, true));

                                        var mRes = new KeyValueHolder
                                        {
                                            Name = "Rule",
                                            Value = r
                                        };

                                        var ar = new ObservableCollection<KeyValueHolder>();
                                        foreach (KeyValuePair<string, object> kvp in e.Binding)
                                        {
                                            // The binding name loses its first character, and a
                                            // numeric suffix after the last '-' becomes a
                                            // parenthesised counter. For example, "x-1" shows as
                                            // "x(1)", while "LHS-a", whose suffix is not a number,
                                            // becomes "LHS".
                                            var key = kvp.Key.Substring(1);
                                            var lastLHSNumberSepIndex = key.LastIndexOf('-');
                                            //x-1...x-L, LHS-1...LHS-n, RHS-1...RHS-n
                                            if (lastLHSNumberSepIndex >= 0)
                                            {
                                                string body = key.Substring(0, lastLHSNumberSepIndex);
                                                int counterNum;
                                                if (int.TryParse(key.Substring(lastLHSNumberSepIndex + 1), out counterNum))
                                                    key = body + "(" + counterNum + ")";
                                                else key = body;
                                            }

                                            var item = new KeyValueHolder
                                            {
                                                Name = key,
                                                Hint = e.TraceMessage,
                                                Value = kvp.Value is string && (kvp.Value as string).StartsWith("_") ? (kvp.Value as string).Substring(1) : kvp.Value.ToString()
                                            };
                                            ar.Add(item);
                                        }
                                        mRes.SubItems = ar;
                                        list.Add(mRes);

                                    }));

                                });

                            return aReasoner;
                        });

                        // Recording the paragraph marks the reasoner as built for it, so later
                        // runs skip the rebuild until the document changes.
                        ReasonerParagraph = par;
                        consistent = reasoner.Value.IsConsistent;
                    }

                    // With an inconsistent knowledge base the job stops before jobx; the
                    // completion callback then opens the explanation dialog instead of drawing.
                    if (!consistent)
                    {
                        return;
                    }
                   
                    jobx(modalities);

                    if (debuggerEnabled)
                    {
                        fluentWnd.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            bool en = true;
                            // More than 200 debug entries require confirmation before they are
                            // loaded into the SWRL debugger view.
                            if (list.Count > 200)
                            {
                                en = MessageBox.Show(fluentWnd, "There are " + list.Count + " results found. Do you want to load them into the view?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                            }

                            if (en)
                            {
                                fluentWnd.totaleSWRLDebugResult = new KeyValueHolder { SubItems = list };
                                fluentWnd.swrlDebuggerView.assertedSWRLDebuggerView.DataContext = fluentWnd.totaleSWRLDebugResult;
                            }
                        }));
                    }


                }
                catch (System.TimeoutException)
                {
                    // Abort path: clearing ReasonerParagraph both forces a rebuild next time and
                    // makes the completion callback skip drawing.
                    ReasonerParagraph = null;
                    progWnd.Dispatcher.BeginInvoke(new System.Action(() => { progWnd.Close(); }));
                }
                catch (System.Exception ex)
                {
                    // Any other failure is handled the same way, but it is also reported on the UI
                    // thread, except for a thread abort, which is silently dropped.
                    ReasonerParagraph = null;
                    progWnd.Dispatcher.BeginInvoke(new System.Action(() =>
                        {                           
                            progWnd.Close(); CnlEditorControl.HidePopup();
                            
                            if(ex is System.Threading.ThreadAbortException)
                            {
                                
                            }
                            else                                 
                                ProcessReasonerException(ex);
                        }));
                }
            });

            progWnd.Action = job;

            CnlEditorControl.HidePopup();
            // Runs after the job ends. With no ReasonerParagraph (error or abort), only IsReady is
            // reset. When the knowledge base is inconsistent, the explanation dialog streams each
            // conflicting statement set as English sentences until the user cancels.
            progWnd.ShowMe(new System.Action(() =>
            {
                if (ReasonerParagraph != null)
                {
                    if (!consistent)
                    {
                        ExplanationDialog expld = null;

                        bool aborted = false;

                        expld = new ExplanationDialog(new System.Action(() =>
                        {
                            // Each explanation paragraph is converted into English lines and added
                            // to the dialog. The aborted flag, set by the dialog's cancel action,
                            // is polled to stop the search.
                            reasoner.Value.GetExplanations(new System.Action<Paragraph>(exs =>
                            {
                                List<string> conflictStmnts = new List<string>();

                                foreach (var stmnt in exs.Statements)
                                {
                                    conflictStmnts.Add(fluentWnd.tools.GetENDLFromAst(stmnt));
                                }

                                expld.AddExplanation(conflictStmnts);
                            }), () => { return aborted; }, fluentWnd.CurrentReasoner);                            
                           
                            expld.EndExplanation(aborted);
                        }), new Action(() =>
                            {
                                aborted = true;
                            }));

                        expld.Owner = fluentWnd;
                        expld.ShowDialog();
                        IsReady = true;
                        return;
                    }

                    drawthem();
                }
                IsReady = true;
            }));
        }

        /// <summary>
        /// Known cases get a specific message: references still loading, SPARQL query errors, and
        /// undefined datatypes. Everything else, including any failure while building those
        /// messages, ends in ErrorReporting.
        /// </summary>
        internal void ProcessReasonerException(Exception ex)
        {
            try
            {
                if (ex is ConcurrentTagsNotReady)
                {
                    MessageBox.Show(ex.Message, "References not fully loaded. Please wait...", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (ex is com.hp.hpl.jena.query.QueryParseException || ex is com.hp.hpl.jena.query.QueryCancelledException ||
                    ex is com.hp.hpl.jena.query.QueryException)
                {
                    MessageBox.Show("SPARQL error: " + ex.Message, "SPARQL error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // The type is matched by name only. The URI is taken as the text between the first
                // two single quotes of the message, so "… 'X' …" gives X, which is rendered as a
                // concept name in the suggested sentence.
                if (ex.GetType().Name == "UnsupportedDatatypeException")
                {
                    string uri = ex.Message.Split('\'')[1];
                    string cnl = CnlFromUri(uri, "concept");

                    MessageBox.Show("You need to define all used datatypes. Try the following:\r\nEvery value-of " + cnl + " is something (some string value).", "Undefined Datatype found!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch
            {

            }

            ErrorReporting.ReportException(ex, true);
        }

        private void CnlEditorControlHost_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {

        }

        private void reasonerQ_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clicks in the editor are forwarded to the history panel.
        /// </summary>
        private void CnlEditorControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            TheHistory.HandleClick();
        }
    }
}
