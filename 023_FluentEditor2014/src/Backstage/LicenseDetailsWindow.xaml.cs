/*
 * Shows the RTF license texts stored in the application's licenses folder. On load, the list is
 * filled with one entry per .rtf file and the first entry is selected. That selection raises
 * SelectionChanged, which reads the chosen file into the rich text box. Errors in both steps are
 * swallowed, so a missing folder or an unreadable file leaves the view empty or unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using System.IO;
using OntologyEditor;
using System.Windows.Documents;

namespace FluentEditor2014.Backstage
{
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
                // Items are ListViewItem, which derives from ListBoxItem, so the cast holds. With
                // nothing selected the cast gives null, and the exception it then raises is
                // swallowed below.
                var tag = string.Format("{0}", ((ListBoxItem)(listBox.SelectedItem)).Tag);
                if (File.Exists(tag))
                {
                    rtb.ScrollToHome();
                    using (FileStream fs = new FileStream(tag, FileMode.Open, FileAccess.Read))
                    {                        
                        TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                        // Loading into a range that spans the whole document replaces the
                        // previously shown license instead of appending to it.
                        range.Load(fs, DataFormats.Rtf);                        
                    }                    
                }
            }
            catch (Exception)
            {
            }            
        }
       
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateLicenseListEntries();
            // This fires ListBox_SelectionChanged, which loads the first license file.
            listBox.SelectedIndex = 0;            
        }

        private void PopulateLicenseListEntries() {
            try
            {
                var dir = string.Format("{0}\\licenses\\", App.AppDirectory);
                IEnumerable<string> files = Directory.EnumerateFiles(dir, "*.rtf");
                foreach (String file in files)
                {
                    ListViewItem item = new ListViewItem()
                    {
                        Content = Path.GetFileNameWithoutExtension(file),
                        Tag = file
                    };
                    // This license is inserted at the top, so index 0 selects it on load no matter
                    // where the file falls in the enumeration order.
                    if (item.Content.ToString() == "Fluent Editor 2014 License")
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
            }
        }

    }
}
