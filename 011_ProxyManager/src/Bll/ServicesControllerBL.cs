using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Core.Extensions;
using Core.Windows.Service;

namespace ProxyManager.Bll
{
	/// <summary>
	/// The proxy services: each is an installed service running its own copy of the proxy program
	/// in a folder of BllSettings.ServicesDirectory, configured by the ProxySettings.xml beside it.
	/// </summary>
	public static class ServicesControllerBL
	{
		public const string PROXY_PROGRAM = "Cake.ConnectionFactory.Proxy.Service.exe";

		/// <summary>The argument with which the proxy program runs as a Windows service.</summary>
		public const string PROXY_SERVICE_ARGUMENT = "//service";

		/// <summary>The trace log the proxy library writes beside the program.</summary>
		public const string PROXY_LOG = "CakeProxy.log";

		/// <summary>Deployment settings first written by version 2.7.1; older files lack them.</summary>
		private static readonly string[] SETTINGS_V271 = { "UseContinuousSecurity", "UseTrustedSubjectNames", "TrustedSubjectNames" };

		public static IEnumerable<Service> GetProxyServices()
		{
			return Service.GetServices().Where( s => string.Compare( Path.GetFileName( s.BinaryPath ), PROXY_PROGRAM, true ) == 0 ).ToList();
		}

		/// <summary>
		/// Copies the proxy program into a new folder named after the service, writes its settings
		/// there and installs the service; null with the reason when any step fails.
		/// </summary>
		public static Service CreateProxyService( string serviceName, string serviceDescription, ProxySettings settings, ref string errorMessage )
		{
			if (!serviceName.IsValidAsNewServiceName( ref errorMessage, null ))
			{
				return null;
			}
			string folder = Path.Combine( BllSettings.ServicesDirectory, serviceName );
			try
			{
				Directory.CreateDirectory( folder );
				foreach (string file in Directory.GetFiles( BllSettings.ProxyProgramDirectory ))
				{
					string name = Path.GetFileName( file );
					if (name.EndsWith( ".dll", StringComparison.OrdinalIgnoreCase ) || name.StartsWith( PROXY_PROGRAM, StringComparison.OrdinalIgnoreCase ))
					{
						File.Copy( file, Path.Combine( folder, name ), true );
					}
				}
				BllSettings.WriteFile( Path.Combine( folder, ProxySettings.FILE_NAME ), settings );
				Service service = Service.Install( serviceName, serviceDescription, Path.Combine( folder, PROXY_PROGRAM ), PROXY_SERVICE_ARGUMENT, ref errorMessage );
				if (service == null)
				{
					Directory.Delete( folder, true );
				}
				return service;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return null;
			}
		}

		public static bool EditProxyService( Service service, ProxySettings settings, ref string errorMessage )
		{
			try
			{
				BllSettings.WriteFile( SettingsPath( service ), settings );
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>Stops and uninstalls the service and removes its folder.</summary>
		public static bool DeleteProxyService( Service service, ref string errorMessage )
		{
			if (!service.Uninstall( ref errorMessage ))
			{
				return false;
			}
			try
			{
				Directory.Delete( Path.GetDirectoryName( service.BinaryPath ), true );
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		public static ProxySettings GetProxySettingsFromService( Service service, ref string errorMessage )
		{
			try
			{
				return ProxySettings.Load( SettingsPath( service ) );
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return null;
			}
		}

		public static string GetLogFilePath( Service service )
		{
			return Path.Combine( Path.GetDirectoryName( service.BinaryPath ), PROXY_LOG );
		}

		public static bool IsMigrateServiceConfigsNeeded( IEnumerable<Service> services )
		{
			return services != null && services.Any( NeedsMigrationV271 );
		}

		/// <summary>
		/// Rewrites the settings of every service whose file predates 2.7.1, so that it holds every
		/// deployment setting (the missing ones with their defaults); gives how many were rewritten.
		/// </summary>
		public static int MigrateServiceConfigsV271( IEnumerable<Service> services )
		{
			int updated = 0;
			foreach (Service service in (services ?? Enumerable.Empty<Service>()).Where( NeedsMigrationV271 ).ToList())
			{
				string errorMessage = string.Empty;
				ProxySettings settings = GetProxySettingsFromService( service, ref errorMessage );
				if (settings != null && EditProxyService( service, settings, ref errorMessage ))
				{
					updated++;
				}
			}
			return updated;
		}

		private static bool NeedsMigrationV271( Service service )
		{
			try
			{
				XElement deployment = XDocument.Load( SettingsPath( service ) ).Root?.Element( nameof( DeploymentSettings ) );
				return deployment != null && SETTINGS_V271.Any( name => deployment.Element( name ) == null );
			}
			catch (Exception)
			{
				// a missing or unreadable file is no old configuration
				return false;
			}
		}

		private static string SettingsPath( Service service )
		{
			return Path.Combine( Path.GetDirectoryName( service.BinaryPath ), ProxySettings.FILE_NAME );
		}
	}
}
