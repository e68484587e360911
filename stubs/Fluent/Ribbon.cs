// Stand-in for the Fluent ribbon library (namespace Fluent, assembly Fluent), which is not served.
// Plain WPF shells: each ribbon control derives from the nearest WPF control and adds only the
// members the editor (023/025) uses in C# and XAML.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>The window that hosts a ribbon.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>The ribbon: its tabs are RibbonTabItems.</summary>
    public class Ribbon : TabControl
    {
        public RibbonTabItem SelectedTabItem
        {
            get { return SelectedItem as RibbonTabItem; }
            set { SelectedItem = value; }
        }
    }

    /// <summary>A ribbon tab; its content is the row of group boxes. Group is its contextual group, if any.</summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            "Group", typeof(RibbonContextualTabGroup), typeof(RibbonTabItem), new FrameworkPropertyMetadata(null, (d, e) =>
            {
                var tab = (RibbonTabItem)d;
                (e.OldValue as RibbonContextualTabGroup)?.Tabs.Remove(tab);
                (e.NewValue as RibbonContextualTabGroup)?.Add(tab);
            }));

        readonly StackPanel _groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = _groups;
        }

        public UIElementCollection Groups => _groups.Children;

        public RibbonContextualTabGroup Group
        {
            get { return (RibbonContextualTabGroup)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }
    }

    /// <summary>
    /// The tabs shown for a context (their Group is this): showing or collapsing the group shows
    /// or collapses its tabs; FirstVisibleItem is its first shown tab.
    /// </summary>
    public class RibbonContextualTabGroup : Control
    {
        internal readonly List<RibbonTabItem> Tabs = new List<RibbonTabItem>();

        public RibbonTabItem FirstVisibleItem => Tabs.FirstOrDefault(t => t.Visibility == Visibility.Visible);

        internal void Add(RibbonTabItem tab)
        {
            Tabs.Add(tab);
            tab.Visibility = Visibility;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
                foreach (var tab in Tabs)
                    tab.Visibility = Visibility;
        }
    }

    /// <summary>A captioned box of ribbon controls; a snapped box keeps its look frozen.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        public bool IsSnapped
        {
            get { return !IsHitTestVisible; }
            set { IsHitTestVisible = !value; }
        }
    }

    /// <summary>The file menu: a page shown over the window while IsOpen.</summary>
    public class Backstage : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(Backstage), new FrameworkPropertyMetadata(false,
                (d, e) => ((Backstage)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public Backstage()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }

    public class BackstageTabControl : TabControl
    {
    }

    public class BackstageTabItem : TabItem
    {
    }

    /// <summary>Ribbon button: Header is its caption, SizeDefinition "Large", "Middle" or "Small".</summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(Button), new FrameworkPropertyMetadata(null, (d, e) => ((Button)d).Content = e.NewValue));

        public static readonly DependencyProperty SizeDefinitionProperty = DependencyProperty.Register(
            "SizeDefinition", typeof(string), typeof(Button), new FrameworkPropertyMetadata("Large"));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string SizeDefinition
        {
            get { return (string)GetValue(SizeDefinitionProperty); }
            set { SetValue(SizeDefinitionProperty, value); }
        }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(ToggleButton), new FrameworkPropertyMetadata(null, (d, e) => ((ToggleButton)d).Content = e.NewValue));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    /// <summary>A button that drops down its items in a menu.</summary>
    public class DropDownButton : System.Windows.Controls.MenuItem
    {
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    /// <summary>
    /// A button with a drop-down: a click on it raises Click, its arrow opens the menu of its
    /// items (Header is its caption).
    /// </summary>
    [ContentProperty("Items")]
    public class SplitButton : Button
    {
        readonly System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
        readonly TextBlock caption = new TextBlock();
        readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public SplitButton()
        {
            var arrow = new System.Windows.Controls.Button { Content = "\u25BE", Margin = new Thickness(4, 0, 0, 0) };
            arrow.Click += (s, e) =>
            {
                menu.PlacementTarget = this;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menu.IsOpen = true;
                e.Handled = true;
            };
            panel.Children.Add(caption);
            panel.Children.Add(arrow);
            Content = panel;
        }

        public ItemCollection Items => menu.Items;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == HeaderProperty)
            {
                caption.Text = e.NewValue as string;
                Content = panel;
            }
        }
    }

    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
    }

    public class ContextMenuItem : System.Windows.Controls.MenuItem
    {
    }

    /// <summary>Named by the editor's using aliases only; nothing is called on it.</summary>
    public static class Clipboard
    {
    }

    public class CheckBox : System.Windows.Controls.CheckBox
    {
    }

    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    public class StatusBarItem : System.Windows.Controls.Primitives.StatusBarItem
    {
    }

    /// <summary>A palette of colours to pick from.</summary>
    public class ColorGallery : ListBox
    {
    }

    /// <summary>
    /// A control's tool tip with a title and a help topic: F1 while it shows raises HelpPressed
    /// with the topic (when it has one).
    /// </summary>
    public class ScreenTip : ToolTip
    {
        public static event System.EventHandler<ScreenTipHelpEventArgs> HelpPressed;

        Window owner;

        public ScreenTip()
        {
            Opened += (s, e) =>
            {
                var panel = new StackPanel { MaxWidth = 300 };
                panel.Children.Add(new TextBlock { Text = Title, FontWeight = FontWeights.Bold });
                panel.Children.Add(new TextBlock { Text = Text, TextWrapping = TextWrapping.Wrap });
                if (HelpTopic != null) panel.Children.Add(new TextBlock { Text = "Press F1 for help.", FontStyle = FontStyles.Italic });
                Content = panel;
                owner = PlacementTarget == null ? null : Window.GetWindow(PlacementTarget);
                if (owner != null) owner.PreviewKeyDown += OnOwnerKeyDown;
            };
            Closed += (s, e) =>
            {
                if (owner != null) owner.PreviewKeyDown -= OnOwnerKeyDown;
                owner = null;
            };
        }

        public string Title { get; set; }

        public string Text { get; set; }

        public object HelpTopic { get; set; }

        void OnOwnerKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.F1 || HelpTopic == null) return;
            e.Handled = true;
            HelpPressed?.Invoke(this, new ScreenTipHelpEventArgs(HelpTopic));
        }
    }

    /// <summary>Sent when F1 is pressed over a screen tip; HelpTopic is what the tip names.</summary>
    public class ScreenTipHelpEventArgs : System.EventArgs
    {
        public ScreenTipHelpEventArgs(object helpTopic)
        {
            HelpTopic = helpTopic;
        }

        public object HelpTopic { get; private set; }
    }
}
