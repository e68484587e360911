/*
 * Lets the user pick an ontology or English CNL file from disk and opens it in the editor through
 * App.OpenFile. One dialog instance lives as long as the control, so the last folder and file name
 * carry over between uses. The backstage is closed after a confirmed pick, whether opening
 * succeeds or throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageOpenControl.xaml
    /// </summary>
    public partial class BackstageOpenControl : UserControl
    {
        Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();

        public BackstageOpenControl()
        {
            InitializeComponent();
            openFileDialog.DefaultExt = "*.encnl";
            openFileDialog.Filter = "All Ontology Files|*.owl; *.rdf; *.xml; *encnl|English CNL files (*.encnl)|*.encnl|XML Files|*.xml|OWL Files|*.owl|RDF Files|*.rdf";
        }

        private void OpenFileFromFolder_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // A string command parameter, such as a folder path sent by the recent web folder
            // list, moves the dialog to that folder and clears the old file name; any other
            // parameter keeps the last location.
            string initialDirectory = e.Parameter as string;
            if (initialDirectory != null)
            {
                openFileDialog.InitialDirectory = initialDirectory;
                openFileDialog.FileName = "";
            }

            if (openFileDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                try
                {
                    string fileName = openFileDialog.FileName;
                    BackstageUtils.GetMyBackstage(this).IsOpen = false;
                    App.OpenFile(fileName, false);
                }
                catch (Exception) { }
                BackstageUtils.GetMyBackstage(this).IsOpen = false;
            }
        }
    }
}
