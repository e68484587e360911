/*
 * Runs SPARQL queries typed into an editor against the owning window's ontology and shows the
 * answer table in a grid. DoReasoning is the single entry point, reached from the query button,
 * the Return key and the editor's query popup. It takes one of two paths. When IsLordarioMode is
 * on and the module manager is connected, the query goes to a remote endpoint through
 * ExecuteQueryOnEndpoint, which polls the job behind a progress window and returns CSV text.
 * Otherwise the owner's reasoner calls Materialize and answers the query locally. Both paths fill
 * the shared locals cols and rows and then rebuild the grid columns from cols, while saved queries
 * are kept in application settings and picked through SparqlSaveWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using CNLEditor;
using Drasatro;
using Microsoft.VisualBasic;
namespace FluentEditor2015{
    public partial class SparqlControl : UserControl
    {
        // initialization
        bool innerCall = false;
        public SparqlControl()
        {
            innerCall = true;

            InitializeComponent();

            innerCall = true;
        }

        /// <summary>
        /// Fired by the editor's query popup; it runs the current query the same way as the query
        /// button.
        /// </summary>
        private void CnlEditorControl_PopupQueryQoutationMark(object sender, EventArgs e)
        {
            DoReasoning();
        }

        /// <summary>
        /// Owning window, set by Initialize. DoReasoning, Convert and ExecuteQueryOnEndpoint
        /// dereference it without a null check, so Initialize must run before any query.
        /// </summary>
        FluentEditor2Window fluentWnd = null;

        /// <summary>
        /// Prefix-to-namespace pairs used by Convert to shorten result values; each namespace is
        /// stored without its trailing '#', which Convert appends when matching.
        /// </summary>
        private Dictionary<string, string> WellKnownNamespaces = new Dictionary<string, string>() {{ "rdfs", "http://www.w3.org/2000/01/rdf-schema" }, 
		{ "owl", "http://www.w3.org/2002/07/owl" }, { "xsd", "http://www.w3.org/2001/XMLSchema" }, { "rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns" }, 
		{ "xml", "http://www.w3.org/XML/1998/namespace" }};

        /// <summary>
        /// Binds the control to its window and seeds the editor with a query that lists every typed
        /// resource together with its type.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            fluentWnd = owner;
            SparqlTextBoxControl.Text = "select ?x ?y {?x rdf:type ?y}";
        }

        /// <summary>
        /// Autocompletion is delegated to the owning window; before Initialize the editor is given
        /// an empty list instead, so it never receives null.
        /// </summary>
        private void CnlEditorControl_LoadAutocompletion(object sender, CnlEditorControl.LoadAutoCompletionEventArgs e)
        {
            if (fluentWnd != null)
                fluentWnd.CnlEdito_LoadAutocompletion(sender, e);
            else
                e.Data = new List<string>();
        }

        /// <summary>
        /// Shortens each cell of one endpoint result row. For every well-known namespace,
        /// 'namespace#' becomes 'prefix:', so the rdfs namespace followed by '#label' turns into
        /// 'rdfs:label'. Every occurrence of defaultNS is deleted, leaving a bare local name for
        /// terms of the current ontology. The result keeps the input's length and order, so cells
        /// stay lined up with the column headers.
        /// </summary>
        string[] Convert(IEnumerable<string> value,string defaultNS)
        {
            string ontologyBaseIRI = fluentWnd.GetDefaultNamespace();
			
			var values=value.ToArray();
            foreach (var kvp in WellKnownNamespaces)
            {
				for(int i=0;i<values.Count();i++)
				{
					values[i]=values[i].Replace(kvp.Value+"#",kvp.Key+":").Replace(defaultNS,"");
				}
				
            }
			
			return values;
			
        }

        void DoReasoning()
        {
            var text = SparqlTextBoxControl.Text;
            // In the remote mode a query without a limit gets ' LIMIT 100' appended and the user
            // is told. The test is a case-insensitive substring search over the whole text, so the
            // word appearing anywhere counts as a limit.
            if (fluentWnd.IsLordarioMode)
                if (!text.ToLower().Contains("limit"))
                {
                    var num = "100";
                    MessageBox.Show("The query has been limited to 100 results.", "Imposed limit on query",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    text += " LIMIT " + num;
                }
            // Nothing runs until the owner's current parsed paragraph exists; if this wait reports
            // false, the method returns with the grid unchanged.
            if (!fluentWnd.WaitForCurrentParsedParagraphReady(()=>fluentWnd.CurrentParsedParagraph!=null))
                return;

            // render results
            string[] cols=null;
            // cols and rows are captured by the callbacks below: the fetching callback assigns
            // them and the rendering callback reads them, so fetching must finish before rendering
            // starts.
            IEnumerable<IEnumerable<object>> rows=null;

            // The remote path needs both the mode flag and a live connection; in remote mode
            // without a connection the query falls back to the local reasoner.
            if (fluentWnd.IsLordarioMode && fluentWnd.currentModuleManager.connData.IsConnected)
            {
                // Formats the query for the named database and submits it asking for CSV, with -1
                // for both MaxResults and MaxQueryTime. The returned Guid identifies the job that
                // ExecuteQueryOnEndpoint polls.
                Func<Lordario.Client.ILordarioClient, string, Guid> queryJob = (lordario, dbName) =>
                {
                    var formatedQuery = lordario.FormatSparqlQuery(dbName, text);

                    // new query
                    return lordario.SparqlQueryEndpoint(dbName, new Lordario.Client.InputParametersForSparqlQuery()
                    {
                        QuerySelect = formatedQuery,
                        MaxResults = -1,
                        MaxQueryTime = -1
                    },
                    "CSV");
                };
                Action<Lordario.Client.SparqlEndpointResult> doAfterResult = (result) =>
                {
                    // The header is the first record and each following record is a row. CSV
                    // quoting and line endings are honoured, and blank lines are skipped.
                    var data = new List<string[]>();
                    using (var parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(new System.IO.StringReader(result.QueryResult ?? "")))
                    {
                        parser.SetDelimiters(",");
                        parser.HasFieldsEnclosedInQuotes = true;
                        parser.TrimWhiteSpace = false;
                        while (!parser.EndOfData)
                            data.Add(parser.ReadFields());
                    }
                    // With no records at all, the grid still gets one column with an empty header.
                    cols = data.Count > 0 ? data[0] : new string[] { "" };
                    // Rows are produced lazily: Convert, given the ontology ID as the namespace to
                    // strip, runs each time the sequence is enumerated by the grid.
                    rows = data.Skip(1).Select(x => this.Convert(x.ToList(), this.fluentWnd.reasonerControl.GetOntologyID()));
                };
                // Rebuilds the grid with one equal-width star column per header, each bound by
                // index path. For headers x and y, column 1 binds to '[1]', the second cell of
                // each row array. The query button is turned back on afterwards.
                Action renderResult = () =>
                {
                    this.gridResults.Columns.Clear();
                    for (var i = 0; i < cols.Length; i++)
                    {
                        var dataArrayColumn = new DataGridTextColumn();
                        dataArrayColumn.Header = cols[i];
                        dataArrayColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        dataArrayColumn.Binding = new System.Windows.Data.Binding($"[{i}]");
                        this.gridResults.Columns.Add(dataArrayColumn);
                    }

                    if (rows != null)
                    {
                        this.gridResults.ItemsSource = rows;
                    }

                    this.doQuery.IsEnabled = true;
                };
                
                this.ExecuteQueryOnEndpoint(queryJob, doAfterResult, renderResult);
            } else
            {
                var reasoner = this.fluentWnd.reasonerControl;
                // The first callback calls Materialize and then runs the query; the second
                // renders. A QueryExecException is reported and leaves cols null, so the second
                // callback skips rendering and the grid keeps its previous contents.
                reasoner.ExecuteReasoner((a) =>
                {
                    reasoner.Materialize();
                    // render results below do reasoning
                    try
                    {
                        var result = reasoner.SparqlQuery(text);
                        cols = result.GetCols().ToArray();
                        rows = result.GetRows().ToArray();
                    }
                    catch (com.hp.hpl.jena.query.QueryExecException ex)
                    {
                        // The message box is posted to this control's dispatcher rather than shown
                        // directly from the reasoner callback.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(this.fluentWnd, (ex).getMessage(),
                                "Unimplemented SPARQL query", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }));
                    }
                }, () =>
                {
                    // cols is set only when the query call succeeded; after a successful render
                    // the window is also asked to redraw its diagram graph.
                    if (cols != null)
                    {
                        this.gridResults.Columns.Clear();
                        for (var i = 0; i < cols.Length; i++)
                        {
                            var dataArrayColumn = new DataGridTextColumn();
                            dataArrayColumn.Header = cols[i];
                            dataArrayColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                            dataArrayColumn.Binding = new System.Windows.Data.Binding($"[{i}]");
                            this.gridResults.Columns.Add(dataArrayColumn);
                        }

                        if (rows != null)
                        {
                            this.gridResults.ItemsSource = rows;
                        }

                        this.doQuery.IsEnabled = true;
                        fluentWnd.UpdateDiagramWindowGraph();
                    }
                });
            }
        }

        /// <summary>
        /// Submits queryJob on the connected endpoint and polls it behind a progress window.
        /// Afterwards it fetches the result and, on the window's dispatcher, hands it to
        /// doAfterResult and then renderResult. If the connection is down it shows an error and
        /// returns at once.
        /// </summary>
        public void ExecuteQueryOnEndpoint(Func<Lordario.Client.ILordarioClient, string, Guid> queryJob, Action<Lordario.Client.SparqlEndpointResult> doAfterResult, Action renderResult)
        {
            var lordario = this.fluentWnd.currentModuleManager.connData.Lordario;
            var dbName = this.fluentWnd.currentModuleManager.connData.dbName;
            if (!fluentWnd.currentModuleManager.connData.IsConnected)
            {
                System.Windows.MessageBox.Show("Not connected to Lordario", "Fatal Error!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Set by the progress window's cancel callback or by the error handler below; read by
            // the polling loop and by the completion callback, which skips fetching the result
            // once it is set.
            var abort = false;
            var progWnd = new OperationProgressWnd(() => { abort = true; });
            progWnd.Owner = this.fluentWnd;
            progWnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // create a query thread
            Guid jobId = new Guid();
            Action action = (() =>
            {
                try
                {
                    // put the query job
                    jobId = queryJob(lordario, dbName);
                    // Polls about every 50 ms. The status is read before the sleep, then
                    // completion or abort is checked, and progress is pushed to the bar only while
                    // the job is still running.
                    while (true)
                    {
                        var status = lordario.StatusOfJobInProcess(jobId, jobId);

                        System.Threading.Thread.Sleep(50);

                        if (abort || lordario.IsProcessCompleted(jobId))
                        {
                            // TimeoutException serves as the loop's exit signal: it closes the
                            // progress window without touching abort, so a finished job still has
                            // its result fetched while a cancelled one does not.
                            throw new TimeoutException();
                        }

                        progWnd.Dispatcher.BeginInvoke(new Action(
                             () => { progWnd.ProgressBar.Value = status.Progress; }));
                    }
                }
                catch (TimeoutException)
                {
                    progWnd.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        progWnd.Close();
                    }));
                }
                catch (Exception ex)
                {
                    // Any other failure sets abort so no result is fetched. Communication or
                    // message-contract errors are reported as a lost connection, unless the
                    // message mentions MalformedQueryException; those, like every other error, are
                    // shown in a message box.
                    progWnd.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            abort = true;
                            progWnd.Close();
                            if ((ex is System.ServiceModel.InvalidMessageContractException || ex is System.ServiceModel.CommunicationException) 
                                && !(ex.Message.Contains("MalformedQueryException")))
                            {
                                this.fluentWnd.currentModuleManager.connData.NotifyConnectionException(ex);
                                return;
                            }
                            System.Windows.MessageBox.Show(ex.Message, "Fatal Error!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }));
                }
            });
            // set action and operation to do after it finished
            progWnd.Action = action;
            // The completion callback fetches the result by jobId only when abort is unset.
            // doAfterResult and renderResult run in that order because rendering reads the cols
            // and rows that doAfterResult fills. Fetch errors are classified the same way as in
            // the polling action.
            progWnd.ShowMe(() =>
            {
                try
                {
                    if (!abort)
                    {
                        var result = lordario.GetSparqlQueryEndpointResult(jobId);
                        fluentWnd.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            doAfterResult(result);
                            renderResult();                            
                        }));
                    }
                }
                catch (Exception ex)
                {
                    progWnd.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        progWnd.Close();
                        if ((ex is System.ServiceModel.InvalidMessageContractException || ex is System.ServiceModel.CommunicationException)
                                && !(ex.Message.Contains("MalformedQueryException")))
                        {
                            this.fluentWnd.currentModuleManager.connData.NotifyConnectionException(ex);
                            return;
                        }
                        System.Windows.MessageBox.Show(ex.Message, "Fatal Error!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }));
                }
            }, false);
            
        }

        private void DoQueryButton_Click(object sender, RoutedEventArgs e)
        {
            // do reasoning first
            DoReasoning();
			
        }

        static string begining = "Who-Or-What ";
        /// <summary>
        /// Copies the grid header and the selected rows as tab-separated lines joined by newlines.
        /// Only selected items that are sequences of objects are copied, which matches the rows
        /// type used by both query paths; other item types are dropped.
        /// </summary>
        private void CopyToClipboard(object sender, System.Windows.RoutedEventArgs e)
        {

            var header = string.Join("\t", this.gridResults.Columns.ToList().ConvertAll(i => i.Header as string));
            var selectedRows = this.gridResults.SelectedItems.OfType<IEnumerable<object>>().Select(s => s);
            IEnumerable<string> iExportable = selectedRows.Select(s => string.Join("\t", s));

            // The header text is built now, but the selected rows are enumerated and joined only
            // when the posted action runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Windows.Clipboard.SetText(header + "\n" + string.Join("\n", iExportable));
            }));            
        }

        private void CnlEditorControl_UndoRedoStateChanged(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_Disposed(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_SelectionChanged(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_ReferenceClick(object sender, CnlEditorControl.ReferenceClickEventArgs e)
        {

        }

        private void CnlEditorControl_SelectedDLChanged(object sender, CnlEditorControl.SelectedDLEventArgs e)
        {

        }

        private void CnlEditorControl_GotFocus(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_LostFocus(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_Leave(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_Enter(object sender, EventArgs e)
        {

        }

        private void CnlEditorControl_MouseLeave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Ctrl+Space, with Control as the only modifier, is marked handled so the editor does not
        /// act on it. Return runs the query only with no modifiers, because KeyData includes
        /// modifier bits and so Shift+Return does not match.
        /// </summary>
        private void CnlEditorControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Space)
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyData == System.Windows.Forms.Keys.Return)
            {
                DoReasoning();
            }
        }

        private void CnlEditorControl_FontChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Appends the editor text to the saved queries in application settings, creating the
        /// collection on first use. The duplicate test is an exact, case-sensitive string match, so
        /// a query that differs only in spacing is saved again.
        /// </summary>
        private void SaveQueryButton_Click(object sender, RoutedEventArgs e)
        {
            // Get the sparql query text
            string saveThis = SparqlTextBoxControl.Text;

            if (Properties.Settings.Default.SparqlQueries == null)
            {
                Properties.Settings.Default.SparqlQueries = new StringCollection();
            }

            // Save the query, only if it is not already saved
            if (!Properties.Settings.Default.SparqlQueries.Contains(saveThis))
            {
                Properties.Settings.Default.SparqlQueries.Add(saveThis);
                Properties.Settings.Default.Save();
                return;
            }

            // Alert the user
            System.Windows.MessageBox.Show(fluentWnd, "The query has already been saved.", "Save SPARQL query", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Opens the saved-query dialog only when at least one query exists. The dialog writes the
        /// chosen query into this control's editor before closing with true, so DoReasoning then
        /// runs it.
        /// </summary>
        private void UseQueryButton_Click(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.SparqlQueries == null || Properties.Settings.Default.SparqlQueries.Count <= 0)
            {
                // Alert the user
                System.Windows.MessageBox.Show(fluentWnd, "There are no saved queries.", "Saved SPARQL queries", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            // Get the new query
            var saveWindow = new FluentEditor2015.SparqlWindow.SparqlSaveWindow();
            saveWindow.Owner = fluentWnd;

            var result = saveWindow.ShowDialog();

            // Stop if the user clicked on the cancel button
            if (!(result.GetValueOrDefault() && result.HasValue))
            {
                return;
            }

            // Recompute the new query
            this.DoReasoning();
        }

        /// <summary>
        /// Re-applies syntax highlighting whenever the visible text range settles.
        /// </summary>
        private void SparqlTextBoxControl_VisibleRangeChangedDelayed(object sender, EventArgs e)
        {
            SparqlTextBoxControl.HighlightAll();
        }
    }
}
