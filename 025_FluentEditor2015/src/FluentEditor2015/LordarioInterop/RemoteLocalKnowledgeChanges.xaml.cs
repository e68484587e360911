/*
 * Dialog that lists knowledge changes between the local editor and a Lordario database: either
 * local changes about to be saved or remote changes about to be applied. The constructor fills a
 * header strip from the module manager's connection data and sync state. It then hands the change
 * dictionary to showForSave or showForResync, which write lines into the add and remove text boxes
 * and fill the public lists. The caller reads those lists after the dialog closes. The save or
 * change button closes it with DialogResult true, and cancel with false.
 */
using Lordario.CNL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Forms.Integration;
using Drasatro;

namespace FluentEditor2015.LordarioInterop
{
    /// <summary>
    /// Interaction logic for RemoteLocalKnowledgeChanges.xaml
    /// </summary>
    public partial class RemoteLocalKnowledgeChanges : Window
    {
        /// <summary>
        /// Supplies the connection data and sync details for the header, and the keyword list used
        /// for highlighting.
        /// </summary>
        private FluentEditor2Window fluentWind;
        /// <summary>
        /// Built on first use by KeywordColoring and reused after that.
        /// </summary>
        private Regex _keywordColoring;

        /// <summary>
        /// Plain sentences go into ToAdd and ToRemove. Each annotation and reference list gets at
        /// most one joined block per dialog, because its lines are concatenated before a single
        /// Add.
        /// </summary>
        public List<string> ToAdd = new List<string>();
        public List<string> ToRemove = new List<string>();
        public List<string> ToAddAnnotations = new List<string>();
        public List<string> ToRemoveAnnotations = new List<string>();
        public List<string> ToAddReferences = new List<string>();
        public List<string> ToRemoveReferences = new List<string>();

        public RemoteLocalKnowledgeChanges(FluentEditor2Window fltWnd, Dictionary<ChangeType, List<string>> changes, bool isSaveWindow = true)
        {
            fluentWind = fltWnd;

            InitializeComponent();

            LordarioInteropConnectionData connData = fluentWind.currentModuleManager.connData;
            txtTopStrip.Text = "Server: " + connData.lordarioEndpoint + " DB: " + connData.dbName
                + " Updated: " + fluentWind.currentModuleManager.LastSync + " User: " + fluentWind.currentModuleManager.otherUser;
            // isSaveWindow defaults to true. Resync mode relabels both boxes and the confirm
            // button before filling them.
            if (isSaveWindow)
            {
                showForSave(changes);
            }
            else
            {
                lblAdd.Content = "Added remotely";
                lblRemove.Content = "Removed remotely";
                btnSave.Content = "Change";
                showForResync(changes);
            }
        }

        /// <summary>
        /// Handles only the five locally made change kinds; any other key in the dictionary is
        /// ignored. Each string becomes its own line ending in a newline.
        /// </summary>
        void showForSave(Dictionary<ChangeType, List<string>> changes)
        {
            txtToAdd.Text = "";
            txtToRemove.Text = "";
            string addedAnnotations = "";
            string removedAnnotations = "";

            string addedReferences = "";
            foreach (KeyValuePair<ChangeType, List<string>> entry in changes)
            {
                if (entry.Key == ChangeType.AddedLocally)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    txtToAdd.Text += s;
                    ToAdd.AddRange(entry.Value);
                }
                else if (entry.Key == ChangeType.DeletedLocally)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    txtToRemove.Text += s;
                    ToRemove.AddRange(entry.Value);
                }
                else if (entry.Key == ChangeType.AnnotationAddedLocally)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    addedAnnotations += s;
                }
                else if (entry.Key == ChangeType.AnnotationDeletedLocally)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    removedAnnotations += s;
                }
                else if (entry.Key == ChangeType.ReferencesAddedLocally)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    // Dictionary keys are unique, so each change kind is met at most once, and
                    // assigning here gives the same result as appending.
                    addedReferences = s;
                }
            }
            // Blocks are appended after the plain sentences, references before annotations, with
            // the period on its own line. For example, references "a" and "b" give
            // "References:\na\nb\n.".
            if (!String.IsNullOrEmpty(addedReferences))
            {
                addedReferences = "References:\n" + addedReferences + ".";
                txtToAdd.Text += addedReferences;
                ToAddReferences.Add(addedReferences);
            }
            if (!String.IsNullOrEmpty(addedAnnotations))
            {
                // In save mode the stored annotation block is the same text that is shown, with
                // the ANNOTATION_START heading and the closing period.
                addedAnnotations = AnnotationManager.ANNOTATION_START + "\n" + addedAnnotations + ".";
                txtToAdd.Text += addedAnnotations;
                ToAddAnnotations.Add(addedAnnotations);
            }
            if (!String.IsNullOrEmpty(removedAnnotations))
            {
                removedAnnotations = AnnotationManager.ANNOTATION_START + "\n" + removedAnnotations + ".";
                txtToRemove.Text += removedAnnotations;
                ToRemoveAnnotations.Add(removedAnnotations);
            }
        }

        /// <summary>
        /// Matches any editor keyword as a whole word. For example, keywords every and is give the
        /// pattern \b(every|is)\b.
        /// </summary>
        Regex KeywordColoring
        {
            get
            {
                if (_keywordColoring == null)
                {
                    string alt = string.Join("|", fluentWind.tools.GetAllKeywords());
                    string str = string.Format(@"\b({0})\b", alt);
                    _keywordColoring = new Regex(str, RegexOptions.Compiled);
                }
                return _keywordColoring;
            }
        }

        /// <summary>
        /// Wraps each keyword match in a span of class k and leaves the rest unchanged. For
        /// example, "every cat is" with keywords every and is becomes "&lt;span
        /// class='k'&gt;every&lt;/span&gt; cat &lt;span class='k'&gt;is&lt;/span&gt;".
        /// </summary>
        public string Cnl2Html(string cnltText)
        {
            return KeywordColoring.Replace(cnltText, m => "<span class='k'>" + m.Value + "</span>");
        }

        /// <summary>
        /// Mirrors showForSave for the remote change kinds and also handles removed references.
        /// Annotation blocks are shown under an "Annotations:" heading with a closing period. They
        /// are stored in ToAddAnnotations and ToRemoveAnnotations as the bare lines, unlike save
        /// mode.
        /// </summary>
        void showForResync(Dictionary<ChangeType, List<string>> changes)
        {
            txtToAdd.Text = "";
            txtToRemove.Text = "";
            string addedAnnotations = "";
            string removedAnnotations = "";

            string addedReferences = "";
            string removedReferences = "";
            foreach (KeyValuePair<ChangeType, List<string>> entry in changes)
            {
                if (entry.Key == ChangeType.AddedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    txtToAdd.Text += s;
                    ToAdd.AddRange(entry.Value);
                }
                else if (entry.Key == ChangeType.DeletedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    txtToRemove.Text += s;
                    ToRemove.AddRange(entry.Value);
                }
                else if (entry.Key == ChangeType.AnnotationAddedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    addedAnnotations += s;
                }
                else if (entry.Key == ChangeType.AnnotationDeletedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    removedAnnotations += s;
                }
                else if (entry.Key == ChangeType.ReferencesAddedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    addedReferences = s;
                }
                else if (entry.Key == ChangeType.ReferencesDeletedRemotely)
                {
                    string s = "";
                    entry.Value.ForEach(x => s += x + "\n");
                    removedReferences = s;
                }
            }
            if (!String.IsNullOrEmpty(addedReferences))
            {
                addedReferences = "References:\n" + addedReferences + ".";
                txtToAdd.Text += addedReferences;
                ToAddReferences.Add(addedReferences);
            }
            if (!String.IsNullOrEmpty(removedReferences))
            {
                removedReferences = "References:\n" + removedReferences + ".";
                txtToRemove.Text += removedReferences;
                ToRemoveReferences.Add(removedReferences);
            }
            if (!String.IsNullOrEmpty(addedAnnotations))
            {
                txtToAdd.Text += "Annotations:\n" + addedAnnotations + ".";
                ToAddAnnotations.Add(addedAnnotations);
            }
            if (!String.IsNullOrEmpty(removedAnnotations))
            {
                txtToRemove.Text += "Annotations:\n" + removedAnnotations + ".";
                ToRemoveAnnotations.Add(removedAnnotations);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // true tells the caller to apply the collected lists. WPF allows setting DialogResult
            // only when the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
