// Stand-in for the MSAGL drawing attributes (Color, Shape, Label, NodeAttr, EdgeAttr, GraphAttr),
// which are not served: only the members DisplayGraphControl and the editor's diagram use.
namespace Microsoft.Msagl.Drawing
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(byte r, byte g, byte b)
        {
            A = 255; R = r; G = g; B = b;
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color DarkRed { get { return new Color(139, 0, 0); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color AliceBlue { get { return new Color(240, 248, 255); } }
        public static Color YellowGreen { get { return new Color(154, 205, 50); } }
        public static Color LightSkyBlue { get { return new Color(135, 206, 250); } }
        public static Color LightGoldenrodYellow { get { return new Color(250, 250, 210); } }
    }

    /// <summary>
    /// There are only three shapes here; the MSAGL Shape enum has many more, such as Circle and
    /// Diamond.
    /// </summary>
    public enum Shape
    {
        Box,
        Ellipse,
        DoubleCircle
    }

    public class Label
    {
        public string Text;
        public Color FontColor = Color.Black;
    }

    public class NodeAttr
    {
        public Color Color = Color.Black;
        public Color FillColor = Color.White;
        public Shape Shape = Shape.Box;
        public double Padding = 2;
        public double LabelMargin = 1;
        public double XRadius, YRadius;
        public double LineWidth = 1;
    }

    public class EdgeAttr
    {
        public Color Color = Color.Black;
    }

    public class GraphAttr
    {
        public Color BackgroundColor = Color.White;
    }
}
