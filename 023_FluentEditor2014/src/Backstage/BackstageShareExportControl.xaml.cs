/*
 * Hosts the share and export buttons of the backstage view. Each click handler closes the
 * backstage it sits in, then hands the work to the editor window held in
 * FluentEditor2Window.CurrentEditor2Window, so that instance must be set before any button is
 * used.
 */
using System.Windows;
using System.Windows.Controls;
using Fluent;

using OntologyEditor;

namespace FluentEditor2014.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageShareExportControl.xaml
    /// </summary>
    public partial class BackstageShareExportControl : UserControl
    {       
        public BackstageShareExportControl()
        {
            InitializeComponent();
        }

        private void btnSaveOWL_Click(object sender, RoutedEventArgs e)
        {
            // Closing the backstage comes first, so the editor window is showing again when the
            // save or export starts.
            BackstageUtils.GetMyBackstage(this).IsOpen = false;
			FluentEditor2Window.CurrentEditor2Window.SaveAsOWLXML();
        }

        private void btnSaveHTML_Click(object sender, RoutedEventArgs e)
        {
            BackstageUtils.GetMyBackstage(this).IsOpen = false;
			FluentEditor2Window.CurrentEditor2Window.SaveAsHtml();
        }

        private void btnSaveOWLRDF_Click(object sender, RoutedEventArgs e)
        {
            BackstageUtils.GetMyBackstage(this).IsOpen = false;
			FluentEditor2Window.CurrentEditor2Window.SaveAsRDF();
        }

        private void btnExportLordario_Click(object sender, RoutedEventArgs e)
        {
            BackstageUtils.GetMyBackstage(this).IsOpen = false;
			// The click's sender and arguments are passed on unchanged, because the window exposes
			// this export as an event handler and not as a plain method.
			FluentEditor2Window.CurrentEditor2Window.ExportLordario_Click(sender, e);
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            BackstageUtils.GetMyBackstage(this).IsOpen = false;
			FluentEditor2Window.CurrentEditor2Window.SendEmail();
        }


    }
}
