/*
 * Shows the backstage help page with version, license and update information. The constructor
 * fills in the version text. The Loaded handler and a successful license insert both refresh the
 * license area through SetLicenseInfo. The other click handlers open help, web pages, the license
 * details window or an update check. License state is read from LicenseManager.Manager each time
 * SetLicenseInfo runs, so the display matches whatever that manager holds at that moment.
 */
using FluentEditor2015.UserSupport;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FluentEditor2015.Backstage
{

    /// <summary>
    /// Interaction logic for BackstageHelpControl.xaml
    /// </summary>
    public partial class BackstageHelpControl : UserControl
    {
        /// <summary>
        /// Shown alone for an unregistered copy and appended to the expiry message, so both
        /// unlicensed states share this wording.
        /// </summary>
        static string unregisteredInfo = "This product is not licensed for commercial use. \r\nIf you would like to use it for commercial purposes, obtain a valid license from vendor.\r\nVisit http://www.vendor.example/semantics/FluentEditor/";
        
        public BackstageHelpControl()
        {
            InitializeComponent();
            // Combines the product version reported by Windows Forms with the executing assembly's
            // version, on two lines labelled Version and Build.
            txtVersion.Text = string.Format("Version: {0}\r\nBuild: {1}", System.Windows.Forms.Application.ProductVersion , Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            FluentEditor2Window.CurrentEditor2Window.ShowHelp();
        }

        private void txtUnregisteredInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/semantics/FluentEditor/GetLicense.aspx");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor, so the license info is read again
            // each time the control is loaded into the visual tree.
            SetLicenseInfo();
        }

        /// <summary>
        /// Picks one of three states in priority order: registered wins over expired, and expired
        /// wins over unregistered. Each branch sets the header label, the info text and its
        /// background.
        /// </summary>
        private void SetLicenseInfo()
        {
            // Set before the branch, so the licensee name shows in every state, including
            // unregistered.
            txtLiceseeName.Text = LicenseManager.Manager.LiceseeName;
            BrushConverter converter = new BrushConverter();
            if (LicenseManager.Manager.IsRegistered)
            {
                this.label1_Copy.Content = "Product Activated";
                var userdata = LicenseManager.GetUserData();
                // Without user data the info text is cleared, so it does not keep an earlier
                // message.
                if(userdata != null)
                txtUnregisteredInfo.Text = LicenseManager.GetUserDataLongString(userdata);
                else
                    txtUnregisteredInfo.Text = "";

                // The registered state has its own background, while the expired and unregistered
                // branches share one color string.
                txtUnregisteredInfo.Background = (Brush)converter.ConvertFrom("#FFE8E1E1");
            }
            else if (LicenseManager.Manager.IsExpired)
            {
                this.label1_Copy.Content = "Expired license";
                // The date uses the current culture's short date pattern, and the shared notice
                // follows on the next line.
                txtUnregisteredInfo.Text = "The license has expired on " + LicenseManager.Manager.ExpirationDate.ToShortDateString() + ".\n" + unregisteredInfo;
                txtUnregisteredInfo.Background = (Brush)converter.ConvertFrom("#EFFFF74F");
            }
            else
            {
                this.label1_Copy.Content = "Unregistered Version";
                txtUnregisteredInfo.Text = unregisteredInfo;
                txtUnregisteredInfo.Background = (Brush)converter.ConvertFrom("#EFFFF74F");
            }

        }

        private void btnHelpSupport_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/semantics/FluentEditor/Remarks.aspx");
        }

        private void btnGoogleGroup_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://groups.google.com/forum/#!forum/fluenteditor");
        }

        private void btnHelpWeb_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/semantics/FluentEditor/");
            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LicenseDetailsWindow window = new LicenseDetailsWindow();
            // The window is owned by the main editor window, so it stays above it. Show is
            // modeless, so the editor stays usable while it is open.
            window.Owner = FluentEditor2Window.CurrentEditor2Window;
            window.Show();
        }

        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Only the no-update, network and signature results produce a message here; any other
            // result shows nothing from this handler.
            AppLimit.NetSparkle.ForcedUpdateResult result = FluentEditor2Window.Sparkle.CheckForUpdate_extCall();
            
            if (result == AppLimit.NetSparkle.ForcedUpdateResult.NoNewUpdatesAvailable)
            {
                MessageBox.Show("No new update available!", "Update", MessageBoxButton.OK);
            }
            if (result == AppLimit.NetSparkle.ForcedUpdateResult.NetworkProblem)
            {
                MessageBox.Show("Connection problem. Please, check your Internet connection.", "Update", MessageBoxButton.OK);
            } 
            if (result == AppLimit.NetSparkle.ForcedUpdateResult.SignatureNotMatching)
            {
                MessageBox.Show("Unkonown problem.", "Update", MessageBoxButton.OK);
            }
        }

        private void insertLicenseButton1_Click(object sender, RoutedEventArgs e)
        {
            LicenceInsert win = new LicenceInsert();
            // The license area is refreshed only when the insert dialog closes with a true result.
            if (win.ShowDialog() == true)
            {
                SetLicenseInfo();
            }
        }

    }
}
