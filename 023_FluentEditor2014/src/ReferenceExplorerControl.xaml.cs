/*
 * A user control that wraps the ReferenceExplorerView named refElements in its XAML and exposes it
 * through a read-only property for callers.
 */
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for ReferenceExplorerControl.xaml
    /// </summary>
    public partial class ReferenceExplorerControl : UserControl
    {
        private bool _highlighted = false;

        public ReferenceExplorerControl()
        {
            this.InitializeComponent();
        }

        public ReferenceExplorerView ReferenceExplorerView
        {
            get { return this.refElements; }
        }
    }
}
