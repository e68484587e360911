// Stand-in for the DevExpress PDF export options (DevExpress.XtraPrinting, not served): what
// RichEditDocumentServer.ExportToPdf reads (title, compression); the JPEG quality is kept but
// pictures are embedded as given.
namespace DevExpress.XtraPrinting
{
    public enum PdfJpegImageQuality { Lowest, Low, Medium, High, Highest }

    public class PdfDocumentOptions
    {
        public string Title { get; set; }
    }

    public class PdfExportOptions
    {
        public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();

        public bool Compressed { get; set; } = true;

        public PdfJpegImageQuality ImageQuality { get; set; } = PdfJpegImageQuality.High;
    }
}
