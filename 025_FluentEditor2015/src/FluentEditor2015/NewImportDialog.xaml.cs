/*
 * Dialog for choosing an ontology file or URI and a naming convention, then loading it through the
 * shared ReferenceManager on a background thread. The import button saves the chosen convention,
 * snapshots the trimmed URI, starts the worker and shows a modal MissingImportDialog. The worker
 * records the outcome in ImportBlock under a lock and always posts CheckStatus to the UI
 * dispatcher. CheckStatus then either closes both dialogs with DialogResult true or fills
 * MissingImportDialog with the collected errors and exceptions. The constructor restores the saved
 * naming convention from settings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Lordario;
using Lordario.ARS;

using ARS = Lordario.ARS;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for NewImportDialog.xaml
    /// </summary>
    public partial class NewImportDialog : Window
    {
        #region Fields

        private Thread importThread;
        private System.Threading.Timer _timer;
        Lordario.ReferenceManager ReferenceManager;
        Lordario.CNL.CNLTools tools;
        private bool _referencesProblem;

        /// <summary>
        /// CheckStatus only ever sets this to true, copying ReferenceManager.OWLReferencesProblem
        /// after each import attempt.
        /// </summary>
        public bool ReferencesProblem
        {
            get { return _referencesProblem; }
            set { _referencesProblem = value; }
        }

        /// <summary>
        /// Holds the outcome of the import run, and is also the lock object shared by the worker
        /// thread and CheckStatus on the UI thread.
        /// </summary>
        public class CodeBlock
        {
            public enum States { IsRunning, IsBuggy, IsFinished, IsAborted, IsUnknown }

            /// <summary>
            /// Every path through the worker overwrites this before CheckStatus runs, so the
            /// initial value only matters before the first import.
            /// </summary>
            private States _state = States.IsFinished;

            public States GetState()
            {
                return _state;
            }

            public void SetState(States state)
            {
                _state = state;
            }
        }

        public CodeBlock ImportBlock;

        private static double top;

        private static double left;

        public MissingImportDialog Dlg;

        public Lordario.CNL.DL.Paragraph dlast;

        /// <summary>
        /// Filled by LoadOntology's out parameter, then CheckStatus collects errors and exceptions
        /// for each entry as well as for the main URI.
        /// </summary>
        public HashSet<string> brokenImports;

        public Lordario.ReferenceManager.ReferenceTags tags;

        public SortedDictionary<string, string> AllReferences;

        public Dictionary<string, string> DirectImports;

        public string DefaultNamespace;

        /// <summary>
        /// Trimmed URI captured on the UI thread; the worker reads this copy because WPF controls
        /// may only be accessed from their owning thread.
        /// </summary>
        public string TextBoxValue;

        /// <summary>
        /// Errors and Exc accumulate over one import attempt and are cleared at the start of each
        /// click; being sets, duplicate reports are dropped.
        /// </summary>
        private HashSet<string> Errors;

        private HashSet<Exception> Exc;

        string smartModeDescription = "Smart (but one-way only) conversion from OWL URI naming." +
            "One-way means: if you export the imported file, naming in OWL will differ from the one you imported.";
        string camelCaseDescription = "Two-way mapping, useful if OWL URI naming is made in CamelCase manner. This naming convention is recomended by W3C.";


        #endregion

        /// <summary>
        /// Marker exception thrown inside the worker so that its catch block maps a load aborted
        /// inside ReferenceManager to IsAborted rather than IsBuggy.
        /// </summary>
        class Aborted : Exception { }
        public NewImportDialog(Window owner, ReferenceManager ReferenceManager, Lordario.CNL.CNLTools tools, string url)
        {

            this.Owner = owner;

            InitializeComponent();

            this.ReferenceManager = ReferenceManager;

            this.tools = tools;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // A non-empty url replaces the text and blanks the hint.
            uriTextBox.Focus();
            uriTextBox.SelectAll();

            if (!string.IsNullOrEmpty(url))
            {
                uriTextBox.Text = url;
                txtURIhint.Text = "";
            }

            Errors = new HashSet<string>();

            Exc = new HashSet<Exception>();

            ImportBlock = new CodeBlock();

            // Any stored value that is not blank and not "Smart" selects the second combo item and
            // returns early. A blank value, or "Smart", falls through to the smart description.
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.ImportNamingConvention))
                if (Properties.Settings.Default.ImportNamingConvention != "Smart")
                {
                    nckComboBox.SelectedIndex = 1;
                    TxtBox_NamingDescr.Text = this.camelCaseDescription;
                    return;
                }
            TxtBox_NamingDescr.Text = this.smartModeDescription;


        }


        #region Event Handlers and Overriden Methods

        private void pathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The hint is visible only while the URI box is empty.
            txtURIhint.Visibility = (this.uriTextBox.Text.Length == 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            Errors.Clear();
            Exc.Clear();

            // The combo index is cast straight to the enum, so the item order must match the
            // enum's value order. The constructor later compares the stored name to "Smart".
            ARS.NameingConventionKind nck = (ARS.NameingConventionKind)nckComboBox.SelectedIndex;
            Properties.Settings.Default.ImportNamingConvention = nck.ToString();
            Properties.Settings.Default.Save();

            Cursor = Cursors.Wait;
            uriTextBox.Text = uriTextBox.Text.Trim();
            TextBoxValue = uriTextBox.Text;

            Dlg = new MissingImportDialog() { Owner = this };

            // Worker body: every outcome sets ImportBlock's state, and the finally block hands
            // control back to the UI thread.
            Action ACT =
                delegate()
                {
                    try
                    {
                        if (LoadOntology(nck))
                        {
                            lock (ImportBlock)
                                ImportBlock.SetState(CodeBlock.States.IsFinished);
                        }
                        else
                        {
                            lock (ImportBlock)
                            {
                                ImportBlock.SetState(CodeBlock.States.IsBuggy);
                                // By interrupt terminate
                                if (ReferenceManager.GetExceptionsOnImports(TextBoxValue).OfType<ThreadAbortException>().Any())
                                    throw new Aborted();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        lock (ImportBlock)
                        {
                            if (exc is ThreadAbortException || exc is Aborted)
                                ImportBlock.SetState(CodeBlock.States.IsAborted);
                            else
                            {
                                ImportBlock.SetState(CodeBlock.States.IsBuggy);
                                // Exc is touched here only inside the ImportBlock lock, which
                                // CheckStatus also takes before reading it.
                                Exc.UnionWith(new Exception[] { exc });
                            }
                        }
                    }
                    finally
                    {
                        // Runs on success, failure and abort alike, so CheckStatus always gets to
                        // close or update Dlg.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                            new Action(CheckStatus));
                    }
                };

            importThread = new Thread(new ThreadStart(ACT));
            importThread.Start();

            // ShowDialog blocks this handler but runs a nested message loop, which lets the posted
            // CheckStatus run and close or change Dlg.
            Dlg.ShowDialog();
        }

        /// <summary>
        /// Restores the cursor and acts on the worker's final state. For IsBuggy or IsAborted it
        /// merges ReferenceManager's errors and exceptions for the URI and each broken import into
        /// Dlg, then switches Dlg to failed or cancelled. For IsFinished it closes Dlg and ends
        /// this window with DialogResult true.
        /// </summary>
        private void CheckStatus()
        {
            Cursor = Cursors.Arrow;

            lock (ImportBlock)
            {
                switch (ImportBlock.GetState())
                {
                    case CodeBlock.States.IsBuggy:
                    case CodeBlock.States.IsAborted:
                        {
                            var x = this.TextBoxValue;

                              Errors.UnionWith
                            (
                                ReferenceManager.GetErrorsOnImports(x).ToList()
                            );


                            Exc.UnionWith(ReferenceManager.GetExceptionsOnImports(x));

                            if (brokenImports != null)
                                foreach (var i in brokenImports)
                                {
                                    Errors.UnionWith
                                    (
                                        ReferenceManager.GetErrorsOnImports(i).ToList()
                                    );

                                    Exc.UnionWith(ReferenceManager.GetExceptionsOnImports(i));
                                }

                            Dlg.LoadErrors(Errors);
                            Dlg.LoadExceptions(Exc);

                            if (ImportBlock.GetState() == CodeBlock.States.IsBuggy)
                                Dlg.MutateToFailed();
                            else
                                Dlg.MutateToCancelled();
                        }
                        break;

                    case CodeBlock.States.IsFinished:
                        {
                            Dlg.Close();
                            // Setting DialogResult on a window shown with ShowDialog also closes
                            // it.
                            DialogResult = true;
                            this.Close();
                        }
                        break;
                }
            }

            if (ReferenceManager.OWLReferencesProblem)
                ReferencesProblem = true;
        }



        /// <summary>
        /// Forgets the ontology for the current URI, then aborts the worker. The resulting
        /// ThreadAbortException sets IsAborted, and the finally block still posts CheckStatus,
        /// which switches Dlg to the cancelled view.
        /// </summary>
        public void Cancel()
        {
            ReferenceManager.ForgetOntology(uriTextBox.Text, false);

            if (importThread != null) importThread.Abort();
        }

        /// <summary>
        /// Drops anything already registered for the URI and closes with DialogResult false.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            ReferenceManager.ForgetOntology(uriTextBox.Text, false);


            DialogResult = false;
            this.Close();
        }
        #endregion

        /// <summary>
        /// Runs on the worker thread. It loads TextBoxValue with the chosen convention, skipping
        /// missing referenced ontologies, and writes the broken imports, tags and last paragraph
        /// into this dialog's fields. It then copies ReferenceManager's reference maps and default
        /// namespace. The returned bool decides IsFinished versus IsBuggy.
        /// </summary>
        public
        bool LoadOntology(Lordario.ARS.NameingConventionKind nck)
        {
            ReferenceManager.CurrentFilePath = this.TextBoxValue;
            bool result =
                                        ReferenceManager.LoadOntology(ReferenceManager.WhatToLoad.CNL, tools, this.TextBoxValue, out brokenImports, out tags, out dlast, null, nck, null, true, false,
                                        Lordario.ReferenceManager.OWLMissingOntologyReferencesStrategy.SkipReference, true, false, true);
            AllReferences = ReferenceManager.AllReferences;
            DirectImports = ReferenceManager.DirectImports;
            DefaultNamespace = ReferenceManager.DefaultNamespace;
            return result;
        }

        /// <summary>
        /// Refreshes the hint and swaps the naming description. The null check covers the handler
        /// running while the XAML is still being loaded, before the text box exists.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.pathTextBox_TextChanged(sender, null);
            if (TxtBox_NamingDescr != null)
            {
                // Compares the item's Content to the literal "Smart", so renaming that item in
                // XAML would make the camel-case description appear for it.
                if ((nckComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.Equals("Smart"))
                {
                    TxtBox_NamingDescr.Text = this.smartModeDescription;
                    return;
                }
                TxtBox_NamingDescr.Text = this.camelCaseDescription;
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.ImportingOWL);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.DefaultExt = ".xml";
            // Filter pairs are label|pattern; the first pair combines all three ontology
            // extensions.
            dlg.Filter = "All Ontology Files|*.owl; *.rdf; *.xml|XML Files|*.xml|OWL Files|*.owl|RDF Files|*.rdf";

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                uriTextBox.Text = dlg.FileName;
            }
        }

        private void uriTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var s = uriTextBox.Text;

            if (s.EndsWith("//"))
                uriTextBox.SelectAll();
        }

        private void uriTextBox_Drop(object sender, DragEventArgs e)
        {
            var t = DataFormats.FileDrop;

            if (e.Data.GetDataPresent(t))
            {
                var o = e.Data.GetData(t);
                var ss = o as string[];

                // Only the first dropped path is used; DragOver already refuses drops of more than
                // one file.
                uriTextBox.Text = ss.First();
            }
        }

        private void uriTextBox_DragOver(object sender, DragEventArgs e)
        {
            // Accepts a drag only when it carries exactly one file. Anything else shows the
            // no-drop effect, and the event is marked handled either way.
            var a = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var s = e.Data.GetData(DataFormats.FileDrop, true)
                    as string[];

                if (s.Count() != 1)
                    a = false;
            }
            else a = false;

            if (!a)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirrors the annotation checkbox and starts true, matching a checked box.
        /// </summary>
        public bool importAnnotation = true;
        private void CheckBoxImportAnnot_Checked(object sender, RoutedEventArgs e)
        {
            importAnnotation = true;
        }

        private void CheckBoxImportAnnot_Unchecked(object sender, RoutedEventArgs e)
        {
            importAnnotation = false;
        }
    }
}
