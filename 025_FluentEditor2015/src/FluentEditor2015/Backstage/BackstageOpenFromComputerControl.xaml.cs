/*
 * Binds the recent-folder list to listView1 and, when an item's grid is clicked, executes the
 * open-from-folder command with that folder's full path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2015.Backstage
{
    public partial class BackstageOpenFromComputerControl : UserControl
    {
        public BackstageOpenFromComputerControl()
        {
            InitializeComponent();
            listView1.ItemsSource = FluentEditor2Window.RecentFolderList;
        }

        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Command.Backstage_OpenFileFromFolder.Execute(((sender as Grid).Tag as RecentFolderItem).FolderFullPath, this);
        }


    }
}
