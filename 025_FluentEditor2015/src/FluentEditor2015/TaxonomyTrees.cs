// The taxonomy trees of the editor: ListView, the local taxonomy
// tree inside TaxonomyTreeControl (local:ListView), and RemoteTaxonomyControl, the taxonomy of the
// Lordario module, each a WPF tree of CNL.NET.TaxonomyNode that raises the selection, annotation,
// expansion and add-to-module events the main window listens to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CNL.NET;
using Lordario.ARS;
using static Drasatro.CnlEditorControl;

namespace FluentEditor2015
{
    /// <summary>
    /// ListView wraps a TreeView that shows each node's ENText and recurses into its Children. A
    /// new selection first raises UnSelections for the previous selection, then Selections and
    /// LoadAnnotations for the new node. RemoteTaxonomyControl adds TreeExpanding, raised when any
    /// item is expanded, and a context menu that raises AddToModuleClick for the selected node or
    /// resetTaxonomy. TreeExpandingEventArgs carries the expanded node.
    /// </summary>
    public class TreeExpandingEventArgs : EventArgs
    {
        public TaxonomyNode node;
    }

    public class ListView : UserControl
    {
        public readonly TreeView assertedTaxonomyTreeView = new TreeView();
        /// <summary>
        /// Names of the current selection; it holds at most one name, since each change replaces it
        /// with a new set.
        /// </summary>
        HashSet<string> selected = new HashSet<string>();
        EntityKind selectedKind;

        public event SelectionsEventHandler Selections;
        public event SelectionsEventHandler UnSelections;
        public event EventHandler<LoadAnnotationsArgs> LoadAnnotations;

        public ListView()
        {
            // Binding ItemsSource to Children makes the template apply again at every level, so
            // the whole tree is drawn from the root nodes.
            var template = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("ENText"));
            template.VisualTree = text;
            assertedTaxonomyTreeView.ItemTemplate = template;
            assertedTaxonomyTreeView.SelectedItemChanged += (s, e) => OnSelected(e.NewValue as TaxonomyNode);
            Content = assertedTaxonomyTreeView;
        }

        /// <summary>True once a taxonomy is shown.</summary>
        public bool isReady { get; set; }

        public IEnumerable ItemsSource
        {
            get { return assertedTaxonomyTreeView.ItemsSource; }
            set { assertedTaxonomyTreeView.ItemsSource = value; }
        }

        public void SetItemSource(IEnumerable nodes)
        {
            ItemsSource = nodes;
        }

        protected virtual void OnSelected(TaxonomyNode node)
        {
            // Example: selecting A and then B raises UnSelections with {A}, then Selections with
            // {B}.
            if (selected.Count > 0 && UnSelections != null)
                UnSelections(this, new ListViewEventArgs { selections = selected, kind = selectedKind });
            // A new set rather than Clear, because the old instance was just handed to
            // UnSelections handlers and clearing it would empty what they received.
            selected = new HashSet<string>();
            // Selecting nothing or a nameless node only unselects; no Selections or
            // LoadAnnotations event follows.
            if (node == null || node.Name == null) return;
            selected.Add(node.Name);
            selectedKind = node.Kind;
            if (Selections != null)
                Selections(this, new ListViewEventArgs { selections = new HashSet<string>(selected), kind = selectedKind });
            if (LoadAnnotations != null)
                LoadAnnotations(this, new LoadAnnotationsArgs { wordToShow = node.ENText, type = node.Kind });
        }
    }

    public class RemoteTaxonomyControl : ListView
    {
        public event EventHandler<TreeExpandingEventArgs> TreeExpanding;
        public event EventHandler<AddToModuleClickEventArgs> AddToModuleClick;
        public event EventHandler resetTaxonomy;

        public RemoteTaxonomyControl()
        {
            // Expanded bubbles up from each TreeViewItem, so this single handler on the tree
            // covers items at every depth; the item's DataContext is its node.
            assertedTaxonomyTreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) =>
            {
                var node = ((TreeViewItem)e.OriginalSource).DataContext as TaxonomyNode;
                if (node != null && TreeExpanding != null) TreeExpanding(this, new TreeExpandingEventArgs { node = node });
            }));
            var menu = new ContextMenu();
            var add = new MenuItem { Header = "Add to module" };
            add.Click += (s, e) =>
            {
                // The menu acts on the tree's selected item, which may differ from the item under
                // the mouse.
                var node = assertedTaxonomyTreeView.SelectedItem as TaxonomyNode;
                if (node != null && AddToModuleClick != null) AddToModuleClick(this, new AddToModuleClickEventArgs { wordToAdd = node.ENText, type = node.Kind });
            };
            var reset = new MenuItem { Header = "Reset taxonomy" };
            reset.Click += (s, e) => { if (resetTaxonomy != null) resetTaxonomy(this, EventArgs.Empty); };
            menu.Items.Add(add);
            menu.Items.Add(reset);
            ContextMenu = menu;
        }
    }
}
