// Stand-in for the DevExpress WPF SpreadsheetControl (DevExpress.Xpf.Spreadsheet, not served): the
// control's document side only (a DevExpress.Spreadsheet.Workbook), with no window part, so a
// caller that uses it to build a file runs without WPF.
using System.IO;
using DevExpress.Spreadsheet;

namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl
    {
        public Workbook Document { get; } = new Workbook();

        public void CreateNewDocument()
        {
            Document.CreateNewDocument();
        }

        public bool LoadDocument(Stream stream, DocumentFormat format)
        {
            Document.LoadDocument(stream, format);
            return true;
        }
    }
}
