// Stand-in for the FastColoredTextBox editor control (namespace FastColoredTextBoxNS), which is
// not served. A Windows Forms RichTextBox that really edits text: ranges of line/column places,
// text styles (colour, background, font style) applied to a range or to a range's regex matches,
// delayed change events, find/replace and printing. Only the members the editor (023/025) and
// its controls use are here.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : RichTextBox
    {
        readonly Timer _delay = new Timer { Interval = 100 };
        Range _changed;
        bool _selectionChanged;

        public FastColoredTextBox()
        {
            DetectUrls = false;
            _delay.Tick += (s, e) => RaiseDelayed();
        }

        /// <summary>Raised at once on every change of the text.</summary>
        public new event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Raised once the text stops changing for a moment.</summary>
        public event EventHandler<TextChangedEventArgs> TextChangedDelayed;

        /// <summary>Raised once the selection stops moving for a moment.</summary>
        public event EventHandler SelectionChangedDelayed;

        /// <summary>The whole text.</summary>
        public Range Range => new Range(this, PlaceOf(0), PlaceOf(TextLength));

        /// <summary>The selected text (start and end of the selection).</summary>
        public Range Selection => new Range(this, PlaceOf(SelectionStart), PlaceOf(SelectionStart + SelectionLength));

        public bool UndoEnabled => CanUndo;

        public bool RedoEnabled => CanRedo;

        public bool ShowLineNumbers { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            var range = Range;
            TextChanged?.Invoke(this, new TextChangedEventArgs(range));
            _changed = range;
            _delay.Stop();
            _delay.Start();
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            _selectionChanged = true;
            _delay.Stop();
            _delay.Start();
        }

        void RaiseDelayed()
        {
            _delay.Stop();
            if (_changed != null)
            {
                var range = _changed;
                _changed = null;
                TextChangedDelayed?.Invoke(this, new TextChangedEventArgs(range));
            }
            if (_selectionChanged)
            {
                _selectionChanged = false;
                SelectionChangedDelayed?.Invoke(this, EventArgs.Empty);
            }
        }

        internal Place PlaceOf(int index)
        {
            int line = GetLineFromCharIndex(index);
            return new Place(index - GetFirstCharIndexFromLine(line), line);
        }

        internal int IndexOf(Place place)
        {
            int first = GetFirstCharIndexFromLine(place.iLine);
            return first < 0 ? TextLength : Math.Min(first + place.iChar, TextLength);
        }

        /// <summary>Shows the find dialog: each Find selects the next match after the caret.</summary>
        public void ShowFindDialog()
        {
            ShowSearchDialog(false);
        }

        /// <summary>Shows the replace dialog: Replace all replaces every match of the text.</summary>
        public void ShowReplaceDialog()
        {
            ShowSearchDialog(true);
        }

        void ShowSearchDialog(bool replace)
        {
            var form = new Form { Text = replace ? "Replace" : "Find", Width = 360, Height = 150, FormBorderStyle = FormBorderStyle.FixedToolWindow };
            var what = new TextBox { Left = 10, Top = 10, Width = 230, Text = SelectedText };
            var with = new TextBox { Left = 10, Top = 40, Width = 230, Visible = replace };
            var find = new Button { Left = 250, Top = 8, Width = 85, Text = "Find next" };
            var all = new Button { Left = 250, Top = 38, Width = 85, Text = "Replace all", Visible = replace };
            find.Click += (s, e) =>
            {
                int at = Find(what.Text, Math.Min(SelectionStart + SelectionLength, TextLength), RichTextBoxFinds.None);
                if (at < 0)
                    at = Find(what.Text, 0, RichTextBoxFinds.None);
            };
            all.Click += (s, e) =>
            {
                if (what.Text.Length > 0)
                {
                    SelectAll();
                    SelectedText = Text.Replace(what.Text, with.Text);
                }
            };
            form.Controls.AddRange(new Control[] { what, with, find, all });
            form.Show(this);
        }

        /// <summary>Prints the text, through the print or preview dialog as the settings ask.</summary>
        public void Print(PrintDialogSettings settings)
        {
            var lines = Lines;
            int next = 0;
            var doc = new PrintDocument { DocumentName = settings.Title ?? "" };
            doc.BeginPrint += (s, e) => next = 0;
            doc.PrintPage += (s, e) =>
            {
                float y = e.MarginBounds.Top;
                float height = Font.GetHeight(e.Graphics);
                while (next < lines.Length && y + height <= e.MarginBounds.Bottom)
                {
                    e.Graphics.DrawString(lines[next++], Font, Brushes.Black, e.MarginBounds.Left, y);
                    y += height;
                }
                e.HasMorePages = next < lines.Length;
            };
            if (settings.ShowPrintPreviewDialog)
            {
                new PrintPreviewDialog { Document = doc }.ShowDialog(this);
                return;
            }
            if (settings.ShowPrintDialog && new PrintDialog { Document = doc }.ShowDialog(this) != DialogResult.OK)
                return;
            doc.Print();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _delay.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A position in the text: character iChar of line iLine, both from 0.</summary>
    public struct Place
    {
        public int iChar;
        public int iLine;

        public Place(int iChar, int iLine)
        {
            this.iChar = iChar;
            this.iLine = iLine;
        }
    }

    /// <summary>The text between two places of a box.</summary>
    public class Range
    {
        readonly FastColoredTextBox _tb;

        public Range(FastColoredTextBox tb, Place start, Place end)
        {
            _tb = tb;
            Start = start;
            End = end;
        }

        public Place Start { get; set; }

        public Place End { get; set; }

        public string Text
        {
            get
            {
                int from = _tb.IndexOf(Start), to = _tb.IndexOf(End);
                return to > from ? _tb.Text.Substring(from, to - from) : "";
            }
        }

        public void SetStyle(Style style)
        {
            int from = _tb.IndexOf(Start);
            Apply(style, from, _tb.IndexOf(End) - from);
        }

        /// <summary>Styles every match of the regex inside this range.</summary>
        public void SetStyle(Style style, Regex regex)
        {
            int from = _tb.IndexOf(Start);
            foreach (Match m in regex.Matches(Text))
                Apply(style, from + m.Index, m.Length);
        }

        void Apply(Style style, int start, int length)
        {
            if (length <= 0)
                return;
            int selStart = _tb.SelectionStart, selLength = _tb.SelectionLength;
            _tb.Select(start, length);
            style.ApplyTo(_tb);
            _tb.Select(selStart, selLength);
        }
    }

    public abstract class Style
    {
        internal abstract void ApplyTo(RichTextBox tb);
    }

    /// <summary>Colours the text with a fore brush and an optional background brush.</summary>
    public class TextStyle : Style
    {
        public TextStyle(Brush foreBrush, Brush backgroundBrush, FontStyle fontStyle)
        {
            ForeBrush = foreBrush;
            BackgroundBrush = backgroundBrush;
            FontStyle = fontStyle;
        }

        public Brush ForeBrush { get; set; }

        public Brush BackgroundBrush { get; set; }

        public FontStyle FontStyle { get; set; }

        internal override void ApplyTo(RichTextBox tb)
        {
            if (ForeBrush is SolidBrush fore)
                tb.SelectionColor = fore.Color;
            if (BackgroundBrush is SolidBrush back)
                tb.SelectionBackColor = back.Color;
            tb.SelectionFont = new Font(tb.Font, FontStyle);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Range changedRange)
        {
            ChangedRange = changedRange;
        }

        public Range ChangedRange { get; private set; }
    }

    public class PrintDialogSettings
    {
        public bool ShowPrintDialog { get; set; }

        public bool ShowPrintPreviewDialog { get; set; }

        public string Title { get; set; }
    }
}
