// The maker's controlled-English editor control (assembly CNLEditor, namespace Drasatro), which is
// not in the sources: the ontology editor (023/025) hosts it in a WindowsFormsHost as
// cnl:CnlEditorControl. Written from its callers over the FastColoredTextBox stand-in, with only the
// members and events they use; the text is read through the CNL core (Lordario.CNL.CNLTools): it
// colours keywords, module words and marked words, marks the sentences that do not parse, gives
// the DL of the sentence at the caret, completes words from the vocabulary its owner loads, and
// raises the reference, help and add-to-module events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FastColoredTextBoxNS;
using Lordario.CNL;

namespace Drasatro
{
    public class CnlEditorControl : FastColoredTextBox
    {
        #region event arguments

        /// <summary>Asks the owner for the names of one kind (What: concept, role, instance, datarole, datatype) in a form, starting with Start.</summary>
        public class LoadAutoCompletionEventArgs : EventArgs
        {
            public string What { get; set; }
            public string Start { get; set; }
            public string Form { get; set; }
            /// <summary>True to ask for the names of the referenced ontologies.</summary>
            public bool LoadExternal { get; set; }
            public IEnumerable<string> Data { get; set; }
        }

        /// <summary>The DL of the sentences at the caret; err when they do not parse.</summary>
        public class SelectedDLEventArgs : EventArgs
        {
            public string DL { get; set; }
            public bool err { get; set; }
        }

        /// <summary>A clicked reference "[Prefix] 'OntologyUri' ('Namespace')"; Callback writes it back as changed.</summary>
        public class ReferenceClickEventArgs : EventArgs
        {
            public string Prefix { get; set; }
            public string OntologyUri { get; set; }
            public string Namespace { get; set; }
            /// <summary>Where the mouse was, in the control's coordinates.</summary>
            public int X { get; set; }
            public int Y { get; set; }
            public Action<ReferenceClickEventArgs> Callback { get; set; }
        }

        /// <summary>F1 in a sentence: violationType is why it does not parse (null when it does).</summary>
        public class HelpPressedEventArgs : EventArgs
        {
            public string violationType { get; set; }
        }

        /// <summary>A word of a sentence that the user adds to the Lordario module.</summary>
        public class AddToModuleClickEventArgs : EventArgs
        {
            public string sentence { get; set; }
            public string wordToAdd { get; set; }
            public Lordario.ARS.EntityKind type { get; set; }
        }

        #endregion

        public event EventHandler<LoadAutoCompletionEventArgs> LoadAutocompletion;
        public event EventHandler UndoRedoStateChanged;
        public event EventHandler<ReferenceClickEventArgs> ReferenceClick;
        public event EventHandler<SelectedDLEventArgs> SelectedDLChanged;
        /// <summary>Raised in query mode when the question mark that ends a query is typed.</summary>
        public event EventHandler<EventArgs> PopupQueryQoutationMark;
        public event EventHandler<HelpPressedEventArgs> HelpPressed;
        public event EventHandler<AddToModuleClickEventArgs> AddToModuleClick;

        static readonly Regex wordRg = new Regex(@"[A-Za-z0-9_\-]+(\[[^\]\s]+\])?");

        readonly TextStyle plainStyle = new TextStyle(Brushes.Black, Brushes.White, FontStyle.Regular);
        readonly TextStyle keywordStyle = new TextStyle(Brushes.Blue, null, FontStyle.Regular);
        readonly TextStyle moduleStyle = new TextStyle(Brushes.DarkGreen, null, FontStyle.Bold);
        readonly TextStyle markerStyle = new TextStyle(Brushes.Black, Brushes.Yellow, FontStyle.Regular);
        readonly TextStyle errorStyle = new TextStyle(Brushes.Red, null, FontStyle.Underline);

        readonly ListBox popup = new ListBox { Visible = false, Width = 220, Height = 120, IntegralHeight = false };
        readonly Dictionary<string, HashSet<string>> markers = new Dictionary<string, HashSet<string>>();
        bool modified, undoEnabled, redoEnabled;
        string language = "en";
        string selectedSentences;

        public CnlEditorControl()
        {
            tools = new CNLTools(language);
            Controls.Add(popup);
            popup.BringToFront();
            popup.MouseDoubleClick += (s, e) => AcceptHint();
            TextChanged += OnEdited;
            TextChangedDelayed += (s, e) => HighlightAll();
            SelectionChangedDelayed += (s, e) => UpdateSelectedDL();
            KeyPressed += OnKeyPressed;
            MouseClick += OnMouseClicked;
        }

        /// <summary>The CNL core of the editor's language.</summary>
        public CNLTools tools { get; private set; }

        /// <summary>The CNL language ("en"); setting it takes that language's CNL core.</summary>
        public string Language
        {
            get { return language; }
            set
            {
                language = value;
                tools = new CNLTools(value);
                HighlightAll();
            }
        }

        /// <summary>True once the text changed since it was set as not modified.</summary>
        public bool IsModified => modified;

        public void AssumeNotModifiedNow()
        {
            modified = false;
        }

        /// <summary>The text is a module of the Lordario server: module words are shown and can be added.</summary>
        public bool IsLordarioMode { get; set; }

        /// <summary>The text is a reasoner query: it is not marked as CNL sentences, and '?' runs it.</summary>
        public bool QueryMode { get; set; }

        /// <summary>In query mode, the length of the fixed start of the query, which can't be deleted.</summary>
        public int MinEmptyPrefixLength { get; set; }

        /// <summary>The words of the Lordario module's signature.</summary>
        public List<string> InSignature { get; set; }

        /// <summary>Matches the words of the Lordario module, shown in the module style.</summary>
        public Regex InModule { get; set; }

        /// <summary>The DL of the sentences at the caret, or null when they do not parse.</summary>
        public string SelectedDL { get; private set; }

        #region changes

        void OnEdited(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            modified = true;
            if (undoEnabled != UndoEnabled || redoEnabled != RedoEnabled)
            {
                undoEnabled = UndoEnabled;
                redoEnabled = RedoEnabled;
                UndoRedoStateChanged?.Invoke(this, EventArgs.Empty);
            }
            if (isHint())
                ShowPopup();
        }

        /// <summary>The sentences of the text with their start in it.</summary>
        IEnumerable<KeyValuePair<int, CNLTools.CacheLine>> Sentences()
        {
            int pos = 0;
            foreach (var line in tools.splitSentences(Text))
            {
                pos += line.wsBefore.Length;
                yield return new KeyValuePair<int, CNLTools.CacheLine>(pos, line);
                pos += line.text.Length + line.wsAfter.Length;
            }
        }

        Range RangeOf(int start, int length)
        {
            return new Range(this, PositionToPlace(start), PositionToPlace(start + length));
        }

        /// <summary>
        /// Styles the whole text again: keywords, the module's words (in Lordario mode), the marked
        /// words and, out of query mode, the sentences that the CNL core can't parse. In query mode
        /// the fixed start of the query keeps the style its owner gave it.
        /// </summary>
        public void HighlightAll()
        {
            if (tools == null)
                return;
            int from = QueryMode ? Math.Min(MinEmptyPrefixLength, Text.Length) : 0;
            var all = RangeOf(from, Text.Length - from);
            all.SetStyle(plainStyle);
            all.SetStyle(keywordStyle, WordsRegex(tools.GetAllKeywords()));
            if (IsLordarioMode && InModule != null)
                all.SetStyle(moduleStyle, InModule);
            var marked = markers.Values.SelectMany(w => w).ToList();
            if (marked.Count > 0)
                all.SetStyle(markerStyle, WordsRegex(marked));
            if (QueryMode)
                return;
            foreach (var s in Sentences())
                if (!s.Value.isAnnotation && (tools.GetEN2DLAst(s.Value.text) == null || validationMarks.Contains(s.Value.text.Trim())))
                    RangeOf(s.Key, s.Value.text.Length).SetStyle(errorStyle);
        }

        HashSet<string> validationMarks = new HashSet<string>();

        /// <summary>
        /// Marks the sentences a profile check found wrong (errors, warnings and the invalid ones) as
        /// the unparsed ones are marked; all null clears the marks.
        /// </summary>
        public void SetValidMarkers(HashSet<string> ok, HashSet<string> hint, HashSet<string> warn, HashSet<string> err,
            Dictionary<string, SortedSet<string>> msgs, HashSet<string> invalid = null, Dictionary<string, SortedSet<string>> validated = null, HashSet<string> other = null)
        {
            validationMarks = new HashSet<string>((err ?? Enumerable.Empty<string>()).Concat(warn ?? Enumerable.Empty<string>()).Concat(invalid ?? Enumerable.Empty<string>()).Select(t => t.Trim()));
            HighlightAll();
        }

        static Regex WordsRegex(IEnumerable<string> words)
        {
            return new Regex(@"\b(" + string.Join("|", words.Where(w => !string.IsNullOrEmpty(w)).Select(Regex.Escape)) + @")\b", RegexOptions.IgnoreCase);
        }

        /// <summary>Marks the words (every form of the selected names) until ClearMarker; null, null clears every mark.</summary>
        public void SetMarker(IEnumerable<string> selections, IEnumerable<string> words)
        {
            if (selections == null)
                markers.Clear();
            else
                foreach (var s in selections)
                    markers[s] = new HashSet<string>(words ?? selections);
            HighlightAll();
        }

        public void ClearMarker(IEnumerable<string> selections)
        {
            foreach (var s in selections ?? Enumerable.Empty<string>())
                markers.Remove(s);
            HighlightAll();
        }

        /// <summary>Puts each sentence on a line of its own with single spaces between its words; blank lines stay.</summary>
        public void Format()
        {
            var lines = tools.splitSentences(Text).Select(l => (l.wsBefore.Count(c => c == '\n') > 1 ? "\n" : "") + Regex.Replace(l.text, @"[ \t]+", " "));
            var text = string.Join("\n", lines);
            if (text != Text)
            {
                SelectAll();
                SelectedText = text;
            }
        }

        /// <summary>Replaces the sentence of the text that <paramref name="line"/> is with the given content.</summary>
        public void ChangeLineContent(CNLTools.CacheLine line, string content)
        {
            foreach (var s in Sentences())
                if (s.Value.text == line.text)
                {
                    SelectionStart = s.Key;
                    SelectionLength = s.Value.text.Length;
                    SelectedText = content;
                    return;
                }
        }

        #endregion

        #region words

        /// <summary>The names in a form (see CNLTools.Morphology) that start with start.</summary>
        public IEnumerable<string> Morphology(IEnumerable<string> names, string start, string form, bool isInstance)
        {
            return tools.Morphology(names, start, form, isInstance);
        }

        /// <summary>Every form of a word.</summary>
        public IEnumerable<string> GetForms(string word)
        {
            return tools.GetForms(word);
        }

        /// <summary>The word at the caret, or null when the caret is on no name.</summary>
        public string GetSelectedEntity()
        {
            int pos = SelectionStart;
            foreach (Match m in wordRg.Matches(Text))
                if (m.Index <= pos && pos <= m.Index + m.Length)
                    return tools.IsKeyword(m.Value) ? null : m.Value;
            return null;
        }

        /// <summary>The sentence with its start that holds the given position of the text.</summary>
        KeyValuePair<int, CNLTools.CacheLine> SentenceAt(int pos)
        {
            return Sentences().FirstOrDefault(s => s.Key <= pos && pos <= s.Key + s.Value.text.Length);
        }

        /// <summary>Gives the DL of the sentences under the selection, raising SelectedDLChanged when they are others.</summary>
        void UpdateSelectedDL()
        {
            int from = SelectionStart, to = from + SelectionLength;
            var sentences = string.Join(" ", Sentences().Where(s => s.Key + s.Value.text.Length >= from && s.Key <= to).Select(s => s.Value.text));
            if (sentences == selectedSentences)
                return;
            selectedSentences = sentences;
            var para = tools.GetEN2DLAst(sentences);
            SelectedDL = para == null ? null : tools.SerializeDLAst(para, false);
            SelectedDLChanged?.Invoke(this, new SelectedDLEventArgs { DL = SelectedDL, err = para == null });
        }

        #endregion

        #region autocompletion

        public bool isHint()
        {
            return popup.Visible;
        }

        /// <summary>
        /// Lists the words that can follow at the caret: the keywords and, asked of the owner through
        /// LoadAutocompletion (local and referenced), the names of the kind the previous word calls
        /// for: a concept after an article or quantifier, a role after a name, an instance at the
        /// start of a sentence.
        /// </summary>
        public void ShowPopup()
        {
            int pos = SelectionStart;
            var before = Text.Substring(0, pos);
            var prefix = Regex.Match(before, @"[A-Za-z0-9_\-]*$").Value;
            var sentence = SentenceAt(pos - prefix.Length);
            var words = wordRg.Matches(before.Substring(0, pos - prefix.Length)).Cast<Match>()
                .Where(m => sentence.Value == null || m.Index >= sentence.Key).Select(m => m.Value).ToList();
            var previous = words.Count == 0 ? null : words.Last().ToLower();
            string[] kinds;
            if (previous == null)
                kinds = new[] { "instance" };
            else if (previous == "a" || previous == "an" || previous == "every" || previous == "no")
                kinds = new[] { "concept" };
            else if (tools.IsKeyword(previous))
                kinds = new[] { "instance" };
            else
                kinds = new[] { "role" };

            var hints = new List<string>(tools.GetAllKeywords().Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            foreach (var kind in kinds)
                foreach (var external in new[] { false, true })
                {
                    var e = new LoadAutoCompletionEventArgs { What = kind, Start = prefix, Form = "NormalForm", LoadExternal = external };
                    LoadAutocompletion?.Invoke(this, e);
                    if (e.Data != null)
                        hints.AddRange(e.Data);
                }
            hints = hints.Distinct().OrderBy(h => h, StringComparer.OrdinalIgnoreCase).ToList();
            if (hints.Count == 0 || (hints.Count == 1 && hints[0] == prefix))
            {
                HidePopup();
                return;
            }
            popup.DataSource = hints;
            popup.SelectedIndex = 0;
            var at = PlaceToPoint(Selection.Start);
            popup.Location = new Point(Math.Min(at.X, Math.Max(0, Width - popup.Width)), at.Y + Font.Height + 2);
            popup.Visible = true;
        }

        public void HidePopup()
        {
            popup.Visible = false;
        }

        /// <summary>Replaces the word being typed with the chosen hint.</summary>
        void AcceptHint()
        {
            var hint = popup.SelectedItem as string;
            HidePopup();
            if (hint == null)
                return;
            int pos = SelectionStart;
            var prefix = Regex.Match(Text.Substring(0, pos), @"[A-Za-z0-9_\-]*$").Value;
            SelectionStart = pos - prefix.Length;
            SelectionLength = prefix.Length;
            SelectedText = hint;
        }

        #endregion

        #region keys and mouse

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (isHint())
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                        popup.SelectedIndex = Math.Max(0, Math.Min(popup.Items.Count - 1, popup.SelectedIndex + (e.KeyCode == Keys.Up ? -1 : 1)));
                        e.Handled = true;
                        break;
                    case Keys.Enter:
                    case Keys.Tab:
                        AcceptHint();
                        e.Handled = true;
                        break;
                    case Keys.Escape:
                        HidePopup();
                        e.Handled = true;
                        break;
                }
            }
            else if (e.KeyCode == Keys.Space && e.Control)
            {
                ShowPopup();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F1)
            {
                string violation = null;
                var sentence = SentenceAt(SelectionStart).Value;
                if (sentence != null && !sentence.isAnnotation)
                    try
                    {
                        tools.GetEN2DLAst(sentence.text, true);
                    }
                    catch (Exception ex)
                    {
                        violation = ex.Message;
                    }
                HelpPressed?.Invoke(this, new HelpPressedEventArgs { violationType = violation });
                e.Handled = true;
            }
            else if (QueryMode && (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
                && SelectionStart + (e.KeyCode == Keys.Back && SelectionLength == 0 ? 0 : 1) <= MinEmptyPrefixLength)
            {
                e.Handled = true;
            }
            if (e.Handled)
                e.SuppressKeyPress = true;
            base.OnKeyDown(e);
        }

        void OnKeyPressed(object sender, KeyPressEventArgs e)
        {
            if (QueryMode && e.KeyChar == '?')
                BeginInvoke(new Action(() => PopupQueryQoutationMark?.Invoke(this, EventArgs.Empty)));
        }

        void OnMouseClicked(object sender, MouseEventArgs e)
        {
            HidePopup();
            int pos = SelectionStart;
            var sentence = SentenceAt(pos);
            if (sentence.Value == null)
                return;
            if (e.Button == MouseButtons.Left && sentence.Value.isReference)
            {
                foreach (Match m in CNLTools.ParseReferences(sentence.Value.text))
                    if (sentence.Key + m.Index <= pos && pos <= sentence.Key + m.Index + m.Length)
                    {
                        RaiseReferenceClick(m, sentence.Key + m.Index, e);
                        return;
                    }
            }
            else if (e.Button == MouseButtons.Right && IsLordarioMode)
            {
                var word = GetSelectedEntity();
                if (word == null || (InSignature != null && InSignature.Contains(word)))
                    return;
                var text = sentence.Value.text;
                var menu = new ContextMenuStrip();
                menu.Items.Add("Add '" + word + "' to the module", null, (s, a) =>
                    AddToModuleClick?.Invoke(this, new AddToModuleClickEventArgs { sentence = text, wordToAdd = word }));
                menu.Show(this, e.Location);
            }
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'") ? s.Substring(1, s.Length - 2).Replace("''", "'") : s;
        }

        static string Quote(string s)
        {
            return string.IsNullOrEmpty(s) || s.StartsWith("'") ? s : "'" + s.Replace("'", "''") + "'";
        }

        void RaiseReferenceClick(Match m, int start, MouseEventArgs mouse)
        {
            string pfx = "", ont = "", ns = "";
            CNLTools.GetReferencePieces(m, ref pfx, ref ont, ref ns);
            var written = m.Value;
            var e = new ReferenceClickEventArgs { Prefix = pfx, OntologyUri = Unquote(ont), Namespace = Unquote(ns), X = mouse.X, Y = mouse.Y };
            e.Callback = changed =>
            {
                // the reference is written back where it stood, if the text there is still the same
                if (start + written.Length > Text.Length || Text.Substring(start, written.Length) != written)
                    return;
                var reference = "[" + changed.Prefix + "] " + Quote(changed.OntologyUri) + (string.IsNullOrEmpty(changed.Namespace) ? "" : " (" + Quote(changed.Namespace) + ")");
                SelectionStart = start;
                SelectionLength = written.Length;
                SelectedText = reference;
            };
            ReferenceClick?.Invoke(this, e);
        }

        #endregion
    }
}
