// Stand-in for the DevExpress spreadsheet document API (DevExpress.Spreadsheet, not served): a
// workbook kept in a ClosedXML XLWorkbook, with only the members knowledgeMANAGER's exporter and
// ExcelTabular2Mappeable call. Indexes are zero-based as in the callers; sizes follow Workbook.Unit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using DevExpress.Office;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx }

    public enum BorderLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair }

    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Fill, Justify, Distributed }

    public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }

    /// <summary>A workbook; the document behind the spreadsheet control too.</summary>
    public class Workbook : IDisposable
    {
        internal XLWorkbook Book;
        private readonly Dictionary<IXLWorksheet, Worksheet> sheets = new Dictionary<IXLWorksheet, Worksheet>();

        public Workbook()
        {
            CreateNewDocument();
        }

        public DocumentUnit Unit { get; set; } = DocumentUnit.Document;

        public WorksheetCollection Worksheets => new WorksheetCollection(this);

        internal Worksheet Wrap(IXLWorksheet sheet)
        {
            if (!sheets.TryGetValue(sheet, out Worksheet worksheet)) {
                worksheet = new Worksheet(this, sheet);
                sheets[sheet] = worksheet;
            }
            return worksheet;
        }

        public void CreateNewDocument()
        {
            Book?.Dispose();
            sheets.Clear();
            Book = new XLWorkbook();
            Book.AddWorksheet("Sheet1");
        }

        /// <summary>
        /// The format argument is ignored and the stream is always read as xlsx through ClosedXML,
        /// whereas DevExpress reads the document in the format it is given.
        /// </summary>
        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            Book?.Dispose();
            sheets.Clear();
            // Read whole into memory: the caller may close its stream before saving.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            // The sheets are copied into a new workbook: ClosedXML loses the image link when a
            // picture of a loaded file is deleted and another one added.
            Book = new XLWorkbook();
            using (XLWorkbook loaded = new XLWorkbook(copy)) {
                foreach (IXLWorksheet sheet in loaded.Worksheets) {
                    IXLWorksheet added = sheet.CopyTo(Book, sheet.Name);
                    if (sheet.TabActive)
                        added.SetTabActive();
                }
            }
        }

        // Updates are applied at once; the pair only brackets them as in the callers.
        public void BeginUpdate() { }

        public void EndUpdate() { }

        public void Calculate()
        {
            Book.RecalculateAllFormulas();
        }

        /// <summary>
        /// The format argument is ignored and the workbook is always written as xlsx, whereas
        /// DevExpress saves in the format it is given.
        /// </summary>
        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            Book.SaveAs(stream);
        }

        public void SaveDocument(string fileName)
        {
            Book.SaveAs(fileName);
        }

        public void Dispose()
        {
            Book?.Dispose();
        }
    }

    public class WorksheetCollection
    {
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public Worksheet this[int index] => workbook.Wrap(workbook.Book.Worksheet(index + 1));

        public Worksheet ActiveWorksheet
        {
            get {
                IXLWorksheet sheet = workbook.Book.Worksheets.FirstOrDefault(s => s.TabActive) ?? workbook.Book.Worksheets.FirstOrDefault();
                return sheet == null ? null : workbook.Wrap(sheet);
            }
        }
    }

    public class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        public string Name { get => Sheet.Name; set => Sheet.Name = value; }

        public Cell this[int rowIndex, int columnIndex] => new Cell(this, Sheet.Cell(rowIndex + 1, columnIndex + 1));

        public CellCollection Cells => new CellCollection(this);

        public ColumnCollection Columns => new ColumnCollection(this);

        public RowCollection Rows => new RowCollection(this);

        public PictureCollection Pictures => new PictureCollection(this);

        public WorksheetView ActiveView => new WorksheetView(Sheet);

        /// <summary>From A1 to the last cell that holds a value.</summary>
        public CellRange GetDataRange()
        {
            IXLCell last = Sheet.LastCellUsed();
            return last == null ? new CellRange(this, Sheet.Range(1, 1, 1, 1)) : new CellRange(this, Sheet.Range(1, 1, last.Address.RowNumber, last.Address.ColumnNumber));
        }

        /// <summary>The cells with values or formats; null when there are none.</summary>
        public CellRange GetUsedRange()
        {
            IXLRange used = Sheet.RangeUsed(XLCellsUsedOptions.All);
            return used == null ? null : new CellRange(this, used);
        }

        /// <summary>Ranges by A1 reference, e.g. Range["A1:G1"].</summary>
        public RangeProvider Range => new RangeProvider(this);
    }

    public class RangeProvider
    {
        private readonly Worksheet worksheet;

        internal RangeProvider(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public CellRange this[string reference] => new CellRange(worksheet, worksheet.Sheet.Range(reference));
    }

    public class CellCollection
    {
        private readonly Worksheet worksheet;

        internal CellCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Cell this[int rowIndex, int columnIndex] => worksheet[rowIndex, columnIndex];
    }

    public class WorksheetView
    {
        private readonly IXLWorksheet sheet;

        internal WorksheetView(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public bool ShowGridlines { get => sheet.ShowGridLines; set => sheet.ShowGridLines = value; }
    }

    /// <summary>A rectangle of cells; formatting set on it applies to each of its cells.</summary>
    public class CellRange
    {
        internal readonly Worksheet Worksheet;
        internal readonly IXLRange XRange;

        internal CellRange(Worksheet worksheet, IXLRange range)
        {
            Worksheet = worksheet;
            XRange = range;
        }

        public Color FillColor
        {
            get => XRange.Style.Fill.BackgroundColor.Color;
            set => XRange.Style.Fill.BackgroundColor = XLColor.FromColor(value);
        }

        public SpreadsheetFont Font => new SpreadsheetFont(XRange);

        public Borders Borders => new Borders(XRange);

        public Alignment Alignment => new Alignment(XRange);

        /// <summary>Height of every row of the range, in the workbook's unit.</summary>
        public double RowHeight
        {
            get => Units.FromPoints(Worksheet.Sheet.Row(XRange.RangeAddress.FirstAddress.RowNumber).Height, Worksheet.Workbook.Unit);
            set {
                foreach (IXLRangeRow row in XRange.Rows())
                    Worksheet.Sheet.Row(row.RowNumber()).Height = Units.ToPoints(value, Worksheet.Workbook.Unit);
            }
        }

        /// <summary>Width of every column of the range, in the workbook's unit.</summary>
        public double ColumnWidth
        {
            get => Units.FromPoints(Units.CharactersToPoints(Worksheet.Sheet.Column(XRange.RangeAddress.FirstAddress.ColumnNumber).Width), Worksheet.Workbook.Unit);
            set {
                foreach (IXLRangeColumn column in XRange.Columns())
                    Worksheet.Sheet.Column(column.ColumnNumber()).Width = Units.PointsToCharacters(Units.ToPoints(value, Worksheet.Workbook.Unit));
            }
        }

        public Formatting BeginUpdateFormatting()
        {
            return new Formatting(this);
        }

        /// <summary>Lines between the cells of the range (not around it).</summary>
        public void SetInsideBorders(Color color, BorderLineStyle style)
        {
            XRange.Style.Border.InsideBorder = Borders.ToXL(style);
            if (!color.IsEmpty)
                XRange.Style.Border.InsideBorderColor = XLColor.FromColor(color);
        }

        /// <summary>Removes the cells, shifting those below up.</summary>
        public void Delete()
        {
            XRange.Delete(XLShiftDeletedCells.ShiftCellsUp);
        }

        public void ClearFormats()
        {
            XRange.Clear(XLClearOptions.AllFormats);
        }
    }

    public class Cell : CellRange
    {
        internal readonly IXLCell XCell;

        internal Cell(Worksheet worksheet, IXLCell cell) : base(worksheet, cell.AsRange())
        {
            XCell = cell;
        }

        public CellValue Value
        {
            get => new CellValue(XCell.Value);
            set => XCell.Value = value == null ? Blank.Value : value.XValue;
        }

        public void SetValue(object value)
        {
            Value = CellValue.FromObject(value);
        }

        /// <summary>Takes the text as typed in: numbers, dates and booleans become such values.</summary>
        public void SetValueFromText(string text)
        {
            // Text that begins with an equals sign is stored as plain text here rather than as a
            // formula, unlike DevExpress. Numbers and dates are parsed with the current culture
            // and booleans with bool.TryParse, in that order, so text that reads as a number never
            // becomes a date.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                XCell.Value = number;
            else if (bool.TryParse(text, out bool boolean))
                XCell.Value = boolean;
            else if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                XCell.Value = date;
            else
                XCell.Value = text;
        }
    }

    /// <summary>A cell value: text, number, boolean, date or empty.</summary>
    public class CellValue
    {
        internal readonly XLCellValue XValue;

        internal CellValue(XLCellValue value)
        {
            XValue = value;
        }

        public static CellValue FromObject(object value)
        {
            switch (value) {
                case null: return new CellValue(Blank.Value);
                case DBNull _: return new CellValue(Blank.Value);
                case string text: return text;
                case bool boolean: return boolean;
                case DateTime date: return date;
                case TimeSpan span: return new CellValue(span);
                case char character: return character.ToString();
                case IConvertible number when number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.Decimal:
                    return Convert.ToDouble(number);
                default: return value.ToString();
            }
        }

        public override string ToString()
        {
            return XValue.ToString();
        }

        public static implicit operator CellValue(string value) => new CellValue(value == null ? Blank.Value : (XLCellValue)value);

        public static implicit operator CellValue(double value) => new CellValue(value);

        public static implicit operator CellValue(bool value) => new CellValue(value);

        public static implicit operator CellValue(DateTime value) => new CellValue(value);
    }

    public class Formatting
    {
        private readonly CellRange range;

        internal Formatting(CellRange range)
        {
            this.range = range;
        }

        public Color FillColor { get => range.FillColor; set => range.FillColor = value; }

        public SpreadsheetFont Font => range.Font;

        public Borders Borders => range.Borders;

        public Alignment Alignment => range.Alignment;
    }

    public class SpreadsheetFont
    {
        private readonly IXLRange range;

        internal SpreadsheetFont(IXLRange range)
        {
            this.range = range;
        }

        public bool Bold { get => range.Style.Font.Bold; set => range.Style.Font.Bold = value; }

        public Color Color
        {
            get => range.Style.Font.FontColor.Color;
            set => range.Style.Font.FontColor = XLColor.FromColor(value);
        }
    }

    public class Alignment
    {
        private readonly IXLRange range;

        internal Alignment(IXLRange range)
        {
            this.range = range;
        }

        public SpreadsheetHorizontalAlignment Horizontal
        {
            get => (SpreadsheetHorizontalAlignment)Enum.Parse(typeof(SpreadsheetHorizontalAlignment), range.Style.Alignment.Horizontal.ToString());
            set => range.Style.Alignment.Horizontal = (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), value.ToString());
        }

        public SpreadsheetVerticalAlignment Vertical
        {
            get => (SpreadsheetVerticalAlignment)Enum.Parse(typeof(SpreadsheetVerticalAlignment), range.Style.Alignment.Vertical.ToString());
            set => range.Style.Alignment.Vertical = (XLAlignmentVerticalValues)Enum.Parse(typeof(XLAlignmentVerticalValues), value.ToString());
        }

        public bool WrapText { get => range.Style.Alignment.WrapText; set => range.Style.Alignment.WrapText = value; }

        public bool ShrinkToFit { get => range.Style.Alignment.ShrinkToFit; set => range.Style.Alignment.ShrinkToFit = value; }
    }

    public class Borders
    {
        private readonly IXLRange range;

        internal Borders(IXLRange range)
        {
            this.range = range;
        }

        /// <summary>Lines around and between all cells of the range. An empty colour keeps the automatic one.</summary>
        public void SetAllBorders(Color color, BorderLineStyle style)
        {
            IXLBorder border = range.Style.Border;
            border.OutsideBorder = ToXL(style);
            border.InsideBorder = ToXL(style);
            if (!color.IsEmpty) {
                border.OutsideBorderColor = XLColor.FromColor(color);
                border.InsideBorderColor = XLColor.FromColor(color);
            }
        }

        internal static XLBorderStyleValues ToXL(BorderLineStyle style)
        {
            return (XLBorderStyleValues)Enum.Parse(typeof(XLBorderStyleValues), style.ToString());
        }
    }

    public class Row
    {
        private readonly Worksheet worksheet;
        private readonly IXLRow row;

        internal Row(Worksheet worksheet, IXLRow row)
        {
            this.worksheet = worksheet;
            this.row = row;
        }

        public double RowHeight
        {
            get => Units.FromPoints(row.Height, worksheet.Workbook.Unit);
            set => row.Height = Units.ToPoints(value, worksheet.Workbook.Unit);
        }

        public void ClearFormats()
        {
            row.Clear(XLClearOptions.AllFormats);
        }
    }

    public class RowCollection
    {
        private readonly Worksheet worksheet;

        internal RowCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Row this[int index] => new Row(worksheet, worksheet.Sheet.Row(index + 1));

        /// <summary>Inserts <paramref name="count"/> empty rows before row <paramref name="index"/>.</summary>
        public void Insert(int index, int count)
        {
            worksheet.Sheet.Row(index + 1).InsertRowsAbove(count);
        }
    }

    public class Column
    {
        private readonly Worksheet worksheet;
        private readonly IXLColumn column;

        internal Column(Worksheet worksheet, IXLColumn column)
        {
            this.worksheet = worksheet;
            this.column = column;
        }

        /// <summary>The cell of this column in row <paramref name="rowIndex"/>.</summary>
        public Cell this[int rowIndex] => new Cell(worksheet, column.Cell(rowIndex + 1));
    }

    public class ColumnCollection
    {
        private readonly Worksheet worksheet;

        internal ColumnCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Column this[string columnLetter] => new Column(worksheet, worksheet.Sheet.Column(columnLetter));

        /// <summary>Fits the widths of the columns from first to last to their contents.</summary>
        public void AutoFit(int first, int last)
        {
            worksheet.Sheet.Columns(first + 1, last + 1).AdjustToContents();
        }
    }

    /// <summary>An image to place on a sheet, kept as PNG bytes.</summary>
    public class SpreadsheetImageSource
    {
        internal readonly byte[] Png;

        private SpreadsheetImageSource(byte[] png)
        {
            Png = png;
        }

        public static SpreadsheetImageSource FromImage(Image image)
        {
            using (MemoryStream stream = new MemoryStream()) {
                image.Save(stream, ImageFormat.Png);
                return new SpreadsheetImageSource(stream.ToArray());
            }
        }
    }

    /// <summary>
    /// This stub's picture has no public members, while the DevExpress picture exposes its
    /// position, size and other settings.
    /// </summary>
    public class Picture
    {
        internal readonly IXLPicture XPicture;

        internal Picture(IXLPicture picture)
        {
            XPicture = picture;
        }
    }

    public class PictureCollection
    {
        private readonly Worksheet worksheet;

        internal PictureCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        /// <summary>Places the image with its top left corner on the cell, at its own size.</summary>
        public Picture AddPicture(SpreadsheetImageSource source, Cell topLeftCell)
        {
            IXLPicture picture = worksheet.Sheet.AddPicture(new MemoryStream(source.Png), XLPictureFormat.Png);
            picture.MoveTo(topLeftCell.XCell);
            return new Picture(picture);
        }

        public void Clear()
        {
            foreach (IXLPicture picture in worksheet.Sheet.Pictures.ToList())
                picture.Delete();
        }
    }
}
