/*
 * Shows the proxy services returned by ServicesControllerBL in a grid and lets the user add, edit,
 * delete, start, stop and restart them, open a service's log file and migrate service
 * configurations. The parameterless constructor builds the UI, loads the list into the view model
 * and binds each view-model command to a private handler. The provider-taking constructor chains
 * to it and then stores the provider that add and edit requests go through. Each bulk handler
 * checks whether more than one row is selected and, if so, runs a plural helper that gathers every
 * failure into one text; otherwise it acts on the view model's current item alone. Results reach
 * the user as message boxes, and unexpected exceptions go only to the core log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Cake.Utilities;
using Core.Extensions;
using Core.Logging;
using Core.Windows.Service;
using Core.GUI;
using ProxyManager.Bll;
using Privara.Windows.MVVM.Commands;

namespace ProxyManager.ServicesView
{
    /// <summary>
    /// Представление списка сервисов.
    /// </summary>
    public partial class ServicesViewUserControl : UserControl
    {
        /// <summary>
        /// Receives add and edit requests. It stays null when the parameterless constructor is
        /// used, and then the add command, the edit command and a double-click do nothing.
        /// </summary>
        private IServiceManagementProvider _provider;

        /// <summary>
        /// Column name that FindRowByValue searches to find a service's grid row by its
        /// ServiceName, so the row's visible position can be read after a delete.
        /// </summary>
        private const string SERVICE_NAME = "ServiceName";

        /// <summary>
        /// Инициализировать класс <see cref="ServicesViewUserControl"/>.
        /// </summary>
        /// <param name="provider">Provider for action.</param>
        public ServicesViewUserControl(IServiceManagementProvider provider)
            : this()
        {
            // This runs after this() has already loaded the services and wired the commands. Those
            // steps therefore cannot use the provider; the handlers read it only when the user
            // acts.
            _provider = provider;
        }
        public IEnumerable<Core.Windows.Service.Service> CurrentServices
        {
            get
            {
                // Selected rows plus the focused row, cast to services. The handlers treat more
                // than one item here as a bulk operation and one or none as the single current
                // item.
                return ServicesDataGridControl.GetSelectedItemsIncludingCurrenItem<Core.Windows.Service.Service>();
            }
        }

        public ServicesViewViewModel ViewModel
        {
            // Returns the viewModel field, the same object the constructor wires its commands
            // into, so callers and bindings see the same Services and CurrentItem.
            get { return viewModel; }
        }

        /// <summary>
        /// Инициализировать класс <see cref="ServicesViewUserControl"/>.
        /// </summary>
        public ServicesViewUserControl()
        {
            InitializeComponent();
            // A context menu is not part of the control's visual tree, so it does not inherit the
            // control's name scope. Sharing the scope lets names used inside the menu resolve
            // against this control.
            NameScope.SetNameScope(this.ServicesContextMenu, NameScope.GetNameScope(this));
            // Runs before the commands are created and before Loaded fires, so ViewModel.Services
            // is already non-null when the Loaded handler reads it.
            ReloadServices();
            this.viewModel.OpenLogFile = new DelegateCommand<Core.Windows.Service.Service>(param => OpenLogFile(param));
            this.ViewModel.AddService = new DelegateCommand<object>(param => RequestAddService());
            // Edit, delete, start, stop and restart are disabled while CurrentItem is null. Add,
            // refresh, open-log and migrate have no such predicate.
            this.ViewModel.EditService = new DelegateCommand<object>(param => this.ViewModel.CurrentItem != null, param => RequestEditService());
            this.ViewModel.DeleteService = new DelegateCommand<object>(param => this.ViewModel.CurrentItem != null, param => DeleteSelectedServices());
            this.ViewModel.Refresh = new DelegateCommand<object>(param => Refresh());
            this.ViewModel.StartServices = new DelegateCommand<object>(param => this.ViewModel.CurrentItem != null, param => StartSelectedServices());
            this.ViewModel.StopServices = new DelegateCommand<object>(param => this.ViewModel.CurrentItem != null, param => StopSelectedServices());
            this.ViewModel.RestartServices = new DelegateCommand<object>(param => this.ViewModel.CurrentItem != null, param => RestartSelectedServices());
            this.viewModel.MigrateServiceConfigCommand = new DelegateCommand<object>(param => MigrateServiceConfigsV271());

            // Selection of the first row waits for Loaded, when the grid exists.
            this.Loaded += ServicesViewUserControl_Loaded;
        }

        /// <summary>
        /// Обновить.
        /// </summary>
        internal void Refresh()
        {
            // Reloads the list but keeps the selection by service name, matched without regard to
            // case. For example, if "ProxyA" was current and the reloaded list holds "proxya",
            // that entry becomes current; if it is gone, the first service becomes current; with
            // an empty list CurrentItem ends up null.
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();

                // The name is read before ReloadServices clears the collection, because the old
                // CurrentItem object will no longer be in the list afterwards.
                var serviceName = ViewModel?.CurrentItem?.ServiceName;
                ReloadServices();

                if (!string.IsNullOrWhiteSpace(serviceName))
                {
                    // Clears the grid's multi-selection so that only the restored current item
                    // stays selected.
                    ServicesDataGridControl.SelectNone();
                    this.ViewModel.CurrentItem = this.ViewModel?.Services?.FirstOrDefault(s => string.Compare(s.ServiceName, serviceName, true) == 0);
                    if (this.ViewModel?.CurrentItem == null)
                    {
                        this.ViewModel.CurrentItem = this.ViewModel?.Services?.FirstOrDefault();
                    }
                }
                else
                {
                    this.ViewModel.CurrentItem = this.ViewModel?.Services?.FirstOrDefault();
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged, not shown; the finally block still resets the cursor either
                // way.
                CoreLog.GetInstance().WriteException(ex);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }

        /// <summary>
        /// Перезагрузить сервисы.
        /// </summary>
        internal void ReloadServices()
        {
            // The existing ObservableCollection is cleared and refilled in place, so bindings that
            // hold that instance keep working. A new collection is created only when none exists
            // yet. A null or empty result leaves an empty collection, never a null one.
            var services = ServicesControllerBL.GetProxyServices();
            if (services != null && services.Count() > 0)
            {
                if (this.ViewModel.Services != null)
                {
                    this.ViewModel.Services.Clear();
                    foreach (var item in services)
                    {
                        this.ViewModel.Services.Add(item);
                    }
                }
                else
                {
                    this.ViewModel.Services = new ObservableCollection<Core.Windows.Service.Service>(services);
                }
            }
            else
            {
                if (this.ViewModel.Services != null)
                {
                    this.ViewModel.Services.Clear();
                }
                else
                {
                    this.ViewModel.Services = new ObservableCollection<Core.Windows.Service.Service>();
                }
            }

            // Recomputed after every reload, so the migration option matches the list that is now
            // shown.
            this.ViewModel.IsServiceConfigurationMigrationNeeded = IsMigrateServiceConfigsNeeded();
        }

        public bool IsMigrateServiceConfigsNeeded()
        {
            // Passes the current Services collection to the business layer and returns its answer
            // unchanged.
            return ServicesControllerBL.IsMigrateServiceConfigsNeeded(ViewModel.Services);
        }

        internal void MigrateServiceConfigsV271()
        {
            // The business layer returns how many configurations it updated. For example, 3 gives
            // a message formatted with 3 and then a Refresh, which reloads the list and recomputes
            // the migration flag. A result of 0 or less shows nothing and does not reload.
            int updated = ServicesControllerBL.MigrateServiceConfigsV271(ViewModel.Services);
            if (updated > 0)
            {
                Messenger.ShowMessage(this, String.Format(ServicesViewResources.MigratedServiceConfigurations_MsgFormat, updated), false);
                this.Refresh();
            }
        }

        private void ServicesViewUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Services is never null here because the constructor already ran ReloadServices. An
            // empty list sets CurrentItem to null.
            this.viewModel.CurrentItem = this.viewModel.Services.FirstOrDefault();
        }

        /// <summary>
        /// Открыть лог-файл сервиса.
        /// </summary>
        /// <param name="service">Сервис.</param>
        private void OpenLogFile(Core.Windows.Service.Service service)
        {
            // The command may be invoked with no parameter; in that case nothing is opened.
            if (service == null)
            {
                return;
            }

            var errorMessage = string.Empty;
            // A message appears only when opening fails and the failure produced text; a failure
            // with empty text passes silently.
            if (!Core.Extensions.StringExtensions.OpenFilePath(ServicesControllerBL.GetLogFilePath(service), ref errorMessage) && !string.IsNullOrWhiteSpace(errorMessage))
            {
                Messenger.ShowMessage(this, errorMessage, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
            }
        }

        /// <summary>
        /// Запросить добавление сервиса.
        /// </summary>
        private void RequestAddService()
        {
            // Forwards the request to the provider; the control itself creates nothing.
            if (this._provider != null)
            {
                this._provider.RequestAddService();
            }
        }

        /// <summary>
        /// Запросить редактирование текущего сервиса.
        /// </summary>
        private void RequestEditService()
        {
            if (this._provider != null)
            {
                var errorMessage = string.Empty;
                // The edit command's predicate ensures CurrentItem is not null when this runs from
                // the command.
                this._provider.RequestEditService(this.viewModel.CurrentItem, ref errorMessage);
            }
        }

        /// <summary>
        /// Показать сообщение об ошибке, если оно есть.
        /// </summary>
        /// <param name="errorMessage">Текст ошибки.</param>
        private static void ShowError(string errorMessage)
        {
            // Does nothing for null or blank text. Unlike ShowInformation, it uses WPFMessageBox
            // with the executable's icon instead of Messenger with this control as owner.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                WPFMessageBox.Show(WindowExtension.GetCurrentExeIcon(), App.AssemblyTitle, errorMessage, MessageBoxButton.OK, MessageBoxImage.Exclamation, null, false);
            }
        }

        /// <summary>
        /// Показать информационное сообщение.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        private void ShowInformation(string message)
        {
            // Asterisk-icon box with an OK button, titled with the application's assembly title.
            Messenger.ShowMessage(this, message, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, false);
        }

        /// <summary>
        /// Удалить выбранные сервисы.
        /// </summary>
        private void DeleteSelectedServices()
        {
            // Only an explicit Yes proceeds; any other answer returns early, and the finally block
            // still resets the cursor.
            try
            {
                Cursor = Cursors.Wait;
                if (Messenger.ShowMessage(this, ServicesViewResources.AskIfSureToDeleteServices, App.AssemblyTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, false) != MessageBoxResult.Yes)
                {
                    return;
                }

                var errorMessage = string.Empty;
                // The null-conditional makes a null selection compare as false, so it falls
                // through to the single-item path.
                if (this.CurrentServices?.Count() > 1)
                {
                    DeleteServices(this.CurrentServices, ref errorMessage);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        // In the bulk path, success is judged by whether the combined error text
                        // is empty, because DeleteServices returns nothing.
                        ShowError(errorMessage);
                    }
                    else
                    {
                        ShowInformation(ServicesViewResources.ServicesDeleted);
                    }
                }
                else if (!DeleteService(this.ViewModel.CurrentItem, ref errorMessage))
                {
                    ShowError(errorMessage);
                }
                else
                {
                    var service = this.ViewModel.CurrentItem;
                    // After a successful delete, the current item moves to the row shown just
                    // above the deleted one before it is removed. For example, deleting the row at
                    // visible index 3 makes the row at index 2 current; deleting the top row
                    // (index 0) leaves no current item.
                    int visibleRowIndex = ServicesDataGridControl.GetRowVisibleIndexByHandle(ServicesDataGridControl.FindRowByValue(SERVICE_NAME, service.ServiceName));
                    if (visibleRowIndex == 0)
                    {
                        this.ViewModel.CurrentItem = null;
                    }
                    else
                    {
                        this.ViewModel.CurrentItem = ServicesDataGridControl.GetRow(ServicesDataGridControl.GetRowHandleByVisibleIndex(visibleRowIndex - 1)) as Core.Windows.Service.Service;
                    }
                    // Removal comes after the row lookup, because the lookup needs the row to
                    // still be in the grid.
                    this.ViewModel.Services.Remove(service);
                    ShowInformation(ServicesViewResources.ServicesDeleted);
                }
            }
            catch (System.Exception ex)
            {
                CoreLog.GetInstance().WriteException(ex);
            }
            finally
            {
                Cursor = null;
            }
        }

        /// <summary>
        /// Запустить выбранные сервисы.
        /// </summary>
        private void StartSelectedServices()
        {
            try
            {
                // Start, stop and restart share one shape: a wait cursor, a bulk path when more
                // than one row is selected, a single path on CurrentItem otherwise, and then
                // either an error box or an information box.
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();

                var errorMessage = string.Empty;
                // The bulk path reports success when StartServices leaves errorMessage empty. The
                // single path uses the bool that StartService returns.
                if (this.CurrentServices?.Count() > 1)
                {
                    StartServices(this.CurrentServices, ref errorMessage);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        ShowError(errorMessage);
                    }
                    else
                    {
                        ShowInformation(ServicesViewResources.ServicesStarted);
                    }
                }
                else if (!StartService(this.ViewModel.CurrentItem, ref errorMessage))
                {
                    ShowError(errorMessage);
                }
                else
                {
                    ShowInformation(ServicesViewResources.ServicesStarted);
                }
            }
            catch (System.Exception ex)
            {
                CoreLog.GetInstance().WriteException(ex);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }

        /// <summary>
        /// Остановить выбранные сервисы.
        /// </summary>
        private void StopSelectedServices()
        {
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();

                var errorMessage = string.Empty;
                // Same branching as starting, with StopServices and StopService.
                if (this.CurrentServices?.Count() > 1)
                {
                    StopServices(this.CurrentServices, ref errorMessage);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        ShowError(errorMessage);
                    }
                    else
                    {
                        ShowInformation(ServicesViewResources.ServicesStopped);
                    }
                }
                else if (!StopService(this.ViewModel.CurrentItem, ref errorMessage))
                {
                    ShowError(errorMessage);
                }
                else
                {
                    ShowInformation(ServicesViewResources.ServicesStopped);
                }
            }
            catch (System.Exception ex)
            {
                CoreLog.GetInstance().WriteException(ex);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }

        /// <summary>
        /// Перезапустить выбранные сервисы.
        /// </summary>
        private void RestartSelectedServices()
        {
            try
            {
                Cursor = Cursors.Wait;
                WindowExtension.WaitForApplicationIdle();

                var errorMessage = string.Empty;
                // Same branching as starting, with RestartServices and RestartService.
                if (this.CurrentServices?.Count() > 1)
                {
                    RestartServices(this.CurrentServices, ref errorMessage);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        ShowError(errorMessage);
                    }
                    else
                    {
                        ShowInformation(ServicesViewResources.ServicesRestarted);
                    }
                }
                else if (!RestartService(this.ViewModel.CurrentItem, ref errorMessage))
                {
                    ShowError(errorMessage);
                }
                else
                {
                    ShowInformation(ServicesViewResources.ServicesRestarted);
                }
            }
            catch (System.Exception ex)
            {
                CoreLog.GetInstance().WriteException(ex);
            }
            finally
            {
                Cursor = null;
                WindowExtension.WaitForApplicationIdle();
            }
        }

        /// <summary>
        /// Запускает сервис.
        /// </summary>
        /// <param name="service">Сервис, который нужно запустить.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True в случае успеха.</returns>
        private bool StartService(Core.Windows.Service.Service service, ref string errorMessage)
        {
            // Calls the service object's own Start, which returns success and reports its failure
            // text through errorMessage.
            return service.Start(ref errorMessage);
        }

        /// <summary>
        /// Удаляет сервис.
        /// </summary>
        /// <param name="service">Сервис, который нужно удалить.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True в случае успеха.</returns>
        private bool DeleteService(Core.Windows.Service.Service service, ref string errorMessage)
        {
            // Unlike start, stop and restart, deletion goes through the business layer and not
            // through a method on the service object.
            return ServicesControllerBL.DeleteProxyService(service, ref errorMessage);
        }

        /// <summary>
        /// Останавливает сервис.
        /// </summary>
        /// <param name="service">Сервис.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True в случае успеха.</returns>
        private bool StopService(Core.Windows.Service.Service service, ref string errorMessage)
        {
            // Calls the service object's own Stop; the result and errorMessage pass straight
            // through.
            return service.Stop(ref errorMessage);
        }

        /// <summary>
        /// Перезапустить сервис.
        /// </summary>
        /// <param name="service">Сервис.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True в случае успеха.</returns>
        private bool RestartService(Core.Windows.Service.Service service, ref string errorMessage)
        {
            // Calls the service object's own Restart; the result and errorMessage pass straight
            // through.
            return service.Restart(ref errorMessage);
        }

        /// <summary>
        /// Удаление сервисов.
        /// </summary>
        /// <param name="services">Сервисы, для которых нужно выполнить операцию.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        private void DeleteServices(IEnumerable<Core.Windows.Service.Service> services, ref string errorMessage)
        {
            // Tries every service, even after a failure. The error builder is created at the first
            // failure, which also adds the header line. Each failed service adds a tab-indented
            // line with its name, plus a second line indented by two tabs when it gave detail
            // text. If every delete succeeds, errorMessage is left as the caller passed it.
            StringBuilder sb = null;
            string specificErrorMessage;
            foreach (var service in services)
            {
                // Reset for each service, so one service's detail text is not carried over to the
                // next.
                specificErrorMessage = string.Empty;
                if (!DeleteService(service, ref specificErrorMessage))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.AppendLine(ServicesViewResources.FailedToStart);
                    }
                    sb.AppendLine(string.Format('\t' + ServicesViewResources.TabText, service.ServiceName));
                    if (!string.IsNullOrWhiteSpace(specificErrorMessage))
                    {
                        // The format "{0}{0}{1}" with a tab character puts two tabs before the
                        // detail. For example, failures "A" with detail "denied" and "B" with none
                        // produce the header, A's line, the two-tab "denied" line, and then B's
                        // line.
                        sb.AppendLine(string.Format("{0}{0}{1}", '\t', string.Format(ServicesViewResources.TabTabText, specificErrorMessage)));
                    }
                }
                else
                {
                    // Each successful delete moves the selection up one visible row and removes
                    // the service, just as the single-item path in DeleteSelectedServices does.
                    int visibleRowIndex = ServicesDataGridControl.GetRowVisibleIndexByHandle(ServicesDataGridControl.FindRowByValue(SERVICE_NAME, service.ServiceName));
                    if (visibleRowIndex == 0)
                    {
                        this.ViewModel.CurrentItem = null;
                    }
                    else
                    {
                        this.ViewModel.CurrentItem = ServicesDataGridControl.GetRow(ServicesDataGridControl.GetRowHandleByVisibleIndex(visibleRowIndex - 1)) as Core.Windows.Service.Service;
                    }
                    this.ViewModel.Services.Remove(service);
                }
            }
            if (sb != null)
            {
                errorMessage = sb.ToString();
            }
        }

        /// <summary>
        /// Старт сервисов.
        /// </summary>
        /// <param name="services">Сервисы, для которых нужно выполнить операцию.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        private void StartServices(IEnumerable<Core.Windows.Service.Service> services, ref string errorMessage)
        {
            // Same gathering pattern as DeleteServices: every service is tried, and the text holds
            // a header followed by the name and optional detail of each failure. Successful starts
            // change neither the list nor the selection.
            StringBuilder sb = null;
            string specificErrorMessage;
            foreach (var service in services)
            {
                specificErrorMessage = string.Empty;
                if (!StartService(service, ref specificErrorMessage))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.AppendLine(ServicesViewResources.FailedToStart);
                    }
                    sb.AppendLine(string.Format('\t' + ServicesViewResources.TabText, service.ServiceName));
                    if (!string.IsNullOrWhiteSpace(specificErrorMessage))
                    {
                        sb.AppendLine(string.Format("{0}{0}{1}", '\t', string.Format(ServicesViewResources.TabTabText, specificErrorMessage)));
                    }
                }
            }
            if (sb != null)
            {
                errorMessage = sb.ToString();
            }
        }

        /// <summary>
        /// Остановка сервисов.
        /// </summary>
        /// <param name="services">Сервисы.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        private void StopServices(IEnumerable<Core.Windows.Service.Service> services, ref string errorMessage)
        {
            // Same pattern for stopping; specificErrorMessage is declared inside the loop, so each
            // service starts with an empty value.
            StringBuilder sb = null;
            foreach (var service in services)
            {
                string specificErrorMessage = string.Empty;
                if (!StopService(service, ref specificErrorMessage))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.AppendLine(ServicesViewResources.FailedToStop);
                    }
                    sb.AppendLine(string.Format('\t' + ServicesViewResources.TabText, service.ServiceName));
                    if (!string.IsNullOrWhiteSpace(specificErrorMessage))
                    {
                        sb.AppendLine(string.Format("{0}{0}{1}", '\t', string.Format(ServicesViewResources.TabTabText, specificErrorMessage)));
                    }
                }
            }
            if (sb != null)
            {
                errorMessage = sb.ToString();
            }
        }

        /// <summary>
        /// Перезапуск сервиса.
        /// </summary>
        /// <param name="services">Сервисы.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        private void RestartServices(IEnumerable<Core.Windows.Service.Service> services, ref string errorMessage)
        {
            // Same pattern for restarting; the value reset inside the loop is what each service
            // actually starts with.
            StringBuilder sb = null;
            string specificErrorMessage = string.Empty;
            foreach (var service in services)
            {
                specificErrorMessage = string.Empty;
                if (!RestartService(service, ref specificErrorMessage))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.AppendLine(ServicesViewResources.FailedToRestart);
                    }
                    sb.AppendLine(string.Format('\t' + ServicesViewResources.TabText, service.ServiceName));
                    if (!string.IsNullOrWhiteSpace(specificErrorMessage))
                    {
                        sb.AppendLine(string.Format("{0}{0}{1}", '\t', string.Format(ServicesViewResources.TabTabText, specificErrorMessage)));
                    }
                }
            }
            if (sb != null)
            {
                errorMessage = sb.ToString();
            }
        }

        /// <summary>
        /// Двойное нажатие на DataGridView.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Всё для события.</param>
        private void ServicesDataTableView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Makes the same provider call as the edit command, but without the command's check
            // that CurrentItem is not null, so a null item can be passed on to the provider.
            if (this._provider != null)
            {
                var errorMessage = string.Empty;
                this._provider.RequestEditService(this.viewModel.CurrentItem, ref errorMessage);
            }
        }

        /// <summary>
        /// Открытие контекстного меню списка сервисов.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Всё для события.</param>
        private void ServicesContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Recomputed each time the menu opens, so menu items bound to AreItemsSelected match
            // the current selection; a null selection gives false.
            this.ViewModel.AreItemsSelected = this.CurrentServices?.Count() > 0;
        }
    }
}
