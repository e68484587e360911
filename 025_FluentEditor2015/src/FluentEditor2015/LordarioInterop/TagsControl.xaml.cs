/*
 * Shows a set of unique text tags as bordered chips in mainPanel, and _tags maps each tag text to
 * its chip so that add, remove and lookup work by text. Chips highlight on hover and raise
 * OnTagClicked when clicked. If AllowUIRemovingTags is true when a tag is added, the chip also
 * gets a mark whose click removes the tag and raises OnTagRemoved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FluentEditor2015.LordarioInterop
{
    /// <summary>
    /// Interaction logic for TagsControl.xaml
    /// </summary>
    public partial class TagsControl : UserControl
    {
        /// <summary>
        /// Keys are tag texts and values are the Border chips also held in mainPanel.Children, so
        /// the two must change together.
        /// </summary>
        Dictionary<string, UIElement> _tags = new Dictionary<string, UIElement>();
        /// <summary>
        /// brush1 and xbrush1 are the resting colours and brush2 and xbrush2 the hover colours, for
        /// the chip background and the mark text respectively.
        /// </summary>
        Brush borderBrush = new SolidColorBrush(Color.FromRgb(216, 216, 216));
        Brush brush1 = new SolidColorBrush(Color.FromRgb(244, 244, 244));
        Brush brush2 = new SolidColorBrush(Color.FromRgb(250, 250, 176));
        Brush xbrush1 = new SolidColorBrush(Color.FromRgb(152, 152, 160));
        Brush xbrush2 = new SolidColorBrush(Color.FromRgb(64, 64, 208));
        FontFamily xFont = new FontFamily("Symbol");

        public event EventHandler<string> OnTagRemoved;
        public event EventHandler<string> OnTagClicked;

        /// <summary>
        /// Read only in createTagObject, so changing it affects tags added later, not chips already
        /// shown.
        /// </summary>
        public bool AllowUIRemovingTags { get; set; }

        public TagsControl()
        {
            AllowUIRemovingTags = true;
            InitializeComponent();
        }

        public void AddTag(string tag)
        {
            // Adding a tag that is already present does nothing, so no duplicate chip appears.
            if (_tags.ContainsKey(tag))
                return;

            // createTagObject has already added the chip to mainPanel when it returns.
            _tags[tag] = createTagObject(tag);
        }

        public void RemoveTag(string tag)
        {
            // Unknown tags are ignored here, because removeTag indexes _tags directly and would
            // throw on a missing key.
            if (!_tags.ContainsKey(tag))
                return;

            removeTag(tag);
        }

        public void ClearAll()
        {
            _tags.Clear();
            mainPanel.Children.Clear();
        }

        public bool HasTag(string tag)
        {
            return _tags.ContainsKey(tag);
        }

        private void removeTag(string tag)
        {
            mainPanel.Children.Remove(_tags[tag]);
            _tags.Remove(tag);
        }

        private UIElement createTagObject(string tag)
        {
            Border newTagObject = new Border();
            newTagObject.BorderBrush = borderBrush;
            newTagObject.Background = brush1;
            newTagObject.BorderThickness = new Thickness(1);
            newTagObject.Margin = new Thickness(2);
            newTagObject.Padding = new Thickness(3);
            newTagObject.MouseEnter += b_MouseEnter;
            newTagObject.MouseLeave += b_MouseLeave;
            newTagObject.MouseLeftButtonDown += b_MouseLeftButtonDown;
            // The tag text is stored on both the chip and the mark so their handlers can tell
            // which tag was hit.
            newTagObject.Tag = tag;

            TextBlock b = new TextBlock();
            b.Text = tag;

            // Stays null when UI removal is off, and then only the label goes into the panel.
            TextBlock xMark = null;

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

            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            stackPanel.Children.Add(b);
            if (xMark != null)
                stackPanel.Children.Add(xMark);

            newTagObject.Child = stackPanel;

            mainPanel.Children.Add(newTagObject);

            return newTagObject;
        }

        void b_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string tag = ((Border)sender).Tag as string;
            if (OnTagClicked != null)
                OnTagClicked(this, tag);
            // Marked handled so the click does not bubble further up to parent elements.
            e.Handled = true;
        }

        void xMark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string tag = ((TextBlock)sender).Tag as string;
            removeTag(tag);
            if (OnTagRemoved != null)
                OnTagRemoved(this, tag);
            // The tag is gone before OnTagRemoved fires, so handlers already get false from
            // HasTag. Marking the click handled keeps it from reaching the chip's Border, so
            // OnTagClicked is not raised as well.
            e.Handled = true;
        }

        void xMark_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((TextBlock)sender).Foreground = xbrush1;
        }

        void xMark_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((TextBlock)sender).Foreground = xbrush2;
        }

        void b_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((Border)sender).Background = brush1;
        }

        void b_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((Border)sender).Background = brush2;
        }
    }
}
