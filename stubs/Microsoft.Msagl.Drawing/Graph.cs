// Stand-in for the MSAGL drawing graph (not served): nodes and edges with their attributes. Its layout
// builds a geometry graph of the served AutomaticGraphLayout and runs the chosen layout settings on it.
using System.Collections.Generic;
using Microsoft.Msagl.Core.Geometry;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Miscellaneous;

namespace Microsoft.Msagl.Drawing
{
    public class Node
    {
        public string Id;
        public Label Label = new Label();
        public NodeAttr Attr = new NodeAttr();
        public Microsoft.Msagl.Core.Layout.Node GeometryNode;

        public Node(string id)
        {
            Id = id;
            Label.Text = id;
        }
    }

    public class Edge
    {
        public Node SourceNode, TargetNode;
        public Label Label = new Label();
        public EdgeAttr Attr = new EdgeAttr();
        public Microsoft.Msagl.Core.Layout.Edge GeometryEdge;

        public string LabelText
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }
    }

    public class Graph
    {
        readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        readonly List<Edge> edges = new List<Edge>();

        public GraphAttr Attr = new GraphAttr();
        public LayoutAlgorithmSettings LayoutAlgorithmSettings = new Microsoft.Msagl.Layout.Layered.SugiyamaLayoutSettings();
        public GeometryGraph GeometryGraph;

        public IEnumerable<Node> Nodes { get { return nodes.Values; } }
        public IEnumerable<Edge> Edges { get { return edges; } }

        public Node FindNode(string id)
        {
            Node node;
            return nodes.TryGetValue(id, out node) ? node : null;
        }

        /// <summary>
        /// AddNode is private here, unlike in MSAGL's Graph, where it is public, so nodes come into
        /// being only through AddEdge.
        /// </summary>
        Node AddNode(string id)
        {
            Node node = FindNode(id);
            if (node == null)
                nodes.Add(id, node = new Node(id));
            return node;
        }

        public Edge AddEdge(string source, string target)
        {
            Edge edge = new Edge { SourceNode = AddNode(source), TargetNode = AddNode(target) };
            edges.Add(edge);
            return edge;
        }

        public void RemoveEdge(Edge edge)
        {
            edges.Remove(edge);
            if (GeometryGraph != null && edge.GeometryEdge != null)
                GeometryGraph.Edges.Remove(edge.GeometryEdge);
        }

        public void RemoveNode(Node node)
        {
            foreach (Edge edge in edges.FindAll(e => e.SourceNode == node || e.TargetNode == node))
                RemoveEdge(edge);
            nodes.Remove(node.Id);
            if (GeometryGraph != null && node.GeometryNode != null)
                GeometryGraph.Nodes.Remove(node.GeometryNode);
        }

        /// <summary>
        /// Builds the geometry graph (node boundaries sized from the labels) and lays it out with LayoutAlgorithmSettings.
        /// </summary>
        public void CreateLayout()
        {
            GeometryGraph = new GeometryGraph();
            foreach (Node node in nodes.Values)
            {
                // Node size is estimated from the label's character count, not measured in a font.
                // With the default Padding 2 and LabelMargin 1, a five-letter label gives 7·5 + 6
                // + 10 = 51 wide and 14 + 6 = 20 high.
                double w = 7 * (node.Label.Text ?? "").Length + 2 * (node.Attr.Padding + node.Attr.LabelMargin) + 10;
                double h = 14 + 2 * (node.Attr.Padding + node.Attr.LabelMargin);
                ICurve boundary = node.Attr.Shape == Shape.Box
                    ? CurveFactory.CreateRectangleWithRoundedCorners(w, h, node.Attr.XRadius, node.Attr.YRadius, new Point())
                    : CurveFactory.CreateEllipse(w / 1.4, h / 1.4, new Point());
                node.GeometryNode = new Microsoft.Msagl.Core.Layout.Node(boundary, node);
                GeometryGraph.Nodes.Add(node.GeometryNode);
            }
            foreach (Edge edge in edges)
            {
                edge.GeometryEdge = new Microsoft.Msagl.Core.Layout.Edge(edge.SourceNode.GeometryNode, edge.TargetNode.GeometryNode) { UserData = edge };
                GeometryGraph.Edges.Add(edge.GeometryEdge);
            }
            LayoutHelpers.CalculateLayout(GeometryGraph, LayoutAlgorithmSettings, null, null);
        }
    }
}
