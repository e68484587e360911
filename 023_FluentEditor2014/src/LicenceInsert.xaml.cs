/*
 * Lets the user enter a licence key: the text box opens holding the current key, selected and
 * focused, and confirming passes its text to LicenseManager.UpdateLicence. An accepted key shows
 * the user details and closes the dialog with DialogResult true. A rejected key shows a message
 * and leaves the dialog open. Pressing Enter in the box runs the same check, the second button
 * closes with false, and clicking the text block opens a licence web page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LicenseKeyMakerLibrary;
using System.Security.Cryptography;
using FluentEditor2014.UserSupport;
using FluentLib;
using System.Diagnostics;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for LicenceInsert.xaml
    /// </summary>
    public partial class LicenceInsert : Window
    {
        public LicenceInsert()
        {
            InitializeComponent();
            this.licenceTextBox.Text = LicenseManager.Manager.LicenseKey;
            this.licenceTextBox.SelectAll();
            this.licenceTextBox.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UserData userData = null;
            bool isValid = LicenseManager.UpdateLicence(this.licenceTextBox.Text, out userData);

            // Acceptance needs both a true result and non-null user data, because that data is
            // shown in the message that follows.
            if (isValid && userData != null)
            {
                MessageBox.Show(LicenseManager.GetUserDataLongString(userData), LicenseManager.PRODUCTKEYINFO, MessageBoxButton.OK);
                DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show(LicenseManager.INVALIDKEYINFO, LicenseManager.PRODUCTKEYINFO, MessageBoxButton.OK);
            }
        }

        private void licenceTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Reuses the confirm handler, which reads neither its sender nor its arguments.
                Button_Click(null, (EventArgs.Empty as RoutedEventArgs));
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void textBlock1_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Process.Start("http://www.vendor.example/semantics/FluentEditor/GetLicense.aspx");
        }

    }
}
