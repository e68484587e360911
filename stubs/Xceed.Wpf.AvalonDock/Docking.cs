// Stand-in for the AvalonDock docking library (namespaces Xceed.Wpf.AvalonDock and .Layout),
// which is not served. Plain WPF shells: a pane is a tab control whose tabs are the anchorable
// contents; docking, floating and auto-hide are left out. Only the members the editor
// (023/025) uses are here.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>Hosts the layout (a LayoutPanel of panes) as its content.</summary>
    public class DockingManager : ContentControl
    {
        internal LayoutAnchorablePane FindPane(AnchorableShowStrategy strategy)
        {
            var panes = Panes(this).ToList();
            if (panes.Count == 0)
                return null;
            bool last = (strategy & (AnchorableShowStrategy.Right | AnchorableShowStrategy.Bottom)) != 0;
            return last ? panes[panes.Count - 1] : panes[0];
        }

        static System.Collections.Generic.IEnumerable<LayoutAnchorablePane> Panes(DependencyObject node)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>())
            {
                if (child is LayoutAnchorablePane pane)
                    yield return pane;
                else
                    foreach (var p in Panes(child))
                        yield return p;
            }
        }
    }
}

namespace Xceed.Wpf.AvalonDock.Layout
{
    [Flags]
    public enum AnchorableShowStrategy
    {
        Most = 0x0001,
        Left = 0x0002,
        Right = 0x0004,
        Top = 0x0010,
        Bottom = 0x0020,
    }

    /// <summary>Lays out its panes side by side; the last one fills the rest.</summary>
    public class LayoutPanel : DockPanel
    {
    }

    /// <summary>A pane of tabbed contents; Children are its LayoutAnchorables.</summary>
    public class LayoutAnchorablePane : TabControl, ILayoutContainer
    {
        public ItemCollection Children => Items;

        public void RemoveChild(object element) { Items.Remove(element); }
    }

    /// <summary>A layout element that holds others.</summary>
    public interface ILayoutContainer
    {
        void RemoveChild(object element);
    }

    /// <summary>A titled content shown as a tab of its pane.</summary>
    public class LayoutContent : TabItem
    {
        /// <summary>The pane that holds the content.</summary>
        public new ILayoutContainer Parent => base.Parent as ILayoutContainer;

        bool _isActive;

        public event EventHandler IsActiveChanged;

        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public ImageSource IconSource { get; set; }

        public bool CanClose { get; set; } = true;

        public bool CanFloat { get; set; } = true;

        /// <summary>The active content is the selected one that has the focus of its window.</summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                    return;
                _isActive = value;
                if (value)
                    IsSelected = true;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Takes the content out of its pane.</summary>
        public virtual void Close()
        {
            IsActive = false;
            (Parent as LayoutAnchorablePane)?.Children.Remove(this);
        }
    }

    /// <summary>A content that can be hidden and shown again, or docked anew once closed.</summary>
    public class LayoutAnchorable : LayoutContent
    {
        bool _isHidden;

        public new event EventHandler IsVisibleChanged;

        public bool CanHide { get; set; } = true;

        public bool CanAutoHide { get; set; } = true;

        public bool IsHidden => _isHidden;

        /// <summary>Shown: in a pane and not hidden.</summary>
        public new bool IsVisible
        {
            get { return !_isHidden && Parent is LayoutAnchorablePane; }
            set { SetHidden(!value); }
        }

        public void Hide()
        {
            SetHidden(true);
        }

        public void Show()
        {
            SetHidden(false);
        }

        public override void Close()
        {
            base.Close();
            IsVisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Docks the content in the manager's first pane, or its last for Right/Bottom.</summary>
        public void AddToLayout(DockingManager manager, AnchorableShowStrategy strategy)
        {
            if (!(Parent is LayoutAnchorablePane))
            {
                var pane = manager.FindPane(strategy);
                if (pane == null)
                    throw new InvalidOperationException("The docking manager holds no pane.");
                pane.Children.Add(this);
            }
            SetHidden(false);
            IsActive = true;
        }

        void SetHidden(bool hidden)
        {
            bool changed = _isHidden != hidden;
            _isHidden = hidden;
            Visibility = hidden ? Visibility.Collapsed : Visibility.Visible;
            if (hidden)
            {
                IsSelected = false;
                IsActive = false;
            }
            if (changed)
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
