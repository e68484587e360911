/*
 * Hosts an MSAGL GViewer that fills a WinForms user control and adds a right-click menu for
 * deleting selected items and redoing the layout. The viewer's NeedToCalculateLayout flag stays
 * off except while the Graph setter or Layout assigns a graph. This means a layout is computed
 * only on those paths. The two layout switchers replace the current graph's algorithm settings and
 * then call Layout. The save methods reach the viewer's non-public click handlers through
 * reflection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;




/// <summary>
/// A wrapper of the GViewer class.
/// DO NOT CHANGE THE NAMESPACE AND THE CLASS NAME
/// </summary>
namespace DisplayGraphControl
{
    public class DisplayGraphControl : System.Windows.Forms.UserControl
    {
        public Microsoft.Msagl.Drawing.Graph Graph
        {
            get { return gViewer.Graph; }
            set
            {
                // The flag is raised only for this assignment, so the incoming graph is laid out
                // once; lowering it afterwards restores the constructor's default of not
                // recalculating.
                gViewer.NeedToCalculateLayout = true;
                gViewer.Graph = value;
                gViewer.NeedToCalculateLayout = false;
            }
        }

        public Microsoft.Msagl.GraphViewerGdi.GViewer gViewer = new Microsoft.Msagl.GraphViewerGdi.GViewer();


        private System.ComponentModel.IContainer components;
        public DisplayGraphControl()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();


            this.SuspendLayout();
            // The add and the docking are batched between Suspend and Resume, so the viewer is
            // sized once to fill the control and then follows its resizes.
            this.Controls.Add(this.gViewer);
            this.gViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ResumeLayout();

            gViewer.NeedToCalculateLayout = false;
            gViewer.BackColor = System.Drawing.SystemColors.Window;
            gViewer.ToolBarIsVisible = false;
            gViewer.LayoutAlgorithmSettingsButtonVisible = true;

            // This replaces the viewer's own context menu with the two-item menu built below.
            gViewer.ContextMenu = this.BuildContextMenu();

        }

        public void Layout()
        {
            // The current graph is assigned back to the viewer with the flag raised, which forces
            // a fresh layout of the same graph.
            gViewer.NeedToCalculateLayout = true;

           Microsoft.Msagl.Drawing.Graph g = gViewer.Graph;
               
           gViewer.Graph = g;
            // The second assignment happens with the flag lowered, so the control ends in the same
            // no-recalculation state that the constructor sets.
            gViewer.NeedToCalculateLayout = false;
            gViewer.Graph = g;
        }

        public void SaveAsImage()
        {
            object viewer = gViewer;

            Type type = viewer.GetType();
            // GetMethod returns null when the viewer type has no non-public instance method of
            // this name, and the Invoke below would then throw.
            System.Reflection.MethodInfo method = type.GetMethod("SaveImageClick", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            method.Invoke(viewer, new object[] { this, EventArgs.Empty });
        }


        public void SaveAsVector()
        {
            object viewer = gViewer;

            Type type = viewer.GetType();
            System.Reflection.MethodInfo method = type.GetMethod("SaveInVectorGraphicsFormatClick", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            method.Invoke(viewer, new object[] { this, EventArgs.Empty });
        }






        /// <summary>
        /// The method is virtual, so subclasses can supply a different menu, and the constructor
        /// assigns whatever it returns.
        /// </summary>
        protected virtual ContextMenu BuildContextMenu()
        {
            ContextMenu c = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Text = "Delete selected";
            item.Click += new EventHandler(this.deleteSelected_Click);
            c.MenuItems.Add(item);

            item = new MenuItem();
            item.Text = "Redo layout";
            item.Click += new EventHandler(this.redoLayout_Click);
            c.MenuItems.Add(item);

            return c;
        }



        private void deleteSelected_Click(Object sender, EventArgs e)
        {

            // The marked entities are copied into a separate list first, so the removals below
            // never change the Entities collection while it is being enumerated.
            ArrayList selection = new ArrayList();
            foreach (Microsoft.Msagl.Drawing.IViewerObject o in this.gViewer.Entities)
            {
                if (o.MarkedForDragging)
                    selection.Add(o);
            }
            foreach (Microsoft.Msagl.Drawing.IViewerObject o in selection)
            {
                // Edges are checked before nodes, and an entity that is neither an edge nor a node
                // is skipped.
                Microsoft.Msagl.Drawing.IViewerEdge edge = o as Microsoft.Msagl.Drawing.IViewerEdge;
                if (edge != null)
                {
                    gViewer.RemoveEdge(edge, true);
                }
                else
                {
                    Microsoft.Msagl.Drawing.IViewerNode node = o as Microsoft.Msagl.Drawing.IViewerNode;
                    if (node != null)
                        gViewer.RemoveNode(node, true);
                }
            }
        }



        private void redoLayout_Click(Object sender, EventArgs e)
        {
            this.Layout();
        }


        /// <summary>
        /// Changes the layout to hierarchical layout
        /// </summary>
        public void SetHierarchicalLayout()
        {
            // The new settings act only through the Layout call that follows, which re-lays out
            // the current graph.
            this.Graph.LayoutAlgorithmSettings =
                  new Microsoft.Msagl.Layout.Layered.SugiyamaLayoutSettings();
            Layout();
            return;
        }



        /// <summary>
        /// Changes the layout to force directed layout (MDS)
        /// </summary>
        public void SetForceDirectedLayout()
        {
            Microsoft.Msagl.Layout.MDS.MdsLayoutSettings settings =
                new Microsoft.Msagl.Layout.MDS.MdsLayoutSettings();
            // Both scales become half of the settings' default values, so nodes are placed twice
            // as close on each axis.
            settings.ScaleX /= 2d;
            settings.ScaleY /= 2d;

            // The edges are routed as splines.
            settings.EdgeRoutingSettings.KeepOriginalSpline = true;
            settings.EdgeRoutingSettings.EdgeRoutingMode = Microsoft.Msagl.Core.Routing.EdgeRoutingMode.Spline;

            this.Graph.LayoutAlgorithmSettings = settings;

            Layout();

            return;
        }



        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit dispose, while the base
            // class is always given the call.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DisplayGraphControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DisplayGraphControl";
            this.Size = new System.Drawing.Size(227, 199);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
