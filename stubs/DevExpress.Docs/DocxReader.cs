// Part of the DevExpress rich-text stand-in (see RichEdit.cs): reads a .docx template with
// DocumentFormat.OpenXml into the in-memory document: paragraphs (also those in tables, as plain
// paragraphs) with their text, bold/italic/size/font/colour and alignment, the first header's text
// and the page size and margins.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlElement = DocumentFormat.OpenXml.OpenXmlElement;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    internal static class DocxReader
    {
        internal static void Read(string fileName, Document document)
        {
            using (WordprocessingDocument docx = WordprocessingDocument.Open(fileName, false)) {
                MainDocumentPart main = docx.MainDocumentPart;
                CharFormat defaults = new CharFormat();
                // Only the document defaults and each run's direct properties are read, so named
                // paragraph and character styles (headings, for example) add no bold, size or font
                // here. DevExpress applies those styles when it loads a .docx.
                W.RunPropertiesBaseStyle baseStyle = main.StyleDefinitionsPart?.Styles?.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle;
                if (baseStyle != null) {
                    if (baseStyle.RunFonts?.Ascii?.Value != null)
                        defaults.FontName = baseStyle.RunFonts.Ascii.Value;
                    if (baseStyle.FontSize?.Val?.Value != null)
                        defaults.FontSize = float.Parse(baseStyle.FontSize.Val.Value, CultureInfo.InvariantCulture) / 2;
                }
                W.Body body = main.Document.Body;
                Fill(document, body.Descendants<W.Paragraph>(), defaults);
                HeaderPart headerPart = main.HeaderParts.FirstOrDefault();
                if (headerPart?.Header != null)
                    Fill(document.Sections[0].Header, headerPart.Header.Descendants<W.Paragraph>(), defaults);
                // Only the last body-level section properties are read, so a document split into
                // several sections takes one page size and one set of margins. DevExpress keeps
                // each section's own page setup.
                W.SectionProperties section = body.Elements<W.SectionProperties>().LastOrDefault();
                // Twentieths of a point to document units (1/300 inch).
                const float twips = 300f / 1440;
                if (section?.GetFirstChild<W.PageSize>() is W.PageSize size) {
                    document.PageWidth = (size.Width?.Value ?? 12240) * twips;
                    document.PageHeight = (size.Height?.Value ?? 15840) * twips;
                }
                if (section?.GetFirstChild<W.PageMargin>() is W.PageMargin margin) {
                    document.MarginLeft = (margin.Left?.Value ?? 1440) * twips;
                    document.MarginRight = (margin.Right?.Value ?? 1440) * twips;
                    document.MarginTop = (margin.Top?.Value ?? 1440) * twips;
                    document.MarginBottom = (margin.Bottom?.Value ?? 1440) * twips;
                }
            }
        }

        private static void Fill(SubDocument target, IEnumerable<W.Paragraph> paragraphs, CharFormat defaults)
        {
            List<Entry> entries = new List<Entry>();
            foreach (W.Paragraph paragraph in paragraphs) {
                // Only runs placed directly in a paragraph or inside a hyperlink are read. Runs
                // wrapped in other elements, such as simple fields, tracked insertions or smart
                // tags, are skipped, and so are drawings and images, which DevExpress loads.
                foreach (W.Run run in paragraph.Elements<W.Run>().Concat(paragraph.Elements<W.Hyperlink>().SelectMany(link => link.Elements<W.Run>()))) {
                    CharFormat format = Format(run.RunProperties, defaults);
                    foreach (OpenXmlElement child in run.ChildElements) {
                        string text = null;
                        if (child is W.Text t)
                            text = t.Text;
                        else if (child is W.TabChar)
                            text = "\t";
                        else if (child is W.Break br)
                            text = br.Type?.Value == W.BreakValues.Page ? "\f" : "\v";
                        foreach (char ch in text ?? string.Empty)
                            entries.Add(new Entry { Ch = ch, Format = format.Clone() });
                    }
                }
                ParaFormat para = new ParaFormat();
                W.JustificationValues? justification = paragraph.ParagraphProperties?.Justification?.Val?.Value;
                if (justification == W.JustificationValues.Center)
                    para.Alignment = ParagraphAlignment.Center;
                else if (justification == W.JustificationValues.Right)
                    para.Alignment = ParagraphAlignment.Right;
                else if (justification == W.JustificationValues.Both)
                    para.Alignment = ParagraphAlignment.Justify;
                entries.Add(new Entry { Ch = '\n', Format = defaults.Clone(), Para = para });
            }
            if (entries.Count > 0) {
                target.Entries.Clear();
                target.Entries.AddRange(entries);
            }
        }

        private static CharFormat Format(W.RunProperties properties, CharFormat defaults)
        {
            CharFormat format = defaults.Clone();
            if (properties == null)
                return format;
            if (properties.Bold != null)
                format.Bold = properties.Bold.Val?.Value ?? true;
            if (properties.Italic != null)
                format.Italic = properties.Italic.Val?.Value ?? true;
            if (properties.FontSize?.Val?.Value != null)
                format.FontSize = float.Parse(properties.FontSize.Val.Value, CultureInfo.InvariantCulture) / 2;
            if (properties.RunFonts?.Ascii?.Value != null)
                format.FontName = properties.RunFonts.Ascii.Value;
            string color = properties.Color?.Val?.Value;
            if (color != null && color.Length == 6 && int.TryParse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
                format.ForeColor = Color.FromArgb(255, Color.FromArgb(rgb));
            return format;
        }
    }
}
