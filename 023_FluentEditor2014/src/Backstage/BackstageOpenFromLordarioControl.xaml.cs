/*
 * Opens an editor window connected to a Lordario endpoint, either from a recent connection or from
 * a fresh start. Both paths get a new or empty window, show it, clear its module manager, close
 * this backstage and call connectToLordario. A recent entry first copies its endpoint, database
 * name and user name into the manager's connection data.
 */
using Drasatro;
using Fluent;
using FluentEditor2014.Backstage;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2014.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageOpenFromLordarioControl.xaml
    /// </summary>
    public partial class BackstageOpenFromLordarioControl : UserControl
    {
        public BackstageOpenFromLordarioControl()
        {
            InitializeComponent();
            listView1.ItemsSource = FluentEditor2Window.RecentLordarioConnectionList;
        }

        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag holds the bound RecentLordarioItem, set by the item template.
            RecentLordarioItem rec = (sender as Grid).Tag as RecentLordarioItem;
            var w = App.newOrEmptyFluentEditor2Window();
            w.ShowActivated = true;
            w.Show();
            // ClearAll runs before the connection fields are written, so the values from the
            // recent item are the ones in place when connectToLordario runs.
            w.currentModuleManager.ClearAll();
            w.currentModuleManager.connData.lordarioEndpoint = rec.Endpoint;
            w.currentModuleManager.connData.dbName = rec.DbName;
            w.currentModuleManager.connData.username = rec.UserName;

            BackstageUtils.GetMyBackstage(this).IsOpen = false;
            w.connectToLordario();

        }

        /// <summary>
        /// Connects without presetting endpoint, database or user. Unlike the recent-item path, it
        /// also closes the new window's own backstage.
        /// </summary>
        private void btnLordarioConnection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = App.newOrEmptyFluentEditor2Window();
            w.ShowActivated = true;
            w.Show();
            w.currentModuleManager.ClearAll();

            w.CloseBackstage();

            BackstageUtils.GetMyBackstage(this).IsOpen = false;
            w.connectToLordario();
        }
    }
}
