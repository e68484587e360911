/*
 * A user control that hosts an R console over RDotNet, sharing one static REngine across every
 * instance. SetRInstance creates the engine lazily, ClearEnvironment and DisposeRInstance act only
 * once it exists, and the output box scrolls to its end on every change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using RDotNet;

namespace FluentEditor2015.RBox
{
    /// <summary>
    /// Interaction logic for RControl.xaml
    /// </summary>
    public partial class RControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so all RControl instances share one engine; it stays null until SetRInstance is
        /// called.
        /// </summary>
        private static REngine _engine;

        public RControl()
        {
            InitializeComponent();
        }
        public string Code { get; set; }
        
        private void FormPictureBox_ChildChanged(object sender,
            System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {
        }
        public void SetRInstance ()
        {
            // GetInstance runs only on the first call, while SetEnvironmentVariables runs on every
            // call.
            if (_engine == null) _engine = REngine.GetInstance();
            REngine.SetEnvironmentVariables();
        }
        public void ClearEnvironment()
        {
            if (_engine != null)
                _engine.ClearGlobalEnvironment();
        }
        public void DisposeRInstance ()
        {
            if (_engine != null) _engine.Dispose();
        }

        private void installedPlugins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void clear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.RTextBox.Text = "";
        }

        private void RTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both the wrapper and the text box are scrolled so the newest output stays visible.
            RTextBoxWrapper.ScrollToEnd();
            RTextBox.ScrollToEnd();
        }
    }
}
