/*
 * Shows a set of text tags as bordered chips in mainPanel and keeps a dictionary from each tag
 * string to its chip, so duplicates are skipped and removal can find the element. Each chip is
 * built and added to the panel in one step, and carries its tag string in Tag so the shared mouse
 * handlers can recover it from the sender. Clicking a chip raises OnTagClicked. When removal marks
 * were enabled at creation time, clicking the mark removes the chip and then raises OnTagRemoved.
 * Hover handlers swap between the brush fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FluentEditor2014.LordarioInterop
{
    /// <summary>
    /// Interaction logic for TagsControl.xaml
    /// </summary>
    public partial class TagsControl : UserControl
    {
        #region private members

        /// <summary>
        /// Keyed by tag text; the value is the Border chip that was added to mainPanel, so the
        /// dictionary and the panel's children stay in step.
        /// </summary>
        private Dictionary<string, UIElement> _tags = new Dictionary<string, UIElement>();
        private Brush borderBrush = new SolidColorBrush(Color.FromRgb(0xd8,0xd8,0xd8 ));
        private Brush brush1 = new SolidColorBrush(Color.FromRgb(0xf4, 0xf4, 0xf4));
        private Brush brush2 = new SolidColorBrush(Color.FromRgb(0xfA, 0xfA, 0xb0));
        private Brush xbrush1 = new SolidColorBrush(Color.FromRgb(0x98, 0x98, 0xa0));
        private Brush xbrush2 = new SolidColorBrush(Color.FromRgb(0x40, 0x40, 0xd0));
        private FontFamily xFont = new FontFamily("Symbol");

        #endregion


        public TagsControl()
        {
            // Set before InitializeComponent so tags have a removal mark by default; owners can
            // turn it off afterward.
            AllowUIRemovingTags = true;
            InitializeComponent();
        }
        
        public void AddTag(string tag)
        {
            if (_tags.ContainsKey(tag))
                return;
            // createTagObject also adds the chip to mainPanel, so nothing more is needed to show
            // it.
            _tags[tag] = createTagObject(tag);
        }

        public void RemoveTag(string tag)
        {
            if (!_tags.ContainsKey(tag))
                return;
            // removeTag indexes the dictionary directly, hence the existence check here.
            removeTag(tag);
        }

        public void ClearAll()
        {
            // Both collections are cleared so the dictionary never refers to chips that are no
            // longer shown.
            _tags.Clear();
            mainPanel.Children.Clear();
        }

        public bool HasTag(string tag)
        {
            return _tags.ContainsKey(tag);
        }

        public event EventHandler<string> OnTagRemoved;
        public event EventHandler<string> OnTagClicked;
        public bool AllowUIRemovingTags { get;set;}



        private void removeTag(string tag)
        {
            // The panel entry goes first, while the dictionary still holds the element needed to
            // find it.
            mainPanel.Children.Remove(_tags[tag]);
            _tags.Remove(tag);
        }

        private UIElement createTagObject(string tag)
        {
            Border border = new Border();
            border.BorderBrush = borderBrush;
            border.Background = brush1;
            border.BorderThickness = new Thickness(1);
            border.Margin = new Thickness(2d);
            border.Padding = new Thickness(3d);
            border.MouseEnter += b_MouseEnter;
            border.MouseLeave += b_MouseLeave;
            border.MouseLeftButtonDown += b_MouseLeftButtonDown;
            border.Tag = tag;

            TextBlock t = new TextBlock();
            t.Text = tag;

            TextBlock xMark = null;

            // Read at creation time, so changing AllowUIRemovingTags affects only tags added
            // afterward.
            if (AllowUIRemovingTags)
            {
                xMark = new TextBlock();
                xMark.Text = "Ä";
                xMark.FontFamily = xFont;
                xMark.Tag = tag;
                xMark.Foreground = xbrush1;
                xMark.Margin = new Thickness(7, 0, 0, 0);
                xMark.VerticalAlignment = VerticalAlignment.Bottom;
                xMark.MouseEnter += xMark_MouseEnter;
                xMark.MouseLeave += xMark_MouseLeave;
                xMark.MouseLeftButtonDown += xMark_MouseLeftButtonDown;
            }

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(t);
            if (xMark != null)
                sp.Children.Add(xMark);
            border.Child = sp;

            mainPanel.Children.Add(border);
            return border;
        }

        private void b_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            string selectedTag = border.Tag as string;
            if (OnTagClicked != null)
                OnTagClicked(this, selectedTag);
            // Marking the event handled stops it from bubbling further up the visual tree.
            e.Handled = true;
        }

        private void xMark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock xMark = (TextBlock)sender;
            string tag = xMark.Tag as string;
            removeTag(tag);
            if (OnTagRemoved != null)
                OnTagRemoved(this, tag);
            // The mark sits inside the chip's Border and the event would bubble there next;
            // marking it handled stops b_MouseLeftButtonDown from also reporting a click on the
            // tag just removed.
            e.Handled = true;
        }

        private void xMark_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock xMark = (TextBlock)sender;
            xMark.Foreground = xbrush1;
        }

        private void xMark_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock xMark = (TextBlock)sender;
            xMark.Foreground = xbrush2;
        }

        private void b_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            border.Background = brush1;
        }

        private void b_MouseEnter(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            border.Background = brush2;
        }
  
    }
}
