/*
 * Lets the user edit the stored list of external OWL references through a working copy. The
 * constructor fills _localOWLReferences from ExternalOWLReference's shared list, and add, edit and
 * delete act only on that copy. After each change, SetSaveButtonEnable compares the copy with the
 * shared list while ignoring order, and the Save button's enabled state then serves as the
 * unsaved-changes flag. Saving, or confirming on close, copies the working list back into the
 * shared list and persists it. Adding and editing go through a modal AddReferenceWindow, an edit
 * is done as delete-then-add, and IsValidReference loads a candidate ontology to check it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.IO;


namespace FluentEditor2015
{
    public partial class EditReferencesWindow : Window
    {
        /// <summary>
        /// Main window; IsValidReference reads its UsingProxy flag and tools and calls its
        /// setLocalProxy.
        /// </summary>
        FluentEditor2Window flntWnd;

        #region IndependantList
        /// <summary>
        /// Treats two references as equal when both Url and Prefix match; ScrambledEquals uses it
        /// as its dictionary comparer.
        /// </summary>
        private class ReferenceEqualityComparer : IEqualityComparer<ExternalOWLReference>
        {
            public bool Equals(ExternalOWLReference tmp1, ExternalOWLReference tmp2)
            {
                if (tmp1.Url == tmp2.Url && tmp1.Prefix == tmp2.Prefix)
                    return true;
                return false;
            }
            /// <summary>
            /// Returns one constant, so every reference lands in the same hash bucket and the
            /// dictionary decides each lookup with Equals; this keeps hashing consistent with the
            /// Url-plus-Prefix equality.
            /// </summary>
            public int GetHashCode(ExternalOWLReference bx)
            {
                   return 0;
            }
        }

        /// <summary>
        /// Working copy that the grid shows; the constructor clears and refills it from the shared
        /// list, so the seed entry never reaches the grid.
        /// </summary>
        ObservableCollection<ExternalOWLReference> _localOWLReferences = 
            new ObservableCollection<ExternalOWLReference>(new[]
                                                               {
                                                                   new ExternalOWLReference {Url = "test",Prefix = "test"},
                                                               }
                                                            );
        
        public ObservableCollection<ExternalOWLReference> LocalOWLReferences
        {
            get { return _localOWLReferences; }
        }

        #endregion
        [Required(AllowEmptyStrings = false)]
        public string Url { get; set; }
        public string Prefix { get; set; }

        public string ErrorMsg { get; set; }
        /// <summary>
        /// InitializeComponent must run before grdRefList and txtErrorMsg are touched, and the
        /// working copy is filled before it becomes the grid's source.
        /// </summary>
        public EditReferencesWindow(FluentEditor2Window mainWnd)
        {
            InitializeComponent();
            this.Owner = (Window)mainWnd;
            this.flntWnd = mainWnd;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Adds the shared list's item objects themselves, so both lists hold the same
            // instances; the ExternalOWLReferences property loads from settings on first use.
            ExternalOWLReference.MakeCopy(ref _localOWLReferences,ExternalOWLReference.ExternalOWLReferences);
            grdRefList.ItemsSource = LocalOWLReferences;

            this.DataContext = this;
            txtErrorMsg.Text = "";
        }

        public void Button_EditReference_Click(object sender, RoutedEventArgs e)
        {
            AddOrEditReference(true);
        }

        public void Button_AddReference_Click(object sender, RoutedEventArgs e)
        {
            AddOrEditReference(false);
        }

        public void Button_DeleteReference_Click(object sender, RoutedEventArgs e)
        {
            txtErrorMsg.Text = "";
            if( grdRefList.SelectedItem == null)
            {   
                txtErrorMsg.Text = "Please select a reference to delete and try again.";
                return;
            }
            // ToList takes a snapshot of the selection first, because removing rows from the bound
            // collection changes SelectedItems while it is being enumerated; every selected row is
            // removed, not just the first.
            foreach (var item in grdRefList.SelectedItems.Cast<ExternalOWLReference>().ToList())
            {
                _localOWLReferences.Remove(item);
            }
            SetSaveButtonEnable();
            grdRefList.ItemsSource = LocalOWLReferences;
        }   

        private void Button_SaveChange_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the shared list's contents with the working copy and then writes them to
            // settings; Save also sorts the shared list by prefix.
            ExternalOWLReference.MakeCopy(_localOWLReferences);
            ExternalOWLReference.Save();
            // Disabling Save first stops Window_Closing, which Close triggers, from offering to
            // save again.
            Button_SaveChange.IsEnabled = false;
            this.Close(); 
        }

        private void Button_CancelChange_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// An enabled Save button means the working copy differs from the shared list; answering No
        /// lets the window close without saving, and the close is never cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Button_SaveChange.IsEnabled)
            {
                MessageBoxResult res = MessageBox.Show("Save changes? \n", "Save changes", MessageBoxButton.YesNo);
                if (res != MessageBoxResult.Yes)
                    return;
                ExternalOWLReference.MakeCopy(_localOWLReferences);
                ExternalOWLReference.Save();
            }
        }

        /// <summary>
        /// Disables Save when the working copy holds the same Url/Prefix pairs as the shared list
        /// in any order, for example after an entry is deleted and then re-added unchanged.
        /// </summary>
        public void SetSaveButtonEnable()
        {
            if(ScrambledEquals(LocalOWLReferences, ExternalOWLReference.GetList(), new ReferenceEqualityComparer()))
            {
                Button_SaveChange.IsEnabled = false;
                return;
            }
            Button_SaveChange.IsEnabled = true;
        }

        /// <summary>
        /// Compares two lists as multisets: it counts each item of list1, decrements the count for
        /// each item of list2, and requires every count to end at zero. Example: list1 {A,A,B} and
        /// list2 {B,A,A} give A:2,B:1 and then A:0,B:0, so the result is true. For list2 {A,B}, A:1
        /// is left, so the result is false. An item of list2 never seen in list1 returns false at
        /// once.
        /// </summary>
        public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            var cnt = new Dictionary<T, int>(comparer);
            foreach (T s in list1)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]++;
                }
                else
                {
                    cnt.Add(s, 1);
                }
            }
            foreach (T s in list2)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]--;
                }
                else
                {
                    return false;
                }
            }
            return cnt.Values.All(c => c == 0);
        }
        
        /// <summary>
        /// Opens AddReferenceWindow modally, prefilled from the selected row in edit mode or blank
        /// in add mode; on OK it appends a new reference built from the dialog's Url and Namespace.
        /// </summary>
        public void AddOrEditReference(bool isEditMode)
        {
            txtErrorMsg.Text = "";
            AddReferenceWindow addref;
            string _url;
            string _namespace;
            if (isEditMode)
            {
                // Edit mode needs a selected row.
                if (grdRefList.SelectedItem == null)
                {
                    txtErrorMsg.Text = "Please select a reference to edit and try again.";
                    return;
                }
                ExternalOWLReference refItem = (ExternalOWLReference)grdRefList.SelectedItem;
                _url = refItem.Url;
                _namespace = refItem.Prefix;
                addref = new AddReferenceWindow(this, _url, _namespace);
                addref.Title = "Edit Reference";
            }
            else
            {
                _url = "";
                _namespace = "";
                addref = new AddReferenceWindow(this, _url, _namespace);
                addref.Title = "Add Reference";

            }
            // ShowDialog returns a nullable bool, and only an explicit true counts as accepted, so
            // a dialog closed any other way leaves the list unchanged.
            bool? result = addref.ShowDialog();
            if (result == true)
            {
                // edit -> delete and add
                if (isEditMode)
                    Button_DeleteReference_Click(null, null);
                // The edited entry is appended at the end, so editing a reference moves it to the
                // bottom of the grid.
                _localOWLReferences.Add(new ExternalOWLReference { Url = addref.Url, Prefix = addref.Namespace});
                SetSaveButtonEnable();
            }
            grdRefList.ItemsSource = LocalOWLReferences;
        
        }

        /// <summary>
        /// Holds the arguments that describe a reference to add; IsValidReference fills one with an
        /// empty Prefix and the Add action.
        /// </summary>
        private class ReferenceCommand
        {
            public enum DoActionType
            {
                Add = 0,
                Remove = 1
            }
            public DoActionType DoAction;
            public string Prefix;
            public string Namespace;
            public string Ontology;
        }
        
        /// <summary>
        /// Checks a candidate reference by loading its ontology with a fresh ReferenceManager. On
        /// success it returns true and errMsg stays empty. On failure errMsg holds the import
        /// errors or a generic message, and any exception also yields the generic message.
        /// </summary>
        public bool IsValidReference(string _url, string _namespace,out string errMsg)
        {
            errMsg = "";
            ReferenceCommand cmd = new ReferenceCommand();
            cmd.Prefix = "";
            cmd.Namespace = _namespace;
            cmd.Ontology = _url;
            cmd.DoAction = ReferenceCommand.DoActionType.Add;

            Lordario.ReferenceManager.ReferenceTags resultTags;
            HashSet<string> removedTags;
            Lordario.CNL.DL.Paragraph forReasoning;

            string completePath = cmd.Ontology;
            try
            {
                // The delegate supplies word forms through a new CnlEditorControl on each call.
                Lordario.ReferenceManager referenceManager = new Lordario.ReferenceManager(
                       (word) =>
                       { return new Drasatro.CnlEditorControl().GetForms(word); });

                // Applies the main window's proxy to this manager before anything is loaded.
                if (this.flntWnd.UsingProxy)
                {
                    flntWnd.setLocalProxy(true, referenceManager);
                }

                // Only a relative value is checked against the disk; an absolute URI goes straight
                // to LoadOntology.
                if (!new Uri(cmd.Ontology, UriKind.RelativeOrAbsolute).IsAbsoluteUri)
                {
                     // Either an existing directory or an existing file passes this check.
                     if (!Directory.Exists(_url) && !File.Exists(_url))
                     {
                         errMsg = "File does not exist. Please check if the path is correct.";
                         return false;
                     }
                }
                referenceManager.CurrentFilePath = completePath;

                bool isOk = referenceManager.LoadOntology(
                    Lordario.ReferenceManager.WhatToLoad.LocalTBox,
                    flntWnd.tools, completePath, out removedTags, out resultTags, out forReasoning, null, Lordario.ARS.NameingConventionKind.Default,
                    cmd.Prefix, true, false,Lordario.ReferenceManager.OWLMissingOntologyReferencesStrategy.AllReferencedOntologyLoadable, true, false, true);
                if (isOk)
                {
                    return true;
                }
                else
                {
                    // Collects one line per failed import into errMsg.
                    var exs = referenceManager.GetExceptionsOnImports(completePath);
                    foreach (var ex in exs)
                    {
                        string auxMsg = ex.Message + "\r\n";
                        // Removes the first occurrence of the word Exception, 9 being its length;
                        // for example, "FileNotFoundException: x" becomes "FileNotFound: x".
                        var idx = auxMsg.IndexOf("Exception");
                        if (idx != -1)
                        {
                            auxMsg = auxMsg.Substring(0, idx) + auxMsg.Substring(idx + 9, auxMsg.Length - idx - 9);
                        }
                        errMsg += auxMsg;
                    }
                    if (errMsg == "" || errMsg == null)
                        errMsg = "Bad Reference. Error occured during checking referenec validation. \nPlease try with other reference.";
                    return false;
                }
            }
            catch
            {
                errMsg = "Bad Reference. Error occured during checking referenec validation. \nPlease try with other reference.";
                return false;
            }
        }

        /// <summary>
        /// Lists each working-copy entry whose Url matches as a "[Prefix] p  [Url] u" line, or
        /// returns null when none match; Prefix plays no part in the match.
        /// </summary>
        public string TempListContains(string _url, string _namespace)
        {
            IEnumerable<ExternalOWLReference> abx = _localOWLReferences.Where(item => item.Url == _url);

            if (!abx.Any())
                return null;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var owlReference in abx.ToList())
            {
                sb.Append("[Prefix] ");
                sb.Append(owlReference.Prefix);
                sb.Append("  [Url] ");
                sb.Append(owlReference.Url);
                sb.Append('\n');
            }

            return sb.ToString();
        }

        private void grdRefList_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

        }
        

    }
}
