// Stand-in for the DevExpress rich-text document API (DevExpress.XtraRichEdit and
// DevExpress.XtraRichEdit.API.Native, not served), only the members knowledgeMANAGER's exporter
// calls. The document is kept in memory as a run of characters, each with its character format;
// paragraph marks carry the paragraph format, list and table cell. Positions and ranges follow
// the text when it grows: a position at or after an insertion point moves past the inserted text.
// A .docx template is read with DocumentFormat.OpenXml (RichEditDocumentServer.LoadDocument) and
// the document is drawn to PDF with PDFsharp (ExportToPdf, PdfRenderer.cs). Sizes are in document
// units (1/300 inch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, OpenXml }

    /// <summary>Non-visual rich-text document processor.</summary>
    public class RichEditDocumentServer : IDisposable
    {
        public Document Document { get; private set; } = new Document();

        /// <summary>Reads a .docx file (paragraphs, their text and formats, header text, page set-up).</summary>
        public bool LoadDocument(string fileName, DocumentFormat format)
        {
            Document document = new Document();
            DocxReader.Read(fileName, document);
            Document = document;
            return true;
        }

        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            new PdfRenderer(Document, options).Write(stream);
        }

        /// <summary>
        /// Nothing is held that needs releasing, so disposing does nothing.
        /// </summary>
        public void Dispose() { }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum ParagraphAlignment { Left, Right, Center, Justify }

    public enum ParagraphFirstLineIndent { None, Indented, Hanging }

    public enum NumberingType { MultiLevel, Simple, Bullet }

    public enum TextWrappingType { Square, Tight, Through, TopAndBottom, BehindText, InFrontOfText, Inline }

    public enum ShapeRelativeHorizontalPosition { Page, Character, Column, Margin, LeftMargin, RightMargin, InsideMargin, OutsideMargin }

    public enum BorderLineStyle { None, Single, Thick, Double, Dotted, Dashed }

    public enum TableLayoutType { Autofit, Fixed }

    public enum WidthType { None, Auto, FiftiethsOfPercent, Fixed }

    public enum TableRowAlignment { Left, Center, Right }

    /// <summary>A place in the text; it moves when text is inserted at or before it.</summary>
    public class DocumentPosition
    {
        internal int Value;

        internal DocumentPosition(SubDocument owner, int value)
        {
            Value = value;
            owner.Track(this);
        }

        public int ToInt()
        {
            return Value;
        }
    }

    public class DocumentRange
    {
        internal DocumentRange(SubDocument owner, int start, int end)
        {
            Start = new DocumentPosition(owner, start);
            End = new DocumentPosition(owner, end);
        }

        public DocumentPosition Start { get; }

        public DocumentPosition End { get; }
    }

    /// <summary>Character format of one character.</summary>
    internal class CharFormat
    {
        internal bool Bold;
        internal bool Italic;
        internal string FontName = "Calibri";
        internal float FontSize = 11;
        internal Color ForeColor = Color.Black;

        internal CharFormat Clone()
        {
            return (CharFormat)MemberwiseClone();
        }
    }

    internal class ParaFormat
    {
        internal ParagraphAlignment Alignment = ParagraphAlignment.Left;
        internal float LeftIndent;
        internal float FirstLineIndent;
        internal ParagraphFirstLineIndent FirstLineIndentType;
        internal NumberingList List;
        internal int ListLevel;

        internal ParaFormat Clone()
        {
            return (ParaFormat)MemberwiseClone();
        }
    }

    /// <summary>One character of the text. '\n' marks a paragraph end; a cell's last mark ends the cell.</summary>
    internal class Entry
    {
        internal char Ch;
        internal CharFormat Format;
        internal ParaFormat Para;
        internal TableCell Cell;
        internal bool IsCellEnd;

        internal bool IsParagraphMark => Ch == '\n';
    }

    public class CharacterProperties
    {
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public string FontName { get; set; }
        public float? FontSize { get; set; }
        public Color? ForeColor { get; set; }

        internal DocumentRange Range;

        internal void ApplyTo(CharFormat format)
        {
            if (Bold.HasValue)
                format.Bold = Bold.Value;
            if (Italic.HasValue)
                format.Italic = Italic.Value;
            if (FontName != null)
                format.FontName = FontName;
            if (FontSize.HasValue)
                format.FontSize = FontSize.Value;
            if (ForeColor.HasValue)
                format.ForeColor = ForeColor.Value;
        }
    }

    public class ParagraphProperties
    {
        public ParagraphAlignment? Alignment { get; set; }
        public float? LeftIndent { get; set; }
        public float? FirstLineIndent { get; set; }
        public ParagraphFirstLineIndent? FirstLineIndentType { get; set; }

        internal DocumentRange Range;

        internal void ApplyTo(ParaFormat format)
        {
            if (Alignment.HasValue)
                format.Alignment = Alignment.Value;
            if (LeftIndent.HasValue)
                format.LeftIndent = LeftIndent.Value;
            if (FirstLineIndent.HasValue)
                format.FirstLineIndent = FirstLineIndent.Value;
            if (FirstLineIndentType.HasValue)
                format.FirstLineIndentType = FirstLineIndentType.Value;
        }
    }

    /// <summary>A body or header text.</summary>
    public class SubDocument
    {
        internal readonly List<Entry> Entries = new List<Entry>();
        private readonly List<WeakReference> positions = new List<WeakReference>();

        internal SubDocument()
        {
            Entries.Add(new Entry { Ch = '\n', Format = new CharFormat(), Para = new ParaFormat() });
        }

        internal void Track(DocumentPosition position)
        {
            positions.Add(new WeakReference(position));
        }

        private void Shift(int from, int delta)
        {
            positions.RemoveAll(reference => !reference.IsAlive);
            foreach (WeakReference reference in positions) {
                if (reference.Target is DocumentPosition position && position.Value >= from)
                    position.Value += delta;
            }
        }

        private void RemoveAt(int index)
        {
            Entries.RemoveAt(index);
            foreach (WeakReference reference in positions) {
                if (reference.Target is DocumentPosition position && position.Value > index)
                    position.Value--;
            }
        }

        /// <summary>The whole text, up to after the last paragraph mark.</summary>
        public DocumentRange Range => new DocumentRange(this, 0, Entries.Count);

        /// <summary>Where text can go: at most just before the last paragraph mark.</summary>
        internal int Clamp(int position)
        {
            return Math.Max(0, Math.Min(position, Entries.Count - 1));
        }

        public DocumentPosition CreatePosition(int start)
        {
            return new DocumentPosition(this, Clamp(start));
        }

        public DocumentRange CreateRange(int start, int length)
        {
            int from = Clamp(start);
            return new DocumentRange(this, from, Math.Min(Entries.Count, from + Math.Max(0, length)));
        }

        internal int ParagraphMarkAt(int index)
        {
            while (!Entries[index].IsParagraphMark)
                index++;
            return index;
        }

        internal void InsertEntries(int at, List<Entry> added)
        {
            Entries.InsertRange(at, added);
            Shift(at, added.Count);
        }

        /// <summary>Inserts text; '\n' (or "\r\n") starts a new paragraph with the format of the one it splits.</summary>
        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            int at = Clamp(position.Value);
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            Entry mark = Entries[ParagraphMarkAt(at)];
            CharFormat format = (at > 0 && !Entries[at - 1].IsParagraphMark ? Entries[at - 1] : mark).Format;
            TableCell cell = Entries[at].Cell;
            List<Entry> added = new List<Entry>();
            foreach (char ch in text) {
                Entry entry = new Entry { Ch = ch, Format = format.Clone(), Cell = cell };
                if (entry.IsParagraphMark)
                    entry.Para = mark.Para.Clone();
                added.Add(entry);
            }
            InsertEntries(at, added);
            return new DocumentRange(this, at, at + added.Count);
        }

        public DocumentRange AppendText(string text)
        {
            return InsertText(CreatePosition(Entries.Count), text);
        }

        /// <summary>Puts the text in place of the range's text; table cell ends inside it stay.</summary>
        public DocumentRange Replace(DocumentRange range, string text)
        {
            int start = Clamp(range.Start.Value);
            int end = Math.Min(range.End.Value, Entries.Count - 1);
            // The new text takes the format of the first replaced character.
            CharFormat format = start < end && !Entries[start].IsParagraphMark ? Entries[start].Format : null;
            for (int i = end - 1; i >= start; i--) {
                if (!Entries[i].IsCellEnd)
                    RemoveAt(i);
            }
            DocumentRange inserted = InsertText(new DocumentPosition(this, start), text);
            if (format != null) {
                for (int i = inserted.Start.Value; i < inserted.End.Value; i++)
                    Entries[i].Format = format.Clone();
            }
            return inserted;
        }

        public CharacterProperties BeginUpdateCharacters(DocumentRange range)
        {
            return new CharacterProperties { Range = range };
        }

        public void EndUpdateCharacters(CharacterProperties properties)
        {
            int end = Math.Min(properties.Range.End.Value, Entries.Count);
            for (int i = properties.Range.Start.Value; i < end; i++) {
                CharFormat format = Entries[i].Format.Clone();
                properties.ApplyTo(format);
                Entries[i].Format = format;
            }
        }

        public ParagraphProperties BeginUpdateParagraphs(DocumentRange range)
        {
            return new ParagraphProperties { Range = range };
        }

        public void EndUpdateParagraphs(ParagraphProperties properties)
        {
            foreach (Entry mark in ParagraphMarks(properties.Range)) {
                ParaFormat format = mark.Para.Clone();
                properties.ApplyTo(format);
                mark.Para = format;
            }
        }

        /// <summary>The marks of the paragraphs the range touches.</summary>
        internal List<Entry> ParagraphMarks(DocumentRange range)
        {
            List<Entry> marks = new List<Entry>();
            int start = Clamp(range.Start.Value);
            int last = Clamp(Math.Max(start, range.End.Value - 1));
            for (int i = ParagraphMarkAt(start); ; i = ParagraphMarkAt(i + 1)) {
                marks.Add(Entries[i]);
                if (i >= last || i + 1 >= Entries.Count)
                    break;
            }
            return marks;
        }

        // Changes take effect at once; the pairs only bracket them as in the callers.
        public void BeginUpdate() { }

        public void EndUpdate() { }

        public ShapeCollection Shapes { get; } = new ShapeCollection();
    }

    public class Document : SubDocument
    {
        internal float PageWidth = 8.5f * 300, PageHeight = 11 * 300;
        internal float MarginLeft = 300, MarginRight = 300, MarginTop = 300, MarginBottom = 300;
        internal readonly List<AbstractNumberingList> AbstractLists = new List<AbstractNumberingList>();
        internal readonly List<NumberingList> Lists = new List<NumberingList>();

        public Document()
        {
            Sections = new SectionCollection(new Section());
            Paragraphs = new ParagraphCollection(this);
            Tables = new TableCollection(this);
            AbstractNumberingLists = new AbstractNumberingListCollection(this);
            NumberingLists = new NumberingListCollection(this);
        }

        public SectionCollection Sections { get; }

        public ParagraphCollection Paragraphs { get; }

        public TableCollection Tables { get; }

        public AbstractNumberingListCollection AbstractNumberingLists { get; }

        public NumberingListCollection NumberingLists { get; }
    }

    public class Section
    {
        internal readonly SubDocument Header = new SubDocument();

        public SubDocument BeginUpdateHeader()
        {
            return Header;
        }
    }

    public class SectionCollection
    {
        private readonly List<Section> sections;

        internal SectionCollection(params Section[] sections)
        {
            this.sections = sections.ToList();
        }

        public Section this[int index] => sections[index];
    }

    public class DocumentImageSource
    {
        internal readonly byte[] Png;

        private DocumentImageSource(byte[] png)
        {
            Png = png;
        }

        public static DocumentImageSource FromImage(Image image)
        {
            using (MemoryStream stream = new MemoryStream()) {
                image.Save(stream, ImageFormat.Png);
                return new DocumentImageSource(stream.ToArray());
            }
        }
    }

    /// <summary>A floating picture; Size and Offset in document units.</summary>
    public class Shape
    {
        internal DocumentImageSource Image;

        public SizeF Size { get; set; }
        public TextWrappingType TextWrapping { get; set; } = TextWrappingType.InFrontOfText;
        public ShapeRelativeHorizontalPosition RelativeHorizontalPosition { get; set; } = ShapeRelativeHorizontalPosition.Column;
        public PointF Offset { get; set; }
    }

    public class ShapeCollection : IEnumerable<Shape>
    {
        private readonly List<Shape> shapes = new List<Shape>();

        /// <summary>Adds the picture at its own size (96 dpi).</summary>
        public Shape InsertPicture(DocumentPosition position, DocumentImageSource image)
        {
            SizeF size;
            using (Image picture = System.Drawing.Image.FromStream(new MemoryStream(image.Png)))
                size = new SizeF(picture.Width * 300f / 96, picture.Height * 300f / 96);
            Shape shape = new Shape { Image = image, Size = size };
            shapes.Add(shape);
            return shape;
        }

        public IEnumerator<Shape> GetEnumerator() => shapes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ParagraphCollection
    {
        private readonly Document document;

        internal ParagraphCollection(Document document)
        {
            this.document = document;
        }

        public void AddParagraphsToList(DocumentRange range, NumberingList list, int levelIndex)
        {
            foreach (Entry mark in document.ParagraphMarks(range)) {
                ParaFormat format = mark.Para.Clone();
                format.List = list;
                format.ListLevel = levelIndex;
                mark.Para = format;
            }
        }
    }

    public class ListLevel
    {
        public ParagraphProperties ParagraphProperties { get; } = new ParagraphProperties();
        public CharacterProperties CharacterProperties { get; } = new CharacterProperties();
        /// <summary>The bullet, or a number format such as "%1.".</summary>
        public string DisplayFormatString { get; set; } = "%1.";
    }

    public class AbstractNumberingList
    {
        internal AbstractNumberingList(int index)
        {
            Index = index;
            Levels = Enumerable.Range(0, 9).Select(i => new ListLevel()).ToArray();
        }

        public int Index { get; }

        public NumberingType NumberingType { get; set; }

        public ListLevel[] Levels { get; }
    }

    public class NumberingList
    {
        internal NumberingList(int index, AbstractNumberingList abstractList)
        {
            Index = index;
            AbstractNumberingList = abstractList;
        }

        public int Index { get; }

        public AbstractNumberingList AbstractNumberingList { get; }
    }

    public class AbstractNumberingListCollection
    {
        private readonly Document document;

        internal AbstractNumberingListCollection(Document document)
        {
            this.document = document;
        }

        public AbstractNumberingList Add()
        {
            AbstractNumberingList list = new AbstractNumberingList(document.AbstractLists.Count);
            document.AbstractLists.Add(list);
            return list;
        }
    }

    public class NumberingListCollection
    {
        private readonly Document document;

        internal NumberingListCollection(Document document)
        {
            this.document = document;
        }

        /// <summary>A list instance of the abstract list at <paramref name="abstractNumberingListIndex"/>.</summary>
        public NumberingList Add(int abstractNumberingListIndex)
        {
            NumberingList list = new NumberingList(document.Lists.Count, document.AbstractLists[abstractNumberingListIndex]);
            document.Lists.Add(list);
            return list;
        }
    }
}
