/*
 * Opens a Lordario connection in an editor window from App.newOrEmptyFluentEditor2Window, either
 * from a recent connection or from scratch. Both handlers show the window, clear its module
 * manager, close the backstage and then call connectToLordario. The recent-item path first copies
 * the item's endpoint, database name and user name into the manager's connection data, so the
 * connection starts from those values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2015.Backstage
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
            // The clicked row's Grid is expected to carry a RecentLordarioItem in its Tag.
            RecentLordarioItem item = (sender as Grid).Tag as RecentLordarioItem;

            FluentEditor2Window fe = App.newOrEmptyFluentEditor2Window();
            fe.ShowActivated = true;
            fe.Show();
            fe.currentModuleManager.ClearAll();

            fe.currentModuleManager.connData.lordarioEndpoint = item.Endpoint;
            fe.currentModuleManager.connData.dbName = item.DbName;
            fe.currentModuleManager.connData.username = item.UserName;

            // The backstage is closed before connecting, so connectToLordario runs with the editor
            // window in view.
            BackstageUtils.GetMyBackstage(this).IsOpen = false;

            fe.connectToLordario();
        }

        private void btnLordarioConnection_Click(object sender, RoutedEventArgs e)
        {
            FluentEditor2Window fe = App.newOrEmptyFluentEditor2Window();
            fe.ShowActivated = true;
            fe.Show();
            // Unlike the recent-item path, no connection fields are filled in here before
            // connectToLordario is called.
            fe.currentModuleManager.ClearAll();
            fe.CloseBackstage();

            BackstageUtils.GetMyBackstage(this).IsOpen = false;

            fe.connectToLordario();
        }
    }
}
