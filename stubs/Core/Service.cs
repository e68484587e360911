// Stand-in for the maker's Core.Windows.Service.Service, the handle of an installed Windows
// service. Windows services don't exist under Mono, so here a service is a record (name, display
// name, program, arguments) in a registry folder, and starting it runs its program as a process
// (on Mono in mono-service, Mono's service host, which runs a ServiceBase program's OnStart) whose
// id is kept beside the record; stopping ends that process. Only the members ProxyManager (011) and
// its Bll use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Serialization;

namespace Core.Windows.Service
{
    public class Service
    {
        private const string RECORD_EXTENSION = Constants.ServiceConstants.ServiceRecordExtension;
        private const string PID_EXTENSION = Constants.ServiceConstants.ServiceProcessIdExtension;
        private const string LOCK_EXTENSION = ".lock";

        private static readonly Dictionary<string, Process> RUNNING = new Dictionary<string, Process>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Folder of the installed service records (the service control manager's list).</summary>
        public static string RegistryDirectory { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core.Windows.Service");

        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string BinaryPath { get; set; }

        public string Arguments { get; set; }

        [XmlIgnore]
        public ServiceControllerStatus Status
        {
            // Only Running or Stopped are ever given, judged from the pid file and whether that
            // process is alive. ServiceController also reports pending states such as StartPending
            // and StopPending, which never appear here.
            get { return GetProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public static IEnumerable<Service> GetServices()
        {
            if (!Directory.Exists(RegistryDirectory))
            {
                return Enumerable.Empty<Service>();
            }
            return Directory.GetFiles(RegistryDirectory, "*" + RECORD_EXTENSION).Select(Read).Where(s => s != null).OrderBy(s => s.ServiceName).ToList();
        }

        public static bool Exists(string serviceName)
        {
            return File.Exists(RecordPath(serviceName));
        }

        public static Service Install(string serviceName, string displayName, string binaryPath, string arguments, ref string errorMessage)
        {
            if (Exists(serviceName))
            {
                errorMessage = string.Format("The service {0} already exists.", serviceName);
                return null;
            }
            var service = new Service { ServiceName = serviceName, DisplayName = displayName, BinaryPath = binaryPath, Arguments = arguments };
            Directory.CreateDirectory(RegistryDirectory);
            using (var stream = File.Create(RecordPath(serviceName)))
            {
                new XmlSerializer(typeof(Service)).Serialize(stream, service);
            }
            return service;
        }

        public bool Uninstall(ref string errorMessage)
        {
            if (Status != ServiceControllerStatus.Stopped && !Stop(ref errorMessage))
            {
                return false;
            }
            File.Delete(RecordPath(ServiceName));
            return true;
        }

        public bool Start(ref string errorMessage)
        {
            if (Status == ServiceControllerStatus.Running)
            {
                errorMessage = string.Format("The service {0} is already running.", ServiceName);
                return false;
            }
            try
            {
                bool mono = Type.GetType("Mono.Runtime") != null;
                // mono-service (beside Mono's mscorlib) refuses to start while its lock file is
                // there, and a host that was killed leaves it behind.
                File.Delete(LockPath(ServiceName));
                var startInfo = new ProcessStartInfo
                {
                    FileName = mono ? "mono" : BinaryPath,
                    Arguments = mono ? string.Format("\"{0}\" -l:\"{1}\" \"{2}\" {3}", Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mono-service.exe"),
                        LockPath(ServiceName), BinaryPath, Arguments) : Arguments,
                    WorkingDirectory = Path.GetDirectoryName(BinaryPath),
                    UseShellExecute = false,
                    // A service has no console: its input stays open and unused while it runs.
                    RedirectStandardInput = true,
                    CreateNoWindow = true
                };
                Process process = Process.Start(startInfo);
                lock (RUNNING)
                {
                    RUNNING[ServiceName] = process;
                }
                File.WriteAllText(PidPath(ServiceName), process.Id.ToString());
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public bool Stop(ref string errorMessage)
        {
            Process process = GetProcess();
            if (process == null)
            {
                errorMessage = string.Format("The service {0} is not running.", ServiceName);
                return false;
            }
            try
            {
                // Kill ends the host process at once, so the program's ServiceBase.OnStop never
                // runs. A Windows service stop differs: the service control manager sends a stop
                // request, and ServiceBase handles it by calling OnStop before the process ends.
                process.Kill();
                process.WaitForExit(10000);
                lock (RUNNING)
                {
                    RUNNING.Remove(ServiceName);
                }
                File.Delete(PidPath(ServiceName));
                File.Delete(LockPath(ServiceName));
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public bool Restart(ref string errorMessage)
        {
            if (Status == ServiceControllerStatus.Running && !Stop(ref errorMessage))
            {
                return false;
            }
            return Start(ref errorMessage);
        }

        private Process GetProcess()
        {
            string pidPath = PidPath(ServiceName);
            if (!File.Exists(pidPath) || !int.TryParse(File.ReadAllText(pidPath), out int pid))
            {
                return null;
            }
            try
            {
                Process process = Process.GetProcessById(pid);
                return process.HasExited ? null : process;
            }
            catch (ArgumentException)
            {
                // no process of that id any more: the service ended on its own
                return null;
            }
        }

        private static Service Read(string recordPath)
        {
            try
            {
                using (var stream = File.OpenRead(recordPath))
                {
                    return (Service)new XmlSerializer(typeof(Service)).Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private static string RecordPath(string serviceName)
        {
            return Path.Combine(RegistryDirectory, serviceName + RECORD_EXTENSION);
        }

        private static string PidPath(string serviceName)
        {
            return Path.Combine(RegistryDirectory, serviceName + PID_EXTENSION);
        }

        private static string LockPath(string serviceName)
        {
            return Path.Combine(RegistryDirectory, serviceName + LOCK_EXTENSION);
        }
    }
}
