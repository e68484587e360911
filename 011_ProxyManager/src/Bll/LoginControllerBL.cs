using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using Cake.DomainReuser.BLL;

namespace ProxyManager.Bll
{
	/// <summary>
	/// A login of the manager's own validation system.
	/// </summary>
	public interface ILogin
	{
		string UserName { get; }
	}

	/// <summary>
	/// A login as kept in Logins.xml: the user name and a salted PBKDF2 hash of the password.
	/// </summary>
	public class Login : ILogin
	{
		public string UserName { get; set; }

		public string Salt { get; set; }

		public string PasswordHash { get; set; }
	}

	/// <summary>
	/// Signs users in, through the manager's own logins or, when that validation system is chosen,
	/// through Active Directory and its rules; keeps the own logins in Logins.xml.
	/// </summary>
	public static class LoginControllerBL
	{
		private const string FILE_NAME = "Logins.xml";

		private const int HASH_ITERATIONS = 10000;

		public static bool Login( string userName, string password, ref string errorMessage )
		{
			if (string.IsNullOrWhiteSpace( userName ))
			{
				errorMessage = "Enter the user name.";
				return false;
			}

			ValidationSystemManager.ReadConfigurations( out bool useBuiltinValidationSystem );
			if (!useBuiltinValidationSystem)
			{
				IList<string> groups = UsersRepository.GetActiveDirectoryUserGroups( userName, password );
				if (groups == null)
				{
					errorMessage = string.Format( "The user {0} or the password is not known to Active Directory.", userName );
					return false;
				}
				if (!ADRulesManager.GetAdRules().Any( r => groups.Contains( r.Domain + "\\" + r.Group, StringComparer.OrdinalIgnoreCase ) ))
				{
					errorMessage = string.Format( "No Active Directory rule lets {0} sign in.", userName );
					return false;
				}
				return true;
			}

			Login login = Read().FirstOrDefault( l => string.Compare( l.UserName, userName, true ) == 0 );
			if (login == null || login.PasswordHash != Hash( password, login.Salt ))
			{
				errorMessage = "Wrong user name or password.";
				return false;
			}
			return true;
		}

		public static ObservableCollection<ILogin> GetLogins()
		{
			return new ObservableCollection<ILogin>( Read().OrderBy( l => l.UserName ) );
		}

		public static ILogin CreateLogin( string userName, string password, ref string errorMessage )
		{
			List<Login> logins = Read();
			if (!CheckLogin( logins, null, userName, password, true, ref errorMessage ))
			{
				return null;
			}
			var login = new Login { UserName = userName.Trim() };
			SetPassword( login, password );
			logins.Add( login );
			BllSettings.Write( FILE_NAME, logins );
			return login;
		}

		/// <summary>
		/// Renames the login and, when a password is given, changes its password; an empty password
		/// keeps the old one.
		/// </summary>
		public static bool UpdateLogin( string userName, string password, ref ILogin login, ref string errorMessage )
		{
			List<Login> logins = Read();
			string oldName = login?.UserName;
			Login stored = logins.FirstOrDefault( l => string.Compare( l.UserName, oldName, true ) == 0 );
			if (stored == null)
			{
				errorMessage = string.Format( "The login {0} does not exist any more.", oldName );
				return false;
			}
			if (!CheckLogin( logins, stored, userName, password, false, ref errorMessage ))
			{
				return false;
			}
			stored.UserName = userName.Trim();
			if (!string.IsNullOrEmpty( password ))
			{
				SetPassword( stored, password );
			}
			BllSettings.Write( FILE_NAME, logins );
			login = stored;
			return true;
		}

		public static void DeleteLogins( IEnumerable<ILogin> logins )
		{
			var names = new HashSet<string>( logins.Select( l => l.UserName ), StringComparer.OrdinalIgnoreCase );
			BllSettings.Write( FILE_NAME, Read().Where( l => !names.Contains( l.UserName ) ).ToList() );
		}

		/// <summary>
		/// The stored logins. Before any login is stored there is one: the account the program runs
		/// under, with an empty password, to be given a password in the login management.
		/// </summary>
		private static List<Login> Read()
		{
			List<Login> logins = BllSettings.Read<List<Login>>( FILE_NAME );
			if (logins == null)
			{
				var login = new Login { UserName = UsersRepository.GetCurrentUser() };
				SetPassword( login, string.Empty );
				logins = new List<Login> { login };
			}
			return logins;
		}

		private static bool CheckLogin( List<Login> logins, Login editing, string userName, string password, bool passwordRequired, ref string errorMessage )
		{
			if (string.IsNullOrWhiteSpace( userName ))
			{
				errorMessage = "Enter the user name.";
				return false;
			}
			if (passwordRequired && string.IsNullOrEmpty( password ))
			{
				errorMessage = "Enter the password.";
				return false;
			}
			if (logins.Any( l => l != editing && string.Compare( l.UserName, userName.Trim(), true ) == 0 ))
			{
				errorMessage = string.Format( "The login {0} already exists.", userName );
				return false;
			}
			return true;
		}

		private static void SetPassword( Login login, string password )
		{
			byte[] salt = new byte[16];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes( salt );
			}
			login.Salt = Convert.ToBase64String( salt );
			login.PasswordHash = Hash( password, login.Salt );
		}

		private static string Hash( string password, string salt )
		{
			using (var pbkdf2 = new Rfc2898DeriveBytes( password ?? string.Empty, Convert.FromBase64String( salt ), HASH_ITERATIONS ))
			{
				return Convert.ToBase64String( pbkdf2.GetBytes( 32 ) );
			}
		}
	}
}
