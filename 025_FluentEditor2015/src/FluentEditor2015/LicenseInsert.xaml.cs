/*
 * Dialog for entering a licence key: the text box opens holding the current key, fully selected
 * and focused, so typing replaces it. Confirming passes the text to
 * UserSupport.LicenseManager.UpdateLicence, and cancelling closes with DialogResult false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for LicenceInsert.xaml
    /// </summary>
    public partial class LicenceInsert : Window
    {
        public LicenceInsert()
        {
            InitializeComponent();
            
            licenceTextBox.Text = UserSupport.LicenseManager.Manager.LicenseKey;
            licenceTextBox.SelectAll();
            licenceTextBox.Focus();
        }        

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LicenseKeyMakerLibrary.UserData userData;
            // The key counts as accepted only when UpdateLicence returns true and also hands back
            // non-null user data. On success the user details are shown and the dialog closes with
            // DialogResult true; otherwise an invalid-key message is shown and the dialog stays
            // open for another try.
            if (UserSupport.LicenseManager.UpdateLicence(licenceTextBox.Text, out userData) && userData != null)
            {
                MessageBox.Show(UserSupport.LicenseManager.GetUserDataLongString(userData), UserSupport.LicenseManager.PRODUCTKEYINFO, MessageBoxButton.OK);
                this.DialogResult = true;
                Close();
                return;
            }
            MessageBox.Show(UserSupport.LicenseManager.INVALIDKEYINFO, UserSupport.LicenseManager.PRODUCTKEYINFO, MessageBoxButton.OK);            
        }

        private void licenceTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the text box acts like the confirm button. Button_Click reads neither
                // sender nor the event arguments, so null is passed for both.
                Button_Click(null, (EventArgs.Empty as RoutedEventArgs));
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void textBlock1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the text block opens a fixed web page through the shell, for getting a
            // licence.
            System.Diagnostics.Process.Start("http://www.vendor.example/semantics/FluentEditor/GetLicense.aspx");
        }
    }
}
