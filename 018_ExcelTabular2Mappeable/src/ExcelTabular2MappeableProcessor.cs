/*
 * Writes a DataTable to an .xlsx file through a DevExpress spreadsheet control. If the file is
 * missing, a new document is created. If it exists, the file is loaded and the used range and
 * pictures of its active sheet are cleared. Column names become a styled header row, and the data
 * rows follow. Three blank rows are then inserted above the table, a logo is placed at the
 * top-left cell, and the document is saved back to the same path. The result is a bool, and
 * failures return a resource message through errorAsString.
 */
using DevExpress.Spreadsheet;
using ExcelTabular2Mappeable.Properties;
using ReuseDesign.Icons;
using System.Data;
using System.Drawing;
using System.IO;

namespace ExcelTabular2Mappeable
{
    public class ExcelTabular2MappeableProcessor
    {
        /// <summary>
        /// This functions take a datatable and export it to excel file
        /// </summary>
        public static bool ExportThisDataTable(string filePath, DataTable dataTable, out string errorAsString, bool containsSubheader = false)
        {
            // Stays null when the export succeeds; each failure path sets it to a resource
            // message.
            errorAsString = null;
            bool toReturn = false;

            if (dataTable != null && !string.IsNullOrWhiteSpace(filePath))
            {
                try
                {
                    // Opening an existing file with FileMode.Open and disposing it at once only
                    // tests whether it can be opened; any exception here is reported as the file
                    // being in use.
                    if (File.Exists(filePath))
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                        {

                        }
                    }
                }
                catch
                {
                    errorAsString = Resources.FILEINUSEEXCEPTION;
                    return false;
                }

                // Kept for the AutoFit range after the rows are written.
                int dataColumnCount = dataTable.Columns.Count;

                var spreadsheetControl = new DevExpress.Xpf.Spreadsheet.SpreadsheetControl();
                DevExpress.Spreadsheet.Worksheet worksheet = null;

                string worksheetName;

                if (!File.Exists(filePath))
                {
                    //Create File
                    spreadsheetControl.CreateNewDocument();
                }
                else
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                    {
                        //Open file
                        try
                        {
                            // Any load failure, whatever its cause, is reported with the same
                            // file-in-use message.
                            spreadsheetControl.LoadDocument(fileStream, DocumentFormat.Xlsx);
                        }
                        catch
                        {
                            errorAsString = Resources.FILEINUSEEXCEPTION;
                            return false;
                        }

                        worksheet = spreadsheetControl.Document.Worksheets.ActiveWorksheet;

                        if (worksheet != null)
                        {
                            // Clearing the used range stops old cells beyond the new table's size
                            // from staying in the saved file.
                            CellRange allused = worksheet.GetUsedRange();

                            if (allused != null)
                                allused.Delete();
                        }

                        worksheet.Pictures.Clear();
                    }
                }

                // A blank TableName falls back to the fixed sheet name "Worksheet".
                if (!string.IsNullOrWhiteSpace(dataTable.TableName))
                {
                    worksheetName = dataTable.TableName;
                }
                else
                {
                    worksheetName = "Worksheet";
                }

                // Read again here because the new-document branch never assigned a worksheet.
                worksheet = spreadsheetControl.Document.Worksheets.ActiveWorksheet;
                worksheet.ActiveView.ShowGridlines = false;

                if (worksheet != null)
                {
                    worksheet.Name = worksheetName;

                    // At least one column is required; a table with zero rows still produces a
                    // header-only sheet.
                    if (dataTable.Columns != null && dataTable.Columns.Count > 0)
                    {

                        int columnIndex = 0;

                        foreach (DataColumn column in dataTable.Columns)
                        {
                            // The header goes in row 0, one cell per column, in the table's column
                            // order.
                            worksheet[0, columnIndex].SetValueFromText(column.ColumnName);
                            worksheet[0, columnIndex].Borders.SetAllBorders(Color.Black, BorderLineStyle.Thin);

                            worksheet[0, columnIndex].SetInsideBorders(Color.Black, BorderLineStyle.Thin);

                            worksheet[0, columnIndex].FillColor = Color.LightSteelBlue;
                            worksheet[0, columnIndex].Font.Color = Color.Black;
                            worksheet[0, columnIndex].Font.Bold = true;
                            columnIndex++;
                        }

                        // Data starts at row 1, so a table of three rows fills rows 1 to 3 before
                        // the insert below.
                        int rowIndex = 1;

                        foreach (DataRow row in dataTable.Rows)
                        {
                            columnIndex = 0;

                            foreach (var item in row.ItemArray)
                            {
                                worksheet[rowIndex, columnIndex].SetValue(item);
                                // When containsSubheader is set, only the first data row gets
                                // borders and a dark blue fill.
                                if (rowIndex == 1 & containsSubheader ==true)
                                {
                                    worksheet[rowIndex, columnIndex].Borders.SetAllBorders(Color.Black, BorderLineStyle.Thin);
                                    worksheet[rowIndex, columnIndex].SetInsideBorders(Color.Black, BorderLineStyle.Thin);
                                    worksheet[rowIndex, columnIndex].FillColor = Color.DarkBlue;
                                }
                                columnIndex++;
                            }

                            rowIndex++;
                        }

                        // Sizes columns 0 through count minus 1; for four columns, that is columns
                        // 0 to 3.
                        worksheet.Columns.AutoFit(0, dataColumnCount - 1);


                        //give space for titles and logo
                        worksheet.Rows.Insert(0, 3);

                        //clear formats of the inserted rows
                        worksheet.Rows[0].ClearFormats();
                        // Rows 0 to 2 are the newly inserted rows, so the header now sits at row 3
                        // and data starts at row 4.
                        worksheet.Rows[1].ClearFormats();
                        worksheet.Rows[2].ClearFormats();


                        // The logo is anchored at cell A1 inside the blank band left by the
                        // inserted rows.
                        SpreadsheetImageSource logoResult = SpreadsheetImageSource.FromImage(RdImage.GetImage("Reuse/ReuseIcon"));
                        worksheet.Pictures.AddPicture(logoResult, worksheet.Cells[0, 0]);

                        //Save Excel
                        try
                        {
                            // Overwrites the file at filePath; any save failure is reported as the
                            // file being in use.
                            spreadsheetControl.Document.SaveDocument(filePath);
                        }
                        catch
                        {
                            errorAsString = Resources.FILEINUSEEXCEPTION;
                            return false;
                        }
                        toReturn = true;
                    }
                    else
                    {
                        // Returned when the table has no columns.
                        errorAsString = Resources.ROWSANDCOLUMNSEXCEPTIOn;
                    }
                }
                else
                {
                    // Returned when the control gives no active worksheet.
                    errorAsString = Resources.ROWSANDCOLUMNSEXCEPTIOn;
                }
            }
            else
            {
                // Returned when the table is null or the path is null, empty or whitespace.
                errorAsString = Resources.FIlePATHORSOURCEELEMENTSDOESNTEXIST;
            }

            return toReturn;
        }
    }
}
