/*
 * Shows a service's deployment port in bindings by reading the proxy settings of the bound Windows
 * service through the services business layer. Only one-way use is supported, since converting
 * back throws NotSupportedException.
 */
using System;

using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using ProxyManager.Bll;

namespace ProxyManager.Converters
{
	#region ServiceToPortConverter class:

	public class ServiceToPortConverter : System.Windows.Data.IValueConverter
	{
		#region Public Methods: 

		public static ServiceToPortConverter Instance = Cake.Engine.Singleton<ServiceToPortConverter>.Instance;



		#region [  IValueConverter Members: ]

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			string portNumber = string.Empty;

			if (value != null && value is Core.Windows.Service.Service)
			{
				Core.Windows.Service.Service service = (Core.Windows.Service.Service)value;

				string errorMessage = string.Empty;

				// Any error text from the lookup is discarded. A null settings result, or a bound
				// value that is not a service, leaves the port as an empty string.
				ProxySettings proxySettings = ServicesControllerBL.GetProxySettingsFromService(service, ref errorMessage);

				if (proxySettings != null)
				{
					portNumber = proxySettings.DeploymentSettings.Port;
				}
			}

			return portNumber;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotSupportedException();
		}

		#endregion



		#endregion

	}

	#endregion
}
