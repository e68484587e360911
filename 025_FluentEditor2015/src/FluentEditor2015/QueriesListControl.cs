using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FastColoredTextBoxNS;

namespace FluentEditor2015
{
    /// <summary>
    /// The history of the reasoner's queries, shown under the query box: the pinned queries first,
    /// then the recent ones, newest first. A chosen query is put into the query box.
    /// </summary>
    public class QueriesListControl : UserControl
    {
        /// <summary>
        /// At most this many recent queries are kept; the oldest is dropped first.
        /// </summary>
        const int MaxRecent = 20;

        ListBox list = new ListBox();

        public QueriesListControl()
        {
            list.MaxHeight = 200;
            list.PreviewMouseLeftButtonUp += list_PreviewMouseLeftButtonUp;
            Content = list;
        }

        /// <summary>
        /// The recent queries (the settings' collection, changed in place).
        /// </summary>
        public StringCollection SettLast { get; set; }

        public StringCollection SettPinned { get; set; }

        /// <summary>
        /// The query box that a chosen query is put into.
        /// </summary>
        public FastColoredTextBox TextBoxRefference { get; set; }

        /// <summary>
        /// Puts the query first among the recent ones; an empty query is not kept.
        /// </summary>
        public void AddToQueries(string query)
        {
            if (string.IsNullOrWhiteSpace(query) || SettLast == null)
                return;
            SettLast.Remove(query);
            SettLast.Insert(0, query);
            while (SettLast.Count > MaxRecent)
                SettLast.RemoveAt(SettLast.Count - 1);
        }

        public void Refresh()
        {
            var pinned = SettPinned != null ? SettPinned.Cast<string>().ToList() : new System.Collections.Generic.List<string>();
            var recent = SettLast != null ? SettLast.Cast<string>().Where(q => !pinned.Contains(q)) : Enumerable.Empty<string>();
            list.ItemsSource = pinned.Concat(recent).ToList();
        }

        public void UnsellectAll()
        {
            list.UnselectAll();
        }

        /// <summary>
        /// A click in the query box shows the history, or hides it when shown.
        /// </summary>
        public void HandleClick()
        {
            if (Visibility == Visibility.Visible)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            Refresh();
            if (list.Items.Count > 0)
                Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Down opens the history and moves down it, Up moves up, Enter takes the selected query and
        /// Escape closes the history. Returns true when the key was used here.
        /// </summary>
        public bool HandleKey(System.Windows.Forms.Keys key)
        {
            bool shown = Visibility == Visibility.Visible;
            switch (key)
            {
                case System.Windows.Forms.Keys.Down:
                    if (!shown)
                    {
                        Refresh();
                        if (list.Items.Count == 0)
                            return false;
                        Visibility = Visibility.Visible;
                    }
                    if (list.SelectedIndex < list.Items.Count - 1)
                        list.SelectedIndex++;
                    return true;
                case System.Windows.Forms.Keys.Up:
                    if (!shown)
                        return false;
                    if (list.SelectedIndex >= 0)
                        list.SelectedIndex--;
                    return true;
                case System.Windows.Forms.Keys.Return:
                    if (!shown || list.SelectedItem == null)
                        return false;
                    Choose((string)list.SelectedItem);
                    return true;
                case System.Windows.Forms.Keys.Escape:
                    if (!shown)
                        return false;
                    Visibility = Visibility.Collapsed;
                    return true;
            }
            return false;
        }

        void Choose(string query)
        {
            Visibility = Visibility.Collapsed;
            UnsellectAll();
            if (TextBoxRefference != null)
            {
                TextBoxRefference.Text = query;
                TextBoxRefference.SelectionStart = query.Length;
            }
        }

        void list_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (list.SelectedItem != null)
                Choose((string)list.SelectedItem);
        }
    }
}
