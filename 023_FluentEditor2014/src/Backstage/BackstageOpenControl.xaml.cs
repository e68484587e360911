/*
 * Shows a WinForms open-file dialog, filtered to ontology and English CNL files, when the
 * open-from-folder command runs. If the user picks a file, it closes the surrounding backstage and
 * passes the path to App.OpenFile. Any exception text is shown in an error message box. One dialog
 * instance lives as long as the control, so the last directory and file name carry over between
 * runs unless the command supplies a folder.
 */
using Fluent;
using FluentEditor2014.Backstage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2014.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageOpenControl.xaml
    /// </summary>
    public partial class BackstageOpenControl : UserControl
    {
        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

        public BackstageOpenControl()
        {
            InitializeComponent();

            openFileDialog.DefaultExt = "*.encnl";
            openFileDialog.Filter = "All Ontology Files|*.owl; *.rdf; *.xml; *encnl|English CNL files (*.encnl)|*.encnl|XML Files|*.xml|OWL Files|*.owl|RDF Files|*.rdf";
        }

        private void OpenFileFromFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the folder to start in. When it is absent or not a string,
            // the dialog keeps its previous directory and file name.
            string initialDir = e.Parameter as string;
            if (initialDir != null)
            {
                openFileDialog.InitialDirectory = initialDir;
                // Clears the previously chosen name so the dialog opens in the new folder without
                // a preselected file.
                openFileDialog.FileName = "";
            }

            // Show open file dialog box
            if (openFileDialog.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Open document

                    string filename = openFileDialog.FileName;

                    // The backstage is closed before the file is opened.
                    BackstageUtils.GetMyBackstage(this).IsOpen = false;
                    App.OpenFile(filename, false);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "Open", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Runs whether opening succeeded or threw, so the backstage also ends up closed
                // after an error message.
                BackstageUtils.GetMyBackstage(this).IsOpen = false;

            }
        }
    }
}
