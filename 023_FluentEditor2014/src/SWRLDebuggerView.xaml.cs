using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for SWRLDebuggerView.xaml
    /// </summary>
    public partial class SWRLDebuggerView : UserControl
    {


        /// <summary>
        /// Builds the assertedSWRLDebuggerView tree declared in the XAML.
        /// </summary>
        public SWRLDebuggerView()
        {
			InitializeComponent();
        }
    }
}
