/*
 * Imports an ontology from a URI or file path on a background thread while a MissingImportDialog
 * shows progress modally. The worker stores its outcome in ImportBlock under a lock on that same
 * object, and its finally block queues CheckStatus on the UI dispatcher. CheckStatus then reads
 * that state under the lock. On success it closes both windows with DialogResult true. On failure
 * or abort it gathers the errors and exceptions recorded for the URI and its broken imports and
 * hands them to the progress dialog. The loaded results are left in public fields for the owner to
 * read once this window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Threading;
using Lordario;
using Lordario.CNL.DL;
using Lordario.CNL.AbstractNotation;
using Lordario.CNL;
using Lordario.ARS;
namespace FluentEditor2014
{
    /// <summary>
    /// Represents a dialog with which the user can import an ontology by specifying a URI.
    /// </summary>
    ///
    public partial class NewImportDialog : Window
    {
        /// <summary>
        /// Worker thread that runs LoadOntology; it is kept so Cancel can abort it, and stays null
        /// until the first import click.
        /// </summary>
        private Thread importThread;
        private System.Threading.Timer _timer;

        private bool _referencesProblem;

        /// <summary>
        /// CheckStatus sets this to true after an attempt if ReferenceManager reports an OWL
        /// references problem; nothing in this class sets it back to false.
        /// </summary>
        public bool ReferencesProblem { get { return _referencesProblem; } set { _referencesProblem = value; } }

        private ReferenceManager ReferenceManager;
        private CNLTools tools;

        /// <summary>
        /// Represents a code block START of which is guarded by a lock
        /// and converaging state of which is described by a value of <see cref="States"/>.
        /// </summary>
        public class CodeBlock
        {
            public CodeBlock() { }
            /// <summary>
            /// Represents code block state.
            /// </summary>
            public enum States
            {
                IsRunning,
                IsBuggy,
                IsFinished,
                IsAborted,
                IsUnknown
            }

            /// <summary>
            /// Starts as IsFinished, but every path through the worker's try/catch sets a state
            /// before CheckStatus reads it.
            /// </summary>
            private States _state = States.IsFinished;
            /// <summary>
            /// The getter and setter are not synchronized themselves; callers lock on the CodeBlock
            /// instance before using them.
            /// </summary>
            public States GetState()
            {
                return _state;
            }
            public void SetState(States state)
            {
                _state = state;
            }
        }

        /// <summary>
        /// Serves both as the shared state holder and as the lock object for the worker thread and
        /// CheckStatus.
        /// </summary>
        public CodeBlock ImportBlock;
        private static Double top, left;

        public NewImportDialog(Window owner, ReferenceManager ReferenceManager, CNLTools tools, string url)
        {
            Owner = owner;

            InitializeComponent();

            this.ReferenceManager = ReferenceManager;
            this.tools = tools;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            uriTextBox.Focus();
            uriTextBox.SelectAll();

            // A passed-in URL pre-fills the box, and the hint text is cleared so it does not
            // overlap it.
            if (!String.IsNullOrEmpty(url))
            {
                uriTextBox.Text = url;
                txtURIhint.Text = "";
            }

            // These sets are created here because importButton_Click clears them before every
            // attempt.
            Errors = new HashSet<string>();
            Exc = new HashSet<Exception>();
            ImportBlock = new CodeBlock();


            // A blank setting or the exact text "Smart" keeps the combo's default selection and
            // the smart description; any other saved name selects the second item.
            if (!String.IsNullOrWhiteSpace(Properties.Settings.Default.ImportNamingConvention) && Properties.Settings.Default.ImportNamingConvention != "Smart")
            {
                nckComboBox.SelectedIndex = 1; //SmartCamelCaseNaming CamelCaseNaming
                TxtBox_NamingDescr.Text = camelCaseDescription;
            }
            else
            {
                TxtBox_NamingDescr.Text = smartModeDescription;
            }

            
        }

        /// <summary>
        /// A new progress and error dialog is created on each import click; CheckStatus either
        /// closes it or switches it to a failed or cancelled view.
        /// </summary>
        public MissingImportDialog Dlg;

        private void pathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hint shows only while the box is empty.
            txtURIhint.Visibility = uriTextBox.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The out parameters of LoadOntology fill dlast, brokenImports and tags. CheckStatus also
        /// reads brokenImports to collect errors per import.
        /// </summary>
        public Paragraph dlast;
        public HashSet<string> brokenImports;
        public ReferenceManager.ReferenceTags tags;
        public SortedDictionary<string, string> AllReferences;
        public Dictionary<string, string> DirectImports;
        public string DefaultNamespace;

        /// <summary>
        /// Holds the trimmed URI captured on the UI thread, so the worker and CheckStatus never
        /// read the TextBox.
        /// </summary>
        public string TextBoxValue;
        /// <summary>
        /// Sets drop duplicate messages that repeat across imports. Exc is written by both the
        /// worker and CheckStatus, each under the ImportBlock lock.
        /// </summary>
        HashSet<string> Errors;
        HashSet<Exception> Exc;

        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            Errors.Clear();
            Exc.Clear();

            // The selected index is cast straight to the enum, so the combo items must stay in the
            // same order as the enum values.
            NameingConventionKind nck = (NameingConventionKind)nckComboBox.SelectedIndex;

            Properties.Settings.Default.ImportNamingConvention = nck.ToString();
            Properties.Settings.Default.Save();


            this.Cursor = Cursors.Wait;
            uriTextBox.Text = uriTextBox.Text.Trim();
            TextBoxValue = uriTextBox.Text;
            Dlg = new MissingImportDialog();
            Dlg.Owner = this;

            Action pAction = new Action(() =>
            {
                try
                {
                    // A true result marks the import finished. False marks it buggy unless the
                    // manager recorded a ThreadAbortException, which is rethrown as Aborted.
                    if (LoadOntology(nck))
                        lock (ImportBlock)
                        {
                            ImportBlock.SetState(CodeBlock.States.IsFinished);
                        }
                    else
                    {
                        lock (ImportBlock)
                        {
                            ImportBlock.SetState(CodeBlock.States.IsBuggy);
                            if (ReferenceManager.GetExceptionsOnImports(TextBoxValue).OfType<ThreadAbortException>().Any())
                            {
                                throw new Aborted();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    lock (ImportBlock)
                    {
                        // A real thread abort and an Aborted signal both become IsAborted; any
                        // other exception is kept for display and marks the import buggy.
                        if ((ex is ThreadAbortException) || (ex is Aborted))
                        {
                            ImportBlock.SetState(CodeBlock.States.IsAborted);
                        }
                        else
                        {
                            ImportBlock.SetState(CodeBlock.States.IsBuggy);
                            Exc.UnionWith(new Exception[] { ex });
                        }
                    }
                }
                finally
                {
                    // The worker cannot touch WPF controls, so CheckStatus is queued on the
                    // dispatcher. Being in finally, it runs after success, failure and abort
                    // alike.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(CheckStatus));
                }
            });

            importThread = new Thread(new ThreadStart(pAction));
            importThread.Start();
            // ShowDialog blocks this handler in a nested message loop, and the queued CheckStatus
            // runs inside that loop.
            Dlg.ShowDialog();
        }

        private void CheckStatus()
        {
            this.Cursor = Cursors.Arrow;

            CodeBlock.States _in;

            lock (ImportBlock)
            {
                _in = ImportBlock.GetState();

                switch (_in)
                {
                    case CodeBlock.States.IsAborted:
                    case CodeBlock.States.IsBuggy:
                        // Errors are gathered for the main URI first and then for each broken
                        // import. For example, a URI with two broken imports contributes three
                        // lookups to the sets.
                        Errors.UnionWith(ReferenceManager.GetErrorsOnImports(TextBoxValue));
                        Exc.UnionWith(ReferenceManager.GetExceptionsOnImports(TextBoxValue));
                        if (brokenImports != null)
                        {
                            foreach (string imp in brokenImports)
                            {
                                Errors.UnionWith(ReferenceManager.GetErrorsOnImports(imp));
                                Exc.UnionWith(ReferenceManager.GetExceptionsOnImports(imp));
                            }
                        }
                        Dlg.LoadErrors(Errors);
                        Dlg.LoadExceptions(Exc);
                        if (_in == NewImportDialog.CodeBlock.States.IsBuggy)
                        {
                            Dlg.MutateToFailed();
                        }
                        else
                        {
                            Dlg.MutateToCancelled();
                        }
                        break;
                    case CodeBlock.States.IsFinished:
                        // Dlg closes first so its ShowDialog call returns; setting DialogResult to
                        // true then ends this dialog as well.
                        Dlg.Close();
                        DialogResult = true;
                        Close();
                        break;

                }
            }

            if (ReferenceManager.OWLReferencesProblem) ReferencesProblem = true;
        }
        
        public void Cancel()
        {
            // Drops whatever part of the ontology was already loaded before the worker is aborted.
            // The abort raises ThreadAbortException in the worker, which its catch turns into
            // IsAborted.
            ReferenceManager.ForgetOntology(uriTextBox.Text, false);

            if (importThread != null)
                importThread.Abort();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Also forgets the ontology for the current text before the dialog closes with a false
            // result.
            ReferenceManager.ForgetOntology(uriTextBox.Text, false);
            DialogResult = false;
            Close();
        }

        public bool LoadOntology(Lordario.ARS.NameingConventionKind nck)
        {
            // Runs on the worker thread. It sets the manager's current path to the URI, then loads
            // it along with its imports.
            ReferenceManager.CurrentFilePath = TextBoxValue;

            bool bret = ReferenceManager.LoadOntology(ReferenceManager.WhatToLoad.Imports, tools, TextBoxValue, out brokenImports, out tags, out dlast, null, nck, null, true, false, ReferenceManager.OWLMissingOntologyReferencesStrategy.Default, true, false);

            // Copied after the load so the caller can read the results without going through
            // ReferenceManager.
            AllReferences = ReferenceManager.AllReferences;
            DirectImports = ReferenceManager.DirectImports;
            DefaultNamespace = ReferenceManager.DefaultNamespace;

            return bret;
        }


        private string smartModeDescription = "Smart (but one-way only) conversion from OWL URI naming.One-way means: if you export the imported file, naming in OWL will differ from the one you imported.";
        private string camelCaseDescription = "Two-way mapping, useful if OWL URI naming is made in CamelCase manner. This naming convention is recomended by W3C.";

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            pathTextBox_TextChanged(sender, null);

            // Guards against SelectionChanged firing before the description box exists while the
            // window is still being built.
            if (TxtBox_NamingDescr != null)
            {
                // The choice is made from the selected item's displayed text, not its index, so
                // the item must read exactly "Smart".
                if ((nckComboBox.SelectedItem as ComboBoxItem).Content.Equals("Smart"))
                {
                    TxtBox_NamingDescr.Text = smartModeDescription;
                }
                else
                {
                    TxtBox_NamingDescr.Text = camelCaseDescription;
                }
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.ImportingOWL);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "All Ontology Files|*.owl; *.rdf; *.xml|XML Files|*.xml|OWL Files|*.owl|RDF Files|*.rdf";


            // The box changes only when the user confirms a file; cancelling the picker leaves it
            // as it was.
            bool? OSret = dlg.ShowDialog();
            if (OSret == true)
            {
                uriTextBox.Text = dlg.FileName;
            }

        }

        private void uriTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the text ends in "//", such as a bare scheme prefix, it is selected so typing
            // replaces it.
            if (uriTextBox.Text.EndsWith("//"))
            {
                uriTextBox.SelectAll();
            }
        }

        private void uriTextBox_Drop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is used; DragOver already turns down drops with more
            // than one file.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                uriTextBox.Text = (e.Data.GetData(DataFormats.FileDrop) as string[]).First();
        }

        private void uriTextBox_DragOver(object sender, DragEventArgs e)
        {
            // Exactly one dropped file gets the copy cursor; multiple files or non-file data are
            // refused.
            var fileDropOK = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] droppedFilePaths = e.Data.GetData(DataFormats.FileDrop, true) as string[];

                if (droppedFilePaths.Count() != 1)
                    fileDropOK = false;
            }
            else
                fileDropOK = false;

            if (!fileDropOK)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }


        /// <summary>
        /// Mirrors the checkbox and defaults to true.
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


        /// <summary>
        /// Helper class - exception thrown when importing is aborted by user.
        /// </summary>
        class Aborted : Exception { }
    }
}
