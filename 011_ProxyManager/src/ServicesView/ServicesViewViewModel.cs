/*
 * Holds the state a services screen binds to: a collection of Service objects, the selected one,
 * flags derived from them, and command slots for opening a log file, refreshing, adding, editing,
 * deleting, starting, stopping, restarting and migrating configuration. Every setter stores its
 * value and then raises a change notification under a name string, which is how bound controls
 * learn of updates. No command is built in this class. Other code assigns commands through the
 * setters, so each stays null until assigned.
 */
using Core.GUI;
using Core.Windows.Service;
using ProxyManager.Bll;
using System.Collections.ObjectModel;
using Privara.Windows.MVVM.Commands;
using Privara.Windows.MVVM.ViewModels;

namespace ProxyManager.ServicesView
{
    public class ServicesViewViewModel : ViewModelBase
    {
        #region Commands

        private Privara.Windows.MVVM.Commands.CommandBase _OpenLogFile;
        /// <summary>
        /// This constant must equal the property name exactly, because bound controls match
        /// notifications by this string; renaming the property without the constant would stop
        /// updates without any error.
        /// </summary>
        private const string OpenLogFilePropertyName = "OpenLogFile";
        public Privara.Windows.MVVM.Commands.CommandBase OpenLogFile
        {
            get { return _OpenLogFile; }
            set
            {
                _OpenLogFile = value;
                OnPropertyChanged(OpenLogFilePropertyName);
            }
        }

        #endregion

        #region Items

        private ObservableCollection<Service> _Services;
        private const string ServicesPropertyName = "Services";
        public ObservableCollection<Service> Services
        {
            get { return _Services; }
            set
            {
                _Services = value;
                OnPropertyChanged(ServicesPropertyName);
                // AreElements has no setter and is computed from Services, so it is announced
                // here. This covers replacing the whole collection; adding or removing items in
                // the same collection instance does not pass through this setter.
                OnPropertyChanged(AreElementsPropertyName);
            }
        }

        private CommandBase _AddService;
        private const string AddServicePropertyName = "AddService";
        public CommandBase AddService
        {
            get { return _AddService; }
            set
            {
                _AddService = value;
                OnPropertyChanged(AddServicePropertyName);
            }
        }

        private CommandBase _EditService;
        private const string EditServicePropertyName = "EditService";
        public CommandBase EditService
        {
            get { return _EditService; }
            set
            {
                _EditService = value;
                OnPropertyChanged(EditServicePropertyName);
            }
        }

        private CommandBase _DeleteService;
        private const string DeleteServicePropertyName = "DeleteService";
        public CommandBase DeleteService
        {
            get { return _DeleteService; }
            set
            {
                _DeleteService = value;
                OnPropertyChanged(DeleteServicePropertyName);
            }
        }

        private CommandBase _StartServices;
        private const string StartServicesPropertyName = "StartServices";
        public CommandBase StartServices
        {
            get { return _StartServices; }
            set
            {
                _StartServices = value;
                OnPropertyChanged(StartServicesPropertyName);
            }
        }

        private CommandBase _StopServices;
        private const string StopServicesPropertyName = "StopServices";
        public CommandBase StopServices
        {
            get { return _StopServices; }
            set
            {
                _StopServices = value;
                OnPropertyChanged(StopServicesPropertyName);
            }
        }

        private CommandBase _RestartServices;
        private const string RestartServicesPropertyName = "RestartServices";
        public CommandBase RestartServices
        {
            get { return _RestartServices; }
            set
            {
                _RestartServices = value;
                OnPropertyChanged(RestartServicesPropertyName);
            }
        }

        private Service _CurrentItem;
        private const string CurrentItemPropertyName = "CurrentItem";
        private const string AreItemSelectedPropertyName = "AreItemSelected";
        public Service CurrentItem
        {
            get { return _CurrentItem; }
            set
            {
                // ReevaluateAllCommands runs only when the new value differs under !=, so
                // assigning the item that is already current skips it.
                if (_CurrentItem != value)
                {
                    _CurrentItem = value;

                    ReevaluateAllCommands();
                }

                // Both notifications are raised even when the value did not change.
                // AreItemSelected has no setter of its own because it is derived from CurrentItem,
                // so it must be announced here.
                OnPropertyChanged(CurrentItemPropertyName);
                OnPropertyChanged(AreItemSelectedPropertyName);
            }
        }
        /// <summary>
        /// Derived only from CurrentItem: setting CurrentItem to null makes this false, and any
        /// non-null item makes it true.
        /// </summary>
        public bool AreItemSelected { get { return CurrentItem != null; } }

        /// <summary>
        /// Backing field for a flag that outside code sets. Unlike AreItemSelected, it is not
        /// derived from CurrentItem, so the two flags can disagree.
        /// </summary>
        private bool _AreItemsSelected;
        private const string AreItemsSelectedPropertyName = "AreItemsSelected";
        public bool AreItemsSelected
        {
            get { return _AreItemsSelected; }
            set
            {
                _AreItemsSelected = value;
                OnPropertyChanged(AreItemsSelectedPropertyName);
            }
        }

        private const string AreElementsPropertyName = "AreElements";
        /// <summary>
        /// Gives false both for a null collection and for an empty one; a collection holding three
        /// services gives true.
        /// </summary>
        public bool AreElements { get { return (Services != null) ? Services.Count > 0 : false; } }

        #endregion

        private Privara.Windows.MVVM.Commands.CommandBase _Refresh;
        private const string RefreshPropertyName = "Refresh";
        public Privara.Windows.MVVM.Commands.CommandBase Refresh
        {
            get { return _Refresh; }
            set
            {
                _Refresh = value;
                OnPropertyChanged(RefreshPropertyName);
            }
        }
        
        private bool _IsServiceConfigurationMigrationNeeded;
        public bool IsServiceConfigurationMigrationNeeded
        {
            get { return _IsServiceConfigurationMigrationNeeded; }
            set
            {
                _IsServiceConfigurationMigrationNeeded = value;
                // The name is written as a literal instead of a constant, so it has to be kept
                // matching the property name by hand.
                OnPropertyChanged("IsServiceConfigurationMigrationNeeded");
            }
        }

        private CommandBase _MigrateServiceConfigCommand;
        public CommandBase MigrateServiceConfigCommand
        {
            get { return _MigrateServiceConfigCommand; }
            set
            {
                _MigrateServiceConfigCommand = value;
                OnPropertyChanged("MigrateServiceConfigCommand");
            }
        }
    }
}
