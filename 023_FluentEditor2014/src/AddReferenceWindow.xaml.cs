/*
 * A dialog that collects a reference Url and a prefix, checks them against the owning
 * EditReferencesWindow, and closes with DialogResult true when they pass. Button_Click rejects
 * empty fields and lets the edit-mode "nothing changed" case close at once. Otherwise it starts
 * one worker thread that checks the prefix characters, looks for duplicates through
 * TempListContains, and then calls IsValidReference. Every UI update from that thread is
 * marshalled through Dispatcher.Invoke. Pressing Enter takes the same path, closing aborts a
 * running worker, and Browse fills the Url from a file picker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.ComponentModel;
using Fluent;
using Microsoft.Win32;
using System.Threading;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for AddReferenceWindow.xaml
    /// </summary>
    public partial class AddReferenceWindow : Window, INotifyPropertyChanged
    {
        private EditReferencesWindow mainWnd;
        /// <summary>
        /// Static, so one instance is shared by every AddReferenceWindow.
        /// </summary>
        public static ExternalOWLReference extRef = new ExternalOWLReference();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The starting values are kept so that edit mode can tell whether the user changed
        /// anything.
        /// </summary>
        private string original_url;
        private string original_namespace;
        /// <summary>
        /// Holds at most one validation thread; Button_Click and Window_Closing check it before
        /// acting.
        /// </summary>
        private Thread worker = null;

        public AddReferenceWindow(EditReferencesWindow mainWnd, string _url = "", string _namespace = "")
        {
            InitializeComponent();
            // The field is not assigned until a few lines below, so this test sees null and Owner
            // comes from the parameter; CenterOwner relies on that Owner.
            if (this.mainWnd == null)
            {
                this.Owner = mainWnd;
            }
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.mainWnd = mainWnd;
            this.txtError.Text = "";
            this.Url = _url;
            this.Namespace = _namespace;
            this.original_url = _url;
            this.original_namespace = _namespace;
        }

        /// <summary>
        /// Reads are trimmed but writes go in as given, so a value with spaces set here reads back
        /// without them.
        /// </summary>
        public string Url
        {
            get { return txtUrl.Text.Trim(); }
            set { txtUrl.Text = value; }
        }
        public string Namespace
        {
            get { return txtNamespace.Text.Trim(); }
            set { txtNamespace.Text = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string url_Input = txtUrl.Text.Trim();
            string namespace_Input = txtNamespace.Text.Trim();

            // Blank or whitespace-only input stops here with a message, before any thread is
            // created.
            if(url_Input == null || url_Input == "")
            {
                this.txtError.Text = "Please fill in the Url.";
                return;
            }
            if (namespace_Input == null || namespace_Input == "")
            {
                this.txtError.Text = "Please fill in the Prefix.";
                return;
            }

            // A second click or Enter press while validation is still running is ignored.
            if((this.worker != null) && (this.worker.IsAlive == true)) return;

            string mode = this.Title;
            // Mode is read from the window title; for example, a title containing "Edit" with the
            // Url and prefix unchanged accepts the dialog without revalidating.
            if (mode.ToLower().Contains("edit") && url_Input == this.original_url && namespace_Input == this.original_namespace)
            {
                this.DialogResult = true;
                return;
            }

            // The checks run off the UI thread, so each change to txtError or DialogResult is sent
            // back through the Dispatcher.
            this.worker = new Thread(delegate()
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.txtError.Text = "Validating reference...Please wait...";
                    this.txtError.Foreground = Brushes.Black;
                }));


                string namespace_New = namespace_Input.Trim();
                // Any listed punctuation or a space rejects the prefix; for example, "my.ns"
                // fails, while "my_ns" passes because underscore is not in the list.
                if (namespace_New.IndexOfAny(new Char[] { ',', '/', '\\', '.', '"', '\'', '?', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '{', '}', '+', '=', '|', '[', ']', '~', '`', '<', '>', ':', ';' }) >= 0
                    || namespace_New.Contains(" "))
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.txtError.Text = "Invalid prefix. A prefix cannot have whitespaces or special characters in it. \n  ex)' ? ! @ % ^ & * ( ) | } { [ ] ~ ` + = / : ; # ";
                        this.txtError.Foreground = Brushes.Red;
                    }));
                    return;
                }

                // reference list에 같은 url 있는 지도 확인
                string refInList = mainWnd.TempListContains(url_Input, namespace_Input);
                if (refInList != null)
                {
                    // In edit mode, the dialog is accepted when the matching entry contains the
                    // original Url at a position after 0; the message update below still runs
                    // afterwards.
                    if(mode.ToLower().Contains("edit") && refInList.IndexOf(this.original_url) > 0)
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            this.DialogResult = true;
                        }));
                    }

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.txtError.Text = "Reference with the same Url already exists on the list. \n" + refInList;
                        this.txtError.Foreground = Brushes.Red;
                    }));
                    return;
                }

                string errMsg;
                // On failure, errMsg holds the reason, which is shown in red.
                if (mainWnd.IsValidReference(url_Input, namespace_Input, out errMsg))
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.txtError.Text = "This reference is valid.";
                        this.txtError.Foreground = Brushes.Green;
                    }));

                    // Setting DialogResult to true ends the modal ShowDialog call with success.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.DialogResult = true;
                    }));
                    return;
                }
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.txtError.Text = errMsg;
                    this.txtError.Foreground = Brushes.Red;
                }));
            });
            this.worker.Start();
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A thread still validating is aborted so it does not touch the window after it
            // closes; any exception from Abort is swallowed.
            if ((this.worker != null) && (this.worker.IsAlive == true))
            {
                try { this.worker.Abort(); }
                catch (Exception ex) { }
            }
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Passes null sender and args; Button_Click reads neither.
                this.Button_Click(null, null);
            }
        }

        /// <summary>
        /// Only fills the Url box with the chosen path; the usual validation still runs on confirm.
        /// </summary>
        private void btn_Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = "Open Reference File (ENCNL/XML/OWL/RDF)";
            fileDialog.Filter = "All Ontology Files|*.owl; *.rdf; *.xml; *.encnl|ENCNL Files|*.encnl|XML Files|*.xml|OWL Files|*.owl|RDF Files|*.rdf";
            fileDialog.AddExtension = true;
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;

            if (fileDialog.ShowDialog() == true)
            {
                this.txtUrl.Text = fileDialog.FileName.ToString();
            }

        }
    }
}
