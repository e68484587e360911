/*
 * Shows the recent-file list in the backstage and opens a file when its row is clicked. The click
 * handler looks for a window already showing that path, or else gets one from
 * App.newOrEmptyFluentEditor2Window. It opens the file only when that window's editor text is
 * empty, and on success shows the window and closes its backstage. This control's own backstage is
 * closed in every case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fluent;


namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageRecentFilesControl.xaml
    /// </summary>
    public partial class BackstageRecentFilesControl : UserControl
    {
        public BackstageRecentFilesControl()
        {
            InitializeComponent();
            this.listView1.ItemsSource = FluentEditor2Window.RecentFileList;

        }


        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each row's Tag holds its RecentFileItem.
            RecentFileItem recentFile = ((FrameworkElement)sender).Tag as RecentFileItem;

            FluentEditor2Window fe = App.findFluenEditor2Window(recentFile.FileFullPath);

            if (fe == null)
            {
                fe = App.newOrEmptyFluentEditor2Window();
            }

            bool OpenSucceeded = true;
            if (fe.CnlEditorControl.Text == "")
            {
                OpenSucceeded = fe.OpenRecentFile(recentFile.FileFullPath);
            }

            if (OpenSucceeded)
            {
                fe.ShowActivated = true;
                fe.Show();
                fe.CloseBackstage();
            }

            this.MyBackstage.IsOpen = false;
        }

        /// <summary>
        /// The nearest Fluent.Backstage among the logical parents, or null when there is none.
        /// </summary>
        private Fluent.Backstage MyBackstage
        {
            get
            {
                FrameworkElement parent = this.Parent as FrameworkElement;

                // find parent backstage
                // backstage takes all tabs as content in logical tree
                while (parent != null && !(parent is Fluent.Backstage))
                {
                    parent = parent.Parent as FrameworkElement;
                }

                // return backstage
                return parent as Fluent.Backstage;
            }
        }
    }
}
