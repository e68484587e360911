// Part of the DevExpress rich-text stand-in (see RichEdit.cs): draws the in-memory document to PDF
// with PDFsharp, in place of DevExpress' own layout and printing. Paragraphs are broken into lines
// by measured word widths and aligned (left, center, right, justified); lists get their bullet or
// number; tables get equal columns across their preferred width, cell backgrounds, borders and
// vertically merged cells; the header's text and pictures are drawn on every page; a form feed
// (char 12) starts a new page and a vertical tab (char 11) a new line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraPrinting;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DevExpress.XtraRichEdit.API.Native
{
    internal class PdfRenderer
    {
        // Document units (1/300 inch) to points.
        private const double U = 72.0 / 300;
        // Cell padding, left and right, in points.
        private const double Padding = 5.4;

        private readonly Document document;
        private readonly PdfExportOptions options;
        private readonly Dictionary<string, XFont> fonts = new Dictionary<string, XFont>();
        private readonly Dictionary<NumberingList, int> listCounters = new Dictionary<NumberingList, int>();
        private PdfDocument pdf;
        private XGraphics gfx;
        private double y;
        private double left, right, top, bottom;

        private class Piece
        {
            internal string Text;
            internal XFont Font;
            internal XBrush Brush;
            internal double Width;
            internal bool IsSpace;
        }

        private class Line
        {
            internal readonly List<Piece> Pieces = new List<Piece>();
            internal double Width, Height, Ascent, Indent, Limit;
            internal bool EndsParagraph, PageBreak;
        }

        internal PdfRenderer(Document document, PdfExportOptions options)
        {
            this.document = document;
            this.options = options ?? new PdfExportOptions();
        }

        internal void Write(Stream stream)
        {
            FontFileResolver.Install();
            pdf = new PdfDocument();
            if (options.DocumentOptions.Title != null)
                pdf.Info.Title = options.DocumentOptions.Title;
            pdf.Options.CompressContentStreams = options.Compressed;
            pdf.Options.NoCompression = !options.Compressed;
            left = document.MarginLeft * U;
            right = (document.PageWidth - document.MarginRight) * U;
            top = document.MarginTop * U;
            bottom = (document.PageHeight - document.MarginBottom) * U;
            NewPage();
            List<Entry> entries = document.Entries;
            int i = 0;
            while (i < entries.Count) {
                if (entries[i].Cell != null) {
                    Table table = entries[i].Cell.Row.Table;
                    DrawTable(table);
                    i = table.LastMarkIndex + 1;
                } else {
                    int mark = document.ParagraphMarkAt(i);
                    DrawParagraph(entries, i, mark);
                    i = mark + 1;
                }
            }
            gfx.Dispose();
            pdf.Save(stream, false);
        }

        private void NewPage()
        {
            gfx?.Dispose();
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(document.PageWidth * U);
            page.Height = XUnit.FromPoint(document.PageHeight * U);
            gfx = XGraphics.FromPdfPage(page);
            y = top;
            DrawHeader();
        }

        private void DrawHeader()
        {
            SubDocument header = document.Sections[0].Header;
            // The header text starts half an inch from the top edge.
            double headerY = 36;
            List<Entry> entries = header.Entries;
            for (int i = 0; i < entries.Count;) {
                int mark = header.ParagraphMarkAt(i);
                if (mark > i) {
                    List<Line> lines = Layout(entries, i, mark, right - left, entries[mark].Para);
                    headerY = DrawLines(lines, left, headerY, entries[mark].Para, false);
                }
                i = mark + 1;
            }
            foreach (Shape shape in header.Shapes) {
                double x;
                switch (shape.RelativeHorizontalPosition) {
                    case ShapeRelativeHorizontalPosition.Page:
                    case ShapeRelativeHorizontalPosition.LeftMargin:
                        x = 0;
                        break;
                    case ShapeRelativeHorizontalPosition.RightMargin:
                        x = right;
                        break;
                    default:
                        x = left;
                        break;
                }
                // The picture is placed by its offset alone, measured down from a fixed half inch
                // and across from the edge, margin or right margin the shape names; its
                // TextWrapping is not read, where DevExpress lays pictures out by their anchor and
                // wrapping.
                using (XImage image = XImage.FromStream(new MemoryStream(shape.Image.Png)))
                    gfx.DrawImage(image, x + shape.Offset.X * U, 36 + shape.Offset.Y * U, shape.Size.Width * U, shape.Size.Height * U);
            }
        }

        private XFont Font(string name, double size, bool bold, bool italic)
        {
            string key = name + "|" + size + "|" + bold + "|" + italic;
            if (!fonts.TryGetValue(key, out XFont font)) {
                XFontStyleEx style = bold ? (italic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold) : (italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                // A font size of zero or less falls back to 11 points, so a format with no usable
                // size still gives a drawable font.
                font = new XFont(name, size > 0 ? size : 11, style, new XPdfFontOptions(PdfFontEncoding.Automatic));
                fonts[key] = font;
            }
            return font;
        }

        private XFont Font(CharFormat format)
        {
            return Font(format.FontName, format.FontSize, format.Bold, format.Italic);
        }

        private static XBrush Brush(Color color)
        {
            return color.A == 0 ? XBrushes.Black : new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
        }

        private static double Ascent(XFont font)
        {
            return font.Size * font.Metrics.Ascent / font.Metrics.UnitsPerEm;
        }

        /// <summary>The left indent and first-line shift of a paragraph, in points, and its bullet text.</summary>
        private void Indents(ParaFormat para, out double leftIndent, out double firstLine, out string bullet, out ListLevel level)
        {
            bullet = null;
            level = null;
            leftIndent = para.LeftIndent * U;
            firstLine = para.FirstLineIndentType == ParagraphFirstLineIndent.Hanging ? -para.FirstLineIndent * U : para.FirstLineIndentType == ParagraphFirstLineIndent.Indented ? para.FirstLineIndent * U : 0;
            if (para.List == null)
                return;
            // One counter is kept for each list instance and every level draws from it, so nested
            // items continue the outer count; DevExpress and Word number each level separately and
            // restart inner levels.
            level = para.List.AbstractNumberingList.Levels[Math.Max(0, Math.Min(8, para.ListLevel))];
            leftIndent = (level.ParagraphProperties.LeftIndent ?? 0) * U;
            firstLine = 0;
            listCounters.TryGetValue(para.List, out int count);
            listCounters[para.List] = ++count;
            bullet = (level.DisplayFormatString ?? string.Empty).Replace("%1", count.ToString());
        }

        /// <summary>Breaks the characters from..mark-1 into lines no wider than width.</summary>
        private List<Line> Layout(List<Entry> entries, int from, int mark, double width, ParaFormat para)
        {
            Indents(para, out double leftIndent, out double firstLine, out string bullet, out ListLevel level);
            List<Piece> pieces = new List<Piece>();
            List<string> breaks = new List<string>();
            for (int i = from; i < mark;) {
                char ch = entries[i].Ch;
                if (ch == '\v' || ch == '\f') {
                    pieces.Add(new Piece { Text = ch.ToString() });
                    i++;
                    continue;
                }
                bool space = ch == ' ' || ch == '\t';
                CharFormat format = entries[i].Format;
                int j = i;
                StringBuilder builder = new StringBuilder();
                while (j < mark && SameFormat(entries[j].Format, format)) {
                    char c = entries[j].Ch;
                    if (c == '\v' || c == '\f' || (c == ' ' || c == '\t') != space)
                        break;
                    // A tab becomes four spaces measured in the run's font, so text after it does
                    // not line up on the paragraph's tab stops as it does in DevExpress.
                    builder.Append(c == '\t' ? "    " : c.ToString());
                    j++;
                }
                string text = builder.ToString();
                XFont font = Font(format);
                pieces.Add(new Piece { Text = text, Font = font, Brush = Brush(format.ForeColor), IsSpace = space, Width = gfx.MeasureString(text, font).Width });
                i = j;
            }
            XFont markFont = Font(entries[mark].Format);
            List<Line> lines = new List<Line>();
            Line line = null;
            Func<Line> newLine = () => {
                Line added = new Line { Indent = leftIndent + (lines.Count == 0 ? firstLine : 0) };
                added.Limit = width - added.Indent;
                lines.Add(added);
                return added;
            };
            line = newLine();
            foreach (Piece piece in pieces) {
                if (piece.Font == null) {
                    line.PageBreak = piece.Text == "\f";
                    line.EndsParagraph = true;
                    line = newLine();
                    continue;
                }
                // A single word wider than the line is never broken; it is left to run past the
                // right edge.
                if (!piece.IsSpace && line.Pieces.Any(p => !p.IsSpace) && line.Width + piece.Width > line.Limit) {
                    // The runs of the word the piece ends (no space between them) go to the next line with it.
                    int start = line.Pieces.FindLastIndex(p => p.IsSpace) + 1;
                    List<Piece> word = line.Pieces.Take(start).Any(p => !p.IsSpace) ? line.Pieces.Skip(start).ToList() : new List<Piece>();
                    line.Pieces.RemoveRange(start, word.Count);
                    line.Width -= word.Sum(p => p.Width);
                    while (line.Pieces.Count > 0 && line.Pieces.Last().IsSpace) {
                        line.Width -= line.Pieces.Last().Width;
                        line.Pieces.RemoveAt(line.Pieces.Count - 1);
                    }
                    line = newLine();
                    line.Pieces.AddRange(word);
                    line.Width += word.Sum(p => p.Width);
                }
                if (piece.IsSpace && line.Pieces.Count == 0 && lines.Count > 1 && !lines[lines.Count - 2].EndsParagraph)
                    continue;
                line.Pieces.Add(piece);
                line.Width += piece.Width;
            }
            line.EndsParagraph = true;
            foreach (Line l in lines) {
                IEnumerable<XFont> used = l.Pieces.Select(p => p.Font).DefaultIfEmpty(markFont);
                l.Height = used.Max(f => f.GetHeight());
                l.Ascent = used.Max(f => Ascent(f));
            }
            if (bullet != null) {
                CharacterProperties bulletFormat = level.CharacterProperties;
                CharFormat first = entries[mark].Format;
                XFont font = Font(bulletFormat.FontName ?? first.FontName, bulletFormat.FontSize ?? first.FontSize, false, false);
                double hanging = (level.ParagraphProperties.FirstLineIndent ?? 0) * U;
                lines[0].Pieces.Insert(0, new Piece { Text = bullet, Font = font, Brush = XBrushes.Black, Width = -hanging });
            }
            return lines;
        }

        private static bool SameFormat(CharFormat a, CharFormat b)
        {
            return a.Bold == b.Bold && a.Italic == b.Italic && a.FontName == b.FontName && a.FontSize == b.FontSize && a.ForeColor == b.ForeColor;
        }

        /// <summary>Draws the lines from top y; on the page body a line that does not fit goes to a new page.</summary>
        private double DrawLines(List<Line> lines, double x, double lineY, ParaFormat para, bool paginate)
        {
            foreach (Line line in lines) {
                if (paginate && lineY + line.Height > bottom && lineY > top) {
                    NewPage();
                    lineY = y;
                }
                double extra = line.Limit - line.Width;
                double cursor = x + line.Indent;
                double spaceExtra = 0;
                if (para.Alignment == ParagraphAlignment.Center)
                    cursor += Math.Max(0, extra / 2);
                else if (para.Alignment == ParagraphAlignment.Right)
                    cursor += Math.Max(0, extra);
                else if (para.Alignment == ParagraphAlignment.Justify && !line.EndsParagraph) {
                    int spaces = line.Pieces.Count(p => p.IsSpace);
                    if (spaces > 0 && extra > 0)
                        spaceExtra = extra / spaces;
                }
                double baseline = lineY + line.Ascent;
                foreach (Piece piece in line.Pieces) {
                    if (piece.Width < 0) {
                        // A list bullet, drawn in the hanging indent before the text.
                        gfx.DrawString(piece.Text, piece.Font, piece.Brush, cursor + piece.Width, baseline, XStringFormats.BaseLineLeft);
                        continue;
                    }
                    if (!piece.IsSpace)
                        gfx.DrawString(piece.Text, piece.Font, piece.Brush, cursor, baseline, XStringFormats.BaseLineLeft);
                    cursor += piece.Width + (piece.IsSpace ? spaceExtra : 0);
                }
                lineY += line.Height;
                if (paginate && line.PageBreak) {
                    NewPage();
                    lineY = y;
                }
            }
            return lineY;
        }

        private void DrawParagraph(List<Entry> entries, int from, int mark)
        {
            ParaFormat para = entries[mark].Para;
            List<Line> lines = Layout(entries, from, mark, right - left, para);
            y = DrawLines(lines, left, y, para, true);
        }

        /// <summary>The paragraphs of a cell (and of the cells merged into it), laid out in the width.</summary>
        private List<(List<Line> Lines, ParaFormat Para)> LayoutCell(TableCell cell, double width)
        {
            List<(List<Line>, ParaFormat)> blocks = new List<(List<Line>, ParaFormat)>();
            List<TableCell> cells = new List<TableCell> { cell };
            if (cell.VerticalMerge == VerticalMerge.Restart) {
                Table table = cell.Row.Table;
                for (int r = cell.Row.Index + 1; r < table.RowList.Count && table.RowList[r].CellList.Count > cell.ColumnIndex && table[r, cell.ColumnIndex].VerticalMerge == VerticalMerge.Continue; r++)
                    cells.Add(table[r, cell.ColumnIndex]);
            }
            List<Entry> entries = document.Entries;
            foreach (TableCell part in cells) {
                int start = part.StartIndex, end = part.MarkIndex;
                if (part != cell && start == end)
                    continue;
                for (int i = start; i <= end;) {
                    int mark = document.ParagraphMarkAt(i);
                    blocks.Add((Layout(entries, i, mark, width, entries[mark].Para), entries[mark].Para));
                    i = mark + 1;
                }
            }
            return blocks;
        }

        private int SpanOf(Table table, int row, int column)
        {
            int span = 1;
            if (table[row, column].VerticalMerge == VerticalMerge.Restart) {
                while (row + span < table.RowList.Count && table.RowList[row + span].CellList.Count > column && table[row + span, column].VerticalMerge == VerticalMerge.Continue)
                    span++;
            }
            return span;
        }

        private void DrawTable(Table table)
        {
            double available = right - left;
            double width = table.PreferredWidthType == WidthType.FiftiethsOfPercent ? available * table.PreferredWidth / 5000
                : table.PreferredWidthType == WidthType.Fixed ? table.PreferredWidth * U : available;
            double x0 = left;
            if (table.FirstRow.TableRowAlignment == TableRowAlignment.Center)
                x0 += (available - width) / 2;
            else if (table.FirstRow.TableRowAlignment == TableRowAlignment.Right)
                x0 += available - width;
            int columns = table.RowList.Max(r => r.CellList.Count);
            double columnWidth = width / columns;
            int rowCount = table.RowList.Count;

            // Layouts and row heights; a merged cell that is taller than its rows makes its last row taller.
            Dictionary<TableCell, List<(List<Line> Lines, ParaFormat Para)>> layouts = new Dictionary<TableCell, List<(List<Line>, ParaFormat)>>();
            double[] heights = new double[rowCount];
            for (int r = 0; r < rowCount; r++) {
                foreach (TableCell cell in table.RowList[r].CellList) {
                    if (cell.VerticalMerge == VerticalMerge.Continue)
                        continue;
                    var blocks = LayoutCell(cell, columnWidth - 2 * Padding);
                    layouts[cell] = blocks;
                    if (SpanOf(table, r, cell.ColumnIndex) == 1)
                        heights[r] = Math.Max(heights[r], blocks.Sum(b => b.Lines.Sum(l => l.Height)));
                }
            }
            foreach (KeyValuePair<TableCell, List<(List<Line> Lines, ParaFormat Para)>> pair in layouts) {
                int r = pair.Key.Row.Index, span = SpanOf(table, r, pair.Key.ColumnIndex);
                if (span > 1) {
                    double need = pair.Value.Sum(b => b.Lines.Sum(l => l.Height));
                    double have = Enumerable.Range(r, span).Sum(i => heights[i]);
                    if (need > have)
                        heights[r + span - 1] += need - have;
                }
            }

            // Rows joined by merged cells move to a new page together.
            for (int r = 0; r < rowCount;) {
                int end = r + 1;
                for (int i = r; i < end; i++)
                    foreach (TableCell cell in table.RowList[i].CellList)
                        end = Math.Max(end, i + SpanOf(table, i, cell.ColumnIndex));
                double bandHeight = Enumerable.Range(r, end - r).Sum(i => heights[i]);
                if (y + bandHeight > bottom && y > top)
                    NewPage();
                double rowY = y;
                for (int i = r; i < end; i++) {
                    foreach (TableCell cell in table.RowList[i].CellList) {
                        double cx = x0 + cell.ColumnIndex * columnWidth;
                        if (cell.BackgroundColor.A > 0)
                            gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(cell.BackgroundColor.A, cell.BackgroundColor.R, cell.BackgroundColor.G, cell.BackgroundColor.B)), cx, rowY, columnWidth, heights[i]);
                    }
                    rowY += heights[i];
                }
                rowY = y;
                for (int i = r; i < end; i++) {
                    foreach (TableCell cell in table.RowList[i].CellList) {
                        double cx = x0 + cell.ColumnIndex * columnWidth;
                        bool continued = i + 1 < rowCount && table.RowList[i + 1].CellList.Count > cell.ColumnIndex && table[i + 1, cell.ColumnIndex].VerticalMerge == VerticalMerge.Continue;
                        Border(cell.Borders.Left.LineStyle, cx, rowY, cx, rowY + heights[i]);
                        Border(cell.Borders.Right.LineStyle, cx + columnWidth, rowY, cx + columnWidth, rowY + heights[i]);
                        if (cell.VerticalMerge != VerticalMerge.Continue)
                            Border(cell.Borders.Top.LineStyle, cx, rowY, cx + columnWidth, rowY);
                        if (!continued)
                            Border(cell.Borders.Bottom.LineStyle, cx, rowY + heights[i], cx + columnWidth, rowY + heights[i]);
                        if (layouts.TryGetValue(cell, out var blocks)) {
                            double textY = rowY;
                            foreach (var block in blocks)
                                textY = DrawLines(block.Lines, cx + Padding, textY, block.Para, false);
                        }
                    }
                    rowY += heights[i];
                }
                y = rowY;
                r = end;
            }
        }

        private void Border(BorderLineStyle style, double x1, double y1, double x2, double y2)
        {
            if (style == BorderLineStyle.None)
                return;
            // Every border is black, and a Double border is drawn as one thin line; DevExpress
            // draws Double as two parallel lines in the border's own color.
            XPen pen = new XPen(XColors.Black, style == BorderLineStyle.Thick ? 1.5 : 0.5);
            if (style == BorderLineStyle.Dotted)
                pen.DashStyle = XDashStyle.Dot;
            else if (style == BorderLineStyle.Dashed)
                pen.DashStyle = XDashStyle.Dash;
            gfx.DrawLine(pen, x1, y1, x2, y2);
        }
    }
}
