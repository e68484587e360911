/*
 * Code-behind for a user control that empties its text box on a clear action and scrolls to the
 * end whenever the text changes.
 */
namespace FluentEditor2015
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ActiveRulesControl : UserControl
    {
        public ActiveRulesControl()
        {
            InitializeComponent();
        }

        private void clear_Click(object sender, RoutedEventArgs e)
        {
            this.ARTextBox.Text = "";
        }

        private void ARTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both the wrapper and the text box are scrolled, so the newest text stays in view
            // whichever of them scrolls.
            this.ARTextBoxWrapper.ScrollToEnd();
            this.ARTextBox.ScrollToEnd();
        }
    }
}
