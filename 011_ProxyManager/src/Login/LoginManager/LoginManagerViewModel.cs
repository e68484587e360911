/*
 * Holds the state of the login management screen: the bound list of logins, the selected row, the
 * editing fields and flag, and the commands that LoginManagerUserControl assigns in its
 * constructor. Each setter stores its value and raises a change notification under the matching
 * name constant. Two setters do more. EditingLogin also notifies NewEditState, which derives from
 * it, and CurrentItem re-evaluates every command so that selection-dependent commands update their
 * enabled state.
 */
using System.Collections.ObjectModel;
using Trc.Windows.MVVM.Commands;
using Trc.Windows.MVVM.ViewModels;

namespace ProxyManager.Login.LoginManager
{
	public class LoginManagerViewModel : ViewModelBase
	{
		#region [  Public Properties: ]

		/// <summary>
		/// Property names passed to OnPropertyChanged are kept as constants, each matching its
		/// property's name exactly; a mismatch would leave bindings unrefreshed.
		/// </summary>
		private const string LoginsPropertyName = "Logins";

		#region [  Property Logins:  ]


		private ObservableCollection<ProxyManager.Bll.ILogin> _Logins;

		/// <summary>
		/// Assigning a new collection raises a change notification, while adding or removing items
		/// relies on the collection's own notifications.
		/// </summary>
		public ObservableCollection<ProxyManager.Bll.ILogin> Logins
		{
			get => _Logins;
			set
			{
				_Logins = value;
				OnPropertyChanged(LoginsPropertyName);
			}
		}

		#endregion


		private const string EditingUserNamePropertyName = "EditingUserName";

		#region [  Property String EditingUserName:  ]

		private string _EditingUserName;

		public string EditingUserName
		{
			get => _EditingUserName;
			set
			{
				_EditingUserName = value;
				OnPropertyChanged(EditingUserNamePropertyName);
			}
		}

		#endregion

		private const string EditingPasswordPropertyName = "EditingPassword";

		#region [  Property String EditingPassword:  ]

		private string _EditingPassword;

		public string EditingPassword
		{
			get => _EditingPassword;
			set
			{
				_EditingPassword = value;
				OnPropertyChanged(EditingPasswordPropertyName);
			}
		}

		#endregion

		private const string EditingLoginPropertyName = "EditingLogin";

		#region [  Property ILogin EditingLogin:  ]

		private ProxyManager.Bll.ILogin _EditingLogin;

		/// <summary>
		/// NewEditState has no setter of its own, so its notification is raised here whenever the
		/// login under edit changes.
		/// </summary>
		public ProxyManager.Bll.ILogin EditingLogin
		{
			get => _EditingLogin;
			set
			{
				_EditingLogin = value;
				OnPropertyChanged(NewEditStatePropertyName);
				OnPropertyChanged(EditingLoginPropertyName);
			}
		}

		#endregion

		private const string InEditionPropertyName = "InEdition";

		#region [  Property Bool InEdition:  ]

		private bool _InEdition;

		/// <summary>
		/// Controls whether the edit panel is active. The user control sets it to true on add, edit
		/// or double-click and to false on cancel.
		/// </summary>
		public bool InEdition
		{
			get => _InEdition;
			set
			{
				_InEdition = value;
				
				OnPropertyChanged(InEditionPropertyName);
			}
		}

		#endregion

		private const string CurrentItemPropertyName = "CurrentItem";

		#region [  CurrentItem ILogin Property:  ]

		private ProxyManager.Bll.ILogin _CurrentItem;

		/// <summary>
		/// Re-evaluating commands here is what enables or disables Edit and Delete, whose
		/// predicates check this property for null.
		/// </summary>
		public ProxyManager.Bll.ILogin CurrentItem
		{
			get => this._CurrentItem;
			set
			{
				this._CurrentItem = value;
				this.OnPropertyChanged(CurrentItemPropertyName);

				this.ReevaluateAllCommands();
			}
		}

		#endregion

		private const string AddLoginPropertyName = "AddLogin";
		#region [  AddLogin Property:  ]

		private CommandBase _AddLogin;

		public CommandBase AddLogin
		{
			get => _AddLogin;
			set
			{
				_AddLogin = value;
				OnPropertyChanged(AddLoginPropertyName);
			}
		}

		#endregion

		private const string EditLoginPropertyName = "EditLogin";
		#region [  EditLogin Property:  ]

		private CommandBase _EditLogin;

		public CommandBase EditLogin
		{
			get => _EditLogin;
			set
			{
				_EditLogin = value;
				OnPropertyChanged(EditLoginPropertyName);
			}
		}

		#endregion

		private const string DeleteLoginPropertyName = "DeleteLogin";
		#region [  DeleteLogin Property:  ]

		private CommandBase _DeleteLogin;

		public CommandBase DeleteLogin
		{
			get => _DeleteLogin;
			set
			{
				_DeleteLogin = value;
				OnPropertyChanged(DeleteLoginPropertyName);
			}
		}

		#endregion

		private const string OkEditionPropertyName = "OkEdition";
		#region [  OkEdition Property:  ]

		private CommandBase _OkEdition;

		public CommandBase OkEdition
		{
			get => _OkEdition;
			set
			{
				_OkEdition = value;
				OnPropertyChanged(OkEditionPropertyName);
			}
		}

		#endregion

		private const string CancelEditionPropertyName = "CancelEdition";
		#region [  CancelEdition Property:  ]

		private CommandBase _CancelEdition;

		public CommandBase CancelEdition
		{
			get => _CancelEdition;
			set
			{
				_CancelEdition = value;
				OnPropertyChanged(CancelEditionPropertyName);
			}
		}

		#endregion

		private const string RefreshPropertyName = "Refresh";
		#region [  Refresh Property:  ]

		private CommandBase _Refresh;

		public CommandBase Refresh
		{
			get => _Refresh;
			set
			{
				_Refresh = value;
				OnPropertyChanged(RefreshPropertyName);
			}
		}

		#endregion

		private const string NewEditStatePropertyName = "NewEditState";

		#region [  String NewEditState:  ]

		/// <summary>
		/// Formats the edit header with the New text when no existing login is being edited and the
		/// Modify text otherwise. For example, after AddLogin clears EditingLogin the header reads
		/// New.
		/// </summary>
		public string NewEditState
		{
			get
			{
				return string.Format( LoginManagerResources.HeaderGroupBoxEdition, EditingLogin == null ? LoginManagerResources.New : LoginManagerResources.Modify );
			}
		}

		#endregion


		#endregion
	}
}
