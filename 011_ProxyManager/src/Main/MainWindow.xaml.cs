/*
 * Hosts the main ribbon window and its four pages: login management, Active Directory rules, the
 * service add/edit form and the services list. It builds the pages, points the ribbon buttons at
 * the commands of the page view models, and moves between pages through MainWindowViewModel. The
 * public Request and On methods do the service operation, refresh the list and move between the
 * form and the list. Each of them shows a wait cursor, clears it in finally, and writes any
 * exception to CoreLog instead of showing it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Input;
using ProxyManager.ActiveDirectoryIntegration;
using ProxyManager.Bll;
using ProxyManager.ServiceConfiguration;
using ProxyManager.ServicesView;
using ProxyManager.Login;
using ProxyManager.Login.LoginManager;
using Core.Windows.Service;
using Cake.Utilities;
using Trc.Windows.MVVM.Commands;
using Core.Logging;
using Trc.Windows;
using Core.GUI;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.WindowsUI;
using DevExpress.Xpf.Grid;

namespace ProxyManager.Main
{
    public partial class MainWindow : TrcRibbonWindow, IServiceManagementProvider, IServiceManagementHandler
    {
        /// <summary>
        /// The four page controls are created once and live as long as the window, so every visit
        /// to a page reuses the same instance.
        /// </summary>
        private readonly ServiceConfigurationUserControl _configurationControl;
        private readonly ServicesViewUserControl _servicesViewUserControl;
        private readonly LoginManagerUserControl _loginManagerUserControl;
        private readonly ActiveDirectoryIntegrationUserControl _activeDirectoryIntegrationUserControl;
        
        public MainWindow()
        {
            // Set before InitializeComponent, so the grids that the XAML creates already see the
            // setting.
            DataControlBase.AllowInfiniteGridSize = true;
            InitializeComponent();
            
            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            
            // The configuration is read first because its out message is passed to the AD rules
            // control's Init below.
            ActiveDirectoryIntegration.ValidationSystemManager.ReadConfigurations(out var siteHealthyMessage);
            
            _configurationControl = new ServiceConfigurationUserControl(this);
            _servicesViewUserControl = new ServicesViewUserControl(this);
            _loginManagerUserControl = new LoginManagerUserControl();
            _activeDirectoryIntegrationUserControl = new ActiveDirectoryIntegrationUserControl();
            
            _activeDirectoryIntegrationUserControl.Init(siteHealthyMessage);
            // The ribbon's buttons run the commands of the pages (the rules page binds none of its
            // own; the services and logins grids also have theirs in their context menus).
            AddService.Command = _servicesViewUserControl.ViewModel.AddService;
            EditService.Command = _servicesViewUserControl.ViewModel.EditService;
            RemoveService.Command = _servicesViewUserControl.ViewModel.DeleteService;
            StartServices.Command = _servicesViewUserControl.ViewModel.StartServices;
            StopServices.Command = _servicesViewUserControl.ViewModel.StopServices;
            RestartServices.Command = _servicesViewUserControl.ViewModel.RestartServices;
            RefreshServices.Command = _servicesViewUserControl.ViewModel.Refresh;
            AddLogin.Command = _loginManagerUserControl.ViewModel.AddLogin;
            EditLogin.Command = _loginManagerUserControl.ViewModel.EditLogin;
            DeleteLogin.Command = _loginManagerUserControl.ViewModel.DeleteLogin;
            AddADRule.Command = _activeDirectoryIntegrationUserControl.ViewModel.AddRuleCommand;
            EditADRule.Command = _activeDirectoryIntegrationUserControl.ViewModel.EditRuleCommand;
            DeleteADRule.Command = _activeDirectoryIntegrationUserControl.ViewModel.DeleteRuleCommand;
            SaveADRules.Command = _activeDirectoryIntegrationUserControl.ViewModel.SaveCommand;
            RefreshADRules.Command = _activeDirectoryIntegrationUserControl.ViewModel.RefreshCommand;
            
            // Each control is wrapped in its own PageViewItem, and the view model tells pages
            // apart by reference, so these four instances must stay distinct.
            ViewModel.LoginManagementPageView = new PageViewItem
            {
                Content = _loginManagerUserControl,
            };
            ViewModel.ADRulesManagementPageView = new PageViewItem
            {
                Content = _activeDirectoryIntegrationUserControl,
            };
            ViewModel.ServicesPageView = new PageViewItem
            {
                Content = _servicesViewUserControl, 
            };
            ViewModel.AddEditFormPageView = new PageViewItem
            {
                Content = _configurationControl,
            };
            
            // Pages is filled before CurrentPage is set; otherwise the CurrentPage setter would
            // add the services page on its own.
            ViewModel.Pages = new ObservableCollection<PageViewItem>
            {
                ViewModel.LoginManagementPageView,
                ViewModel.ADRulesManagementPageView,
                ViewModel.AddEditFormPageView,
                ViewModel.ServicesPageView,
            };
            // Starts on the services list. This sets the property directly and does not go through
            // SwitchView, so Init_Empty does not run here.
            ViewModel.CurrentPage = ViewModel.ServicesPageView;
            
            // The view model only holds these commands. Their handlers are private methods of this
            // window, which reach the page controls directly.
            ViewModel.SwitchPageView = new DelegateCommand<PageViewItem>(SwitchView);
            ViewModel.ClosingCommand = new DelegateCommand<CancelEventArgs>(Closing);
            
            ViewModel.DeleteSubjectNameCommand = new DelegateCommand<EventArgs>(DeleteTrustedName);
            ViewModel.AddSubjectNameCommand = new DelegateCommand<EventArgs>(AddTrustedName);
            ViewModel.SaveCommand = new DelegateCommand<EventArgs>(SaveServiceConfiguration);
            ViewModel.TestCommand = new DelegateCommand<EventArgs>(TestServiceConfiguration);
            
            Loaded += MainWindow_Loaded;
            
            ViewModel.OpenLogFileCommand = new DelegateCommand<object>(ShowLogFile);
        }
        
        /// <summary>
        /// Changes the page only when param is a different instance, so selecting the current page
        /// again does nothing. Each time the login page becomes current, its control is reset with
        /// Init_Empty: services to logins calls it, logins to logins does not.
        /// </summary>
        private void SwitchView(PageViewItem param)
        {
            if (!ReferenceEquals(param, ViewModel.CurrentPage))
            {
                //Escolhe tela principal
                ViewModel.CurrentPage = param;
                
                if (ReferenceEquals(ViewModel.CurrentPage, ViewModel.LoginManagementPageView))
                {
                    _loginManagerUserControl.Init_Empty();
                }
            }
        }
        
        private void RestoreAfterForm()
        {
        }
        
        /// <summary>
        /// Copies the form's two security flags into the main view model. Those setters write the
        /// values back into the form's view model and raise change notifications for the ribbon
        /// bindings. A false certificate flag also clears UseTrustedSubjectNames on the form.
        /// </summary>
        private void ShowFormSetup()
        {
            ViewModel.UseCertificateBasedSecurityGUI = _configurationControl.ViewModel.UseCertificateBasedSecurity;
            ViewModel.UseContinuousCertificateBasedSecurityGUI = _configurationControl.ViewModel.UseContinuousCertificateBasedSecurityGUI;
        }
        
        public bool RequestAddService()
        {
            try
            {
                // The wait cursor is cleared in finally, so it is restored even if an exception is
                // thrown inside.
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();

                // Init_New comes before ShowFormSetup, so the flags are copied from the freshly
                // prepared form and not from a previous edit.
                _configurationControl.Init_New();
                SwitchView(ViewModel.AddEditFormPageView);
                WindowExtension.WaitForApplicationIdle();
                ShowFormSetup();
            }
            catch (Exception e)
            {
                CoreLog.GetInstance().WriteException(e);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
            return false;
        }
        
        /// <summary>
        /// Loads the proxy settings of the service and returns true only after the form is open in
        /// edit mode. A null service, or a null result from GetProxySettingsFromService, leaves the
        /// current page unchanged and returns false. In that case errorMessage is passed through by
        /// reference for the caller to show.
        /// </summary>
        public bool RequestEditService(Service service, ref string errorMessage)
        {
            ProxySettings proxySettings = null;
            var res = false;
            try
            {
                Cursor = Cursors.Wait;
                
                if (service != null)
                {
                    proxySettings = ServicesControllerBL.GetProxySettingsFromService(service, ref errorMessage);
                }
                
                if (proxySettings != null)
                {
                    // The form gets the loaded settings before the page switch, and ShowFormSetup
                    // runs last so it copies the flags from those settings.
                    _configurationControl.Init_Edit(service, proxySettings);
                    WindowExtension.WaitForApplicationIdle();
                    SwitchView(ViewModel.AddEditFormPageView);
                    WindowExtension.WaitForApplicationIdle();//do not remove : BUG: ViewModel.IsLoginManagementVisible == true
                    ShowFormSetup();
                    res = true;
                }
            }
            catch (Exception e)
            {
                CoreLog.GetInstance().WriteException(e);
            }
            finally
            {
                Cursor = null;
            }
            return res;
        }

        
        /// <summary>
        /// Only returns to the services list when the service was created. On failure the form
        /// stays open and the error text in err is shown to the user.
        /// </summary>
        public void OnRequestAddService(string serviceName, string serviceDescription, ProxySettings settings)
        {
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();
                var err = string.Empty;
                // err is filled by reference. A null svc with a blank err keeps the form open and
                // shows no message.
                var svc = ServicesControllerBL.CreateProxyService(serviceName, serviceDescription, settings, ref err);
                
                if (svc != null)
                {
                    // The list is refreshed before the switch, so the new service is already in it
                    // when the list appears.
                    _servicesViewUserControl.Refresh();
                    WindowExtension.WaitForApplicationIdle();
                    SwitchView(ViewModel.ServicesPageView);
                }
                else if (!string.IsNullOrWhiteSpace(err))
                {
                    WPFMessageBox.Show(WindowExtension.GetCurrentExeIcon(), App.AssemblyTitle, err, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                RestoreAfterForm();
            }
            catch (Exception e)
            {
                CoreLog.GetInstance().WriteException(e);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }
        
        /// <summary>
        /// Saves the edited settings. If EditProxyService returns false, nothing else happens and
        /// the form stays open. On success the list is refreshed, and a running service is
        /// restarted. Whatever the restart result, the view goes back to the services list.
        /// </summary>
        public void OnRequestEditService(Service service, ProxySettings settings)
        {
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();
                var err = string.Empty;
                if (ServicesControllerBL.EditProxyService(service, settings, ref err))
                {
                    _servicesViewUserControl.Refresh();
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        var editRestartError = string.Empty;
                        if (!service.Restart(ref editRestartError))
                        {
                            // The switch and the idle wait come before the warning, so the box
                            // appears over the services list.
                            SwitchView(ViewModel.ServicesPageView);
                            WindowExtension.WaitForApplicationIdle();
                            if (!string.IsNullOrWhiteSpace(editRestartError))
                            {
                                WPFMessageBox.Show(WindowExtension.GetCurrentExeIcon(), App.AssemblyTitle, editRestartError, MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            SwitchView(ViewModel.ServicesPageView);
                        }
                    }
                    else
                    {
                        SwitchView(ViewModel.ServicesPageView);
                    }
                    RestoreAfterForm();
                }
            }
            catch (Exception e)
            {
                CoreLog.GetInstance().WriteException(e);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }
        
        /// <summary>
        /// Leaves the form without saving anything and goes back to the services list.
        /// </summary>
        public void OnCancelAction()
        {
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();
                SwitchView(ViewModel.ServicesPageView);
                RestoreAfterForm();
                WindowExtension.WaitForApplicationIdle();
            }
            catch (Exception e)
            {
                CoreLog.GetInstance().WriteException(e);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }
        
        /// <summary>
        /// Selecting the ribbon tab named Home shows the services list by setting CurrentPage
        /// directly. Other tabs leave the current page as it is.
        /// </summary>
        private void RibbonControl1_SelectedPageChanged(object sender, RibbonPropertyChangedEventArgs e)
        {
            var currentHome = e.NewValue as RibbonPage;

            if (currentHome != null && !string.IsNullOrEmpty(currentHome.Name) && currentHome.Name == "Home")
            {
                ViewModel.CurrentPage = ViewModel.ServicesPageView;
            }
        }
        
        /// <summary>
        /// Handler of ClosingCommand. Any answer other than OK sets Cancel, which keeps the window
        /// open.
        /// </summary>
        private void Closing(CancelEventArgs param)
        {
            if (Messenger.ShowMessage(this, MainWindowResources.SureToExit, App.AssemblyTitle,
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                param.Cancel = true;
            }
        }

        /// <summary>
        /// This handler and the three below forward the form commands to the configuration control.
        /// The two trusted-name calls pass null for both sender and event args.
        /// </summary>
        private void DeleteTrustedName(EventArgs param)
        {
            _configurationControl.DeleteTrustedName(null, null);
        }

        private void AddTrustedName(EventArgs param)
        {
            _configurationControl.SetFocusOnAddTrustedName(null, null);
        }

        private void SaveServiceConfiguration(EventArgs param)
        {
            _configurationControl.SaveConfiguration();
        }
        
        private void TestServiceConfiguration(EventArgs param)
        {
            _configurationControl.TestConnection();
        }
        
        /// <summary>
        /// Puts the cursor back to the default once the window has loaded.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs args)
        {
            WindowExtension.WaitForApplicationIdle();
            Cursor = null;
        }
        
        /// <summary>
        /// Opens the log through CoreLog. If that fails, the error text it returns by reference is
        /// shown as a warning.
        /// </summary>
        private void ShowLogFile(object param)
        {
            var errorMessage = string.Empty;
            if (!CoreLog.GetInstance().OpenLogFile(ref errorMessage))
            {
                Messenger.ShowMessage(this, errorMessage, App.AssemblyTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            }
        }
    }
}
