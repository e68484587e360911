/*
 * Turns an editing flag into one of two tooltip texts from the service configuration resources.
 * True gives the name-and-description text and false the name-only text; a value that is not a
 * bool gives an empty string.
 */
namespace ProxyManager.Converters
{
	public class IsEditionToTooltipNameInformationConverter : System.Windows.Data.IValueConverter
	{
		#region [  Public Methods: ]

		/// <summary>
		/// Shared instance taken from the generic singleton helper, so bindings can reference one
		/// converter object.
		/// </summary>
		public static IsEditionToTooltipNameInformationConverter Instance = Cake.Engine.Singleton<IsEditionToTooltipNameInformationConverter>.Instance;



		public object Convert( object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			string result = string.Empty;

			if (value is bool boo)
			{
				result = boo
					? ServiceConfiguration.ServiceConfigurationResources.ServiceNameAndDescriptionInfo
					: ServiceConfiguration.ServiceConfigurationResources.ServiceNameInfo;
			}

			return result;
		}

		/// <summary>
		/// A value that is not a string comes back as false.
		/// </summary>
		public object ConvertBack( object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			bool result = false;

			if (value is string str)
			{
				if (string.Compare( str, ServiceConfiguration.ServiceConfigurationResources.ServiceNameAndDescriptionInfo, true ) == 0)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}

			return result;
		}

		#endregion
	}
}
