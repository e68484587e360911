/*
 * Backstage help page that shows version and license details, and whose buttons open help, web
 * pages, license windows and a manual update check. License text and colours come from the license
 * manager only through SetLicenseInfo, which runs when the control loads and again after a license
 * is accepted. Version text is set once in the constructor.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FluentEditor2014.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageHelpControl.xaml
    /// </summary>
    public partial class BackstageHelpControl : UserControl
    {
        public BackstageHelpControl()
        {
            // Must run before any named element such as txtVersion is used, because those fields
            // are assigned while the XAML loads.
            InitializeComponent();

            // Two lines: the product version from the WinForms Application class, then the
            // assembly version of the assembly that holds this control.
            this.txtVersion.Text = String.Format("Version: {0}\r\nBuild: {1}", System.Windows.Forms.Application.ProductVersion, Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            FluentEditor2Window.CurrentEditor2Window.ShowHelp();
        }

        private void txtUnregisteredInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starting a process with a web address opens it in the system's default handler; the
            // other link buttons work the same way.
            Process.Start("http://www.editor-vendor.example/semantics/FluentEditor/GetLicense.aspx");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor, so the license text is read again
            // each time the control enters the visual tree.
            SetLicenseInfo();
        }

        /// <summary>
        /// Static text shared by all instances, shown whenever the manager reports no registration.
        /// </summary>
        static string unregisteredInfo = "This product is not licensed for commercial use. " + "\r\n" + "If you would like to use it for commercial purposes, obtain a valid license from vendor." + "\r\n" + "Visit http://www.editor-vendor.example/semantics/FluentEditor/";

        private void SetLicenseInfo()
        {
            // The licensee name is set before the branch, so it shows whether or not the product
            // is registered.
            txtLiceseeName.Text = UserSupport.LicenseManager.Manager.LiceseeName;

            var c = new System.Windows.Media.BrushConverter();

            // Registered shows the long user-data string, or blank text when no user data comes
            // back; unregistered shows the fixed notice. Each branch sets its own background, so
            // the two states look different.
            if (UserSupport.LicenseManager.Manager.IsRegistered)
            {
                var userData = UserSupport.LicenseManager.GetUserData();
                if (userData != null)
                    txtUnregisteredInfo.Text = UserSupport.LicenseManager.GetUserDataLongString(userData);
                else
                    txtUnregisteredInfo.Text = "";

                txtUnregisteredInfo.Background = (Brush)c.ConvertFrom("#FFE8E1E1");
            }
            else
            {
                txtUnregisteredInfo.Text = unregisteredInfo;
                txtUnregisteredInfo.Background = (Brush)c.ConvertFrom("#EFFFF74F");
            }
        }

        private void btnHelpSupport_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.editor-vendor.example/semantics/FluentEditor/Remarks.aspx");
        }

        private void btnGoogleGroup_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://groups.google.com/forum/#!forum/fluenteditor");
        }

        private void btnHelpWeb_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.editor-vendor.example/semantics/FluentEditor/");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LicenseDetailsWindow licenseDetailsWindow = new LicenseDetailsWindow();
            licenseDetailsWindow.Owner = FluentEditor2Window.CurrentEditor2Window;
            // Show is modeless: the handler returns at once, and each further click opens another
            // window owned by the editor.
            licenseDetailsWindow.Show();
        }

        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppLimit.NetSparkle.ForcedUpdateResult update = FluentEditor2Window.Sparkle.CheckForUpdate_extCall();

            // Only the three failure results show a message here; UpdateAvailable and any other
            // value leave this handler without showing anything.
            switch (update)
            {
                case AppLimit.NetSparkle.ForcedUpdateResult.UpdateAvailable:
                    break;
                case AppLimit.NetSparkle.ForcedUpdateResult.NoUpdateAvailable:
                    {
                        MessageBox.Show("No new update available!", "Update", MessageBoxButton.OK);
                        return;
                    }
                case AppLimit.NetSparkle.ForcedUpdateResult.FailedDownload:
                    {
                        MessageBox.Show("Connection problem. Please, check your Internet connection.", "Update", MessageBoxButton.OK);
                        return;
                    }
                case AppLimit.NetSparkle.ForcedUpdateResult.UnknownError:
                    {
                        MessageBox.Show("Unkonown problem.", "Update", MessageBoxButton.OK);
                        return;
                    }
                default:
                    break;
            }
        }

        private void insertLicenseButton1_Click(object sender, RoutedEventArgs e)
        {
            LicenceInsert insertLicenseDialog = new LicenceInsert();
            // Blocks until the dialog closes; a false or null result leaves the current license
            // text as it was.
            bool? result = insertLicenseDialog.ShowDialog();
            if (result == true)
            {
                SetLicenseInfo();
            }

        }


    }
}
