/*
 * Drives the WinForms DisplayGraphControl through its layout, context-menu and save operations on
 * a three-node graph. Show builds animal with the two children dog and cat and hands the graph to
 * the control. Y and NodesApart read node centers from the MSAGL geometry that the layouts write.
 * Tests that check a layout first stack every node on the origin, so only the layout under test
 * can separate them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Msagl.Drawing;
using Xunit;

namespace Basics.Tests
{
    public class DisplayGraphControlTests
    {
        static DisplayGraphControl.DisplayGraphControl Show()
        {
            var graph = new Graph();
            graph.AddEdge("animal", "dog");
            graph.AddEdge("animal", "cat");
            return new DisplayGraphControl.DisplayGraphControl { Graph = graph };
        }

        static double Y(DisplayGraphControl.DisplayGraphControl control, string id)
        {
            return control.Graph.FindNode(id).GeometryNode.Center.Y;
        }

        static bool NodesApart(Graph graph)
        {
            var centers = graph.Nodes.Select(n => n.GeometryNode.Center).ToList();
            // Distinct on the center points: true only when no two nodes share a position.
            return centers.Distinct().Count() == centers.Count;
        }

        [Fact]
        public void HierarchicalLayoutPutsParentAboveChildren()
        {
            var control = Show();
            control.SetHierarchicalLayout();
            // MSAGL's Y axis grows upward, so the parent is above its children when its Y is
            // larger.
            Assert.True(Y(control, "animal") > Y(control, "dog"));
            // Siblings sit on one layer: their Ys must agree when rounded to three decimals.
            Assert.Equal(Y(control, "dog"), Y(control, "cat"), 3);
        }

        [Fact]
        public void ForceDirectedLayoutPlacesEveryNode()
        {
            var control = Show();
            foreach (var node in control.Graph.Nodes)
                node.GeometryNode.Center = new Microsoft.Msagl.Core.Geometry.Point();
            control.SetForceDirectedLayout();
            // Besides moving the nodes, the force-directed choice leaves MDS settings on the
            // graph.
            Assert.IsType<Microsoft.Msagl.Layout.MDS.MdsLayoutSettings>(control.Graph.LayoutAlgorithmSettings);
            Assert.True(NodesApart(control.Graph));
        }

        [Fact]
        public void RedoLayoutMovesNodesApartAgain()
        {
            var control = Show();
            foreach (var node in control.Graph.Nodes)
                node.GeometryNode.Center = new Microsoft.Msagl.Core.Geometry.Point();
            // The context menu entry is found by its visible text, so renaming the entry breaks
            // this lookup.
            control.gViewer.ContextMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(i => i.Text == "Redo layout").PerformClick();
            Assert.True(NodesApart(control.Graph));
        }

        [Fact]
        public void DeleteSelectedRemovesMarkedNodeWithItsEdges()
        {
            var control = Show();
            // Marking a node for dragging is what selects it for the "Delete selected" entry.
            control.gViewer.Entities.OfType<IViewerNode>().Single(n => n.Node.Id == "dog").MarkedForDragging = true;
            control.gViewer.ContextMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(i => i.Text == "Delete selected").PerformClick();
            Assert.Null(control.Graph.FindNode("dog"));
            Assert.Equal("cat", control.Graph.Edges.Single().TargetNode.Id);
            // With dog and the animal-dog edge gone, three entities remain: animal, cat and the
            // edge between them.
            Assert.Equal(3, control.gViewer.Entities.Count());
        }

        [Fact]
        public void SavesImageAndVector()
        {
            var control = Show();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                control.gViewer.SaveFileName = file + ".png";
                control.SaveAsImage();
                // The first four bytes of a PNG file are 0x89 followed by "PNG".
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file + ".png").Take(4));
                control.gViewer.SaveFileName = file + ".svg";
                control.SaveAsVector();
                // The SVG writes each node label as text, so "dog" appears inside a text element.
                Assert.Contains(">dog</text>", File.ReadAllText(file + ".svg"));
            }
            finally
            {
                // File.Delete does not throw for a file that was never written, so cleanup still
                // completes when an earlier step failed.
                File.Delete(file + ".png");
                File.Delete(file + ".svg");
            }
        }
    }
}
