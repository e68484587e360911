/*
 * Lists recent web folders. Clicking a row sends that row's FolderFullPath as the parameter of
 * Backstage_OpenFileFromFolder. The open-file handler takes a string parameter as the starting
 * folder for its dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageOpenFromWebControl.xaml
    /// </summary>
    public partial class BackstageOpenFromWebControl : UserControl
    {
        public BackstageOpenFromWebControl()
        {
            InitializeComponent();
            listView1.ItemsSource = FluentEditor2Window.RecentWebFolderList;
        }

        private void grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Command.Backstage_OpenFileFromFolder.Execute((((sender as Grid)).Tag as RecentFolderItem).FolderFullPath, this);
        }
    }
}
