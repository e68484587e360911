/*
 * Holds the backstage's share and export buttons. Each button closes the backstage and then calls
 * the matching save, export or e-mail method on FluentEditor2Window.CurrentEditor2Window. The
 * action therefore runs on whichever window is current at click time, with the backstage out of
 * view.
 */
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2015.Backstage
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
            // ExportLordario_Click receives this button's sender and event args, not ones raised
            // by the editor window.
            FluentEditor2Window.CurrentEditor2Window.ExportLordario_Click(sender, e);
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            BackstageUtils.GetMyBackstage(this).IsOpen = false;

            FluentEditor2Window.CurrentEditor2Window.SendEmail();
        }
    }
}
