// Stand-in for the DevExpress rich-text tables (DevExpress.XtraRichEdit.API.Native, not served):
// a table lives in the document text, each cell being the characters that carry it, the last of
// them the cell's end mark. Only the members knowledgeMANAGER's exporter calls.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class TableCollection
    {
        private readonly Document document;

        internal TableCollection(Document document)
        {
            this.document = document;
        }

        /// <summary>Puts an empty table before the paragraph at the position (splitting it when the position is inside it).</summary>
        public Table Create(DocumentPosition position, int rowCount, int columnCount)
        {
            int at = document.Clamp(position.Value);
            if (at > 0 && !document.Entries[at - 1].IsParagraphMark) {
                document.InsertText(document.CreatePosition(at), "\n");
                at++;
            }
            Table table = new Table(document);
            List<Entry> added = new List<Entry>();
            for (int r = 0; r < rowCount; r++)
                added.AddRange(table.NewRow(columnCount, document.Entries[at].Format));
            document.InsertEntries(at, added);
            return table;
        }
    }

    public class Table
    {
        internal readonly Document Document;
        internal readonly List<TableRow> RowList = new List<TableRow>();

        internal Table(Document document)
        {
            Document = document;
            Rows = new TableRowCollection(this);
        }

        internal List<Entry> NewRow(int columnCount, CharFormat format)
        {
            TableRow row = new TableRow(this);
            RowList.Add(row);
            List<Entry> marks = new List<Entry>();
            for (int c = 0; c < columnCount; c++) {
                TableCell cell = new TableCell(row);
                row.CellList.Add(cell);
                marks.Add(new Entry { Ch = '\n', Format = format.Clone(), Para = new ParaFormat(), Cell = cell, IsCellEnd = true });
            }
            return marks;
        }

        internal int LastMarkIndex => RowList.Last().CellList.Last().MarkIndex;

        public TableCell this[int rowIndex, int columnIndex] => RowList[rowIndex].CellList[columnIndex];

        public TableRowCollection Rows { get; }

        public TableRow FirstRow => RowList[0];

        public TableLayoutType TableLayout { get; set; } = TableLayoutType.Autofit;

        public float PreferredWidth { get; set; }

        public WidthType PreferredWidthType { get; set; } = WidthType.Auto;

        /// <summary>Merges the cells of one column from the first cell's row to the last's.</summary>
        public void MergeCells(TableCell mergeFrom, TableCell mergeTo)
        {
            // Only the column of mergeFrom is merged, and only when mergeTo lies in a later row;
            // the merge is kept as a flag on each cell. Cells in one row, or a rectangle across
            // several columns, are left unmerged here, whereas DevExpress merges every cell of the
            // rectangle between the two cells.
            int column = mergeFrom.ColumnIndex;
            int first = mergeFrom.Row.Index, last = mergeTo.Row.Index;
            if (last <= first)
                return;
            this[first, column].VerticalMerge = VerticalMerge.Restart;
            for (int r = first + 1; r <= last; r++)
                this[r, column].VerticalMerge = VerticalMerge.Continue;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate are empty in this stub, so each change to the table takes
        /// effect at once; in DevExpress the pair locks the table against visual updates until
        /// EndUpdate is called.
        /// </summary>
        public void BeginUpdate() { }

        public void EndUpdate() { }
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        private readonly Table table;

        internal TableRowCollection(Table table)
        {
            this.table = table;
        }

        public TableRow this[int index] => table.RowList[index];

        public int Count => table.RowList.Count;

        /// <summary>Adds an empty row under the last one, with as many cells.</summary>
        public TableRow Append()
        {
            int at = table.LastMarkIndex + 1;
            Entry lastMark = table.Document.Entries[at - 1];
            table.Document.InsertEntries(at, table.NewRow(table.RowList.Last().CellList.Count, lastMark.Format));
            return table.RowList.Last();
        }

        public IEnumerator<TableRow> GetEnumerator() => table.RowList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableRow
    {
        internal readonly Table Table;
        internal readonly List<TableCell> CellList = new List<TableCell>();

        internal TableRow(Table table)
        {
            Table = table;
            Cells = new TableCellCollection(this);
        }

        public int Index => Table.RowList.IndexOf(this);

        public TableCellCollection Cells { get; }

        public TableRowAlignment TableRowAlignment { get; set; } = TableRowAlignment.Left;
    }

    public class TableCellCollection : IEnumerable<TableCell>
    {
        private readonly TableRow row;

        internal TableCellCollection(TableRow row)
        {
            this.row = row;
        }

        public TableCell this[int index] => row.CellList[index];

        public int Count => row.CellList.Count;

        public IEnumerator<TableCell> GetEnumerator() => row.CellList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal enum VerticalMerge { None, Restart, Continue }

    public class TableCell
    {
        internal readonly TableRow Row;
        internal VerticalMerge VerticalMerge;

        internal TableCell(TableRow row)
        {
            Row = row;
        }

        internal int ColumnIndex => Row.CellList.IndexOf(this);

        internal int MarkIndex => Row.Table.Document.Entries.FindIndex(entry => entry.IsCellEnd && entry.Cell == this);

        internal int StartIndex => Row.Table.Document.Entries.FindIndex(entry => entry.Cell == this);

        /// <summary>The cell's text, without its end mark.</summary>
        public DocumentRange ContentRange => new DocumentRange(Row.Table.Document, StartIndex, MarkIndex);

        /// <summary>The cell's text with its end mark.</summary>
        public DocumentRange Range => new DocumentRange(Row.Table.Document, StartIndex, MarkIndex + 1);

        public TableCellBorders Borders { get; } = new TableCellBorders();

        public Color BackgroundColor { get; set; } = Color.Empty;
    }

    public class TableCellBorders
    {
        public TableBorder Left { get; } = new TableBorder();
        public TableBorder Right { get; } = new TableBorder();
        public TableBorder Top { get; } = new TableBorder();
        public TableBorder Bottom { get; } = new TableBorder();
    }

    public class TableBorder
    {
        public BorderLineStyle LineStyle { get; set; } = BorderLineStyle.Single;
    }
}
