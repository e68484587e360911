/*
 * View model behind the login dialog, holding the typed user name and password, display values for
 * the current user and computer, and the dialog's commands. Field validation goes through
 * OnValidateField, which attempts the login through LoginControllerBL with the current credentials
 * and returns the error text. Changes to Error drive ShowError, so the error line appears only
 * while a message is present.
 */
using System;
using System.Windows;
using ProxyManager.Bll;
using Trc.Windows.MVVM.Commands;
using Trc.Windows.MVVM.ViewModels;

namespace ProxyManager.Login
{
	public class LoginWindowViewModel : ValidatableViewModelBase
	{
		#region [  Public Properties: ]

		#region [  String UserName:  ]


		private string _UserName;
		private const string UserNamePropertyName = "UserName";

		public string UserName
		{
			get => _UserName;
			set
			{
				_UserName = value;

				OnPropertyChanged( UserNamePropertyName );
				ReevaluateAllCommands(); // OJO! Es para que se revaliden los canEcecute de todos los commands!
			}
		}

		#endregion

		#region [  String Password:  ]

		private string _Password;
		private const string PasswordPropertyName = "Password";

		public string Password
		{
			get => _Password;
			set
			{
				_Password = value;

				// A new password discards the previous error, which also collapses ShowError
				// through the Error override, before validation runs again.
				myLasErrorFieldName = string.Empty;
				Error = string.Empty;

				OnPropertyChanged( UserNamePropertyName ); // Fuerzo para que se valide
				OnPropertyChanged( PasswordPropertyName );
			}
		}

		#endregion

		private const string ShowErrorPropertyName = "ShowError";
		public Visibility ShowError
		{
			get
			{
				// Blank or whitespace-only text counts as no error; for example, a single space
				// keeps the line collapsed.
				if (!string.IsNullOrWhiteSpace(Error))
				{
					return Visibility.Visible;
				}

				return Visibility.Collapsed;
			}
		}


		#region [  Bool UseBuiltInValidationSystem:  ]

		private bool _UseBuiltInValidationSystem;

		public bool UseBuiltInValidationSystem
		{
			get => _UseBuiltInValidationSystem;
			set
			{
				_UseBuiltInValidationSystem = value;
				
				OnPropertyChanged( nameof( UseBuiltInValidationSystem ) );
				// UseActiveDirectoryIntegration is derived from this flag, so both notifications
				// are raised together.
				OnPropertyChanged( nameof( UseActiveDirectoryIntegration ) );
			}
		}

		#endregion
		#region [  ReadOnly Bool UseActiveDirectoryIntegration:  ]
		
		public bool UseActiveDirectoryIntegration
		{
			get => !UseBuiltInValidationSystem;
		}

		#endregion
		#region [  String ADUserName:  ]


		private string _ADUserName;

		public string ADUserName
		{
			get => _ADUserName;
			set
			{
				_ADUserName = value;

				OnPropertyChanged( nameof( ADUserName ) );
			}
		}

		#endregion

		#region [  String ComputerName:  ]


		private string _ComputerName;

		public string ComputerName
		{
			get => _ComputerName;
			set
			{
				_ComputerName = value;

				OnPropertyChanged( nameof( ComputerName ) );
			}
		}

		#endregion

		#region [  LoginCommand Property:  ]

		private CommandBase _LoginCommand;
		private const string LoginCommandPropertyName = "LoginCommand";

		public CommandBase LoginCommand
		{
			get => _LoginCommand;
			set
			{
				_LoginCommand = value;
				OnPropertyChanged( LoginCommandPropertyName );
			}
		}

		#endregion
		#region [  CancelCommand Property:  ]

		private CommandBase _CancelCommand;
		private const string CancelCommandPropertyName = "CancelCommand";

		public CommandBase CancelCommand
		{
			get => _CancelCommand;
			set
			{
				_CancelCommand = value;
				OnPropertyChanged( CancelCommandPropertyName );
			}
		}

		#endregion

		#endregion

		#region [  Protected Properties: ]

		/// <summary>
		/// Setting Error also notifies ShowError, which is computed from it and has no setter.
		/// </summary>
		public override string Error
		{
			get => base.Error;
			protected set
			{
				base.Error = value;
				OnPropertyChanged(ShowErrorPropertyName);
			}
		}


		#endregion

		#region [  Protected Methods: ]

		/// <summary>
		/// Every field name leads to the same check: a login attempt with UserName and Password,
		/// whose error text becomes the validation result. An empty message means the field is
		/// valid.
		/// </summary>
		protected override string OnValidateField( string fieldName )
		{
			string errorMessage = string.Empty;

			if (string.IsNullOrWhiteSpace( errorMessage ))
			{
				LoginControllerBL.Login( UserName, Password, ref errorMessage );
			}

			return errorMessage;
		}

		#endregion
	}
}
