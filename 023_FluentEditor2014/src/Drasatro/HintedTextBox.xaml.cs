/*
 * Provides a text box with autocomplete hints. Each ordinary key release restarts a one-shot 200
 * ms timer. When the timer fires, the hints provider is queried on the UI thread, and suggestions
 * longer than the typed text fill the hint list. lblText acts as the placeholder when the box is
 * empty and as ghost completion text. Tab accepts the ghost text, Up/Down copy list items into the
 * box, and Return or a click on a hint raises SearchClick. Escape hides the hints and raises
 * OnEsc. Hints appear only after Initialize supplies a provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Timers;
using System.Windows.Threading;

namespace Drasatro
{
    public partial class HintedTextBox : UserControl
    {
        /// <summary>
        /// Text1 holds the typed prefix and Text2 the remainder; ToString joins them back into the
        /// full hint. For example, typed "ca" with hint "cat" gives "ca" and "t".
        /// </summary>
        internal class HintItem
        {
            public string Text1 { get; set; }
            public string Text2 { get; set; }
            public override string ToString()
            {
                return Text1 + Text2;
            }
        }

        /// <summary>
        /// Holds the text as typed before arrow navigation replaced it, so moving off the list can
        /// restore it.
        /// </summary>
        string userEnteredText;

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, which is why timer_Elapsed
        /// marshals its work through the Dispatcher.
        /// </summary>
        Timer timer = new Timer();
        string dfltHintTxt = "Type here";

        IHintsProvider hintsProvider;

        public HintedTextBox()
        {
            InitializeComponent();

            timer.Elapsed += timer_Elapsed;
            timer.Interval = 200;
            // AutoReset is false, so the timer fires once per restart. Hints therefore appear 200
            // ms after the last qualifying key release.
            timer.AutoReset = false;
        }

        public void Initialize(IHintsProvider hintsProvider)
        {
            this.hintsProvider = hintsProvider;
        }

        public event EventHandler SearchClick;

        public event EventHandler OnEsc;

        void callClick()
        {
            if (SearchClick != null)
                SearchClick(this, new EventArgs());
        }

        void callEsc()
        {
            if (OnEsc != null)
                OnEsc(this, new EventArgs());
        }

        public string Text
        {
            get { return txtText.Text; }
            // Assigning text drops any shown hints. An empty value brings back the placeholder.
            set
            {
                txtText.Text = value;
                hintsReset();
                if (txtText.Text.Length == 0)
                    lblText.Text = dfltHintTxt;
            }
        }

        /// <summary>
        /// Shows the text at once and stores it as the placeholder used whenever the box is later
        /// left empty.
        /// </summary>
        public void setDefaultHintText(string txt)
        {
            lblText.Text = txt;
            dfltHintTxt = txt;
        }


        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Nothing happens until Initialize has supplied a provider.
            if (hintsProvider == null)
                return;

            // Controls may only be touched on the UI thread, so the whole lookup runs as a queued
            // dispatcher action.
            this.Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          hintsReset();

                                                          // The provider sees the box's text at the moment the
                                                          // queued action runs, not when the timer fired.
                                                          var dd = hintsProvider.GetHintsForText(txtText.Text);
                                                          if (dd == null || dd.Length == 0)
                                                              return;

                                                          var items = buildHints(dd, txtText.Text);
                                                          if (!items.Any())
                                                              return;

                                                          listHints.ItemsSource = items;

                                                          // The list becomes visible only with at least one
                                                          // item. SelectionChanged relies on this when it
                                                          // reads Items[0].
                                                          HintsVisible = true;
                                                      }));
        }

        /// <summary>
        /// Skips the delay but still goes through BeginInvoke, so the hints appear asynchronously.
        /// </summary>
        public void HintNow()
        {
            timer_Elapsed(null, null);
        }

        /// <summary>
        /// Hints no longer than the typed text are dropped. Each remaining one is split at the
        /// typed length. Every element is cast to string in the loop, so a non-string element
        /// throws InvalidCastException.
        /// </summary>
        IEnumerable<HintItem> buildHints(object[] hints, string text)
        {
            List<HintItem> btems = new List<HintItem>(hints.Length);

            foreach (string s in hints)
            {
                if (s.Length > text.Length)
                {
                    btems.Add(new HintItem()
                                  {
                                      Text1 = text,
                                      Text2 = s.Substring(text.Length)
                                  });
                }
            }
            return btems;
        }

        public bool HintsVisible
        {
            get { return listHints.Visibility == System.Windows.Visibility.Visible; }
            // Uses Hidden rather than Collapsed, so the list keeps its layout space while
            // invisible.
            set { listHints.Visibility = (value == true) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden; }
        }

        /// <summary>
        /// Besides hiding the list, this records the current text as the user's own and clears the
        /// ghost text.
        /// </summary>
        void hintsReset()
        {
            HintsVisible = false;
            userEnteredText = txtText.Text;
            lblText.Text = "";
            listHints.ItemsSource = null;
        }

        private void txtText_GotFocus(object sender, RoutedEventArgs e)
        {
            lblText.Text = "";
        }

        private void txtText_LostFocus(object sender, RoutedEventArgs e)
        {
            hintsReset();
            if (txtText.Text.Length == 0)
                lblText.Text = dfltHintTxt;
        }

        private void txtText_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    // Tab is handled only while hints are shown and ghost text exists. The ghost
                    // text is set in SelectionChanged after stepping past either end of the list.
                    // Otherwise Tab keeps its normal focus behaviour.
                    if (HintsVisible && lblText.Text != "")
                    {
                        txtText.Text = lblText.Text;
                        txtText.Select(txtText.Text.Length, 0);
                        hintsReset();
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    // Escape is consumed and OnEsc raised only while hints are visible. Otherwise
                    // the key passes on untouched.
                    if (HintsVisible)
                    {
                        hintsReset();
                        e.Handled = true;
                        callEsc();
                    }
                    break;

                // Return always raises SearchClick, whether or not hints are shown.
                case Key.Return:
                    hintsReset();
                    e.Handled = true;
                    callClick();
                    break;

                case Key.Up:
                    SelectionChanged(true);
                    break;

                case Key.Down:
                    SelectionChanged(false);
                    break;
            }
        }

        /// <summary>
        /// The first arrow press selects index 0 in either direction and saves the typed text.
        /// Later presses move within bounds, and pressing past an end clears the selection. With 3
        /// items and index 2 selected, Down clears the selection, restores the typed text and shows
        /// item 0 as ghost text.
        /// </summary>
        void SelectionChanged(bool up)
        {
            if (HintsVisible)
            {
                if (listHints.SelectedItem == null)
                {
                    userEnteredText = txtText.Text;
                    listHints.SelectedIndex = 0;
                }
                else if (up && listHints.SelectedIndex > 0)
                {
                    listHints.SelectedIndex--;
                }
                else if (!up && listHints.SelectedIndex < listHints.Items.Count - 1)
                {
                    listHints.SelectedIndex++;
                }
                else
                {
                    listHints.SelectedItem = null;
                }


                if (listHints.SelectedItem != null)
                {
                    // SelectedValue is the HintItem, whose ToString gives the full hint text.
                    txtText.Text = listHints.SelectedValue.ToString();

                    lblText.Text = "";
                    txtText.Select(txtText.Text.Length, 0);
                }
                else
                {
                    txtText.Text = userEnteredText;
                    lblText.Text = listHints.Items[0].ToString();
                    // The caret goes to the end so typing continues after the restored text.
                    txtText.Select(txtText.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Navigation and accept keys are excluded so they do not restart the timer. A restart
        /// would rebuild the list and lose the current selection.
        /// </summary>
        private void txtText_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                case Key.Return:
                case Key.Tab:
                case Key.Up:
                case Key.Down:
                    break;

                default:
                    lblText.Text = "";
                    // Stop followed by Start restarts the full 200 ms interval.
                    timer.Stop();
                    timer.Start();
                    break;
            }
        }

        private void listHints_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void listHints_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview handler: it acts on the item already selected before this click, such as one
            // picked with the arrow keys, when the click falls on that item; a click on another row
            // is left to that row's own handler.
            if (listHints.SelectedItem != null && (e.OriginalSource as FrameworkElement)?.DataContext == listHints.SelectedItem)
            {
                // The selected item's full text replaces the box's contents before SearchClick is
                // raised.
                txtText.Text = listHints.SelectedItem.ToString();
                txtText.Select(txtText.Text.Length, 0);
                hintsReset();
                callClick();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            callClick();
        }

        /// <summary>
        /// Focus on the user control is passed to the inner text box with the caret at the end. The
        /// base handler is not called.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            txtText.Select(txtText.Text.Length, 0);
            txtText.Focus();
        }

        private void listHints_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Raises SearchClick without copying the clicked hint into the box.
            callClick();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The item template puts the HintItem in the panel's Tag. Panels without one are
            // ignored.
            var hi = (sender as StackPanel).Tag as HintItem;
            if(hi != null)
            {
                // The full hint replaces the text, the hints are cleared, and SearchClick is
                // raised, as in the preview-click path.
                txtText.Text = hi.ToString();
                txtText.Select(txtText.Text.Length, 0);
                hintsReset();
                callClick();
            }
        }
    }
}
