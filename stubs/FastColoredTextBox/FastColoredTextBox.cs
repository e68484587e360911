// Stand-in for the FastColoredTextBox editor control (namespace FastColoredTextBoxNS), which is
// not served. A Windows Forms user control around a RichTextBox that really edits text: ranges
// of line/column places, text styles (colour, background, font style) applied to a range or to
// a range's regex matches, delayed change events, find/replace and printing. Only the members the editor (023/025) and
// its controls use are here.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    /// <summary>
    /// Wraps a RichTextBox, which holds the text, undo history and colours, whereas the library's
    /// control draws its text itself; the box's events come back out as immediate events and, after
    /// 100 ms without change, as delayed ones.
    /// </summary>
    public class FastColoredTextBox : UserControl
    {
        readonly RichTextBox _box = new RichTextBox { Dock = DockStyle.Fill, DetectUrls = false, AcceptsTab = true };
        readonly Timer _delay = new Timer { Interval = 100 };
        Range _changed;
        bool _selectionChanged;

        public FastColoredTextBox()
        {
            Controls.Add(_box);
            _box.TextChanged += (s, e) => OnBoxTextChanged();
            _box.SelectionChanged += (s, e) => OnBoxSelectionChanged();
            _box.KeyPress += (s, e) => KeyPressed?.Invoke(this, e);
            _box.KeyDown += (s, e) => OnKeyDown(e);
            _box.GotFocus += (s, e) => OnGotFocus(e);
            _box.LostFocus += (s, e) => OnLostFocus(e);
            _box.MouseClick += (s, e) => OnMouseClick(e);
            _delay.Tick += (s, e) => RaiseDelayed();
        }

        /// <summary>Raised at once on every change of the text.</summary>
        public new event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Raised once the text stops changing for a moment.</summary>
        public event EventHandler<TextChangedEventArgs> TextChangedDelayed;

        public event EventHandler SelectionChanged;

        /// <summary>Raised once the selection stops moving for a moment.</summary>
        public event EventHandler SelectionChangedDelayed;

        /// <summary>Raised for each character typed.</summary>
        public event KeyPressEventHandler KeyPressed;

        internal RichTextBox Box => _box;

        /// <summary>Set while a range is styled: the selection moves then, but neither it nor the text changes.</summary>
        internal bool Styling;

        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value; }
        }

        public string SelectedText
        {
            get { return _box.SelectedText; }
            set { _box.SelectedText = value; }
        }

        public int SelectionStart
        {
            get { return _box.SelectionStart; }
            set { _box.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return _box.SelectionLength; }
            set { _box.SelectionLength = value; }
        }

        public new bool Focused => _box.Focused;

        /// <summary>The whole text.</summary>
        public Range Range => new Range(this, PlaceOf(0), PlaceOf(_box.TextLength));

        /// <summary>The selected text (start and end of the selection).</summary>
        public Range Selection => new Range(this, PlaceOf(_box.SelectionStart), PlaceOf(_box.SelectionStart + _box.SelectionLength));

        public bool UndoEnabled => _box.CanUndo;

        public bool RedoEnabled => _box.CanRedo;

        /// <summary>
        /// Only stored: no line numbers are ever drawn here, while the library shows them in a left
        /// margin when this is true.
        /// </summary>
        public bool ShowLineNumbers { get; set; }

        public void SelectAll() => _box.SelectAll();

        public void Undo() => _box.Undo();

        public void Redo() => _box.Redo();

        public void Cut() => _box.Cut();

        public void Copy() => _box.Copy();

        public void Paste() => _box.Paste();

        public void ClearUndo() => _box.ClearUndo();

        void OnBoxTextChanged()
        {
            if (Styling)
                return;
            // ChangedRange is always the whole text here, whereas the library passes only the
            // lines that changed.
            var range = Range;
            TextChanged?.Invoke(this, new TextChangedEventArgs(range));
            _changed = range;
            _delay.Stop();
            _delay.Start();
        }

        void OnBoxSelectionChanged()
        {
            if (Styling)
                return;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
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
            int line = _box.GetLineFromCharIndex(index);
            return new Place(index - _box.GetFirstCharIndexFromLine(line), line);
        }

        internal int IndexOf(Place place)
        {
            int first = _box.GetFirstCharIndexFromLine(place.iLine);
            return first < 0 ? _box.TextLength : Math.Min(first + place.iChar, _box.TextLength);
        }

        public Place PositionToPlace(int pos) => PlaceOf(pos);

        public int PlaceToPosition(Place place) => IndexOf(place);

        /// <summary>The point of a place in client coordinates.</summary>
        public Point PlaceToPoint(Place place) => _box.GetPositionFromCharIndex(IndexOf(place));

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
                if (_box.Find(what.Text, Math.Min(SelectionStart + SelectionLength, _box.TextLength), RichTextBoxFinds.None) < 0)
                    _box.Find(what.Text, 0, RichTextBoxFinds.None);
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
            // Pages show each line as plain black text in the control's font, with no wrapping and
            // without the styles set on ranges, unlike the library, which prints the coloured
            // text.
            var lines = _box.Lines;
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
                return to > from ? _tb.Box.Text.Substring(from, to - from) : "";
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
            var box = _tb.Box;
            int selStart = box.SelectionStart, selLength = box.SelectionLength;
            _tb.Styling = true;
            box.Select(start, length);
            style.ApplyTo(box);
            box.Select(selStart, selLength);
            _tb.Styling = false;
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
            // Only solid brushes take effect, and each call overwrites the colours and font style
            // set before, so the last style applied wins; the library paints with any brush and
            // lets several styles lie on the same text.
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
