/*
 * Holds the main window's navigation state and the flags the ribbon binds to: the page list, the
 * current page, and visibility booleans that compare CurrentPage by reference with the four page
 * items. The security flags have no storage of their own. They read and write the view model of
 * the ServiceConfigurationUserControl found in AddEditFormPageView.Content. The command properties
 * are assigned by the main window's constructor, and the setters of the command and PageView
 * properties only store the value and raise PropertyChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Timers;
using System.Windows;
using ProxyManager.ActiveDirectoryIntegration;
using ProxyManager.Bll;
using ProxyManager.ServiceConfiguration;
using ProxyManager.ServicesView;
using ProxyManager.Login;
using Core.Windows.Constants;
using Cake.ConnectionFactory.Proxy.Library;
using Cake.Utilities;
using Trc.Windows.MVVM.ViewModels;
using Trc.Windows.MVVM.Commands;
using Core.Logging;
using Core.Windows.Service;
using Trc.Windows;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using DevExpress.Xpf.WindowsUI;
using ProxyManager.Login.LoginManager;
using SortOrder = DevExpress.Xpf.Grid.SortOrder;

namespace ProxyManager.Main
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only in the CurrentPage setter, to guard creating Pages and adding a page to it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Backing fields for the stored properties. The security flags further down have none and
        /// go through the form's view model instead.
        /// </summary>
        private PageViewItem _CurrentPage;
        private ObservableCollection<PageViewItem> _Pages;
        private CommandBase _SwitchPageView;
        private PageViewItem _ServicesPageView;
        private PageViewItem _AddEditFormPageView;
        private PageViewItem _LoginManagementPageView;
        private PageViewItem _ADRulesManagementPageView;
        private CommandBase _ClosingCommand;
        private CommandBase _OpenLogFileCommand;

        private CommandBase _DeleteSubjectNameCommand;
        private CommandBase _SaveCommand;
        private CommandBase _TestCommand;
        private CommandBase _AddSubjectNameCommand;
        
        public PageViewItem CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            set
            {
                // Setting the same page again does nothing. A new page is added to Pages if it is
                // missing, and the collection is created if needed, so a page can become current
                // before Pages is assigned.
                if (_CurrentPage != value)
                {
                    lock(_lock)
                    {
                        if (Pages == null)
                        {
                            Pages = new ObservableCollection<PageViewItem>();
                        }

                        if (!_Pages.Contains(value))
                        {
                            _Pages.Add(value);
                        }
                    }

                    _CurrentPage = value;
                    OnPropertyChanged(nameof(CurrentPage));
                    // These properties are computed from CurrentPage and from the form, so they
                    // have no setters that would raise change notifications. They are announced
                    // here by hand, and without this their bindings would not refresh when the
                    // page changes.
                    OnPropertyChanged(nameof(IsLoginManagementVisible));
                    OnPropertyChanged(nameof(IsAdRulesManagementVisible));
                    OnPropertyChanged(nameof(IsServicesVisible));
                    OnPropertyChanged(nameof(IsFormServiceOptionsVisible));
                    OnPropertyChanged(nameof(UseCertificateBasedSecurityGUI));
                    OnPropertyChanged(nameof(UseTrustedSubjectNamesGUI));
                }
            }
        }

        public ObservableCollection<PageViewItem> Pages
        {
            get
            {
                return _Pages;
            }
            set
            {
                _Pages = value;
                OnPropertyChanged(nameof(Pages));
            }
        }
        
        public CommandBase SwitchPageView
        {
            get
            {
                return _SwitchPageView;
            }
            set
            {
                _SwitchPageView = value;
                OnPropertyChanged(nameof(SwitchPageView));
            }
        }
        
        public PageViewItem ServicesPageView
        {
            get
            {
                return _ServicesPageView;
            }
            set
            {
                _ServicesPageView = value;
                OnPropertyChanged(nameof(ServicesPageView));
            }
        }
        
        public PageViewItem AddEditFormPageView
        {
            get
            {
                return _AddEditFormPageView;
            }
            set
            {
                _AddEditFormPageView = value;
                OnPropertyChanged(nameof(AddEditFormPageView));
            }
        }
        
        public PageViewItem LoginManagementPageView
        {
            get
            {
                return _LoginManagementPageView;
            }
            set
            {
                _LoginManagementPageView = value;
                OnPropertyChanged(nameof(LoginManagementPageView));
            }
        }
        
        public PageViewItem ADRulesManagementPageView
        {
            get
            {
                return _ADRulesManagementPageView;
            }
            set
            {
                _ADRulesManagementPageView = value;
                OnPropertyChanged(nameof(ADRulesManagementPageView));
            }
        }
        
        /// <summary>
        /// At most one of these four is true, because the main window creates a separate
        /// PageViewItem for each page.
        /// </summary>
        public bool IsLoginManagementVisible => ReferenceEquals(CurrentPage, LoginManagementPageView);

        public bool IsAdRulesManagementVisible => ReferenceEquals(CurrentPage, ADRulesManagementPageView);
        
        public bool IsFormServiceOptionsVisible => ReferenceEquals(CurrentPage, AddEditFormPageView);

        public bool IsServicesVisible => ReferenceEquals(CurrentPage, ServicesPageView);

        public CommandBase ClosingCommand
        {
            get
            {
                return _ClosingCommand;
            }
            set
            {
                _ClosingCommand = value;
                OnPropertyChanged(nameof(ClosingCommand));
            }
        }

        public CommandBase OpenLogFileCommand
        {
            get
            {
                return _OpenLogFileCommand;
            }
            set
            {
                _OpenLogFileCommand = value;
                OnPropertyChanged(nameof(OpenLogFileCommand));
            }
        }
        
        /// <summary>
        /// Returns false when the form page is missing, when its content is not a
        /// ServiceConfigurationUserControl, or when that control has no view model.
        /// </summary>
        public bool UseCertificateBasedSecurityGUI
        {
            get
            {
                var returnValue = false;
                if (AddEditFormPageView != null)
                {
                    returnValue = ((AddEditFormPageView.Content as ServiceConfigurationUserControl))?.ViewModel?.UseCertificateBasedSecurity ?? false;
                }
                return returnValue;
            }
            // Needs AddEditFormPageView to be set, because its Content is read without a null
            // check. Setting false writes UseCertificateBasedSecurity = false and
            // UseTrustedSubjectNames = false on the form, and raises change notifications for both
            // GUI flags.
            set
            {
                var createEditView = (AddEditFormPageView.Content as ServiceConfigurationUserControl);
                if (createEditView != null && createEditView.ViewModel != null)
                {
                    createEditView.ViewModel.UseCertificateBasedSecurity = value;
                    if (!value)
                    {
                        UseTrustedSubjectNamesGUI = false;
                        createEditView.ViewModel.UseTrustedSubjectNames = false;
                    }

                    OnPropertyChanged(nameof(UseCertificateBasedSecurityGUI));
                }
            }
        }
        
        public bool UseContinuousCertificateBasedSecurityGUI
        {
            get
            {
                var returnValue = false;
                if (AddEditFormPageView != null)
                {
                    returnValue = ((AddEditFormPageView.Content as ServiceConfigurationUserControl))?.ViewModel?.UseContinuousCertificateBasedSecurityGUI ?? false;
                }
                return returnValue;
            }
            // Needs AddEditFormPageView to be set, because its Content is read without a null
            // check. Both notifications below are raised even when no form view model was found.
            set
            {
                var createEditView = (AddEditFormPageView.Content as ServiceConfigurationUserControl);
                if (createEditView != null && createEditView.ViewModel != null)
                {
                    createEditView.ViewModel.UseContinuousCertificateBasedSecurityGUI = value;
                }
                OnPropertyChanged(nameof(UseCertificateBasedSecurityGUI));
                OnPropertyChanged(nameof(UseContinuousCertificateBasedSecurityGUI));
            }
        }
        
        public bool UseTrustedSubjectNamesGUI
        {
            get
            {
                var returnValue = false;
                if (AddEditFormPageView != null)
                {
                    returnValue = ((AddEditFormPageView.Content as ServiceConfigurationUserControl))?.ViewModel?.UseTrustedSubjectNames ?? false;
                }
                // Trusted names count only when certificate security is also on. For example,
                // UseTrustedSubjectNames true with UseCertificateBasedSecurity false gives false.
                return returnValue && this.UseCertificateBasedSecurityGUI;
            }
            // Unlike the certificate flag, this setter raises its notification only when the form
            // view model exists.
            set
            {
                var createEditView = (AddEditFormPageView.Content as ServiceConfigurationUserControl);
                if (createEditView != null && createEditView.ViewModel != null)
                {
                    createEditView.ViewModel.UseTrustedSubjectNames = value;
                    OnPropertyChanged(nameof(UseTrustedSubjectNamesGUI));
                }
            }
        }

        public CommandBase DeleteSubjectNameCommand
        {
            get
            {
                return _DeleteSubjectNameCommand;
            }
            set
            {
                _DeleteSubjectNameCommand = value;
                OnPropertyChanged(nameof(DeleteSubjectNameCommand));
            }
        }

        public CommandBase SaveCommand
        {
            get
            {
                return _SaveCommand;
            }
            set
            {
                _SaveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }

        public CommandBase TestCommand
        {
            get
            {
                return _TestCommand;
            }
            set
            {
                _TestCommand = value;
                OnPropertyChanged(nameof(TestCommand));
            }
        }
        
        public CommandBase AddSubjectNameCommand
        {
            get
            {
                return _AddSubjectNameCommand;
            }
            set
            {
                _AddSubjectNameCommand = value;
                OnPropertyChanged(nameof(AddSubjectNameCommand));
            }
        }

        public MainWindowViewModel()
        {
        }

    }
}
