using System;
using System.IO;
using System.Xml.Serialization;

namespace ProxyManager.Bll
{
	/// <summary>
	/// Where the manager keeps its data: its logins, the validation system, the Active Directory
	/// rules and one folder per proxy service, holding that service's copy of the proxy program and
	/// its ProxySettings.xml.
	/// </summary>
	public static class BllSettings
	{
		public static string DataDirectory { get; set; } = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "ProxyManager" );

		public static string ServicesDirectory => Path.Combine( DataDirectory, "Services" );

		/// <summary>
		/// Folder of the proxy service program (013) that new services copy; it is built beside
		/// this program.
		/// </summary>
		public static string ProxyProgramDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

		internal static T Read<T>( string fileName ) where T : class
		{
			string path = Path.Combine( DataDirectory, fileName );
			if (!File.Exists( path ))
			{
				return null;
			}
			using (var stream = File.OpenRead( path ))
			{
				return (T)new XmlSerializer( typeof( T ) ).Deserialize( stream );
			}
		}

		internal static void Write<T>( string fileName, T value )
		{
			Directory.CreateDirectory( DataDirectory );
			WriteFile( Path.Combine( DataDirectory, fileName ), value );
		}

		internal static void WriteFile<T>( string path, T value )
		{
			using (var stream = File.Create( path ))
			{
				new XmlSerializer( typeof( T ) ).Serialize( stream, value );
			}
		}
	}
}
