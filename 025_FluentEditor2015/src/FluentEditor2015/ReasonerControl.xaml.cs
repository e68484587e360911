/*
 * A WPF control that takes a controlled-English query after a fixed "Who-Or-What " prefix and runs
 * it against a reasoning service. The service is built from the owner window's parsed paragraph
 * plus its referenced paragraphs, and the control lists the instances, superconcepts and
 * subconcepts it finds. The same reasoner also serves materialization, SPARQL queries, OWL profile
 * validation and checks of modal statements. Initialize must be called with the owner window
 * first, because nearly every member reads fluentWnd. ExecuteReasoner is the shared path: it may
 * rebuild the lazy reasoner, runs a job under a progress window, then shows inconsistency
 * explanations or calls a draw callback. IsReady keeps a second run from starting while one is
 * active.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media;
using com.hp.hpl.jena.query;
using static Lordario.CNL.CNLTools;
using Lordario.CNL.DL;
using Lordario.CNL.EN;
using Lordario.Executing.HermiTClient;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Windows.Media.Animation;
using Lordario.Client;
using FastColoredTextBoxNS;
using System.Collections.ObjectModel;
using Drasatro;
using Lordario.Configuration;
using System.Windows.Forms;
using Lordario.SPARQL;
using OWLServices;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for ReasonerControl.xaml
    /// </summary>
    public partial class ReasonerControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Whether the three result lists look enabled. It starts true so that the constructor's
        /// EnableResults(false) really applies the grey brush instead of returning early.
        /// </summary>
        private bool resEn = true;
        /// <summary>
        /// Changes only the background brush of the three result lists (window brush when enabled,
        /// control brush when not), and does nothing when the state is unchanged.
        /// </summary>
        public void EnableResults(bool en)
        {
            if (resEn == en)
                return;
            resEn = en;

            InstancesLB.Background = en ? SystemColors.WindowBrush : SystemColors.ControlBrush;
            SuperLB.Background = en ? SystemColors.WindowBrush : SystemColors.ControlBrush;
            SubLB.Background = en ? SystemColors.WindowBrush : SystemColors.ControlBrush;
        }

        ObservableCollection<Element> queries = new ObservableCollection<Element>();
        ObservableCollection<Element> pinned = new ObservableCollection<Element>();

        /// <summary>
        /// Owner window, set by Initialize. Until then it is null, and every member that reaches
        /// through it would fail.
        /// </summary>
        private FluentEditor2Window fluentWnd;

        /// <summary>
        /// Fixed query prefix, 12 characters long. That length is the editor's minimum prefix
        /// length and also the end column of the range styled as a keyword.
        /// </summary>
        private static string begining = "Who-Or-What ";
        /// <summary>
        /// Set before each programmatic text change so that CnlEditorControl_TextChanged swallows
        /// exactly the next change event and does not react to the control's own edit.
        /// </summary>
        bool innerCall;
        /// <summary>
        /// Result of the last IsConsistent call. ExecuteReasoner reads it inside its job and again
        /// in its completion callback. It is kept between runs, so a run that reuses the reasoner
        /// reuses this value too.
        /// </summary>
        private bool consistent;

        /// <summary>
        /// Blue italic style shared by all instances. It is applied to the prefix again whenever
        /// the prefix has to be restored.
        /// </summary>
        public static TextStyle keywordStyle = new TextStyle(System.Drawing.Brushes.Blue, null, System.Drawing.FontStyle.Italic);

        /// <summary>
        /// Initializes a new instance of the <see cref="ReasonerControl"/> class.
        /// </summary>
        public ReasonerControl()
        {
            innerCall = true;

            InitializeComponent();

            // Setting Text below raises TextChanged, and the flag makes that first event a no-op.
            innerCall = true; 
            CnlEditorControl.Text = begining;

            CnlEditorControl.QueryMode = true;
            // The editor's quotation-mark event runs the query in the same way as the button and
            // the Return key.
            CnlEditorControl.PopupQueryQoutationMark += new EventHandler<EventArgs>(CnlEditorControl_PopupQueryQoutationMark);

            // Results start greyed out until a query has been run.
            EnableResults(false);
        }

        void CnlEditorControl_PopupQueryQoutationMark(object sender, EventArgs e)
        {
            DoReasoning();
        }

        /// <summary>
        /// Must be called once with the owner before any reasoning. It locks and styles the prefix
        /// and makes sure the saved history collections exist. It then wires those collections and
        /// this editor into the history control.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            this.fluentWnd = owner;

            // With the 12-character prefix, the range from column 0 to column 12 on the first line
            // covers exactly "Who-Or-What ".
            CnlEditorControl.MinEmptyPrefixLength = begining.Length;
            Range r = new Range(CnlEditorControl, new Place(0, 0), new Place(begining.Length, 0));

            TextStyle style = new TextStyle(System.Drawing.Brushes.Blue,
                                   null,
                                   System.Drawing.FontStyle.Italic);
            r.SetStyle(style);

            // On a first run the saved settings can hold null collections. Empty ones are created
            // so that the history control always gets a usable list.
            if (FluentEditor2015.Properties.Settings.Default.RecentReasoner == null)
                FluentEditor2015.Properties.Settings.Default.RecentReasoner = new System.Collections.Specialized.StringCollection();
            if (FluentEditor2015.Properties.Settings.Default.PinnedReasoner == null)
                FluentEditor2015.Properties.Settings.Default.PinnedReasoner = new System.Collections.Specialized.StringCollection();

            TheHistory.SettLast = FluentEditor2015.Properties.Settings.Default.RecentReasoner;
            TheHistory.SettPinned = FluentEditor2015.Properties.Settings.Default.PinnedReasoner;

            TheHistory.TextBoxRefference = CnlEditorControl;
        }

        /// <summary>
        /// Autocompletion comes from the owner window. Without an owner the editor gets an empty
        /// list instead of nothing.
        /// </summary>
        private void CnlEditorControl_LoadAutocompletion(object sender, CnlEditorControl.LoadAutoCompletionEventArgs e)
        {
            if (fluentWnd != null)
                fluentWnd.CnlEdito_LoadAutocompletion(sender, e);
            else
                e.Data = new List<string>();
        }

        private void CnlEditorControl_UndoRedoStateChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Lazy holder of the reasoning service. Null means no reasoner has been set up yet (see
        /// IsReasonerActivated). ExecuteReasoner replaces it whenever it rebuilds the knowledge
        /// base.
        /// </summary>
        System.Lazy<OWLReasoningService> reasoner;

        /// <summary>
        /// Creates, on first access only, a lazy service over an empty knowledge base, so callers
        /// of this property never see null. Members that use the field directly need this property
        /// or ExecuteReasoner to have run first.
        /// </summary>
        private System.Lazy<OWLReasoningService> Reasoner
        {
            get
            {
                if (reasoner == null)
                {
                    List<Statement> slist = new List<Statement>();
                    Paragraph kb = new Paragraph(null) { Statements = new List<Statement>(slist) };
                    // Nothing in fluentWnd is read until Value is first requested, so the owner's
                    // settings at that moment are the ones used.
                    reasoner = new System.Lazy<OWLReasoningService>(() => new OWLReasoningService(
                                        kb,
                                        false,
                                        fluentWnd.CurrentReasoner,
                                        fluentWnd.GetOwlNameingConvention(),
                                        fluentWnd.GetDefaultNamespace(),
                                        fluentWnd.GetOwlMapping(),
                                        fluentWnd.GetInvOwlMapping(),
                                        fluentWnd.getFEpfx2nsManager(false, null, true),
                                        false));
                }
                return reasoner;
            }
        }

        public string GetOntologyID()
        {
            // Goes through the property, so this works before any reasoning run, against the empty
            // knowledge base.
            return Reasoner.Value.GetOntologyID();
        }

        /// <summary>
        /// Guards run in this order: any text containing '^' is ignored, a flagged programmatic
        /// change is swallowed once, and a damaged prefix is restored. Only after these is the
        /// query parsed to decide whether the button is enabled.
        /// </summary>
        private void CnlEditorControl_TextChanged(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            if (CnlEditorControl.Text.Contains('^'))
                return;
            if (innerCall)
            {
                innerCall = false;
                return;
            }

            // When the user has edited into the prefix, the whole text is replaced by the bare
            // prefix and the typed query is discarded. For example, "-Or-What dog" becomes
            // "Who-Or-What ".
            if (!CnlEditorControl.Text.StartsWith(begining))
            {
                // The replacement below raises TextChanged again, and this flag makes that event
                // skip the checks.
                innerCall = true;
                CnlEditorControl.SelectAll();
                CnlEditorControl.SelectedText = begining;
                Range r = new Range(CnlEditorControl, new Place(0, 0), new Place(begining.Length, 0));
                r.SetStyle(keywordStyle);
                return;
            }

            string query = CnlEditorControl.Text;
            // A null result means the text is not a valid sentence. In that case the button stays
            // disabled.
            Paragraph par = fluentWnd.tools.GetEN2DLAst(query);

            // Any edit greys the results out, because they no longer match the text in the editor.
            EnableResults(false);
            doReasoningBtn.IsEnabled = par != null;
        }

        /// <summary>
        /// Matches one reference per line (Multiline makes ^ and $ work per line): "[pfx]", then a
        /// namespace running up to '(', '|' or '[', then an optional "(ont)", then end of line or a
        /// dot. For example, "[ex] ns-text (ont-text)." gives pfx "ex", ns "ns-text " with its
        /// trailing space, ont "ont-text" and dot ".".
        /// </summary>
        static Regex refsRg = new Regex(@"^\s*\[(?<pfx>[^\]]*)\]\s*(?<ns>[^\(|\[]*)(\((?<ont>[^\|\[)]*)\))?\s*($|(?<dot>\.))",
                RegexOptions.Multiline | RegexOptions.Compiled);
        public static MatchCollection ParseReferences(string str)
        {
            return refsRg.Matches(str);
        }
        
        /// <summary>
        /// Clearing ReasonerParagraph makes the next ExecuteReasoner rebuild the reasoner, because
        /// its rebuild test compares the parsed paragraph against this field.
        /// </summary>
        public void DeleteMaterialization()
        {
            ReasonerParagraph = null;

            // Reading Value here creates the service if the lazy has not run yet, so an existing
            // but unused lazy gets built just to reset its flags.
            if (reasoner != null && reasoner.Value != null)
            {
                Reasoner.Value.IsMaterializedTbox = false;
                Reasoner.Value.IsMaterializedAbox = false;
            }
        }

        /// <summary>
        /// The parsed paragraph the current reasoner was built from. It is null before any run,
        /// after DeleteMaterialization and after a failed or cancelled run, and each of those
        /// forces a rebuild next time.
        /// </summary>
        private Paragraph ReasonerParagraph;

        public bool IsMaterialized
        {
            get
            {
                // Needs a lazy holder to exist. Reading Value then builds the service if it has
                // not been built yet.
                return (reasoner != null) && Reasoner.Value.IsMaterializedAbox;
            }
        }

        /// <summary>
        /// Needs the reasoner field to be set. The three debug and run flags are saved, replaced by
        /// the one-shot arguments for this call, and restored after materialization. Any mode other
        /// than OWL_RL_PLUS or OWL_RL throws NotSupportedException.
        /// </summary>
        public void Materialize(bool forceRecompute = false, bool debugSWRLRuleOnce = false,
            bool debugActiveRuleOnce = false, bool runActiveRuleOnce = false)
        {
            // Only an existing ABox materialization is dropped here. DeleteMaterialization also
            // clears ReasonerParagraph, so the next ExecuteReasoner builds a fresh reasoner.
            if (forceRecompute == true)
            {
                if (reasoner.Value.IsMaterializedAbox)
                    DeleteMaterialization();
            }

            bool debugSWRL = reasoner.Value.debugSWRL;
            bool debugExeRules = reasoner.Value.debugExeRules;
            bool runExeRules = reasoner.Value.runExeRules;

            reasoner.Value.debugSWRL = debugSWRLRuleOnce;
            reasoner.Value.debugExeRules = debugActiveRuleOnce;
            reasoner.Value.runExeRules = runActiveRuleOnce;

            if (fluentWnd.MaterializationMode == ReasoningConfiguration.OWL_RL_PLUS)
            {
                // Runs validation without highlighting and without markers, so only the
                // within-profile flag of the tuple is used.
                bool rules_valid = validateProfile(ProfileValidationOptions.OWL_RL_PLUS, false, null, false).Item1;
                if (rules_valid == false)
                {
                    if (fluentWnd.ShowMaterializationMessage)
                    {
                        // Invoke blocks until the warning dialog has been handled on the control's
                        // dispatcher, so materialization starts only after the user has dismissed
                        // it.
                        Dispatcher.Invoke((Action)delegate()
                        {
                            MessageBoxPro.Show(
                                fluentWnd,
                                "Some sentences are outside RL+ profile. " +
                                "The materialization mode is set to OWL-RL+. " +
                                "The reasoning of materialized graph may be limited. " +
                                "The warning can be turned off permamently in the Options window.",
                                "OWL RL+ profile violation", MessageBoxButton.OK, MessageBoxImage.Warning,
                                "Read more about various materialization modes in the help section.",
                                HelpWindow.HelpTopic.Materialization,
                                "Do not show the warning for this file.",
                                new RoutedEventHandler(fluentWnd.DoNotShowMaterializationMessage_Checked));

                        });
                    }
                }

                // The access object is attached only in RL+ mode, before that mode's
                // materialization runs.
                reasoner.Value.TheAccessObject = new LordarioExecutor.LordarioAP(fluentWnd);
                reasoner.Value.Materialization(ReasoningMode.OWL_RL, ReasoningMode.OWL_RL_PLUS, false);
            }
            else if (fluentWnd.MaterializationMode == ReasoningConfiguration.OWL_RL)
            {
                reasoner.Value.Materialization(ReasoningMode.OWL_RL, ReasoningMode.OWL_RL, false);
            }
            else
            {
                throw new NotSupportedException();
            }

            // The flags saved at the start are restored, so the one-shot debug and run settings
            // affect only this call.
            reasoner.Value.debugSWRL = debugSWRL;
            reasoner.Value.debugExeRules = debugExeRules;
            reasoner.Value.runExeRules = runExeRules;
        }

        /// <summary>
        /// Uses the field directly, so a reasoner must already exist. Prefixes come from the
        /// owner's namespace manager.
        /// </summary>
        public OWLReasoningService.SparqlRowset SparqlQuery(string query)
        {
            return reasoner.Value.SparqlQuery(query, fluentWnd.getFEpfx2nsManager(false, null, true));
        }

        /// <summary>
        /// True as soon as a lazy holder has been assigned, even if the service itself has not been
        /// constructed yet.
        /// </summary>
        public bool IsReasonerActivated
        {
            get
            {
                return reasoner != null;
            }
        }

        /// <summary>
        /// Converts a concept node into SPARQL text through the reasoner's transform and fills the
        /// role and attribute binding maps and the default instance variable through the out
        /// parameters.
        /// </summary>
        public string GetInstancesOfSparql(Node n, List<string> roles, List<string> attributes,
            out Dictionary<string, string> roleBinding, out Dictionary<string, string> attributeBinding,
            out string defaultIntance, bool useTypeOf = false, bool direct = true)
        {
            return reasoner.Value.SparqlTransform.ConvertToGetInstancesOf(n, roles, attributes,
                out roleBinding, out attributeBinding, out defaultIntance, 0, -1, useTypeOf, direct, "NONE");
        }

        /// <summary>
        /// Builds a query for all triples that have the instance as subject. For example, an
        /// instance rendered as X gives the preamble followed by "SELECT ?v ?o WHERE {X ?v ?o }".
        /// </summary>
        public string GetDescribeInstanceSparql(string instance)
        {
            return Lordario.SPARQL.Transform.PREAMBLE + "SELECT ?v ?o WHERE {"
                + reasoner.Value.SparqlTransform.ToOwlName(instance, Lordario.ARS.EntityKind.Individual) + " ?v ?o }";
        }

        /// <summary>
        /// The same as GetDescribeInstanceSparql but with the instance in object position, so it
        /// lists incoming triples.
        /// </summary>
        public string GetDescribeInstanceSparqlInv(string instance)
        {
            return Lordario.SPARQL.Transform.PREAMBLE + "SELECT ?v ?o WHERE { ?o ?v "
                + reasoner.Value.SparqlTransform.ToOwlName(instance, Lordario.ARS.EntityKind.Individual) + " }";
        }

        /// <summary>
        /// Checks each sentence of the owner's main editor text against a profile. Modal sentences
        /// are marked unsupported, SWRL rules are judged by mode, and everything else is converted
        /// to OWL and passed to the profile checker. Item1 is true only when no sentence got a
        /// marker. Items 2 and 3 are the erroneous set and the markers, returned only when
        /// returnMarkers is set and null otherwise.
        /// </summary>
        public System.Tuple<bool, System.Collections.Generic.HashSet<string>, System.Collections.Generic.Dictionary<string, System.Collections.Generic.SortedSet<string>>> validateProfile(ProfileValidationOptions validationMode, bool returnMarkers = false, List<string> optionalSentences = null,
            bool highlightValidationResults = true)
        {
            // Sentences outside the profile, modal sentences, readable messages keyed by sentence
            // text, and short codes ("modal", "swrl" or the checker's own) keyed the same way.
            var erroneousSentences = new System.Collections.Generic.HashSet<string>();
            var unsupportedSentences = new System.Collections.Generic.HashSet<string>();
            var markers = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.SortedSet<string>>();
            var validatedMarkers = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.SortedSet<string>>();
            
            foreach (CacheLine cl in fluentWnd.tools.splitSentences(fluentWnd.CnlEditorControl.Text))
            {
                // A null optionalSentences means every sentence is checked. Otherwise only
                // sentences whose exact text is in the list are checked.
                if ((optionalSentences == null) || optionalSentences.Contains(cl.text))
                {
                    string dummy;
                    // Only sentences for which RewriteSentence returns null go on to be parsed and
                    // checked.
                    if (fluentWnd.tools.RewriteSentence(cl.text, out dummy) == null)
                    {
                        var par = fluentWnd.tools.GetEN2DLAst(cl.text, true);
                        if (par != null)
                        {
                            var simplified_par = OWLReasoningService.SimplifyDL(par);
                            // Only the first statement of the simplified paragraph is examined for
                            // each sentence.
                            var statement = simplified_par.Statements[0];

                            if (statement is Annotation)
                                continue;

                            // Modal sentences are marked once per distinct text and then skip all
                            // OWL checks.
                            if (statement.modality != Statement.Modality.NONE)
                            {
                                if (!unsupportedSentences.Contains(cl.text))
                                {
                                    string msg = "Modal expressions are not a part of OWL2.";
                                    unsupportedSentences.Add(cl.text);
                                    markers.Add(cl.text, new SortedSet<string>() {msg});
                                    validatedMarkers.Add(cl.text, new SortedSet<string>() { "modal" });
                                }
                                continue;
                            }

                            if (statement is SwrlStatement)
                            {
                                if (validationMode == ProfileValidationOptions.OWL_RL_PLUS)
                                {
                                    // In RL+ mode a rule the reasoner accepts, or one already
                                    // marked, skips the OWL conversion entirely.
                                    if (Reasoner.Value.StatementIsValidInRLPlus(statement) || erroneousSentences.Contains(cl.text))
                                        continue;

                                    erroneousSentences.Add(cl.text);
                                    markers.Add(cl.text, new SortedSet<string>() { "This SWRL rule is not in OWL-RL+" });
                                    validatedMarkers.Add(cl.text, new SortedSet<string>() { "swrl" });
                                    
                                    continue;
                                }
                                else if ((validationMode == ProfileValidationOptions.OWL_EL) ||
                                         (validationMode == ProfileValidationOptions.OWL_RL))
                                {
                                    // In EL and RL modes every rule is marked, and unlike in RL+
                                    // mode execution then falls through to the OWL conversion and
                                    // checker below.
                                    if (!erroneousSentences.Contains(cl.text))
                                    {
                                        erroneousSentences.Add(cl.text);
                                        markers.Add(cl.text, new SortedSet<string>() { "SWRL rules are not in profile" });
                                        validatedMarkers.Add(cl.text, new SortedSet<string>() { "swrl" });
                                    }
                                }
                                else
                                {
                                    throw new NotSupportedException("Method validateProfile not implemented for this profile");
                                }
                            }

                            // The returned text is not used. The checks below read
                            // Lordario.OwlIntegration.OWLConverter.ontology, so this conversion must run first
                            // for each sentence.
                            Lordario.OwlIntegration.OWLConverter.GetOWLXML(simplified_par, null, true, ".rdf",
                                fluentWnd.GetInvOwlMapping(), null, fluentWnd.getFEpfx2nsManager(false, null, true),
                                null, null, "Examplesoft FluentEditor2015");

                            
                            // A non-empty Item1 is a violation message. Item2 is the code stored
                            // in validatedMarkers.
                            System.Tuple<string, string> res;
                            if ((validationMode == ProfileValidationOptions.OWL_RL_PLUS) ||
                                (validationMode == ProfileValidationOptions.OWL_RL))
                            {
                                res = ProfileChecker.validateRl(Lordario.OwlIntegration.OWLConverter.ontology);
                            }
                            else if (validationMode == ProfileValidationOptions.OWL_EL)
                            {
                                res = ProfileChecker.validateEl(Lordario.OwlIntegration.OWLConverter.ontology);
                            }
                            else
                            {
                                throw new NotSupportedException("Method validateProfile not implemented for this profile");
                            }
                            // A sentence that is already in the erroneous set keeps only its first
                            // marker. The ContainsKey branches merge into an existing entry
                            // instead of adding a duplicate key.
                            if ((res.Item1.Length > 0) && !erroneousSentences.Contains(cl.text))
                            {
                                erroneousSentences.Add(cl.text);
                                if (!markers.ContainsKey(cl.text))
                                {
                                    markers.Add(cl.text, new SortedSet<string>() { res.Item1 });
                                }
                                else
                                {
                                    markers[cl.text].Add(res.Item1);
                                }

                                if (!validatedMarkers.ContainsKey(cl.text))
                                {
                                    validatedMarkers.Add(cl.text, new SortedSet<string>() { res.Item2 });
                                }
                                else
                                {
                                    validatedMarkers[cl.text].Add(res.Item2);
                                }
                            }
                        }
                    }
                }
            }

            // Markers include modal sentences, so a text with any modal statement is never
            // reported as within the profile.
            bool isWithinProfile = markers.Count() == 0;

            if (highlightValidationResults)
            {
                fluentWnd.HighlightValidateResults(null, null, null, null,
                    markers, erroneousSentences, unsupportedSentences, validatedMarkers);
            }

            // The status bar is updated only for RL+. The update is queued on the application
            // dispatcher rather than run inline.
            if (validationMode == ProfileValidationOptions.OWL_RL_PLUS)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    fluentWnd.SetValidationResultStatusBar(isWithinProfile, ReasoningConfiguration.OWL_RL_PLUS);
                }));
            }

            if (returnMarkers)
            {
                return Tuple.Create(isWithinProfile, erroneousSentences, markers);
            }

            // When markers are not requested, the set and the dictionary come back as null, not as
            // empty collections.
            return Tuple.Create(isWithinProfile, default(System.Collections.Generic.HashSet<string>), 
                default(System.Collections.Generic.Dictionary<string, System.Collections.Generic.SortedSet<string>>));
        }

        /// <summary>
        /// Checks every modal statement against the reasoner and then highlights names in the
        /// editor by severity. Nothing happens if the owner's wait for a parsed paragraph returns
        /// false.
        /// </summary>
        public void DoValidate()
        {
            if(fluentWnd.WaitForCurrentParsedParagraphReady(()=> fluentWnd.CurrentParsedParagraph != null))
            {
                HashSet<string> ok = new HashSet<string>();
                HashSet<string> hint = new HashSet<string>();
                HashSet<string> warn = new HashSet<string>();
                HashSet<string> err = new HashSet<string>();
                Dictionary<string, SortedSet<string>> msgs = new Dictionary<string, SortedSet<string>>();

                ExecuteReasoner(delegate(List<Statement> modalities)
                {
                    foreach (Statement modstat in modalities)
                    {
                        // The English text of the modal statement. It becomes the message shown
                        // for each name this statement reports.
                        string vendl = fluentWnd.tools.GetENDLFromAst(modstat);
                        List<List<string>> op = new List<List<string>>();
                        List<List<string>> reason = new List<List<string>>();
                        // The reasoner field is the one ExecuteReasoner has just built or reused.
                        // CheckModality fills op with names that satisfy the statement and reason
                        // with names behind its result.
                        var res = reasoner.Value.CheckModality(modstat, ref op, ref reason);
                        foreach (var v in op)
                            ok.UnionWith(fluentWnd.tools.Morphology(v, "", "NormalForm", true));
                        if (res == OWLReasoningService.ModalityCheckResult.Error)
                        {
                            foreach (var v in reason)
                                err.UnionWith(fluentWnd.tools.Morphology(v, "", "NormalForm", true));
                        }
                        else if (res == OWLReasoningService.ModalityCheckResult.Warning)
                        {
                            foreach (var v in reason)
                                warn.UnionWith(fluentWnd.tools.Morphology(v, "", "NormalForm", true));
                        }
                        else if (res == OWLReasoningService.ModalityCheckResult.Hint)
                        {
                            foreach (var v in reason)
                                hint.UnionWith(fluentWnd.tools.Morphology(v, "", "NormalForm", true));
                        }
                        // Every reason name gets this statement's text as a message, whatever the
                        // result level.
                        foreach (var v in reason)
                            foreach (var mrf in fluentWnd.tools.Morphology(v, "", "NormalForm", true))
                            {
                                if (!msgs.ContainsKey(mrf))
                                    msgs.Add(mrf, new SortedSet<string>());
                                msgs[mrf].Add(vendl);
                            }
                    }
                },
                delegate()
                {
                    // Severity wins in the order error, warning, hint, ok, so each name ends up in
                    // one set only. For example, a name found in both ok and warn stays only in
                    // warn.
                    ok.ExceptWith(err);
                    ok.ExceptWith(warn);
                    ok.ExceptWith(hint);
                    hint.ExceptWith(warn);
                    hint.ExceptWith(err);
                    warn.ExceptWith(err);
                    // When all four sets are empty, the highlight call without arguments is used.
                    if (ok.Count == 0 && err.Count == 0 && warn.Count == 0 && hint.Count == 0)
                        fluentWnd.HighlightValidateResults();
                    else
                        fluentWnd.HighlightValidateResults(ok, hint, warn, err, msgs);
                });
            }
        }

        private void doReasoningBtn_Click(object sender, RoutedEventArgs e)
        {
            DoReasoning();
        }

        /// <summary>
        /// Records the rewritten form of the query (the out value, not the return value) in the
        /// history and refreshes the history view.
        /// </summary>
        private void AddToQueries()
        {
            string dummy;
            this.fluentWnd.tools.RewriteSentence(CnlEditorControl.Text, out dummy);
            TheHistory.AddToQueries(dummy);
            TheHistory.Refresh();
        }

        private void CnlEditorControl_FontChanged(object sender, System.EventArgs e)
        {
            // Sizes the host to the measured height of a sample with tall and descending glyphs
            // plus 10 pixels. For example, a 16-pixel line gives a 26-pixel host and a 25-pixel
            // button.
            CnlEditorControlHost.Height = TextRenderer.MeasureText("HijgW?", CnlEditorControl.Font).Height + 10;
            doReasoningBtn.Height = CnlEditorControlHost.Height - 1;
        }
        
        /// <summary>
        /// Raised inside ExecuteReasoner when the owner has not finished parsing references.
        /// ProcessReasonerException turns it into a warning instead of an error report.
        /// </summary>
        class ConcurrentTagsNotReady : Exception
        {
            public ConcurrentTagsNotReady(string msg) : base(msg)
            { 
            }        
        }
        
        private bool kf()
        {
            return fluentWnd.CurrentParsedParagraph != null;
        }
        
        /// <summary>
        /// Uses the same comparison as ExecuteReasoner's rebuild test: the owner's parsed paragraph
        /// against the paragraph the reasoner was built from, compared with ==.
        /// </summary>
        public bool InvalidResults
        {
            get
            {
                return fluentWnd.WaitForCurrentParsedParagraphReady(() => !(fluentWnd.CurrentParsedParagraph == ReasonerParagraph));
            }
        }
        
        /// <summary>
        /// Runs jobx on the progress window, rebuilding the reasoner first when the parsed
        /// paragraph has changed. When the window completes, it shows explanations if the knowledge
        /// base is inconsistent and calls drawthem otherwise. A call made while another run is
        /// active returns without doing anything.
        /// </summary>
        public void ExecuteReasoner(Action<List<Statement>> jobx, Action drawthem)
        {
            if (!IsReady)
                return;
            IsReady = false;
            bool abort = false;
            // Cancelling only sets abort. The reasoner notices it at its next progress report.
            OperationProgressWnd progWnd = new OperationProgressWnd(() =>
                {
                    abort = true;
                    // The control is marked ready again once the cancelled job has unwound.
                });
            progWnd.Owner = fluentWnd;
            progWnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progWnd.Action = () =>
            {
                try
                {
                    // References must be fully parsed first, otherwise the run stops with a
                    // warning.
                    if (!fluentWnd.concurrentActiveTagsReady)
                        throw new ConcurrentTagsNotReady("The reference parsing has not finished. Please wait until Fluent Editor finishes parsing the references to reason over the ontology.");

                    ObservableCollection<KeyValueHolder> list = new ObservableCollection<KeyValueHolder>();
                    bool debuggerEnabled = false;
                    Paragraph rpar = null;
                    // The predicate captures the current paragraph in rpar. When the wait returns
                    // false, the existing reasoner, modalities and consistency flag are reused
                    // unchanged.
                    if (fluentWnd.WaitForCurrentParsedParagraphReady(() =>
                    {
                        rpar = fluentWnd.CurrentParsedParagraph;
                        return !(fluentWnd.CurrentParsedParagraph == ReasonerParagraph);
                    }))
                    {
                        // Statements from the document and from every referenced paragraph are
                        // split: non-modal ones form the knowledge base and modal ones are kept
                        // for the job.
                        modalities = new List<Statement>();
                        List<Statement> slist = new List<Statement>();
                        foreach (Statement stmt in rpar.Statements)
                        {
                            if (stmt.modality == Statement.Modality.NONE)
                                slist.Add(stmt);
                            else
                                modalities.Add(stmt);
                        }
                        foreach (Paragraph refPar in fluentWnd.GetReferencedAst())
                        {
                            foreach (Statement stmt in refPar.Statements)
                            {
                                if (stmt.modality == Statement.Modality.NONE)
                                    slist.Add(stmt);
                                else
                                    modalities.Add(stmt);
                            }
                        }
                        Paragraph kb = new Paragraph(null) { Statements = new List<Statement>(slist) };
                        // Construction is deferred until Value is read, which first happens at the
                        // IsConsistent check below.
                        reasoner = new System.Lazy<OWLReasoningService>(() =>
                        {
                            OWLReasoningService rs = new OWLReasoningService(
                                        kb,
                                        false,
                                        fluentWnd.CurrentReasoner,
                                        fluentWnd.GetOwlNameingConvention(),
                                        fluentWnd.GetDefaultNamespace(),
                                        fluentWnd.GetOwlMapping(),
                                        fluentWnd.GetInvOwlMapping(),
                                        fluentWnd.getFEpfx2nsManager(false, null, true),
                                        false);
                            // When SWRL debugging is on, the previous debug tree in the owner
                            // window is cleared before the new run.
                            if (rs.debugSWRL)
                            {
                                fluentWnd.Dispatcher.Invoke(new Action(() =>
                                {
                                    fluentWnd.totaleSWRLDebugResult.SubItems.Clear();
                                    fluentWnd.totaleSWRLDebugResult.Value = "";
                                }));
                            }
                            // Throwing TimeoutException from the progress hook is how a cancel
                            // unwinds out of the reasoner. The catch below treats it as a quiet
                            // abort.
                            rs.Progress = (o, ea) =>
                            {
                                if (abort)
                                    throw new TimeoutException();
                                progWnd.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    CnlEditorControl.HidePopup();
                                    // A report with Maximum 0 is a text-only status update, so the
                                    // label is changed and the bar is left alone.
                                    if (ea.Maximum == 0)
                                    {
                                        progWnd.ProgressLabel.Content = ea.Message;
                                        return;
                                    }
                                    progWnd.ProgressBar.Maximum = ea.Maximum;
                                    progWnd.ProgressBar.Value = ea.Value;
                                }));
                            };
                            // Each trace becomes a tree node: the rule is turned back into
                            // English, and each variable binding becomes a child row.
                            rs.DebugTrace = (s, dtea) =>
                            {
                                debuggerEnabled = true;
                                fluentWnd.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    string rule = fluentWnd.tools.GetENDLFromAst(fluentWnd.tools.GetDLAst(dtea.TraceMessage, true));
                                    KeyValueHolder ruleHolder = new KeyValueHolder() { Name = "Rule", Value = rule };
                                    ObservableCollection<KeyValueHolder> bindings = new ObservableCollection<KeyValueHolder>();
                                    foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)dtea.Binding)
                                    {
                                        // The first character of each key is dropped, and a
                                        // numeric dash suffix becomes a parenthesised index. For
                                        // example, "?x-2" becomes "x(2)", "?x-a" becomes "x" and
                                        // "?x" becomes "x".
                                        string name = kv.Key.Substring(1);
                                        int dashIdx = name.LastIndexOf('-');
                                        if (dashIdx >= 0)
                                        {
                                            string baseName = name.Substring(0, dashIdx);
                                            int num;
                                            if (int.TryParse(name.Substring(dashIdx + 1), out num))
                                                name = baseName + "(" + num.ToString() + ")";
                                            else
                                                name = baseName;
                                        }
                                        bindings.Add(new KeyValueHolder()
                                        {
                                            Name = name,
                                            Hint = dtea.TraceMessage,
                                            Value = kv.Value is string && (kv.Value as string).StartsWith("_") ? (kv.Value as string).Substring(1) : kv.Value.ToString()
                                        });
                                    }
                                    ruleHolder.SubItems = bindings;
                                    list.Add(ruleHolder);
                                }));
                            };
                            return rs;
                        });
                        // This is recorded only after the new reasoner has been set up, and the
                        // consistency check below builds the service.
                        ReasonerParagraph = rpar;
                        consistent = reasoner.Value.IsConsistent;
                    }
                    // An inconsistent knowledge base skips the job. The completion callback then
                    // offers explanations instead.
                    if (!consistent)
                        return;
                    jobx(modalities);
                    if (debuggerEnabled)
                    {
                        fluentWnd.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            bool dispda = true;
                            // More than 200 traced rules ask for confirmation before being loaded
                            // into the debugger view.
                            if (list.Count > 200)
                                dispda = System.Windows.MessageBox.Show(fluentWnd, "There are " + list.Count.ToString() + " results found. " +
                                    "Do you want to load them into the view?", "Warning!", MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning) == MessageBoxResult.Yes;
                            if (dispda)
                            {
                                fluentWnd.totaleSWRLDebugResult = new KeyValueHolder() { SubItems = list };
                                fluentWnd.swrlDebuggerView.assertedSWRLDebuggerView.DataContext = fluentWnd.totaleSWRLDebugResult;
                            }
                        }));
                    }
                }
                catch (TimeoutException)
                {
                    // After a cancel, clearing the paragraph forces a rebuild next time and also
                    // skips both drawing and explanations in the completion callback.
                    ReasonerParagraph = null;
                    progWnd.Dispatcher.BeginInvoke(new Action(() => progWnd.Close()));
                }
                catch (Exception ex)
                {
                    // Any other failure does the same and closes the window. The exception is then
                    // reported unless it is a thread abort.
                    ReasonerParagraph = null;
                    progWnd.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        progWnd.Close();
                        CnlEditorControl.HidePopup();
                        if (!(ex is System.Threading.ThreadAbortException))
                            ProcessReasonerException(ex);
                    }));
                }
                finally
                {
                    // After a cancel, the ready flag is reset here as well as in the completion
                    // callback.
                    if (abort)
                        IsReady = true;
                }
            };
            CnlEditorControl.HidePopup();
            progWnd.ShowMe(() =>
            {
                // A null paragraph here means the run failed or was cancelled, so there is nothing
                // to draw.
                if (ReasonerParagraph != null)
                {
                    if (!consistent)
                    {
                        ExplanationDialog expld = null;
                        bool aborted = false;
                        // The dialog's work action streams explanation sets from the reasoner,
                        // converting each statement back to English. The cancel action sets
                        // aborted, which the reasoner polls to stop.
                        expld = new ExplanationDialog((Action)(() =>
                        {
                            reasoner.Value.GetExplanations(exs =>
                            {
                                List<string> resnow = new List<string>();
                                foreach (Statement s in exs.Statements)
                                {
                                    resnow.Add(fluentWnd.tools.GetENDLFromAst(s));
                                }
                                expld.AddExplanation(resnow);
                            }, () => aborted, fluentWnd.CurrentReasoner);
                            expld.EndExplanation(aborted);
                        }), (Action)(() =>
                        {
                            aborted = true;
                        }));
                        expld.Owner = fluentWnd;
                        // The dialog is modal, so IsReady becomes true only after the user has
                        // closed it.
                        expld.ShowDialog();

                        IsReady = true;

                        return;
                    }
                    drawthem();
                }
                IsReady = true;
            }, false);
        }

        /// <summary>
        /// Handles three kinds of failure with specific messages: references still loading, SPARQL
        /// errors and undefined datatypes. Anything else, or a failure while handling these, goes
        /// to the generic error report.
        /// </summary>
        internal void ProcessReasonerException(Exception ex)
        {
            try
            {
                if (ex is ConcurrentTagsNotReady)
                {
                    System.Windows.MessageBox.Show(ex.Message, "References not fully loaded. Please wait...", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                else if (ex is QueryParseException || ex is QueryCancelledException || ex is QueryException)
                {
                    System.Windows.MessageBox.Show("SPARQL error: " + ex.Message, "SPARQL error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                else if (ex.GetType().Name == "UnsupportedDatatypeException")
                {
                    // The datatype is matched by type name, and its URI is taken from between the
                    // first pair of single quotes, so "Datatype 'u' ..." yields "u". A message
                    // without a quote throws here, and the empty catch then sends the exception to
                    // the generic report.
                    string uri = ex.Message.Split('\'')[1];
                    string cnl = CnlFromUri(uri, "concept");

                    System.Windows.MessageBox.Show("You need to define all used datatypes. Try the following:\r\nEvery value-of " + cnl
                        + " is something (some string value).", "Undefined Datatype found!", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            }
            catch { }
            ErrorReporting.ReportException(ex, true);
        }

        public string DLFromCnl(string cnl)
        {
            // Always converts the name as a concept, whatever the word is.
            return ENNameingConvention.ToDL(new EnName() { id = cnl }, endict.WordKind.Concept).id;
        }

        public string DLFromUri(string uri, string type)
        {
            // The type string selects the entity kind: "instance" means individual, "concept"
            // means concept name, and any other string means role. When the render returns null,
            // this returns an empty string instead.
            string uristr = reasoner.Value.renderEntityFromUri(uri, (type == "instance") ? 
                Lordario.ARS.EntityKind.Individual : ((type == "concept") ? 
                    Lordario.ARS.EntityKind.ConceptName : Lordario.ARS.EntityKind.Role));
            if (uristr == null)
                return "";
            return uristr;
        }

        public string CnlFromDL(string dl, string type)
        {
            // Only "instance" is treated as an individual name. Every other type is converted the
            // same way.
            return ENNameingConvention.FromDL(new DlName() { id = dl }, type == "instance").id;
        }

        public string CnlFromUri(string uri, string type)
        {
            // Uses the same type mapping as DLFromUri, then converts the rendered DL name into its
            // English form. An unknown URI gives an empty string.
            string uristr = reasoner.Value.renderEntityFromUri(uri, (type == "instance") ? 
                Lordario.ARS.EntityKind.Individual : ((type == "concept") ? 
                    Lordario.ARS.EntityKind.ConceptName : Lordario.ARS.EntityKind.Role));
            if (uristr == null)
                return "";
            return ENNameingConvention.FromDL(new DlName() { id = uristr }, type == "instance").id;
        }

        /// <summary>
        /// Each group returned by the reasoner is converted to normal-form English names, and the
        /// grouping is kept.
        /// </summary>
        public List<List<string>> GetInstancesOf(Node node, bool direct) 
        {
            return reasoner.Value.GetInstancesOf(node, direct).Select(l => new List<string>(
                fluentWnd.tools.Morphology(l, "", "NormalForm", true)
                )).ToList();
        }

        public List<List<string>> GetSuperconceptsOf(Node node, bool direct)  
        {
            return reasoner.Value.GetSuperConcepts(node, direct).Select(l => new List<string>(
                fluentWnd.tools.Morphology(l, "", "NormalForm", false)
                )).ToList();
        }

        /// <summary>
        /// Returns a flat list, unlike the other lookups, which keep the reasoner's grouping.
        /// </summary>
        public List<string> GetEquivalentConcepts(Node node)
        {
            return new List<string>(
                fluentWnd.tools.Morphology(reasoner.Value.GetEquivalentConcepts(node), "", "NormalForm", false)
                );
        }

        public List<List<string>> GetSubconceptsOf(Node node, bool direct) 
        {
            return reasoner.Value.GetSubConcepts(node, direct).Select(l => new List<string>(
                fluentWnd.tools.Morphology(l, "", "NormalForm", false)
                )).ToList();
        }

        private void CnlEditorControl_Disposed(object sender, System.EventArgs e)
        {

        }
        private void CnlEditorControl_SelectionChanged(object sender, System.EventArgs e)
        {

        }
        private void CnlEditorControl_ReferenceClick(object sender, CnlEditorControl.ReferenceClickEventArgs e)
        {

        }
        private void CnlEditorControl_SelectedDLChanged(object sender, CnlEditorControl.SelectedDLEventArgs e)
        {

        }
        private void CnlEditorControl_GotFocus(object sender, System.EventArgs e)
        {

        }

        private void CnlEditorControl_LostFocus(object sender, System.EventArgs e)
        {
            // The history dropdown is hidden whenever the editor loses focus.
            TheHistory.Visibility = Visibility.Collapsed;
        }

        internal bool IsStandardNamespace(string v)
        {
            return reasoner.Value.IsStandardNamespace(v);
        }
        private void CnlEditorControl_Enter(object sender, System.EventArgs e)
        {
        }
        private void CnlEditorControl_MouseLeave(object sender, System.EventArgs e)
        {

        }

        private void CnlEditorControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // A shown hint, or a key the history dropdown consumes, ends handling here and leaves
            // the dropdown as it is.
            if (CnlEditorControl.isHint() || TheHistory.HandleKey(e.KeyCode))
                return;
            // While Control is held, only Ctrl+Space does something (it opens the popup). So
            // Ctrl+Return does not run the query.
            if ((System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Space)
                {
                    CnlEditorControl.ShowPopup();
                    e.Handled = true;
                }
            }
            else if (e.KeyData == Keys.Return)
                DoReasoning();
            // Any key that reaches this point hides the history dropdown and clears its selection.
            TheHistory.Visibility = Visibility.Collapsed;
            TheHistory.UnsellectAll();
        }

        /// <summary>
        /// Parses the query, records it in the history and runs the reasoner to fill the three
        /// result lists. The query must parse to a subsumption, and its right-hand side D is the
        /// concept being asked about.
        /// </summary>
        private void DoReasoning()
        {
            string query = CnlEditorControl.Text;
            Paragraph par = fluentWnd.tools.GetEN2DLAst(query);

            EnableResults(par != null);
            if (par != null)
            {
                AddToQueries();


                // The query is already in the history even if this returns because references are
                // not ready.
                if (!fluentWnd.ReferencesAreReady())
                    return;
                            
                Subsumption s = (par.Statements.First() as Subsumption);
                Node n = s.D;

                // Builds the header "<?> is n" for the instance list, rendered to English and
                // shown in bold.
                Paragraph instqpar = new Paragraph(null) { Statements = new List<Statement>() {
                            new Subsumption(null, 
                                new InstanceSet(null, new InstanceList(null, new NamedInstance(null, new ID(null){yytext="<?>"}))), n, Statement.Modality.NONE)
                         } };
                string instq = fluentWnd.tools.GetENDLFromAst(instqpar.Statements[0]);
                InstancesTB.Inlines.Clear(); InstancesTB.Inlines.Add(new System.Windows.Documents.Run(instq) { FontWeight = FontWeights.SemiBold });

                // The header for subconcepts places the unknown concept under n.
                Paragraph descqpar = new Paragraph(null) { Statements = new List<Statement>() {
                            new Subsumption(null, 
                                new Atomic(null, new ID(null){yytext="<?>"}), n, Statement.Modality.NONE)
                         } };
                string descq = fluentWnd.tools.GetENDLFromAst(descqpar.Statements[0]);
                SubTB.Inlines.Clear(); SubTB.Inlines.Add(new System.Windows.Documents.Run(descq) { FontWeight = FontWeights.SemiBold });

                // The header for superconcepts places n under the unknown concept.
                Paragraph assqpar = new Paragraph(null) { Statements = new List<Statement>() {
                            new Subsumption(null, 
                                n, new Atomic(null, new ID(null){yytext="<?>"}), Statement.Modality.NONE)
                         } };
                string assq = fluentWnd.tools.GetENDLFromAst(assqpar.Statements[0]);
                SuperTB.Inlines.Clear(); SuperTB.Inlines.Add(new System.Windows.Documents.Run(assq) { FontWeight = FontWeights.SemiBold });

                if (fluentWnd.WaitForCurrentParsedParagraphReady(() => fluentWnd.CurrentParsedParagraph != null))
                  {
                    List<List<string>> instances = new List<List<string>>();
                    List<List<string>> superconcepts = new List<List<string>>();
                    List<List<string>> subconcepts = new List<List<string>>();
                    List<string> equivs = new List<string>();
                    // The job fetches indirect results as well (direct is false). The draw step
                    // then fills the lists after a consistent run.
                    ExecuteReasoner(delegate(List<Statement> modalities)
                        {
                            instances = GetInstancesOf(n, false);
                            superconcepts = GetSuperconceptsOf(n, false);
                            subconcepts = GetSubconceptsOf(n, false);
                            equivs = GetEquivalentConcepts(n);
                        },
                        delegate()
                        {
                            InstancesLB.Items.Clear();
                            foreach(var l in instances)
                                foreach (string s in l)
                                    InstancesLB.Items.Add(s);
                            InstancesTB.ToolTip = "Total: " + InstancesLB.Items.Count.ToString() + " instances found.";
                            // The count is appended to the bold header in italics, so each run
                            // starts by clearing and rebuilding the header.
                            InstancesTB.Inlines.Add(new System.Windows.Documents.Italic(new System.Windows.Documents.Run(" Total: " + InstancesLB.Items.Count.ToString() + " instances found.")));

                            SuperLB.Items.Clear();
                            // Equivalent concepts are listed in both the superconcept and the
                            // subconcept lists, and they count toward both totals. For example, 2
                            // equivalents plus 3 superconcepts gives "Total: 5 superconcepts
                            // found.".
                            foreach (var s in equivs)
                                SuperLB.Items.Add(s);
                            foreach (var l in superconcepts)
                                foreach(var k in l)
                                    SuperLB.Items.Add(k);
                            SuperTB.ToolTip = "Total: " + SuperLB.Items.Count.ToString() + " superconcepts found.";
                            SuperTB.Inlines.Add(new System.Windows.Documents.Italic(new System.Windows.Documents.Run(" Total: " + SuperLB.Items.Count.ToString() + " superconcepts found.")));


                            SubLB.Items.Clear();
                            foreach (var s in equivs)
                                SubLB.Items.Add(s);
                            foreach (var l in subconcepts)
                                foreach(var k in l)
                                    SubLB.Items.Add(k);
                            SubTB.ToolTip = "Total: " + SubLB.Items.Count.ToString() + " subconcepts found.";
                            SubTB.Inlines.Add(new System.Windows.Documents.Italic(new System.Windows.Documents.Run(" Total: " + SubLB.Items.Count.ToString() + " subconcepts found.")));

                            // The warning about SWRL built-ins comes after the lists have been
                            // drawn.
                            if (reasoner.Value.ContainsSWRLBuiltIns)
                            {
                                System.Windows.MessageBox.Show("SWRL Builtins found. Reasoner ignored them therefore results might be incomplete. \r\nComplete results are avaliable either in Materialized Graph (Tab) \r\nor SPARQL (Tab) where rule-based materialization is performed", 
                                    "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        });
                }
            }
        }




        /// <summary>
        /// False while an ExecuteReasoner run is in progress. Calls made then are ignored.
        /// </summary>
        private bool IsReady = true;

        /// <summary>
        /// Modal statements collected at the last rebuild. They are passed to every job, including
        /// jobs that reuse the reasoner.
        /// </summary>
        private List<Statement> modalities = new List<Statement>();
        
        /// <summary>
        /// Uses the same sentence filter as validateProfile but stops at the first modal statement.
        /// Only the owner's main editor text is scanned, not the referenced paragraphs.
        /// </summary>
        public bool containsModalities()
        {
            foreach (var v in fluentWnd.tools.splitSentences(fluentWnd.CnlEditorControl.Text))
            {
                string dummy;
                if (fluentWnd.tools.RewriteSentence(v.text, out dummy) == null)
                {
                    var par = fluentWnd.tools.GetEN2DLAst(v.text, true);
                    if (par != null)
                    {
                        var simplified_par = OWLReasoningService.SimplifyDL(par);
                        var statement = simplified_par.Statements[0];

                        if (statement is Annotation)
                            continue;

                        if (statement.modality != Statement.Modality.NONE)
                            return true;
                    }
                }
            }
            return false;
        }

        private void CnlEditorControlHost_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {

        }

        private void reasonerQ_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void CnlEditorControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A click in the editor is passed to the history control to handle.
            TheHistory.HandleClick();
        }
    }
}
