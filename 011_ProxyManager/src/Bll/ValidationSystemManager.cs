using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cake.DomainReuser.BLL;

namespace ProxyManager.Bll
{
	/// <summary>
	/// The choice of validation system, kept in ValidationSystem.xml: the ValidationSystemConfigADValue
	/// for Active Directory, anything else for the manager's own logins.
	/// </summary>
	public static class ValidationSystemManager
	{
		private const string FILE_NAME = "ValidationSystem.xml";

		public static bool SaveValidationSystem( string validationSystem, out string errorMessage )
		{
			errorMessage = string.Empty;
			try
			{
				BllSettings.Write( FILE_NAME, validationSystem ?? string.Empty );
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		public static void ReadConfigurations( out bool useBuiltinValidationSystem )
		{
			string validationSystem = BllSettings.Read<string>( FILE_NAME );
			useBuiltinValidationSystem = validationSystem != ActiveDirectoryIntegration.ValidationSystemManager.ValidationSystemConfigADValue;
		}
	}

	/// <summary>
	/// The Active Directory rules (the directory groups whose members may sign in), kept in
	/// ADRules.xml.
	/// </summary>
	public static class ADRulesManager
	{
		private const string FILE_NAME = "ADRules.xml";

		public static bool SaveRules( ObservableCollection<ADRule> rules, out string errorMessage )
		{
			errorMessage = string.Empty;
			try
			{
				BllSettings.Write( FILE_NAME, new List<ADRule>( rules ) );
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		public static ObservableCollection<ADRule> GetAdRules()
		{
			return new ObservableCollection<ADRule>( BllSettings.Read<List<ADRule>>( FILE_NAME ) ?? new List<ADRule>() );
		}
	}
}
