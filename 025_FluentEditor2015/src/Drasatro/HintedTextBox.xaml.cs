/*
 * Text box with type-ahead hints. Each ordinary key release restarts a 200 ms one-shot timer. When
 * the timer fires, the hints provider is queried on the UI thread for the current text, and the
 * results fill a list. lblText serves both as the placeholder shown when the box is empty and as a
 * ghost completion, and userEnteredText keeps what the user typed so that arrow-key browsing can
 * restore it. Enter, a click on a hint and the button raise SearchClick, and Escape raises OnEsc
 * only while hints are open. Hints appear only after Initialize has supplied a provider.
 */
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows;
using System;
using System.Collections;

namespace Drasatro
{
    /// <summary>
    /// Returns completion candidates for a text. Each element must be a string, because buildHints
    /// casts it, and only strings longer than the text are kept.
    /// </summary>
    public interface IHintsProvider
    {
        object[] GetHintsForText(string text);
    }

    public partial class HintedTextBox : UserControl
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why timer_Elapsed
        /// moves its work onto the Dispatcher.
        /// </summary>
        Timer timer = new Timer();

        /// <summary>
        /// The text typed before the user arrowed into the hints; it is restored when the selection
        /// leaves either end of the list.
        /// </summary>
        string userEnteredText;
        IHintsProvider hintsProvider = null;
        String dfltHintTxt = "Type here";

        public HintedTextBox()
        {
            InitializeComponent();

            timer.Elapsed += timer_Elapsed;
            timer.Interval = 200;
            // With AutoReset off, each Start fires only once. The Stop/Start pair in KeyUp
            // therefore acts as a debounce: hints are fetched only after 200 ms without typing.
            timer.AutoReset = false;
        }

        public void Initialize(IHintsProvider hintsProvider)
        {
            this.hintsProvider = hintsProvider;
        }

        public event EventHandler SearchClick;

        public event EventHandler OnEsc;

        private void callClick()
        {
            if (SearchClick != null)
            {
                SearchClick(this, new EventArgs());
            }
        }

        private void callEsc()
        {
            if (OnEsc != null)
            {
                OnEsc(this, new EventArgs());
            }
        }
        
        /// <summary>
        /// Setting the text closes any hint list and restores the placeholder when the new text is
        /// empty.
        /// </summary>
        public string Text
        {
            get { return txtText.Text; }
            set 
            { 
                txtText.Text = value;
                hintsReset();
                if (txtText.Text.Length == 0)
                {
                    lblText.Text = dfltHintTxt;
                }
            }
        }

        public void setDefaultHintText(string txt)
        {
            lblText.Text = txt;
            dfltHintTxt = txt;
        }

        /// <summary>
        /// HintNow also calls this with null arguments, which are unused. Without a provider
        /// nothing happens.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (hintsProvider != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    hintsReset();
                    // The text is read when the dispatched action runs, not when the timer fired,
                    // so keys typed in between are included.
                    var hints = hintsProvider.GetHintsForText(txtText.Text);
                    if (hints == null || hints.Length == 0)
                    { 
                        return;
                    }
                    var items = buildHints(hints, txtText.Text);
                    if (!items.Any())
                    {
                        return;
                    }
                    listHints.ItemsSource = items;
                    HintsVisible = true;
                }));
            }
        }

        /// <summary>
        /// Skips the typing delay, although the lookup still runs later through BeginInvoke.
        /// </summary>
        public void HintNow()
        {
            timer_Elapsed(null, null);
        }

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
        /// Example: text "Ca" with hints "Cat", "Ca" and "Cable" gives ("Ca", "t") and ("Ca",
        /// "ble"). "Ca" is dropped because it is not longer than the text.
        /// </summary>
        IEnumerable<HintItem> buildHints(object[] hints, string text)
        {
            List<HintItem> r = new List<HintItem>(hints.Length);
            foreach (string h in hints)
            {
                if (h.Length > text.Length)
                {
                    r.Add(new HintItem() { Text1 = text, Text2 = h.Substring(text.Length) });
                }
            }
            return r;
        }

        public bool HintsVisible
        {
            get
            {
                return listHints.Visibility == Visibility.Visible;
            }
            set
            {
                // Hidden rather than Collapsed keeps the list's layout space reserved.
                listHints.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Besides hiding and emptying the list, this clears the ghost text and records the current
        /// text as the user's own, so later arrow navigation returns to it.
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
            {
                lblText.Text = dfltHintTxt;
            }
        }

        private void txtText_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Escape is consumed only when hints are open; otherwise it passes through to the
                // parent.
                case Key.Escape:
                    if (HintsVisible)
                    {
                        hintsReset();
                        e.Handled = true;
                        callEsc();
                    }
                    break;
                case Key.Return:
                    hintsReset();
                    e.Handled = true;
                    callClick();
                    break;
                // lblText holds a completion only after Up or Down has moved the selection off the
                // list, so Tab accepts that first-hint completion.
                case Key.Tab:
                    if (HintsVisible && lblText.Text != "")
                    {
                        txtText.Text = lblText.Text;
                        txtText.Select(txtText.Text.Length, 0);
                        hintsReset();
                        e.Handled = true;
                    }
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
        /// The first press selects index 0 in either direction. Up at index 0, or Down at the last
        /// item, clears the selection. Example with 3 hints and Down pressed four times: 0, 1, 2,
        /// then none, which restores the typed text and shows the first hint as ghost text.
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
                    txtText.Text = listHints.SelectedValue.ToString();
                    lblText.Text = "";
                    txtText.Select(txtText.Text.Length, 0);
                }
                else
                {
                    txtText.Text = userEnteredText;
                    lblText.Text = listHints.Items[0].ToString();
                    txtText.Select(txtText.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Navigation and command keys are excluded so that they do not restart the timer and
        /// replace the list being browsed.
        /// </summary>
        private void txtText_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Escape:
                case Key.Up:
                case Key.Down:
                    break;
                default:
                    lblText.Text = "";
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
            // Uses the item selected before this click, since the preview runs before the ListBox
            // changes its selection; a click on another row is left to that row's own handler.
            if (listHints.SelectedItem != null && (e.OriginalSource as FrameworkElement)?.DataContext == listHints.SelectedItem)
            {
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
        /// Forwards focus to the inner text box and places the caret at the end.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            txtText.Select(txtText.Text.Length, 0);
            txtText.Focus();
        }

        /// <summary>
        /// Raises SearchClick with whatever text the box already holds.
        /// </summary>
        private void listHints_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            callClick();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag is expected to hold the row's HintItem; a row with any other Tag ignores the
            // click.
            HintItem hi = ((StackPanel)sender).Tag as HintItem;
            if (hi != null)
            {
                txtText.Text = hi.ToString();
                txtText.Select(txtText.Text.Length, 0);
                hintsReset();
                callClick();
            }
        }
    }
}
