// Stand-in for the DevExpress WPF editors, bars, ribbon and WindowsUI page view (namespaces
// DevExpress.Xpf.Editors, .Bars, .Ribbon, .WindowsUI), which are not served. Plain WPF shells,
// each derived from the nearest WPF control, with the members ProxyManager (011) uses in code
// and XAML; EditValue is the bindable value of every editor.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Editors
{
    /// <summary>A text editor: EditValue is its text.</summary>
    public class TextEdit : TextBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TextEdit), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEdit)d).ShowValue(e.NewValue)));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        void ShowValue(object value)
        {
            var text = value?.ToString() ?? "";
            if (Text != text)
                Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!Equals(EditValue?.ToString() ?? "", Text))
                EditValue = Text;
        }
    }

    /// <summary>A password editor: EditValue is the password typed into its password box.</summary>
    public class PasswordBoxEdit : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(PasswordBoxEdit), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PasswordBoxEdit)d).ShowValue(e.NewValue)));

        readonly PasswordBox _box = new PasswordBox();

        public PasswordBoxEdit()
        {
            Content = _box;
            _box.PasswordChanged += (s, e) =>
            {
                if (!Equals(EditValue?.ToString() ?? "", _box.Password))
                    EditValue = _box.Password;
            };
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        void ShowValue(object value)
        {
            var text = value?.ToString() ?? "";
            if (_box.Password != text)
                _box.Password = text;
        }
    }

    /// <summary>Editor settings of a bar item: edit the value with a check box.</summary>
    public class CheckEditSettings : DependencyObject
    {
    }
}

namespace DevExpress.Xpf.Bars
{
    public class BarButtonItem : Button
    {
    }

    /// <summary>
    /// A bar item with an editor for EditValue. The only editor settings used are
    /// CheckEditSettings, so the item is a check box whose check state is EditValue.
    /// </summary>
    public class BarEditItem : CheckBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BarEditItem), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarEditItem)d).IsChecked = e.NewValue as bool?));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public CheckEditSettings EditSettings { get; set; }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValue = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValue = false;
        }
    }
}

namespace DevExpress.Xpf.Ribbon
{
    public class RibbonPropertyChangedEventArgs : EventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    public delegate void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e);

    /// <summary>The ribbon: its page categories; SelectedPageChanged tells which page was chosen.</summary>
    public class RibbonControl : ItemsControl
    {
        public event RibbonPropertyChangedEventHandler SelectedPageChanged;

        public RibbonControl()
        {
            AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((s, e) =>
            {
                if (e.OriginalSource is RibbonDefaultPageCategory)
                    SelectedPageChanged?.Invoke(this, new RibbonPropertyChangedEventArgs(
                        e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null, e.AddedItems.Count > 0 ? e.AddedItems[0] : null));
            }));
        }
    }

    /// <summary>The ribbon's pages, shown as tabs.</summary>
    public class RibbonDefaultPageCategory : TabControl
    {
    }

    /// <summary>A ribbon page: a tab titled Caption holding a row of page groups.</summary>
    [ContentProperty("Groups")]
    public class RibbonPage : TabItem
    {
        readonly StackPanel _groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonPage()
        {
            Content = _groups;
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public UIElementCollection Groups => _groups.Children;
    }

    /// <summary>A captioned group of bar items; IsVisible (bindable) shows or collapses it.</summary>
    public class RibbonPageGroup : HeaderedItemsControl
    {
        public static readonly new DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(RibbonPageGroup), new FrameworkPropertyMetadata(true,
                (d, e) => ((RibbonPageGroup)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public new bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
    }
}

namespace DevExpress.Xpf.WindowsUI
{
    /// <summary>Shows one page at a time out of its PageViewItems.</summary>
    public class PageView : TabControl
    {
    }

    public class PageViewItem : TabItem
    {
    }
}
