/*
 * A WPF control for creating or editing the configuration of a proxy Windows service: port,
 * traces, certificate security, a grid of trusted subject names, and the database connection held
 * by one of three embedded connection editors. Init_New resets every field and editor. Init_Edit
 * runs that reset and then loads an existing service and its ProxySettings. SaveConfiguration
 * reads the view model, the grid and the editor chosen by ViewModel.DBType, then passes the
 * resulting ProxySettings to the IServiceManagementHandler as an add or an edit request. The
 * editing fields link Init_Edit to SaveConfiguration, and ExtractParameters is the one place that
 * reads the editors, for both saving and connection tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using Privara.Windows.MVVM.ViewModels;

using DevExpress.Xpo;
using DevExpress.Xpf.WindowsUI;
using System.ComponentModel.Design;
using ProxyManager.DataModel;
using System.Collections;
using Privara.Windows.MVVM.Commands;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Threading;
using Cake.ConnectionFactory;
using Cake.Utilities;
using Cake.ConnectionFactory.Enums;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;

namespace ProxyManager.ServiceConfiguration
{
    /// <summary>
    /// Logique d'interaction pour ServiceConfigurationUserControl.xaml
    /// </summary>
    public partial class ServiceConfigurationUserControl : UserControl
    {
        /// <summary>
        /// Placeholder text given to a new trusted-name row, both as its object value and as its
        /// grid cell value.
        /// </summary>
        private const string NAME = "name";
        /// <summary>
        /// Field name of the grid column that InitNewRow writes the placeholder into.
        /// </summary>
        private const string TRUSTED_SUBJECT_NAME = "TrustedSubjectName";

        #region Fields

        /// <summary>
        /// Receives the cancel, add-service and edit-service requests. It is assigned only by the
        /// constructor that takes a handler; the parameterless constructor leaves it unset.
        /// </summary>
        private readonly IServiceManagementHandler  _provider;

        /// <summary>
        /// Service being edited; set by Init_Edit and cleared by Init_New. SaveConfiguration reads
        /// it only when ViewModel.IsEdition is true, and Init_Edit sets that flag in the same call.
        /// </summary>
        private Core.Windows.Service.Service              _editingService;
        /// <summary>
        /// Settings loaded by Init_Edit. SaveConfiguration compares them with newly built settings
        /// to decide whether anything needs to be sent.
        /// </summary>
        private ProxySettings               _editingSettings;

        /// <summary>
        /// One editor per supported database kind. Each is created once and reused across every
        /// Init_New and Init_Edit. The same instances are hosted in the page items and read by
        /// ExtractParameters.
        /// </summary>
        private OleDBConnectionUserControl _accesOleDbConnectionUserControl;
        private MySQLConnectionUserControl _mySQLConnectionUsercontrol;
        private SqlServerNativeConnectionUserControl _sqlServerNativeConnectionUserControl;

        #endregion

        #region Init

        /// <summary>
        /// Creates the three editors on first use. Init_New calls it, and the constructor runs
        /// Init_New before the page items reference these fields, so the editors exist before they
        /// are placed in pages.
        /// </summary>
        private void EnsureControlsNotNull()
        {
            if (_accesOleDbConnectionUserControl == null)
            {
                _accesOleDbConnectionUserControl = new OleDBConnectionUserControl();
            }

            if (_sqlServerNativeConnectionUserControl == null)
            {
                _sqlServerNativeConnectionUserControl = new SqlServerNativeConnectionUserControl();
            }

            if ( _mySQLConnectionUsercontrol == null )
            {
                _mySQLConnectionUsercontrol = new MySQLConnectionUserControl();
            }

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceConfigurationUserControl()
        {
            // Replaces the process-wide default XPO data layer with an empty in-memory store.
            // Every later XPO use in the process that relies on the default layer sees this store.
            XpoDefault.DataLayer = new SimpleDataLayer(new DevExpress.Xpo.DB.InMemoryDataStore());

            InitializeComponent();

            // A context menu is not part of the control's visual tree, so it gets the control's
            // name scope. This lets named elements of this control resolve from inside the menu.
            NameScope.SetNameScope( trustedNamesContextMenu, NameScope.GetNameScope( this ) );
            // The grid source starts as an observable collection so that additions and deletions
            // show up in the grid. Init_New and Init_Edit replace it on every reset.
            trustedSubjectNames.ItemsSource = new ObservableCollection<TrustedSubject>();


            // Must come before the page items below, because it creates the editors that those
            // items host.
            Init_New();

            // Page View Items initialisation
            ViewModel.AccessOleDBPageViewItem = new PageViewItem() { Content = _accesOleDbConnectionUserControl, FontSize = 12 };
            // Each page item wraps one editor instance. Edits made on a page therefore land in the
            // same object that ExtractParameters later reads.
            ViewModel.MySQLPageViewItem = new PageViewItem() { Content = _mySQLConnectionUsercontrol, FontSize = 12 };
            ViewModel.SQLServerNativePageViewItem = new PageViewItem() { Content = _sqlServerNativeConnectionUserControl, FontSize = 12 };

            ViewModel.Pages = new ObservableCollection<PageViewItem>
            {
                ViewModel.SQLServerOleDBPageViewItem, ViewModel.SQLServerNativePageViewItem,ViewModel.AccessOleDBPageViewItem, ViewModel.MySQLPageViewItem
            };


            // Cancel is forwarded to the handler unchanged.
            ViewModel.CancelCommand = new DelegateCommand<object>(param =>
            {
                _provider.OnCancelAction();
            });

            // Accept runs the full validate-and-save path. The bool returned by SaveConfiguration
            // is not used here.
            ViewModel.AcceptCommand = new DelegateCommand<object>(param =>
            {
                SaveConfiguration();
            });


            ViewModel.TestConnectionCommand = new DelegateCommand<object>(param =>
            {
                TestConnection();
            });


            // This command can execute only while UseTrustedSubjectNames is on. It adds the
            // Subject of the certificate the provider returns from the current user's personal
            // store.
            ViewModel.ImportTrustedSubjectName = new DelegateCommand<object>(canExecute: param => ViewModel.UseTrustedSubjectNames, executeMethod: param =>
            {
                try
                {
                    // Use the utility class
                    var certProvider = new Core.Security.X509.X509CertificateProvider(StoreName.My, StoreLocation.CurrentUser);

                    // When the provider yields no certificate, nothing is added.
                    X509Certificate2 certificate = certProvider.Certificate;
                    if (certificate != null)
                    {
                        // Add to the DataGrid (Access via the Source property)
                        var items = trustedSubjectNames.ItemsSource as ObservableCollection<TrustedSubject>;
                        // If the grid source has been replaced by something that is not an
                        // ObservableCollection<TrustedSubject>, a new empty collection is
                        // installed and the names it held are dropped from view.
                        if (items == null)
                        {
                            items = new ObservableCollection<TrustedSubject>();
                            trustedSubjectNames.ItemsSource = items;
                        }

                        // Duplicate subjects are detected case-insensitively. For example,
                        // "CN=Proxy" is not added when "cn=proxy" is already listed.
                        if (!items.Any(s => string.Compare(s.TrustedSubjectName, certificate.Subject, true) == 0))
                        {
                            items.Add(new TrustedSubject(certificate.Subject));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading the store is logged and the grid is left as it
                    // was.
                    Core.Logging.CoreLog.GetInstance().WriteException(ex);
                }
            });


            // Same rule as the store import, but it reads one or more certificate files chosen by
            // the user, starting in the personal documents folder.
            ViewModel.ImportTrustedSubjectNameFromFile = new DelegateCommand<object>(canExecute: param => ViewModel.UseTrustedSubjectNames, executeMethod: param =>
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Filter = ServiceConfigurationResources.Certificate_Files_Filter,
                    Multiselect = true // Allow multiple files
                };

                // ShowDialog returns a nullable bool, so the comparison with true excludes both
                // Cancel (false) and null.
                if (openFileDialog.ShowDialog() == true)
                {
                    foreach (string filename in openFileDialog.FileNames)
                    {
                        // Errors are caught per file: a file the X509Certificate2 constructor
                        // cannot read is logged and the loop moves on to the next file.
                        try
                        {
                            if (File.Exists(filename))
                            {
                                X509Certificate2 certificate = new X509Certificate2(filename);
                                if (certificate != null)
                                {
                                    //  Add to the DataGrid (Access via the Source property)
                                    var items = trustedSubjectNames.ItemsSource as ObservableCollection<TrustedSubject>;
                                    if (items == null)
                                    {
                                        items = new ObservableCollection<TrustedSubject>();
                                        trustedSubjectNames.ItemsSource = items;
                                    }

                                    // Uses the same case-insensitive duplicate test as the store
                                    // import, so importing the same subject twice leaves one row.
                                    if (!items.Any(s => string.Compare(s.TrustedSubjectName, certificate.Subject, true) == 0))
                                    {
                                        items.Add(new TrustedSubject(certificate.Subject));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Core.Logging.CoreLog.GetInstance().WriteException(ex);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider"></param>
        public ServiceConfigurationUserControl(IServiceManagementHandler provider)
            : this()
        {
            // The parameterless constructor has already built the UI and run Init_New before the
            // handler is stored.
            _provider = provider;
        }

        /// <summary>
        /// Validates the parameters and add or modifies the service
        /// </summary>
        /// <returns></returns>
        public bool SaveConfiguration()
        {
            // The result is true whenever the view model validates, even if the database
            // parameters are then rejected or the user declines to edit a running service. False
            // means only that ViewModel.IsValid failed.
            bool bResult = false;

            if (ViewModel.IsValid())
            {
                string server;
                string dbName;
                string user;
                string password;
                CAKEDBConnectionType dbType = CAKEDBConnectionType.Access;
                string securityInformation;
                var useWindowsAuthentication = false;

                bool success;
                // Fills every database value from the editor that matches ViewModel.DBType. When
                // success is false, the values keep their empty defaults.
                ExtractParameters(out success, out server, out dbName, out user, out password, out dbType, out securityInformation, out useWindowsAuthentication);
                
                // Settings are built and sent only when the active editor reports valid input.
                // Otherwise a warning asks the user to check the database parameters.
                if ( success)
                {
                    // Port and the Windows-authentication flag are stored as strings, for example
                    // 28000 becomes "28000" and true becomes "True". Trusted names are copied from
                    // the grid and deduplicated with case-sensitive string equality.
                    var settings = new ProxySettings
                    {
                        DeploymentSettings = new DeploymentSettings
                        {
                            Port = ViewModel.Port.ToString(),
                            EnableTraces = ViewModel.EnableTraces,
                            UseX509CertificateAuthentication = ViewModel.UseCertificateBasedSecurity,
                            UseTrustedSubjectNames = ViewModel.UseTrustedSubjectNames,
                            TrustedSubjectNames = new HashSet<string>((from o in trustedSubjectNames.ItemsSource as IEnumerable<TrustedSubject> select o.TrustedSubjectName).Distinct().ToList()),
                            UseContinuousSecurity = ViewModel.UseContinuousCertificateBasedSecurityGUI,
                        },
                        DatabaseSettings = new DatabaseSettings
                        {
                            DbServer = server,
                            DbName = dbName,
                            DbUser = user,
                            DbPassword = password,
                            DbType = dbType.ToString(),
                            SecurityInformation = securityInformation,
                            UseWindowsAuthentication = useWindowsAuthentication.ToString(),
                        }
                    };

                    // In edit mode the request goes through the change check and the
                    // running-service check. Otherwise it is always an add request that uses the
                    // entered service name and description.
                    if (ViewModel.IsEdition)
                    {
                        // When neither the view model nor the settings differ from what Init_Edit
                        // loaded, the edit is treated as a cancel and the handler is not asked to
                        // edit.
                        if (!ViewModel.HasChanged() && _editingSettings.Compare(settings))
                        {
                            _provider.OnCancelAction();
                        }
                        else
                        {
                            // Any status other than Stopped, including pending states, triggers a
                            // Yes/No confirmation whose default is No.
                            if (_editingService.Status != ServiceControllerStatus.Stopped)
                            {
                                MessageBoxResult res = Core.GUI.Messenger.ShowMessage(this, ServiceConfigurationResources.EditingARunningServiceConfiguration, App.AssemblyTitle, MessageBoxButton.YesNo,
                                    MessageBoxImage.Question, MessageBoxResult.No, false);

                                // If the user answers No, no request is sent and the form stays
                                // open with its values.
                                if (res == MessageBoxResult.Yes)
                                {
                                    _provider.OnRequestEditService(_editingService, settings);
                                }
                            }
                            else
                            {
                                _provider.OnRequestEditService(_editingService, settings);
                            }
                        }
                    }
                    else
                    {
                        _provider.OnRequestAddService(ViewModel.ServiceName, ViewModel.Description, settings);
                    }
                }
                else
                {
                    // Reached when the editor selected by DBType is invalid, or when the type is
                    // SQLServerOleDB or an unlisted value.
                    Core.GUI.Messenger.ShowMessage(this, ServiceConfigurationResources.CheckDatabaseParameters, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning, false);
                }                

                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Reads the connection values from exactly one editor, chosen by ViewModel.DBType. The
        /// returned dbType comes from that editor, not from the view model. All outputs get empty
        /// or false defaults first, so every return path leaves them assigned.
        /// </summary>
        private void ExtractParameters( out bool success, out string dbServer, out string dbName, out string dbUser, out string dbPassword, out CAKEDBConnectionType dbType, out string securityInformation, out bool useWindowsAuthentication)
        {
            dbServer = string.Empty;
            dbName = string.Empty;
            dbUser = string.Empty;
            dbPassword = string.Empty;
            dbType = CAKEDBConnectionType.Access;
            securityInformation = string.Empty;
            useWindowsAuthentication = false;

            switch (ViewModel.DBType)
            {

                // With Windows authentication on, the user name and password are returned as null
                // rather than empty, so no credentials are carried into the settings.
                case CAKEDBConnectionType.Access:
                    success = _accesOleDbConnectionUserControl.IsValid;
                    if (success)
                    {
                        dbServer = _accesOleDbConnectionUserControl.Server;
                        dbName = _accesOleDbConnectionUserControl.DbName;
                        if ( !_accesOleDbConnectionUserControl.UseWindowsAuthentication )
                        {
                            dbUser = _accesOleDbConnectionUserControl.UserName;
                            dbPassword = _accesOleDbConnectionUserControl.PlainPassword;
                        }
                        else
                        {
                            dbUser = null;
                            dbPassword = null;
                        }
                        // The type is taken from the Access OleDB editor.
                        dbType = _accesOleDbConnectionUserControl.DbType;
                        securityInformation = _accesOleDbConnectionUserControl.SecurityInformation;
                        useWindowsAuthentication = _accesOleDbConnectionUserControl.UseWindowsAuthentication;
                    }

                    break;

                // No editor is read for this type, so a save with it selected always fails the
                // parameter check.
                case CAKEDBConnectionType.SQLServerOleDB:
                    success = false;
                    break;

                // Same credential rule as Access: Windows authentication nulls the user name and
                // password.
                case CAKEDBConnectionType.SQLServerNative:
                    success = _sqlServerNativeConnectionUserControl.IsValid;
                    if (success)
                    {
                        dbServer = _sqlServerNativeConnectionUserControl.Server;
                        dbName = _sqlServerNativeConnectionUserControl.DbName;
                        useWindowsAuthentication = _sqlServerNativeConnectionUserControl.UseWindowsAuthentication;
                        if ( !_sqlServerNativeConnectionUserControl.UseWindowsAuthentication )
                        {
                            dbUser = _sqlServerNativeConnectionUserControl.UserName;
                            dbPassword = _sqlServerNativeConnectionUserControl.PlainPassword;
                        }
                        else
                        {
                            dbUser = null;
                            dbPassword = null;
                        }

                        dbType = _sqlServerNativeConnectionUserControl.DbType;
                        securityInformation = _sqlServerNativeConnectionUserControl.SecurityInformation;
                    }

                    break;

                // The MySQL branch always copies the user name and password, whatever the editor's
                // authentication flag says.
                case CAKEDBConnectionType.MySQL:
                    success = _mySQLConnectionUsercontrol.IsValid;
                    if (success)
                    {
                        dbServer = _mySQLConnectionUsercontrol.Server;
                        dbName = _mySQLConnectionUsercontrol.DbName;
                        dbUser = _mySQLConnectionUsercontrol.UserName;
                        dbPassword = _mySQLConnectionUsercontrol.PlainPassword;
                        dbType = _mySQLConnectionUsercontrol.DbType;
                        securityInformation = _mySQLConnectionUsercontrol.SecurityInformation;
                        useWindowsAuthentication = _mySQLConnectionUsercontrol.UseWindowsAuthentication;
                    }

                    break;
                // Any other type value also yields success false with all defaults.
                default:
                    success = false;
                    break;
            }
        }

        /// <summary>
        /// Test Connection
        /// </summary>
        /// <param name="type"></param>
        /// <param name="server"></param>
        /// <param name="dbName"></param>
        /// <param name="userName"></param>
        /// <param name="plainPassword"></param>
        /// <param name="isknowledgeMANAGER"></param>
        private void TestConnectionParameters(ref CAKEDBConnectionType type, ref string server, ref string dbName, ref string userName, ref string plainPassword, ref bool useWindowsAuthentication, ref bool isknowledgeMANAGER, ref string securityInformation, ref bool isForScalabilityPlatform )
        {
            // Both flags are always reported as false to the caller.
            isForScalabilityPlatform = false;
            isknowledgeMANAGER = false;

            bool success;
            // The validity flag is not passed back. When the active editor is invalid, the caller
            // receives the empty defaults set by ExtractParameters.
            ExtractParameters(out success, out server, out dbName, out userName, out plainPassword, out type, out securityInformation, out useWindowsAuthentication);
        }

        /// <summary>
        /// Teste la connection
        /// </summary>
        public void TestConnection()
        {
            bool success = false;
            string errorMessage = null;

            // The wait cursor covers the synchronous connection test. Resetting Cursor to null
            // returns the control to its inherited cursor.
            Cursor = Cursors.Wait;

            // The test obtains its connection values through TestConnectionParameters and reports
            // its outcome through the two ref variables.
            ConnectionButtonPanelUserControl.TestConnection(TestConnectionParameters, ref success, ref errorMessage);

            Cursor = null;

            if (success)
            {
                Core.GUI.Messenger.ShowMessage(this,
                        Cake.Utilities.My.Resources.Resources.CONNECTION_MADE_SUCCESSFULLY,
                        App.AssemblyTitle,
                        MessageBoxButton.OK, MessageBoxImage.Information, false);
            }
            else
            {
                // A failure with no usable error text shows the generic message. Otherwise the
                // error text is inserted into the formatted failure message.
                if (String.IsNullOrWhiteSpace(errorMessage))
                {
                    Core.GUI.Messenger.ShowMessage(this,
                        Cake.Utilities.My.Resources.Resources.CONNECTION_COULD_NOT_BE_MADE,
                        App.AssemblyTitle,
                        MessageBoxButton.OK, MessageBoxImage.Warning, false);
                }
                else
                {
                    Core.GUI.Messenger.ShowMessage(this,
                        string.Format(Cake.Utilities.My.Resources.Resources.CONNECTION_COULD_NOT_BE_MADE_FORMAT, errorMessage),
                        App.AssemblyTitle,
                        MessageBoxButton.OK, MessageBoxImage.Warning, false);
                }
            }
        }



        /// <summary>
        /// Reset fields to empty
        /// </summary>
        public void Init_New()
        {
            // Runs before anything touches the editors, because the constructor calls this method
            // before any other code has created them.
            EnsureControlsNotNull();

            ViewModel.ServiceName = String.Empty;
            ViewModel.Description = String.Empty;
            ViewModel.IsEdition = false;
            ViewModel.UseTrustedSubjectNames = false;
            ViewModel.UseCertificateBasedSecurity = false;
            ViewModel.UseContinuousCertificateBasedSecurityGUI = false;

            // A fresh collection drops any names from an earlier edit or import.
            trustedSubjectNames.ItemsSource = new ObservableCollection<TrustedSubject>();

            // Clearing these together with IsEdition means a later save goes down the add path.
            _editingService = null;
            _editingSettings = null;

            // New services default to port 28000 with tracing off.
            ViewModel.Port = 28000;
            ViewModel.EnableTraces = false;

            // The Access editor starts with null credentials and an empty security text.
            _accesOleDbConnectionUserControl.Init(CAKEDBConnectionType.Access, String.Empty, String.Empty, null, null, true, true, false, false, String.Empty, false);
            // The information text is formatted with ViewModel.ServiceName, which was just set to
            // empty. Init_Edit formats it again once the real name is known.
            _sqlServerNativeConnectionUserControl.Init(String.Empty, String.Empty, String.Empty, String.Empty, true, true, false, false, String.Empty, string.Format(ServiceConfigurationResources.InformationForWindowsAuthenticationFormat, ViewModel.ServiceName), false);
            _mySQLConnectionUsercontrol.Init(string.Empty, string.Empty, string.Empty, string.Empty, true, false, false, String.Empty, false);


            // New configurations default to the Access editor.
            ViewModel.DBType = CAKEDBConnectionType.Access;

            // Called after every field and editor has been reset, so whatever it does sees the
            // final initial state.
            ViewModel.OnViewModelInitialized();
        }

        /// <summary>
        /// Init for modify, display the parameters of the current service
        /// </summary>
        /// <param name="service"></param>
        public void Init_Edit(Core.Windows.Service.Service service, ProxySettings settings )
        {
            // Starts from a full reset: all three editors are cleared, and only the one matching
            // the stored type is refilled below.
            Init_New();

            // Kept for SaveConfiguration, which compares against these settings and passes this
            // service to the edit request.
            _editingService = service;
            _editingSettings = settings;

            ViewModel.IsEdition = true;
            ViewModel.ServiceName = _editingService.ServiceName;
            ViewModel.Description = _editingService.DisplayName;

            // int.Parse throws FormatException or OverflowException when the stored port is not a
            // valid Int32 text, so such settings stop the load at this point.
            int port = int.Parse(settings.DeploymentSettings.Port);
            ViewModel.Port = port;
            ViewModel.MyPort = port;
            ViewModel.EnableTraces = settings.DeploymentSettings.EnableTraces;
            ViewModel.UseCertificateBasedSecurity = settings.DeploymentSettings.UseX509CertificateAuthentication;
            ViewModel.UseContinuousCertificateBasedSecurityGUI = settings.DeploymentSettings.UseContinuousSecurity;

            ViewModel.UseTrustedSubjectNames = settings.DeploymentSettings.UseTrustedSubjectNames;
            var names = new List<TrustedSubject>();

            // A null name set gives an empty grid. Each stored name becomes one row.
            if (settings.DeploymentSettings.TrustedSubjectNames != null)
            {
                foreach (string name in settings.DeploymentSettings.TrustedSubjectNames)
                {
                    names.Add(new TrustedSubject(name));
                }
            }

            trustedSubjectNames.ItemsSource = new ObservableCollection<TrustedSubject>(names);


            // DB connection parameters
            CAKEDBConnectionType dbType = CAKEDBConnectionType.Access;
            // An empty or unparsable DbType falls back to Access without reloading any editor, so
            // the form shows the empty Access defaults. Enum.TryParse here is case-sensitive, so
            // "mysql" would not match MySQL.
            if ((String.IsNullOrWhiteSpace(settings.DatabaseSettings.DbType)) ||
                (!Enum.TryParse(settings.DatabaseSettings.DbType, out dbType)))
            {
                dbType = CAKEDBConnectionType.Access;
            }
            else
            {
                bool useWindowsAuthentication;
                // Empty or unparsable text means false. bool.TryParse accepts "True" or "true", so
                // both load as true.
                if ((String.IsNullOrWhiteSpace(settings.DatabaseSettings.UseWindowsAuthentication)) ||
                        (!bool.TryParse(settings.DatabaseSettings.UseWindowsAuthentication, out useWindowsAuthentication)) ||
                        (!bool.TryParse(settings.DatabaseSettings.UseWindowsAuthentication.ToLower(), out useWindowsAuthentication)))
                {
                    useWindowsAuthentication = false;
                }
                
                // SQLServerOleDB and other parsed values match no case: no editor is refilled, but
                // DBType is still set to that value below.
                switch (dbType)
                {
                    case CAKEDBConnectionType.Access:

                        _accesOleDbConnectionUserControl.Init(CAKEDBConnectionType.Access,
                            settings.DatabaseSettings.DbServer, settings.DatabaseSettings.DbName, settings.DatabaseSettings.DbUser, settings.DatabaseSettings.DbPassword, !useWindowsAuthentication, useWindowsAuthentication, false, false, settings.DatabaseSettings.SecurityInformation, false);
                        break;

                    // The SQL Server editor receives the stored values, and its information text
                    // is now formatted with the real service name.
                    case CAKEDBConnectionType.SQLServerNative:

                        _sqlServerNativeConnectionUserControl.Init(
                            settings.DatabaseSettings.DbServer, settings.DatabaseSettings.DbName, settings.DatabaseSettings.DbUser, settings.DatabaseSettings.DbPassword, !useWindowsAuthentication, useWindowsAuthentication, false, false, settings.DatabaseSettings.SecurityInformation, string.Format(ServiceConfigurationResources.InformationForWindowsAuthenticationFormat, ViewModel.ServiceName), false);
                        break;

                    case CAKEDBConnectionType.MySQL:

                         // The MySQL editor always receives fixed flags in place of the stored
                         // Windows-authentication value.
                         _mySQLConnectionUsercontrol.Init( settings.DatabaseSettings.DbServer, settings.DatabaseSettings.DbName, settings.DatabaseSettings.DbUser, settings.DatabaseSettings.DbPassword, true, false, false, settings.DatabaseSettings.SecurityInformation, false);
                        break;                       
                }
            }

            // Selecting the type after the editors are filled makes the matching editor the one
            // ExtractParameters reads on save.
            ViewModel.DBType = dbType;

            ViewModel.OnViewModelInitialized();
        }

        #endregion

        /// <summary>
        /// A row added through the grid starts as a TrustedSubject holding the placeholder name.
        /// </summary>
        private void TrustedNamesTableView_AddingNewRow(object sender, AddingNewEventArgs e)
        {
            e.NewObject = new TrustedSubject(NAME);
        }

        /// <summary>
        /// Writes the placeholder into the new row's name cell, so the editor opens with that text.
        /// </summary>
        private void TrustedNamesTableView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            trustedSubjectNames.SetCellValue(e.RowHandle, TRUSTED_SUBJECT_NAME, NAME);
        }

        /// <summary>
        /// Deletes every selected row of the trusted-name grid, and returns at once when nothing is
        /// selected.
        /// </summary>
        public void DeleteTrustedName(object sender, RoutedEventArgs e)
        {
            DevExpress.Xpf.Grid.TableView view = trustedSubjectNames.View as DevExpress.Xpf.Grid.TableView;
            if (view.Grid.SelectedItems.Count == 0)
                return;

            // Rows are deleted from the highest handle down, so removing a row never shifts a
            // lower handle still waiting to be deleted. For selected handles 1 and 3, row 3 goes
            // first, then row 1.
            var rowHandlesOrderedDescending = from i in new List<int>(view.Grid.GetSelectedRowHandles()) orderby i descending select i;

            // Wrapping the deletions in one data update lets the grid refresh once instead of
            // after each row.
            view.Grid.BeginDataUpdate();
            foreach (var rowHandle in rowHandlesOrderedDescending)
            {
                // A row that fails to delete is logged, and the remaining rows are still
                // processed.
                try
                {
                    view.DeleteRow(rowHandle);    
                }
                catch (Exception ex)
                {
                    Core.Logging.CoreLog.GetInstance().WriteException(ex);
                }
            }
            view.Grid.EndDataUpdate();
        }

        /// <summary>
        /// Moves focus to the grid's new-item row and opens its editor, so the user can type a name
        /// right away.
        /// </summary>
        public void SetFocusOnAddTrustedName(object sender, RoutedEventArgs e)
        {
            trustedSubjectNames.View.FocusedRowHandle = DevExpress.Xpf.Grid.GridControl.NewItemRowHandle;
            trustedSubjectNames.View.Focus();

            trustedSubjectNames.View.ShowEditor();
        }

        /// <summary>
        /// The Delete key runs the same delete as the context menu. KeyEventArgs is passed in place
        /// of RoutedEventArgs, which it derives from.
        /// </summary>
        private void TrustedSubjectNames_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteTrustedName(sender, e);
            }
        }
    }
}
