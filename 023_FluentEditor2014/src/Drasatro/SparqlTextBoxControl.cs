/*
 * Adds SPARQL syntax coloring to a FastColoredTextBox. The constructor joins the escaped keyword
 * list into one case-insensitive pattern that also matches the characters . , ( ) and '.
 * HighlightAll hands the control's whole range to formatRange, which applies the keyword, variable
 * and URI styles in that order.
 */
using FastColoredTextBoxNS;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Drasatro
{
    /// <summary>
    /// Rozszerza FastColoredTextBox podświetlanie SPARQL
    /// </summary>
    public class SparqlTextBoxControl : FastColoredTextBox
    {
        /// <summary>
        /// A keyword must start on a word boundary that is not directly after '-' or '?', so the
        /// variable ?limit or the word x-filter is not colored as a keyword.
        /// </summary>
        private static string KWDBEG = @"\b(?<![\-\?])";
        /// <summary>
        /// A keyword must also not be followed by '-', so filter-x stays uncolored.
        /// </summary>
        private static string KWDEND = @"(?!\-)\b";

        private System.ComponentModel.IContainer components;

        // słowa kluczowe
        private Regex kwds;

        // zmienne, np. ?x
        private Regex sparqlVar = new Regex(@"\?[a-zA-Z0-9-]*");
        // np. http://example.org/something
        private Regex uriEl = new Regex(@"<[\w#~\""'-_=\?]*>");

        private TextStyle keywordStyle = new TextStyle(Brushes.Blue, null, FontStyle.Regular);
        private TextStyle sparqlVarStyle = new TextStyle(Brushes.Green, null, FontStyle.Regular);
        private TextStyle uriElStyle = new TextStyle(Brushes.Red, null, FontStyle.Regular);

        public SparqlTextBoxControl()
        {
            InitializeComponent();

            // Each keyword is escaped, so the space in ORDER BY stays a literal space, and
            // IgnoreCase colors "select" as well as "SELECT". ExplicitCapture keeps the group from
            // capturing. The punctuation alternatives sit outside the boundary checks and match
            // wherever they occur.
            kwds = new Regex(KWDBEG + "(" + string.Join("|", GetAllKeywords().Select(k => Regex.Escape(k))) + ")" + KWDEND + @"|\.|,|\(|\)|\'", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        }
        private string[] GetAllKeywords()
        {
            return new string[] { "BASE", "SELECT", "ORDER BY", "FROM", "GRAPH", "STR", "isURI", "PREFIX", "CONSTRUCT", "LIMIT", "FROM NAMED", "OPTIONAL", "LANG", "isIRI", "DESCRIBE", "OFFSET", "WHERE", "UNION", "LANGMATCHES", "isLITERAL", "ASK", "DISTINCT", "FILTER", "DATATYPE", "REGEX", "REDUCED", "BOUND", "true", "sameTERM", "false" };
        }
        /// <summary>
        /// Highlights syntax in the whole text
        /// </summary>
        public void HighlightAll()
        {
            formatRange(this.Range);
        }
        /// <summary>
        /// Highlights the given range
        /// </summary>
        /// <param name="changedRange"></param>
        private void formatRange(Range changedRange)
        {
            changedRange = new Range(this, changedRange.Start, changedRange.End);
            changedRange.SetStyle(keywordStyle, kwds);
            changedRange.SetStyle(sparqlVarStyle, sparqlVar);
            changedRange.SetStyle(uriElStyle, uriEl);
        }

        /// <summary>
        /// Releases the designer container before the base control disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
