// Stand-in for R.NET's graphics device interface (namespace RDotNet.Graphics), which is not
// served: the types a custom R graphics device (the editor's GraphPanel) implements and receives.
// Only the members the editor uses are here.
using System.Collections.Generic;

namespace RDotNet.Graphics
{
    /// <summary>An R graphics device: R calls it to draw a plot.</summary>
    public interface IGraphicsDevice
    {
        string Name { get; }

        Rectangle GetSize(GraphicsContext context, DeviceDescription description);

        bool ConfirmNewFrame(DeviceDescription description);

        void DrawCircle(Point center, double radius, GraphicsContext context, DeviceDescription description);

        void Clip(Rectangle rectangle, DeviceDescription description);

        Point? GetLocation(DeviceDescription description);

        void DrawLine(Point source, Point destination, GraphicsContext context, DeviceDescription description);

        MetricsInfo GetMetricInfo(int character, GraphicsContext context, DeviceDescription description);

        void DrawPolygon(IEnumerable<Point> points, GraphicsContext context, DeviceDescription description);

        void DrawPolyline(IEnumerable<Point> points, GraphicsContext context, DeviceDescription description);

        void DrawRectangle(Rectangle rectangle, GraphicsContext context, DeviceDescription description);

        void DrawPath(IEnumerable<IEnumerable<Point>> points, bool winding, GraphicsContext context, DeviceDescription description);

        void DrawRaster(Raster raster, Rectangle destination, double rotation, bool interpolated, GraphicsContext context, DeviceDescription description);

        Raster Capture(DeviceDescription description);

        double MeasureWidth(string s, GraphicsContext context, DeviceDescription description);

        void DrawText(string s, Point location, double rotation, double adjustment, GraphicsContext context, DeviceDescription description);

        void OnActivated(DeviceDescription description);

        void OnDeactivated(DeviceDescription description);

        void OnNewPageRequested(GraphicsContext context, DeviceDescription description);

        Rectangle OnResized(DeviceDescription description);

        void OnClosed(DeviceDescription description);

        void OnDrawStarted(DeviceDescription description);

        void OnDrawStopped(DeviceDescription description);
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    /// <summary>A rectangle in device units, y growing upwards (Top is above Bottom).</summary>
    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left => X;

        public double Right => X + Width;

        public double Bottom => Y;

        public double Top => Y + Height;
    }

    public struct Color
    {
        public byte Alpha { get; set; }

        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }
    }

    public enum FontFace
    {
        Plain = 1,
        Bold = 2,
        Italic = 3,
        BoldItalic = 4,
    }

    /// <summary>The pen and font R draws with.</summary>
    public class GraphicsContext
    {
        public Color Foreground { get; set; }

        public FontFace FontFace { get; set; }

        public double FontSizeInPoints { get; set; }

        public double CharacterExpansion { get; set; }
    }

    /// <summary>The device's drawing area as R knows it.</summary>
    public class DeviceDescription
    {
        public Rectangle Bounds { get; set; }

        public Rectangle ClipBounds { get; set; }
    }

    public class MetricsInfo
    {
        public double Ascent { get; set; }

        public double Descent { get; set; }

        public double Width { get; set; }
    }

    /// <summary>A bitmap R hands to the device.</summary>
    public class Raster
    {
    }
}
