using Forms = System.Windows.Forms;
using Drasatro;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for WaitBox.xaml
    /// </summary>
    public partial class WaitBox : System.Windows.Window
    {
        /// <summary>
        /// All content and behaviour come from the XAML.
        /// </summary>
        public WaitBox()
        {
            InitializeComponent();
        }
    }
}
