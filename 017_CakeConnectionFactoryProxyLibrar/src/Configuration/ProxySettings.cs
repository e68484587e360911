/*
 * Lazily loads one shared copy of the proxy's deployment and database settings from
 * ProxySettings.xml in the program's base directory. Load can also deserialize any other settings
 * file with XmlSerializer. Compare judges two settings objects equal when both serialize to the
 * same XML text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Cake.ConnectionFactory.Proxy.Library.Configuration.Settings
{
    /// <summary>
    /// Deployment and database settings of one proxy service, read from the ProxySettings.xml
    /// file that ships beside the service program.
    /// </summary>
    public class ProxySettings
    {
        public const string FILE_NAME = "ProxySettings.xml";

        private static readonly object LOCK = new object();

        private static ProxySettings _instance;

        public DeploymentSettings DeploymentSettings { get; set; }

        public DatabaseSettings DatabaseSettings { get; set; }

        public static ProxySettings Instance
        {
            get
            {
                // The lock lets only one thread run the first load. If Load throws, for example on
                // a missing file, _instance stays null and the next access tries again.
                lock (LOCK)
                {
                    if (_instance == null)
                    {
                        // The base directory is used, not the working directory, so the file is
                        // found however the service is started.
                        _instance = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME));
                    }
                    return _instance;
                }
            }
        }

        public static ProxySettings Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (ProxySettings)new XmlSerializer(typeof(ProxySettings)).Deserialize(stream);
            }
        }

        public bool Compare(ProxySettings other)
        {
            // Every serialized property counts toward equality, and a null argument gives false.
            return other != null && ToXml() == other.ToXml();
        }

        private string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(ProxySettings)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }

    public class DeploymentSettings
    {
        public string Port { get; set; }

        public bool EnableTraces { get; set; }

        public bool UseX509CertificateAuthentication { get; set; }

        public bool UseContinuousSecurity { get; set; }

        public bool UseTrustedSubjectNames { get; set; }

        /// <summary>
        /// The set starts empty, so it is not null when the file leaves this element out.
        /// </summary>
        public HashSet<string> TrustedSubjectNames { get; set; } = new HashSet<string>();
    }

    public class DatabaseSettings
    {
        public string DbServer { get; set; }

        public string DbName { get; set; }

        public string DbUser { get; set; }

        public string DbPassword { get; set; }

        public string DbType { get; set; }

        public string SecurityInformation { get; set; }

        public string UseWindowsAuthentication { get; set; }
    }
}
