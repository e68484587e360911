// Stand-in for the MSAGL GDI viewer GViewer (not served): a plain Windows Forms control that has the
// graph model lay out the graph it is given, draws it, marks nodes and edges by a click, removes them,
// and saves the drawing as a PNG image or an SVG file. It has no toolbar.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Drawing;
using DColor = Microsoft.Msagl.Drawing.Color;
using MPoint = Microsoft.Msagl.Core.Geometry.Point;

namespace Microsoft.Msagl.GraphViewerGdi
{
    public class GViewer : Control
    {
        class ViewerNode : IViewerNode
        {
            public Node Node { get; set; }
            public bool MarkedForDragging { get; set; }
        }

        class ViewerEdge : IViewerEdge
        {
            public Edge Edge { get; set; }
            public bool MarkedForDragging { get; set; }
        }

        const float Margin = 10;

        Graph graph;
        readonly List<IViewerObject> entities = new List<IViewerObject>();

        public bool NeedToCalculateLayout = true;
        /// <summary>
        /// Both flags are only stored here and change nothing, since this control draws no toolbar.
        /// In MSAGL's GViewer they show or hide the toolbar and its layout settings button.
        /// </summary>
        public bool ToolBarIsVisible;
        public bool LayoutAlgorithmSettingsButtonVisible;

        /// <summary>
        /// The file the save handlers write to; when null they ask for it with a dialog.
        /// </summary>
        public string SaveFileName;

        public GViewer()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Graph Graph
        {
            get { return graph; }
            set
            {
                graph = value;
                entities.Clear();
                if (graph != null)
                {
                    if (NeedToCalculateLayout || graph.GeometryGraph == null)
                        graph.CreateLayout();
                    entities.AddRange(graph.Nodes.Select(n => (IViewerObject)new ViewerNode { Node = n }));
                    entities.AddRange(graph.Edges.Select(e => (IViewerObject)new ViewerEdge { Edge = e }));
                }
                Invalidate();
            }
        }

        public IEnumerable<IViewerObject> Entities
        {
            get { return entities; }
        }

        /// <summary>
        /// registerForUndo is ignored because this stub keeps no undo history, whereas MSAGL's
        /// GViewer can record the removal for undo.
        /// </summary>
        public void RemoveEdge(IViewerEdge edge, bool registerForUndo)
        {
            if (!entities.Remove(edge))
                return;
            graph.RemoveEdge(edge.Edge);
            Invalidate();
        }

        public void RemoveNode(IViewerNode node, bool registerForUndo)
        {
            graph.RemoveNode(node.Node);
            entities.RemoveAll(o => o == node || (o is IViewerEdge && (((IViewerEdge)o).Edge.SourceNode == node.Node || ((IViewerEdge)o).Edge.TargetNode == node.Node)));
            Invalidate();
        }

        // Maps a layout point (y grows upwards) to a drawing point in an area of the given size.
        Func<MPoint, PointF> Mapping(SizeF size)
        {
            var box = graph.GeometryGraph.BoundingBox;
            // The whole layout is always scaled to fit the area, keeping its aspect ratio, with no
            // zoom or pan as in MSAGL's GViewer. For example, a 400×200 layout in a 420×420
            // control gives min(400/400, 400/200) = 1.
            float scale = (float)Math.Min((size.Width - 2 * Margin) / Math.Max(box.Width, 1), (size.Height - 2 * Margin) / Math.Max(box.Height, 1));
            return p => new PointF(Margin + (float)(p.X - box.Left) * scale, Margin + (float)(box.Top - p.Y) * scale);
        }

        static PointF[] Points(ICurve curve, Func<MPoint, PointF> map, int count)
        {
            return Enumerable.Range(0, count + 1).Select(i => map(curve[curve.ParStart + (curve.ParEnd - curve.ParStart) * i / count])).ToArray();
        }

        static System.Drawing.Color ToGdi(DColor c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        bool IsMarked(object item)
        {
            return entities.Any(o => o.MarkedForDragging && ((o is IViewerNode && ((IViewerNode)o).Node == item) || (o is IViewerEdge && ((IViewerEdge)o).Edge == item)));
        }

        void Draw(Graphics g, SizeF size)
        {
            g.Clear(graph == null ? BackColor : ToGdi(graph.Attr.BackgroundColor));
            if (graph == null || graph.GeometryGraph == null)
                return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var map = Mapping(size);
            var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            foreach (Edge edge in graph.Edges)
            {
                var points = Points(edge.GeometryEdge.Curve, map, 20);
                using (var pen = new Pen(ToGdi(edge.Attr.Color), IsMarked(edge) ? 3 : 1) { CustomEndCap = new AdjustableArrowCap(4, 4) })
                    g.DrawLines(pen, points);
                // Edge labels sit at the curve's parameter midpoint, the middle of the 21 sampled
                // points, not at a label position computed by the layout as in MSAGL.
                if (edge.LabelText != null)
                    using (var brush = new SolidBrush(ToGdi(edge.Label.FontColor)))
                        g.DrawString(edge.LabelText, Font, brush, points[10], center);
            }
            foreach (Node node in graph.Nodes)
            {
                var points = Points(node.GeometryNode.BoundaryCurve, map, 40);
                using (var brush = new SolidBrush(ToGdi(node.Attr.FillColor)))
                    g.FillPolygon(brush, points);
                using (var pen = new Pen(ToGdi(node.Attr.Color), IsMarked(node) ? 3 : (float)node.Attr.LineWidth))
                    g.DrawPolygon(pen, points);
                using (var brush = new SolidBrush(ToGdi(node.Label.FontColor)))
                    g.DrawString(node.Label.Text, Font, brush, map(node.GeometryNode.Center), center);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, ClientSize);
        }

        // A left click marks or unmarks the node or edge under the mouse.
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || graph == null || graph.GeometryGraph == null)
                return;
            var map = Mapping(ClientSize);
            Func<PointF, bool> near = p => Math.Abs(p.X - e.X) < 5 && Math.Abs(p.Y - e.Y) < 5;
            foreach (IViewerObject o in entities.Where(o => o is IViewerNode).Concat(entities.Where(o => o is IViewerEdge)))
            {
                bool hit;
                if (o is IViewerNode)
                {
                    var box = ((IViewerNode)o).Node.GeometryNode.BoundingBox;
                    PointF a = map(box.LeftTop), b = map(box.RightBottom);
                    hit = e.X >= a.X && e.X <= b.X && e.Y >= a.Y && e.Y <= b.Y;
                }
                else
                    hit = Points(((IViewerEdge)o).Edge.GeometryEdge.Curve, map, 50).Any(near);
                if (hit)
                {
                    o.MarkedForDragging = !o.MarkedForDragging;
                    Invalidate();
                    return;
                }
            }
        }

        string AskFileName(string filter)
        {
            if (SaveFileName != null)
                return SaveFileName;
            using (var dialog = new SaveFileDialog { Filter = filter })
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
        }

        SizeF DrawingSize()
        {
            var box = graph.GeometryGraph.BoundingBox;
            return new SizeF((float)box.Width + 2 * Margin, (float)box.Height + 2 * Margin);
        }

        void SaveImageClick(object sender, EventArgs e)
        {
            string file = AskFileName("PNG image|*.png");
            if (file == null || graph == null)
                return;
            var size = Size.Ceiling(DrawingSize());
            using (var bitmap = new Bitmap(size.Width, size.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    Draw(g, size);
                bitmap.Save(file, ImageFormat.Png);
            }
        }

        void SaveInVectorGraphicsFormatClick(object sender, EventArgs e)
        {
            string file = AskFileName("SVG file|*.svg");
            if (file == null || graph == null)
                return;
            var size = DrawingSize();
            var map = Mapping(size);
            Func<DColor, string> color = c => string.Format("#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B);
            Func<PointF[], string> list = ps => string.Join(" ", ps.Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##}", p.X, p.Y)));
            Func<string, string> text = s => System.Security.SecurityElement.Escape(s ?? "");
            var svg = new StringBuilder();
            svg.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0:0}\" height=\"{1:0}\">\n", size.Width, size.Height);
            svg.AppendFormat("<rect width=\"100%\" height=\"100%\" fill=\"{0}\"/>\n", color(graph.Attr.BackgroundColor));
            foreach (Edge edge in graph.Edges)
            {
                var points = Points(edge.GeometryEdge.Curve, map, 20);
                svg.AppendFormat("<polyline points=\"{0}\" fill=\"none\" stroke=\"{1}\"/>\n", list(points), color(edge.Attr.Color));
                if (edge.LabelText != null)
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"{0:0.##}\" y=\"{1:0.##}\" text-anchor=\"middle\" fill=\"{2}\">{3}</text>\n", points[10].X, points[10].Y, color(edge.Label.FontColor), text(edge.LabelText));
            }
            foreach (Node node in graph.Nodes)
            {
                var c = map(node.GeometryNode.Center);
                svg.AppendFormat("<polygon points=\"{0}\" fill=\"{1}\" stroke=\"{2}\"/>\n", list(Points(node.GeometryNode.BoundaryCurve, map, 40)), color(node.Attr.FillColor), color(node.Attr.Color));
                svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"{0:0.##}\" y=\"{1:0.##}\" text-anchor=\"middle\" dominant-baseline=\"middle\" fill=\"{2}\">{3}</text>\n", c.X, c.Y, color(node.Label.FontColor), text(node.Label.Text));
            }
            svg.Append("</svg>\n");
            File.WriteAllText(file, svg.ToString());
        }
    }
}
