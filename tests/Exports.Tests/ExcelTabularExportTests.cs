/*
 * Tests the export of a DataTable to a styled Excel sheet, reading each file back with ClosedXML.
 * The sheet takes the table's name, keeps three rows for a logo picture, puts the bold, filled
 * header in row 4 and the data from row 5. A second export to the same path must replace the
 * content, and a file that is no workbook or a table without columns must fail with the matching
 * resource message. Each test writes to its own random path, which Dispose deletes.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using ExcelTabular2Mappeable;
using Xunit;

namespace Exports.Tests
{
    public class ExcelTabularExportTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// Builds a table named Parts whose Count column numbers the rows from 1.
        /// </summary>
        private static DataTable Parts(params string[] names)
        {
            DataTable table = new DataTable("Parts");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            for (int i = 0; i < names.Length; i++)
                table.Rows.Add(names[i], i + 1);
            return table;
        }

        [Fact]
        public void DataTableBecomesStyledSheetWithLogo()
        {
            // The error text is passed as the failure message.
            Assert.True(ExcelTabular2MappeableProcessor.ExportThisDataTable(file, Parts("bolt", "nut"), out string error), error);

            using (XLWorkbook book = new XLWorkbook(file)) {
                IXLWorksheet sheet = book.Worksheet("Parts");
                // Three rows are left free for the logo; the header is row 4.
                Assert.Equal("Name", sheet.Cell("A4").GetString());
                Assert.Equal("Count", sheet.Cell("B4").GetString());
                Assert.True(sheet.Cell("A4").Style.Font.Bold);
                Assert.Equal(Color.LightSteelBlue.ToArgb(), sheet.Cell("B4").Style.Fill.BackgroundColor.Color.ToArgb());
                Assert.Equal(XLBorderStyleValues.Thin, sheet.Cell("A4").Style.Border.BottomBorder);
                // Data starts at row 5, so the second part, "nut", is in row 6 with count 2.
                Assert.Equal("nut", sheet.Cell("A6").GetString());
                Assert.Equal(2, sheet.Cell("B6").GetDouble());
                Assert.False(sheet.ShowGridLines);
                IXLPicture logo = sheet.Pictures.Single();
                // The logo is anchored at the sheet's top left cell.
                Assert.Equal("A1", logo.TopLeftCell.Address.ToString());
            }
        }

        [Fact]
        public void ExportOverExistingFileReplacesItsContent()
        {
            Assert.True(ExcelTabular2MappeableProcessor.ExportThisDataTable(file, Parts("bolt", "nut", "washer"), out _));
            // The second export, of one part, overwrites the file of three parts.
            Assert.True(ExcelTabular2MappeableProcessor.ExportThisDataTable(file, Parts("pin"), out _));

            using (XLWorkbook book = new XLWorkbook(file)) {
                IXLWorksheet sheet = book.Worksheet("Parts");
                Assert.Equal("pin", sheet.Cell("A5").GetString());
                // Rows of the earlier, longer table must not remain.
                Assert.True(sheet.Cell("A6").IsEmpty());
                // Only one logo, not one per export.
                Assert.Single(sheet.Pictures);
            }
        }

        [Fact]
        public void ExistingFileThatIsNoWorkbookIsReportedAsError()
        {
            // A text file where a workbook is expected cannot be opened.
            File.WriteAllText(file, "parts");

            Assert.False(ExcelTabular2MappeableProcessor.ExportThisDataTable(file, Parts("bolt"), out string error));
            Assert.Equal(ExcelTabular2Mappeable.Properties.Resources.FILEINUSEEXCEPTION, error);
        }

        [Fact]
        public void TableWithoutColumnsWritesNoFile()
        {
            // An empty DataTable has no columns, which is refused before any file is written.
            Assert.False(ExcelTabular2MappeableProcessor.ExportThisDataTable(file, new DataTable(), out string error));
            Assert.Equal(ExcelTabular2Mappeable.Properties.Resources.ROWSANDCOLUMNSEXCEPTIOn, error);
            Assert.False(File.Exists(file));
        }
    }
}
