/*
 * Builds MSAGL graphs and shows them in a hosted DisplayGraphControl, in one of two modes fixed at
 * construction. Reference mode walks ontology references from a start prefix and draws one edge
 * per reference. Ontology mode draws the concept and instance hierarchy, from the editor's
 * taxonomy tree when the reasoner has not materialized, or from reasoner queries and two SPARQL
 * queries when it has. Initialize must be called with the owning window before either update runs,
 * because both read the window's checkboxes, reference manager and reasoner through fluentWnd.
 * Every update builds a new Graph and replaces the displayed one wholesale.
 */
using DisplayGraphControl;
using Microsoft.Msagl.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2015
{
    public partial class DiagramViewControl : UserControl
    {
        /// <summary>
        /// Public so the owner can reach the hosted control; its Graph is swapped on every update.
        /// </summary>
        public DisplayGraphControl.DisplayGraphControl displayGraphControl;
        /// <summary>
        /// Set once in the constructor; decides which builder Initialize runs.
        /// </summary>
        private bool isCNLDiagram;
        /// <summary>
        /// Start ontology for the reference graph, treated as a CNL ontology on the first call.
        /// </summary>
        private string prefix;
        private FluentEditor2Window fluentWnd;

        /// <summary>
        /// InitializeComponent has to run first because CNLDiagramControlHost comes from the XAML;
        /// the empty Graph gives the control something to show before Initialize.
        /// </summary>
        public DiagramViewControl(bool _isCNLDiagram, string prefix = null)
        {
            InitializeComponent();

            displayGraphControl = CNLDiagramControlHost.Child as DisplayGraphControl.DisplayGraphControl;
            displayGraphControl.Graph = new Graph();
            isCNLDiagram = _isCNLDiagram;
            this.prefix = prefix;
        }

        /// <summary>
        /// Stores the owner before building, since both update methods dereference fluentWnd.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            fluentWnd = owner;

            if (isCNLDiagram)
            {
                UpdateOntologyGraph();
            }
            else
            {
                UpdateReferencesGraph();
            }
        }

        /// <summary>
        /// Fill and text colours shared by all instances; each node is coloured by whether it is
        /// the top, a concept or an instance.
        /// </summary>
        private static Color PlainBgColor = Color.White;
        private static Color MaterializedBgColor = Color.LightGoldenrodYellow;
        private static Color ReferenceTextColor = Color.DarkRed;
        private static Color InstanceColor = Color.YellowGreen;
        private static Color ConceptColor = Color.AliceBlue;
        private static Color ThingColor = Color.LightSkyBlue;
        private static Color RelationEdgeColor = Color.Green;

        /// <summary>
        /// Depth-first walk over ontology references starting at prefix; CNL ontologies get square
        /// brackets around their name so a CNL and a non-CNL ontology with the same name become
        /// different nodes. Example: prefix "a" referencing non-CNL "b" gives the edge "[a]" to
        /// "b", and recursion continues into ("b", false).
        /// </summary>
        public void UpdateReferencesGraph()
        {
            Graph graph = new Graph();
            // Declared as null first so the lambda can call itself by name.
            System.Action<string, bool> recurs = null;
            // Keyed by the (name, isCnl) pair, matching the tuple type of each reference, so
            // cycles of references stop instead of recursing forever.
            HashSet<System.Tuple<string, bool>> wasHere = new HashSet<System.Tuple<string, bool>>();
            bool somethingDrawn = false;
            recurs = (ont, isCnl) =>
            {
                // Marked on entry, so a reference back to any ontology already on the path is
                // skipped by the check below.
                wasHere.Add(System.Tuple.Create(ont, isCnl));
                var l = fluentWnd.ReferenceManager.GetReferencedOntologies(ont, isCnl).ToList();
                foreach (var pr in l)
                {
                    if (pr == null)
                        continue;
                    var from = isCnl ? "[" + ont + "]" : ont;
                    var to = pr.Item2 ? "[" + pr.Item1 + "]" : pr.Item1;
                    // AddEdge creates both nodes by id when missing, so the FindNode calls after
                    // it find them.
                    graph.AddEdge(from, to);
                    graph.FindNode(from).Label.FontColor = ReferenceTextColor;
                    graph.FindNode(from).Attr.Padding = 5;
                    graph.FindNode(from).Attr.LabelMargin = 2;
                    graph.FindNode(to).Label.FontColor = ReferenceTextColor;
                    graph.FindNode(to).Attr.Padding = 5;
                    graph.FindNode(to).Attr.LabelMargin = 2;
                    somethingDrawn = true;
                    // Recursion still only adds edges for references not yet expanded; an ontology
                    // reached twice gets its incoming edge but is expanded once.
                    if (!wasHere.Contains(pr))
                        recurs(pr.Item1, pr.Item2);
                }
            };
            recurs(prefix, true);
            // Assigned even when nothing was added, so an earlier diagram is cleared before the
            // message appears.
            displayGraphControl.Graph = graph;
            if (!somethingDrawn)
                MessageBox.Show("There was nothing to draw on the diagram.", "Reference Diagram", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Reasoner failures thrown anywhere while building are caught at the end and leave the
        /// displayed graph unchanged.
        /// </summary>
        public void UpdateOntologyGraph()
        {
            try
            {
                // An indeterminate checkbox (null) counts as checked.
                bool showTop = fluentWnd.ChkBox_ShowTopCncpt.IsChecked ?? true;
                bool showCnc = fluentWnd.ChkBox_ShowCncpts.IsChecked ?? true;
                bool showInst = fluentWnd.ChkBox_ShowInst.IsChecked ?? true;
                var graph = new Graph();
                if (!fluentWnd.reasonerControl.IsMaterialized)
                {
                    // The first child of curTaxonomy is used as the root, drawn later in
                    // ThingColor.
                    CNL.NET.TaxonomyNode nodes = fluentWnd.curTaxonomy.Children[0];
                    System.Action<CNL.NET.TaxonomyNode> traverseTree = null;
                    var fullInstanceIDs = new Dictionary<string, string>();
                    traverseTree = n =>
                    {
                        if (n.Kind == Lordario.ARS.EntityKind.Individual)
                        {
                            foreach (var name in n.names)
                            {
                                if (!fullInstanceIDs.ContainsKey(name))
                                {
                                    fullInstanceIDs.Add(name, n.ENText);
                                }
                            }
                        }
                        foreach (CNL.NET.TaxonomyNode cp in n.Children)
                        {
                            // Nothing is drawn when concepts are hidden; edges leaving the root
                            // need showTop, and edges to individuals need showInst. Recursion
                            // below runs regardless, so with showTop off the root-to-Animal edge
                            // is skipped while Animal-to-Dog is still drawn.
                            if (showCnc && ((showTop && ReferenceEquals(n, nodes)) || !ReferenceEquals(n, nodes)) && (showInst || cp.Kind != Lordario.ARS.EntityKind.Individual))
                            {
                                graph.AddEdge(n.ENText, cp.ENText);
                                var na = graph.FindNode(n.ENText);
                                var nc = graph.FindNode(cp.ENText);
                                // Only Individual and Concept kinds get a fill; other kinds keep
                                // the default.
                                if (n.Kind == Lordario.ARS.EntityKind.Individual)
                                {
                                    na.Attr.FillColor = InstanceColor;
                                }
                                else if (n.Kind == Lordario.ARS.EntityKind.Concept)
                                {
                                    na.Attr.FillColor = ConceptColor;
                                }
                                if (cp.Kind == Lordario.ARS.EntityKind.Individual)
                                {
                                    nc.Attr.FillColor = InstanceColor;
                                }
                                else if (cp.Kind == Lordario.ARS.EntityKind.Concept)
                                {
                                    nc.Attr.FillColor = ConceptColor;
                                }
                                na.Attr.Padding = 5;
                                na.Attr.LabelMargin = 2;
                                nc.Attr.Padding = 5;
                                nc.Attr.LabelMargin = 2;
                            }
                            // Descends into every child even when its edge was filtered out.
                            traverseTree(cp);
                        }
                    };
                    traverseTree(nodes);
                    // FindNode returns null when no edge touched the root, for example with
                    // showTop off.
                    var topNode = graph.FindNode(nodes.ENText);
                    if (topNode != null)
                    {
                        topNode.Attr.FillColor = ThingColor;
                        topNode.Attr.Padding = 5;
                        topNode.Attr.LabelMargin = 2;
                    }
                    graph.Attr.BackgroundColor = PlainBgColor;
                }
                else
                {
                    System.Action<string, Lordario.CNL.DL.Node> traverseTree = null;
                    var fullInstanceIDs = new Dictionary<string, string>();
                    var instances = new HashSet<System.Tuple<string, string>>();
                    // Joins every equivalent id of a set with " ≡ ", each converted to CNL as an
                    // instance or concept; a set of two ids x and y becomes "X ≡ Y" in their
                    // converted forms and that string is the node id.
                    System.Func<List<string>, bool, string> getENName = (n, b) => string.Join(" ≡ ", n.Select(x => fluentWnd.reasonerControl.CnlFromDL(x, b ? "instance" : "concept")));
                    // Recursive walk keyed by the parent's display label and its DL node;
                    // fullInstanceIDs maps every member id of an equivalence set to that set's
                    // joined label so later SPARQL rows land on the same graph nodes.
                    traverseTree = (fromENName, nod) =>
                    {
                        var l = fluentWnd.reasonerControl.GetSubconceptsOf(nod, true);
                        foreach (var entlist in l)
                        {
                            string name = getENName(entlist, false);
                            // "\"thing\"" is the label used for the top node, so edges from it
                            // need showTop.
                            if (showCnc && ((showTop && fromENName == "\"thing\"") || fromENName != "\"thing\""))
                            {
                                graph.AddEdge(fromENName, name);
                                var node = graph.FindNode(name);
                                node.Attr.FillColor = ConceptColor;
                                node.Attr.Padding = 5;
                                node.Attr.LabelMargin = 2;
                                foreach (string s in entlist)
                                {
                                    if (!fullInstanceIDs.ContainsKey(s))
                                    {
                                        fullInstanceIDs.Add(s, name);
                                    }
                                }
                            }
                            // Recurses on an Atomic built from the first id of the set, standing
                            // for the whole equivalence set, whether or not the edge was drawn.
                            traverseTree(name, new Lordario.CNL.DL.Atomic(null) { id = entlist.First() });
                        }
                        if (showInst && showCnc)
                        {
                            var l2 = fluentWnd.reasonerControl.GetInstancesOf(nod, true);
                            foreach (var inst in l2)
                            {
                                string name = getENName(inst, true);
                                // The (instance label, parent label) set dedups instance edges,
                                // and it is shared with the typing pass below so those rows do not
                                // repeat edges drawn here.
                                if (instances.Add(System.Tuple.Create(name, fromENName)))
                                {
                                    graph.AddEdge(fromENName, name);
                                    var node = graph.FindNode(name);
                                    node.Attr.FillColor = InstanceColor;
                                    node.Attr.Padding = 5;
                                    node.Attr.LabelMargin = 2;
                                    foreach (string s in inst)
                                        if (!fullInstanceIDs.ContainsKey(s))
                                            fullInstanceIDs.Add(s, name);
                                }
                            }
                        }
                    };
                    var top = new Lordario.CNL.DL.Top(null);
                    traverseTree("\"thing\"", top);
                    // The top node only exists if some edge touched it.
                    if (graph.FindNode("\"thing\"") != null)
                    {
                        graph.FindNode("\"thing\"").Attr.FillColor = ThingColor;
                    }
                    if (showCnc && showInst)
                    {
                        // Adds class memberships of named individuals that the hierarchy walk did
                        // not produce; each URI is converted to CNL and then to its display label
                        // through fullInstanceIDs.
                        var rowset = fluentWnd.reasonerControl.SparqlQuery("select ?x ?y {?x rdf:type ?y. ?x rdf:type owl:NamedIndividual. ?y rdf:type owl:Class}");
                        var rows = rowset.GetRows(true).ToList();
                        foreach (var row in rows)
                        {
                            // toptop turns false when the instance id was not yet known, topinst
                            // when the concept id was not; either one then gets an extra edge from
                            // the top node.
                            bool toptop = true;
                            bool topinst = true;
                            string cnlinstance = fluentWnd.reasonerControl.CnlFromUri(row[0] as string, "instance");
                            string ennameinstance = "";
                            if (fullInstanceIDs.ContainsKey(cnlinstance))
                            {
                                ennameinstance = fullInstanceIDs[cnlinstance];
                            }
                            else
                            {
                                ennameinstance = cnlinstance;
                                toptop = false;
                                // Unknown ids are registered as their own label so a later row
                                // with the same id reuses it.
                                fullInstanceIDs.Add(cnlinstance, cnlinstance);
                            }
                            string cnlconcept = fluentWnd.reasonerControl.CnlFromUri(row[1] as string, "concept");
                            string ennameconcept = "";
                            if (fullInstanceIDs.ContainsKey(cnlconcept))
                            {
                                ennameconcept = fullInstanceIDs[cnlconcept];
                            }
                            else
                            {
                                ennameconcept = cnlconcept;
                                topinst = false;
                                fullInstanceIDs.Add(cnlconcept, cnlconcept);
                            }
                            // Tuple order (instance, concept) matches the traversal's (instance,
                            // parent), so a membership already drawn is not drawn twice.
                            if (instances.Add(System.Tuple.Create(ennameinstance, ennameconcept)))
                            {
                                graph.AddEdge(ennameconcept, ennameinstance);
                                var ni = graph.FindNode(ennameinstance);
                                ni.Attr.FillColor = InstanceColor;
                                ni.Attr.Padding = 5;
                                ni.Attr.LabelMargin = 2;
                                var nc = graph.FindNode(ennameconcept);
                                nc.Attr.FillColor = ConceptColor;
                                nc.Attr.Padding = 5;
                                nc.Attr.LabelMargin = 2;
                            }
                            // Links an instance met only through SPARQL under the top node so it
                            // is not left floating.
                            if (showTop && showCnc && !toptop)
                            {
                                graph.AddEdge("\"thing\"", ennameinstance);
                                var ni = graph.FindNode(ennameinstance);
                                ni.Attr.FillColor = InstanceColor;
                                ni.Attr.Padding = 5;
                                ni.Attr.LabelMargin = 2;
                            }
                            if (showTop && showCnc && !topinst)
                            {
                                graph.AddEdge("\"thing\"", ennameconcept);
                                var nc = graph.FindNode(ennameconcept);
                                nc.Attr.FillColor = ConceptColor;
                                nc.Attr.Padding = 5;
                                nc.Attr.LabelMargin = 2;
                            }
                        }
                    }
                    // Draws object-property assertions between named individuals as green edges
                    // labelled with the role's CNL name.
                    if (showInst)
                    {
                        var rowset = fluentWnd.reasonerControl.SparqlQuery("select ?x ?r ?y {?x ?r ?y. ?x rdf:type owl:NamedIndividual. ?y rdf:type owl:NamedIndividual. ?r rdf:type owl:ObjectProperty}");
                        var rows = rowset.GetRows(true).ToList();
                        foreach (var row in rows)
                        {
                            // Unknown ids fall back to their CNL name but, unlike the typing pass,
                            // are not added to the map.
                            string cnlfrom = fluentWnd.reasonerControl.CnlFromUri(row[0] as string, "instance");
                            string frominternal = "";
                            if (fullInstanceIDs.ContainsKey(cnlfrom))
                            {
                                frominternal = fullInstanceIDs[cnlfrom];
                            }
                            else
                            {
                                frominternal = cnlfrom;
                            }
                            string cnlto = fluentWnd.reasonerControl.CnlFromUri(row[2] as string, "instance");
                            string tointernal = "";
                            if (fullInstanceIDs.ContainsKey(cnlto))
                            {
                                tointernal = fullInstanceIDs[cnlto];
                            }
                            else
                            {
                                tointernal = cnlto;
                            }
                            string cnlrole = fluentWnd.reasonerControl.CnlFromUri(row[1] as string, "role");
                            var edge = graph.AddEdge(frominternal, tointernal);
                            var nf = graph.FindNode(frominternal);
                            var nt = graph.FindNode(tointernal);
                            nf.Attr.FillColor = InstanceColor;
                            nf.Attr.Padding = 5;
                            nf.Attr.LabelMargin = 2;
                            nt.Attr.FillColor = InstanceColor;
                            nt.Attr.Padding = 5;
                            nt.Attr.LabelMargin = 2;
                            edge.LabelText = cnlrole;
                            edge.Label.FontColor = RelationEdgeColor;
                            edge.Attr.Color = RelationEdgeColor;
                        }
                    }
                }
                // Force-directed layout is applied after the graph is set, only when the owner's
                // layout button selects it.
                displayGraphControl.Graph = graph;
                if (fluentWnd.IsBtnLayoutForceSelected)
                    displayGraphControl.SetForceDirectedLayout();
            }
            catch (Lordario.Executing.HermiTClient.ReasoningServiceException ex)
            {
                // The reasoner control handles the error; the previously shown graph stays in
                // place.
                fluentWnd.reasonerControl.ProcessReasonerException(ex);
            }
        }

        /// <summary>
        /// Styles a node as a rounded box (corner radii 3) with a green fill and a 10-unit outline.
        /// </summary>
        private static void CreateSourceNode(Node a)
        {
            a.Attr.Shape = Shape.Box;
            a.Attr.XRadius = 3;
            a.Attr.YRadius = 3;
            a.Attr.FillColor = Color.Green;
            a.Attr.LineWidth = 10;
        }

        /// <summary>
        /// Styles a node as a grey double circle; the negative label margin pulls the label inside
        /// the outline.
        /// </summary>
        private static void CreateTargetNode(Node a)
        {
            a.Attr.Shape = Shape.DoubleCircle;
            a.Attr.FillColor = Color.LightGray;
            a.Attr.LabelMargin = -4;
        }

        private void UserControl_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {

        }
    }
}
