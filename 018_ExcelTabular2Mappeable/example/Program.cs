// Example: ExcelTabular2Mappeable (018) exports a small table (parts and their counts) to the
// .xlsx file named as argument: a styled sheet with the logo at A1 and the header at row 4.
using System;
using System.Data;
using System.IO;
using ExcelTabular2Mappeable;

static class Program
{
    static int Main(string[] args)
    {
        string file = args.Length > 0 ? args[0] : "parts.xlsx";
        DataTable table = new DataTable("Parts");
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Count", typeof(int));
        table.Rows.Add("bolt", 12);
        table.Rows.Add("nut", 12);
        table.Rows.Add("washer", 24);
        if (!ExcelTabular2MappeableProcessor.ExportThisDataTable(file, table, out string error))
        {
            Console.WriteLine("Export failed: " + error);
            return 1;
        }
        Console.WriteLine("Exported {0} rows of {1} columns to {2} ({3} bytes)", table.Rows.Count, table.Columns.Count, file, new FileInfo(file).Length);
        return 0;
    }
}
