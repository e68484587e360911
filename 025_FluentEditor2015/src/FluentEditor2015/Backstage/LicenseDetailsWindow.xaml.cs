/*
 * Lists the RTF license files from the application's licenses folder and shows the selected one.
 * On Loaded the list is filled and the first entry selected, which loads it through the selection
 * handler. Errors are swallowed, so the list or document stays as it was.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for LicenseDetailsWindow.xaml
    /// </summary>
    public partial class LicenseDetailsWindow : Window
    {
        public LicenseDetailsWindow()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The Tag holds the full file path stored when the list was filled; a missing
                // selection throws here and is caught below.
                string rtfLicensePath = string.Format("{0}", (listBox.SelectedItem as ListViewItem).Tag);

                if (File.Exists(rtfLicensePath))
                {
                    rtb.ScrollToHome();
                    using (var fs = new FileStream(rtfLicensePath, FileMode.Open, FileAccess.Read))
                    {
                        // The range spans the whole document, so loading replaces the license
                        // shown before instead of appending to it.
                        TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                        range.Load(fs, DataFormats.Rtf);    // DataFormats.Rtf
                    }
                }


            }
            catch (Exception)
            {
                // ignore
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateLicenseListEntries();
            // Setting index 0 raises SelectionChanged, which loads the first listed license.
            listBox.SelectedIndex = 0;
        }


        private void PopulateLicenseListEntries()
        {
            try
            {
                // Searches only the top level of the licenses folder under App.AppDirectory.
                var files = Directory.EnumerateFiles(string.Format("{0}\\licenses\\", App.AppDirectory), "*.rtf");
                foreach (var file in files)
                {
                    var item = new ListViewItem { Content = Path.GetFileNameWithoutExtension(file), Tag = file};

                    // The editor's own license is inserted at the top, so it becomes index 0 and
                    // is shown first.
                    if (item.Content.ToString() == "Fluent Editor 2015 License")
                    {
                        listBox.Items.Insert(0, item);
                    }
                    else
                    {
                        listBox.Items.Add(item);
                    }
                }
            }
            catch (Exception)
            {
               // ignore
            }
        }


    }
}
