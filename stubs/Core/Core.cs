// Stand-in for the maker's Core library: program start-up (Core.Initialization), program names
// (Core.Utils), the program log (Core.Logging), string extensions (Core.Extensions) and the choice
// of a certificate from a store (Core.Security.X509). Only the members ProxyManager (011) uses.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Core.Initialization
{
    public static class Initialization
    {
        /// <summary>Writes every exception nobody catches to the program log.</summary>
        public static void Initialize()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                Core.Logging.CoreLog.GetInstance().WriteException(e.ExceptionObject as Exception);
        }
    }
}

namespace Core.Utils
{
    public static class AppNameUtils
    {
        /// <summary>The title of the running program (its AssemblyTitle, else its file name).</summary>
        public static string GetCurrentExeTitle()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            string title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            return string.IsNullOrWhiteSpace(title) ? assembly.GetName().Name : title;
        }

        public static string GetCompanyNameFromAssembly(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
        }
    }
}

namespace Core.Logging
{
    /// <summary>The program log: Log/&lt;program&gt;.log beside the program.</summary>
    public class CoreLog
    {
        private static readonly CoreLog INSTANCE = new CoreLog();

        private readonly object _lock = new object();

        public static CoreLog GetInstance()
        {
            return INSTANCE;
        }

        public string LogFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log",
            Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".log");

        public void WriteEntry(string entry)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, string.Format("{0:u} {1}{2}", DateTime.Now, entry, Environment.NewLine));
            }
        }

        public void WriteException(Exception exception)
        {
            if (exception != null)
            {
                WriteEntry(exception.ToString());
            }
        }

        public bool OpenLogFile(ref string errorMessage)
        {
            return Core.Extensions.StringExtensions.OpenFilePath(LogFilePath, ref errorMessage);
        }
    }
}

namespace Core.Extensions
{
    public static class StringExtensions
    {
        private static readonly char[] INVALID_SERVICE_NAME_CHARS = { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>Opens the file with the program the system gives its type.</summary>
        public static bool OpenFilePath(this string filePath, ref string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                errorMessage = string.Format("The file {0} does not exist.", filePath);
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A service name is valid for a new service when it is given, at most 256 characters
        /// without path or wildcard characters, and no installed service has it. machineName null is
        /// this machine, the only one whose services are known here.
        /// </summary>
        public static bool IsValidAsNewServiceName(this string serviceName, ref string errorMessage, string machineName)
        {
            if (string.IsNullOrWhiteSpace(serviceName) || serviceName.Length > 256 || serviceName.IndexOfAny(INVALID_SERVICE_NAME_CHARS) >= 0)
            {
                errorMessage = string.Format("'{0}' is not a valid service name.", serviceName);
                return false;
            }
            if (machineName != null && string.Compare(machineName, Environment.MachineName, true) != 0)
            {
                errorMessage = string.Format("The services of {0} can't be read.", machineName);
                return false;
            }
            if (Core.Windows.Service.Service.Exists(serviceName))
            {
                errorMessage = string.Format("A service named {0} already exists.", serviceName);
                return false;
            }
            return true;
        }
    }
}

namespace Core.Security.X509
{
    /// <summary>Lets the user pick a certificate of a store.</summary>
    public class X509CertificateProvider
    {
        private readonly StoreName _storeName;
        private readonly StoreLocation _storeLocation;

        public X509CertificateProvider(StoreName storeName, StoreLocation storeLocation)
        {
            _storeName = storeName;
            _storeLocation = storeLocation;
        }

        /// <summary>The certificate picked from the store, or null when none was picked.</summary>
        public X509Certificate2 Certificate
        {
            get
            {
                var store = new X509Store(_storeName, _storeLocation);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    X509Certificate2Collection picked = X509Certificate2UI.SelectFromCollection(store.Certificates,
                        "Certificates", "Select a certificate", X509SelectionFlag.SingleSelection);
                    return picked.Cast<X509Certificate2>().FirstOrDefault();
                }
                finally
                {
                    store.Close();
                }
            }
        }
    }
}
