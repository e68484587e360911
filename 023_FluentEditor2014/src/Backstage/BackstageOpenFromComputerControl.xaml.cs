/*
 * Lists the recent local folders shared through FluentEditor2Window.RecentFolderList. Clicking a
 * row executes Backstage_OpenFileFromFolder with that folder's full path as the command parameter.
 */
using Drasatro;
using Fluent;
using FluentEditor2014.Backstage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2014.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageOpenFromComputerControl.xaml
    /// </summary>
    public partial class BackstageOpenFromComputerControl : UserControl
    {
        public BackstageOpenFromComputerControl()
        {
            InitializeComponent();
            listView1.ItemsSource = FluentEditor2Window.RecentFolderList;
        }

        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The row's Grid carries its bound RecentFolderItem in Tag. Its FolderFullPath becomes
            // the command parameter.
            Command.Backstage_OpenFileFromFolder.Execute(((sender as Grid).Tag as RecentFolderItem).FolderFullPath, this);
        }
    }
}
