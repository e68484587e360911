/*
 * Dialog for browsing the SPARQL queries saved in application settings: selecting one shows it in
 * an editor where it can be changed, deleted or copied into the owner's query editor.
 * TempSparqlQueries is a snapshot of the settings collection in the same order, and SelectedItem
 * indexes both, with -1 meaning nothing is selected. Each edit or delete of the settings is
 * followed by RefreshSparqlQueriesList, so the snapshot and the list match again. Use closes with
 * DialogResult true, which the caller treats as a request to run the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Specialized;

namespace FluentEditor2015.SparqlWindow
{
    /// <summary>
    /// Interaction logic for SparqlSaveWindow.xaml
    /// </summary>
    public partial class SparqlSaveWindow : Window
    {
        private List<string> TempSparqlQueries;

        private int SelectedItem = -1;

        public SparqlSaveWindow()
        {
            InitializeComponent();
            this.RefreshSparqlQueriesList();
        }
        
        private void SaveSparqlQuery(string query)
        {
            if (Properties.Settings.Default.SparqlQueries == null)
            {
                Properties.Settings.Default.SparqlQueries = new StringCollection();
            }

            Properties.Settings.Default.SparqlQueries.Add(query);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Rebuilds the snapshot from settings, binds it to the list and restores the given
        /// selection; the default of -1 clears the editor and hides it.
        /// </summary>
        private void RefreshSparqlQueriesList(int selectedItem = -1)
        {
            this.TempSparqlQueries = new List<string>();

            if (Properties.Settings.Default.SparqlQueries == null)
            {
                Properties.Settings.Default.SparqlQueries = new StringCollection();
            }
			
			this.TempSparqlQueries.AddRange(Properties.Settings.Default.SparqlQueries.OfType<string>());

            // display the queries on the list
            this.listOfSparqlQueries.ItemsSource = TempSparqlQueries;
            this.SelectedItem = selectedItem;
            this.listOfSparqlQueries.SelectedIndex = this.SelectedItem;
            this.RefreshSparqlTextBoxControl();
        }

        /// <summary>
        /// Besides re-highlighting, shows the save button only while a query is selected and the
        /// edited text differs from its saved version.
        /// </summary>
        private void SparqlTextBoxControl_VisibleRangeChangedDelayed(object sender, EventArgs e)
        {
            SparqlTextBoxControl.HighlightAll();
            if (SparqlTextBoxControl.Text != null && this.SelectedItem != -1 && SparqlTextBoxControl.Text != TempSparqlQueries[this.SelectedItem])
                this.btnSaveSparqlQuery.Visibility = Visibility.Visible;
            else
                this.btnSaveSparqlQuery.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Replaces the selected saved query with the editor text at the same position. If the text
        /// equals any saved query, including the unchanged original, a warning is posted and
        /// nothing changes. Example: with saved [A, B, C], B selected and edited to D, removing B
        /// gives [A, C], inserting at index 1 gives [A, D, C], and the selection stays on index 1.
        /// </summary>
        private void BtnModifySparqlQuery_Click(object sender, RoutedEventArgs e)
        {
            // Stop if nothing is selected
            if (this.SelectedItem == -1)
            { 
                return;
            }

            // Stop if the query already exists
            if (Properties.Settings.Default.SparqlQueries.Contains(this.SparqlTextBoxControl.Text))
            {
                this.Dispatcher.BeginInvoke(new Action(
                    () => { System.Windows.MessageBox.Show(this, "The query already existis.", "Modify SPARQL query", MessageBoxButton.OK, MessageBoxImage.Warning); }));
                return;
            }

            // Remove the old item
            Properties.Settings.Default.SparqlQueries.Remove(this.TempSparqlQueries[this.SelectedItem]);
                

            // Add the new query
            Properties.Settings.Default.SparqlQueries.Insert(this.SelectedItem, SparqlTextBoxControl.Text);
            Properties.Settings.Default.Save();

            // Refresh the display
            this.RefreshSparqlQueriesList(this.SelectedItem);
        }

        private void RefreshSparqlTextBoxControl()
        {
            if (this.SelectedItem != -1)
            {
                this.SparqlTextBoxControl.Text = this.TempSparqlQueries[this.SelectedItem];
                this.SparqlTextBoxControlHost.Visibility = Visibility.Visible;
                this.btnSaveSparqlQuery.Visibility = Visibility.Hidden;
            }
            else
            {
                this.SparqlTextBoxControl.Text = null;
                this.SparqlTextBoxControlHost.Visibility = Visibility.Hidden;
                this.btnSaveSparqlQuery.Visibility = Visibility.Hidden;
            }
        }

        private void BtnDeleteSparqlQuery_Click(object sender, RoutedEventArgs e)
        {
            if (this.listOfSparqlQueries.SelectedIndex != -1)
            {
                // Removes the query by its text rather than by index, then clears the selection so
                // the editor is hidden after the refresh.
                Properties.Settings.Default.SparqlQueries.Remove(this.listOfSparqlQueries.SelectedItem.ToString());
                Properties.Settings.Default.Save();
                this.SelectedItem = -1;
                RefreshSparqlQueriesList();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Owner must be a FluentEditor2Window; the chosen query is written straight into its
        /// sparqlControl editor. With no selection the dialog closes with false.
        /// </summary>
        private void UseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.listOfSparqlQueries.SelectedIndex != -1)
            {
                ((FluentEditor2Window)this.Owner).sparqlControl.SparqlTextBoxControl.Text = this.listOfSparqlQueries.SelectedItem.ToString();
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
            this.Close();
        }

        /// <summary>
        /// Keeps SelectedItem in step with the list, reloads the editor from the snapshot and shows
        /// Use only while something is selected.
        /// </summary>
        private void SelectedSparqlQuery_Changed(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = this.listOfSparqlQueries.SelectedIndex;
            this.RefreshSparqlTextBoxControl();
            if (this.SelectedItem != -1)
            {
                this.UseButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.UseButton.Visibility = Visibility.Hidden;
            }
        }
    }
}
