/*
 * A user control that loads its XAML layout and declares a LoadAnnotations event carrying
 * LoadAnnotationsArgs for subscribers; it has no other logic in this code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using Lordario.LogManagement;
using FluentEditorKeyMakerLibrary;
using System.Windows.Threading;
using System.Collections.Concurrent;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for ReferenceExplorerView.xaml
    /// </summary>
    public partial class ReferenceExplorerView : UserControl
    {
        public event EventHandler<LoadAnnotationsArgs> LoadAnnotations;

        public ReferenceExplorerView()
        {
            this.InitializeComponent();
        }
    }
}
