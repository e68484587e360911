// Example: the DisplayGraphControl on a form with a small graph. Given a file name, it saves the
// drawing there as a PNG image once the form is shown, and closes.
using System;
using System.Windows.Forms;
using Microsoft.Msagl.Drawing;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var control = new DisplayGraphControl.DisplayGraphControl { Dock = DockStyle.Fill };
        var graph = new Graph();
        graph.AddEdge("animal", "dog");
        graph.AddEdge("animal", "cat");
        graph.AddEdge("dog", "Rex").LabelText = "instance";
        control.Graph = graph;
        var form = new Form { Text = "DisplayGraphControl", Width = 400, Height = 300 };
        form.Controls.Add(control);
        if (args.Length > 0)
            form.Shown += (s, e) => { control.gViewer.SaveFileName = args[0]; control.SaveAsImage(); form.Close(); };
        Application.Run(form);
    }
}
