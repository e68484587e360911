/*
 * Code-behind for the login dialog. It reads the validation configuration, fills the view model
 * with the current user and computer names, and wires the login and cancel commands. Login closes
 * the dialog with a true result only after the view model validates, and the borderless window can
 * be dragged by pressing anywhere on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cake.DomainReuser.BLL;
using Cake.Utilities;
using DevExpress.Xpf.Editors;
using ProxyManager.ActiveDirectoryIntegration;
using ProxyManager.Bll;
using Core.GUI;
using ProxyManager.Login.LoginManager;
using Trc.Windows;
using Trc.Windows.MVVM;
using Trc.Windows.MVVM.Commands;

namespace ProxyManager.Login
{
	public partial class LoginWindow : Window
	{

		#region [  Public Members: ]

		public LoginWindow()
		{
			InitializeComponent();

			// The flag read here is stored in UseBuiltInValidationSystem. When it is true the
			// password box gets the blue brush setup, and when it is false the user name is
			// prefilled with the current user.
			ActiveDirectoryIntegration.ValidationSystemManager.ReadConfigurations(out bool useActiveDirectory);
			ViewModel.UseBuiltInValidationSystem = useActiveDirectory;

			ViewModel.ADUserName	= UsersRepository.GetCurrentUser();
			ViewModel.ComputerName	= UsersRepository.GetComputerName();

			ViewModel.LoginCommand	= new DelegateCommand<object>(ValidateWindow);
			ViewModel.CancelCommand = new WindowCancelCommand(this);

			if (useActiveDirectory)
			{
				passwordBox.Init(string.Empty, true, true, new SolidColorBrush(BLUE), false, null);
			}

			Loaded += (sender, args) =>
			{
				if (GetVisualChild(0) is Border border)
				{
					border.UseLayoutRounding = true;
				}
			};

			UIElementExtensions.SetFocusOnUIElement(this, userNameBox);

			if (!useActiveDirectory)
			{
				ViewModel.UserName = ViewModel.ADUserName;
			}
		}

		#endregion



		#region [  Private Members: ] 

		private static readonly Color BLUE = Color.FromRgb(9, 105, 181);

		private void ValidateWindow(object obj)
		{
			if (ViewModel.IsValid())
			{
				Cursor = Cursors.Wait;
				DialogResult = true;
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}

		#endregion
	}
}
