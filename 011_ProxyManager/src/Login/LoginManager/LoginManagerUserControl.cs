/*
 * Hosts the login management screen: a grid of logins plus an edit panel whose state lives in
 * LoginManagerViewModel. The constructor loads the logins and binds the view model's commands to
 * handlers here. Add, edit and double-click fill the editing fields, OK creates or updates through
 * LoginControllerBL, and delete removes the selected rows. Each successful change ends in Refresh,
 * which reloads the list in place and restores the selection by user name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DevExpress.Xpf.Grid;
using ProxyManager.Bll;
using Cake.Utilities;
using Core.GUI;
using ProxyManager.Login;
using Trc.Windows.MVVM.Commands;
using Core.Logging;
using System.Windows.Controls;

namespace ProxyManager.Login.LoginManager
{
	public partial class LoginManagerUserControl : UserControl
	{
		#region [  Public Properties: ]

		public LoginManagerViewModel ViewModel
		{
			get => viewModel;
		}

		#endregion

		#region [  Public Methods: ]

		public LoginManagerUserControl()
		{
			InitializeComponent();

			// A context menu is not part of the control's visual tree, so it gets this control's
			// name scope to let names inside it resolve against the control.
			NameScope.SetNameScope(LoginContextMenu, NameScope.GetNameScope(this));

			ViewModel.Logins			= LoginControllerBL.GetLogins();

			ViewModel.OkEdition			= new DelegateCommand<object>( OkEditionInvoked );
			ViewModel.CancelEdition		= new DelegateCommand<object>( CancelEditionInvoked );
			ViewModel.AddLogin			= new DelegateCommand<object>(AddLoginInvoked);
			// Edit and Delete have can-execute predicates tied to CurrentItem, and the view model
			// re-evaluates them whenever CurrentItem is set.
			ViewModel.EditLogin			= new DelegateCommand<object>(EditLoginInvoked_Predicate, EditLoginInvoked);
			ViewModel.DeleteLogin		= new DelegateCommand<object>(DeleteLoginInvoked_Predicate, DeleteLoginInvoked);
			ViewModel.Refresh			= new DelegateCommand<object>(RefreshInvoked);
		}

		public void Init_Empty()
		{
			Refresh();
		}

		#endregion

		#region [  Internal Methods: ]

		internal void ClearEditionData()
		{
			ViewModel.EditingLogin			= null;
			ViewModel.EditingPassword		= null;
			ViewModel.EditingUserName		= null;
		}

		internal void ClearEdition()
		{
			ViewModel.InEdition = false;
			ClearEditionData();
		}

		internal void Refresh()
		{
			try
			{
				Cursor = Cursors.Wait;
				WindowExtension.WaitForApplicationIdle();

				// The selected user name is captured before the reload so the same login can be
				// reselected afterwards. The match ignores case; if that login is gone the first
				// login is chosen, or null when the list is empty.
				string currentServiceName = ViewModel?.CurrentItem?.UserName;

				// Only the editing fields are cleared here. InEdition keeps its value, so the edit
				// panel stays open after a save.
				ClearEditionData();

				ReloadLogins();

				if (!string.IsNullOrWhiteSpace(currentServiceName))
				{
					LoginDataGridControl.SelectNone();
					ViewModel.CurrentItem	= ViewModel?.Logins?.FirstOrDefault(s => string.Compare(s.UserName, currentServiceName, true) == 0);

					if (ViewModel?.CurrentItem == null)
					{
						ViewModel.CurrentItem	= ViewModel?.Logins?.FirstOrDefault();
					}
				}
				else
				{
					ViewModel.CurrentItem		= ViewModel?.Logins?.FirstOrDefault();
				}

			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, and the finally block still restores the
				// cursor.
				Core.Logging.CoreLog.GetInstance().WriteException(ex);
			}
			finally
			{
				Cursor = null;
				WindowExtension.WaitForApplicationIdle();
			}
		}

		#endregion


		#region [  Private Methods: ] 

		private void ReloadLogins()
		{
			var logins = LoginControllerBL.GetLogins();

			if (logins != null)
			{
				// An existing collection is emptied and refilled rather than replaced, which keeps
				// the instance already bound to the grid. A null result from the business layer
				// leaves the current list untouched.
				if (ViewModel.Logins == null)
				{
					ViewModel.Logins = logins;
				}
				else
				{
					ViewModel.Logins.Clear();
					foreach (ProxyManager.Bll.ILogin service in logins)
					{
						ViewModel.Logins.Add(service);
					}
				}
			}
		}

		private void ServicesDataTableView_MouseDoubleClick( object sender, MouseButtonEventArgs e )
		{
			// Double-click toggles editing: it closes an open edit, and otherwise opens the
			// current row for modification with a blank password.
			if (viewModel.InEdition)
			{
				ClearEdition();
			}
			else if (ViewModel.CurrentItem != null)
			{
				ViewModel.InEdition		 = true;

				ViewModel.EditingLogin		 = ViewModel.CurrentItem;
				
				ViewModel.EditingPassword	 = null;
				// EditingLogin is the current row here, so it is never null.
				ViewModel.EditingUserName	 = ViewModel.EditingLogin.UserName;

				editUserNameControl?.Focus();
			}
		}

		private void OkEditionInvoked( object param )
		{
			ILogin login;
			string errorMessage = string.Empty;

			// A non-null EditingLogin means an existing login is modified; null, as left by
			// AddLogin, means a new one is created. On failure the message is shown and the
			// entered values stay for correction.
			if (ViewModel.EditingLogin != null)
			{ //modify
				login = ViewModel.EditingLogin;

				if (LoginControllerBL.UpdateLogin( ViewModel.EditingUserName, ViewModel.EditingPassword, ref login, ref errorMessage ))
				{
					Refresh();
				}
				else
				{
					Messenger.ShowMessage( this, errorMessage, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning, false );
				}
			}
			else
			{ //new
				login = LoginControllerBL.CreateLogin(ViewModel.EditingUserName, ViewModel.EditingPassword, ref errorMessage);
				if (login != null)
				{
					Refresh();
				}
				else
				{
					Messenger.ShowMessage(this, errorMessage, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning, false);
				}
			}

			editUserNameControl.Focus();
		}

		private void CancelEditionInvoked( object param )
		{
			ClearEdition();
		}

		private void AddLoginInvoked( object param )
		{
			ViewModel.InEdition = true;
			ClearEditionData();

			editUserNameControl?.Focus();
		}

		private bool EditLoginInvoked_Predicate( object param )
		{
			bool canExecute = false;

			if (ViewModel.CurrentItem != null)
			{
				canExecute = true;
			}

			return canExecute;
		}

		private void EditLoginInvoked( object param )
		{
			ViewModel.InEdition			= true;

			ViewModel.EditingLogin			= ViewModel.CurrentItem;

			ViewModel.EditingPassword		= null;
			ViewModel.EditingUserName		= ViewModel.EditingLogin.UserName;

			editUserNameControl?.Focus();
		}

		/// <summary>
		/// DeleteLoginInvoked_Predicate. Si en el datagrid hay un login seleccionado se habilita el command, si no no. 
		/// </summary>
		private bool DeleteLoginInvoked_Predicate(object param)
		{
			bool canExecute = false;

			if (ViewModel.CurrentItem != null)
			{
				canExecute = true;
			}

			return canExecute;
		}

		private void DeleteLoginInvoked( object param )
		{

			IEnumerable<ILogin> selectedLogins = LoginDataGridControl.GetSelectedItemsIncludingCurrenItem<ILogin>();

			if (selectedLogins != null && selectedLogins.Count() > 0)
			{

				// Removing every login is refused. With 3 logins and 3 selected the warning is
				// shown, while 2 selected leads to a confirmation formatted with the count 2.
				if (selectedLogins != null && selectedLogins.Count() == this.ViewModel.Logins.Count)
				{
					Messenger.ShowMessage(this, LoginManagerResources.CanntoDeleteAllLogins, App.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning, false);
				}
				else if (Messenger.ShowMessage(this, string.Format(LoginManagerResources.SureToDeleteLogins, selectedLogins.Count()), App.AssemblyTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, false) == MessageBoxResult.Yes)
				{
					// The selection is read again for the delete call, so the rows sent are those
					// selected when the user confirmed.
					LoginControllerBL.DeleteLogins(LoginDataGridControl.GetSelectedItemsIncludingCurrenItem<ILogin>());
					Refresh();
				}
			}
		}

		private void RefreshInvoked( object param )
		{
			Refresh();
		}

		#endregion

	}
}
