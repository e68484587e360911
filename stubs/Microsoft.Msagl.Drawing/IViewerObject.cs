// Stand-in for the MSAGL viewer object interfaces (not served): what a viewer shows for a node or an edge.
namespace Microsoft.Msagl.Drawing
{
    public interface IViewerObject
    {
        bool MarkedForDragging { get; set; }
    }

    public interface IViewerNode : IViewerObject
    {
        Node Node { get; }
    }

    public interface IViewerEdge : IViewerObject
    {
        Edge Edge { get; }
    }
}
