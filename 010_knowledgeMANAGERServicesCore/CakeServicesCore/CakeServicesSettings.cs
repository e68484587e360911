/*
 * Loads the service settings once, on first use of Instance, from a JSON file whose keys map to
 * the snake_case public fields below. Even when the file is missing or holds null, Load returns an
 * object whose cake_properties is never null. Callers such as Connect can therefore read its
 * defaults without a null check.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Cake.Services.Core.DataModel
{
    /// <summary>
    /// Settings of the service, read from servicesettings.json in the working folder or, when
    /// there is none, beside the program.
    /// </summary>
    public class CakeServicesSettings
    {
        public const string SETTINGS_FILE = "servicesettings.json";

        /// <summary>
        /// The default Lazy mode runs Load only on the first access of Instance, so later edits to
        /// the file are not picked up while the process runs.
        /// </summary>
        private static readonly Lazy<CakeServicesSettings> instance = new Lazy<CakeServicesSettings>(Load);

        public static CakeServicesSettings Instance => instance.Value;

        /// <summary>Address the service listens on, e.g. http://127.0.0.1:5000.</summary>
        public string server_uri;

        public LicenseServer license_server;

        public ConnectionMode connection_mode;

        public CakeProperties cake_properties;

        public ElasticLog elastic_log;

        public class LicenseServer
        {
            public string host;
            public int port;
        }

        public class ConnectionMode
        {
            public bool hubConnection;
        }

        public class CakeProperties
        {
            public string dbType;
            public string dbServer;
            public string dbName;
            public string dbUser;
            public string dbPassword;
            public bool useWindowsAuthentication;
            public string baselineName;
            public bool preloadEngine;
            public string pivotLanguage = "English";
            public string pivotLanguageTwoLetters = "GB";
            public int sessionTimeOutSeconds = 600;
        }

        public class ElasticLog
        {
            public string uri;
            public string index;
        }

        public static CakeServicesSettings Load()
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), SETTINGS_FILE);
            // The working folder takes precedence and the program folder is the fallback; when
            // neither has the file, no exception is raised and defaults are used.
            if (!File.Exists(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE);
            CakeServicesSettings settings = File.Exists(path) ? JsonConvert.DeserializeObject<CakeServicesSettings>(File.ReadAllText(path)) : null;
            // A missing file, or a file holding just JSON null, becomes a blank settings object
            // here.
            settings = settings ?? new CakeServicesSettings();
            // Filling cake_properties lets its field initializers apply (English, GB, 600
            // seconds); license_server, connection_mode and elastic_log can still be null.
            settings.cake_properties = settings.cake_properties ?? new CakeProperties();
            return settings;
        }

        public string GetServerURI()
        {
            return server_uri;
        }

        /// <summary>host:port of the licence server, empty when none is set.</summary>
        public string GetHostAndPort()
        {
            // A null license_server, a blank host or a port of zero or less gives empty; host
            // "srv" with port 1234 gives "srv:1234".
            if (string.IsNullOrWhiteSpace(license_server?.host) || license_server.port <= 0)
                return string.Empty;
            return license_server.host + ":" + license_server.port;
        }
    }
}
