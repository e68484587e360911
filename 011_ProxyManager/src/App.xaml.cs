/*
 * Runs the core initialization once, then on startup shows a login dialog and, if it is accepted,
 * the main window, both modally. The application ends after these dialogs close, or at once if any
 * command-line argument is given.
 */
using System.Reflection;
using System.Windows;
using Core.Initialization;
using Core.Utils;
using ProxyManager.Login;
using ProxyManager.Main;

namespace ProxyManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Constructor
        
        static App()
        {
            // Sits in the static constructor, so it runs before the first use of the App type.
            Initialization.Initialize();
        }

        #endregion

        #region Property
        
        public static string AssemblyTitle => AppNameUtils.GetCurrentExeTitle();

        public static string AssemblyCompany => AppNameUtils.GetCompanyNameFromAssembly(Assembly.GetExecutingAssembly());
        
        #endregion
        
        private const string TEST_SETUP = "-testSetup";
        
        private const string TEST_TEAR_DOWN = "-testTearDown";
        
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if(e is not {Args: {Length: > 0}}) //there are no args
            {
                // Closing the login dialog would otherwise end the application before the main
                // window opens.
                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                var loginWindow = new LoginWindow();
                var dialogResult = loginWindow.ShowDialog();
                // Only an accepted dialog (true) continues; false or null goes straight to
                // shutdown.
                if (dialogResult == true)
                {
                    MainWindow mainWindow = new MainWindow();
                    Current.MainWindow = mainWindow;
                    mainWindow.ShowDialog();
                }
            }
            // Reached after the main window closes or when arguments were passed.
            Current.Shutdown();
        }
    }
}
