// Stand-in for DevExpress.Office (not served): the measure unit a spreadsheet's sizes are given in.
using System;

namespace DevExpress.Office
{
    /// <summary>Unit of RowHeight/ColumnWidth; Document is 1/300 inch.</summary>
    public enum DocumentUnit { Document, Inch, Millimeter, Centimeter, Point }

    internal static class Units
    {
        internal static double ToPoints(double value, DocumentUnit unit)
        {
            switch (unit) {
                case DocumentUnit.Point: return value;
                case DocumentUnit.Inch: return value * 72;
                case DocumentUnit.Millimeter: return value * 72 / 25.4;
                case DocumentUnit.Centimeter: return value * 72 / 2.54;
                default: return value * 72 / 300;
            }
        }

        internal static double FromPoints(double points, DocumentUnit unit)
        {
            return points / ToPoints(1, unit);
        }

        // Spreadsheet column widths count characters of the default font (7 pixels, 5 of padding).
        internal static double PointsToCharacters(double points)
        {
            return Math.Max(0, (points * 96 / 72 - 5) / 7);
        }

        internal static double CharactersToPoints(double characters)
        {
            return (characters * 7 + 5) * 72 / 96;
        }
    }
}
