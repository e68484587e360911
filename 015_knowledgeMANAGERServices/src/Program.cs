/*
 * Starts the service. It reads the listen address from the service settings and, if none is set,
 * uses port 5000 on localhost. In hub-connection mode it only sets the engine's compilation-mode
 * flags and starts the web host. Otherwise it points licensing at the configured license server,
 * registers the global license level and version, sets the same flags, can preload an engine
 * session, and then starts the host. Any exception during startup is printed to the console.
 * Before the host runs, CreateAndRunWebHost makes sure the CRUD log folder and file exist.
 */
using Cake.Engine;
using Cake.EngineManagement;
using Cake.Services.Core.DataModel;
using Microsoft.AspNetCore.Hosting;
using System;
using System.IO;
using Core.CompilationMode.Enums;
using Core.CompilationMode;
using Privara.Licensing;
using Privara.Licensing.PrivaraLicenses;
using Privara.Licensing.UI;

namespace knowledgeMANAGER.Services
{
    public class Program
    {
        /// <summary>
        /// Permite definir las propiedades IsZaldatix e IsRalsaren de Cake.engine acorde a
        /// los modos de compilación leídos del archivo de modos de compilación.
        /// </summary>
        private static void SetGlobalKmType()
        {
            // The reader fills this through ref. If the reader returns null, neither engine flag
            // is changed and both keep their earlier values.
            string errorMessage = string.Empty; 
            try
            {
                // Any exception here is swallowed by the empty catch below, so startup goes on
                // with the flags unchanged.
                var kmTypes = CompilationModeReader.ReadCompilationModeKMFromFile(ref errorMessage);
                if (kmTypes != null)
                {
                    // Each flag is set on its own, so a mode list that holds both values sets both
                    // to true, and one that holds neither sets both to false.
                    Cake.Engine.CAKEEngine.IsZaldatix = kmTypes.Contains(CompilationModeEnumForKM.IsZaldatix);
                    Cake.Engine.CAKEEngine.IsRalsaren = kmTypes.Contains(CompilationModeEnumForKM.IsRalsaren);
                }
            }
            catch
            {

            }
        }
        public static void Main(string[] args)
        {
            try
            {
                string hostServerAndPort = CakeServicesSettings.Instance.GetServerURI();
                if (string.IsNullOrEmpty(hostServerAndPort))
                    hostServerAndPort = "http://localhost:5000";

                // Hub-connection mode skips license-server setup and engine preloading entirely. A
                // null connection_mode falls through to the licensing branch.
                if (CakeServicesSettings.Instance.connection_mode != null && CakeServicesSettings.Instance.connection_mode.hubConnection)
                {
                    SetGlobalKmType();
                    CreateAndRunWebHost(hostServerAndPort);
                }
                else
                {
                    // A null or whitespace value here leads to the exception in the else branch,
                    // which ends in the catch at the bottom of Main.
                    string hostLicenseServerPort = CakeServicesSettings.Instance.GetHostAndPort();

                    if (!string.IsNullOrWhiteSpace(hostLicenseServerPort))
                    {

                        FeatureManager.SetLicenseSource(hostLicenseServerPort);
                        // The license source must be set before heartbeat and version calls go to
                        // the global FeatureManager.
                        FeatureManager.Global.SetHeartbeatDisabled();

                        var asm = System.Reflection.Assembly.GetExecutingAssembly();
                        string version = "23.4";
                        // The literal above is only a fallback for when no executing assembly is
                        // available. Otherwise the version string comes from the assembly.
                        if (asm != null)
                        {
                            version = FeatureManager.Global.GetVersionString(asm);
                        }
                        // LLevel is the static license level declared at the end of this class.
                        // Static field initialization has finished before Main runs.
                        CAKEEngine.SetGlobalLicenseInfo(LLevel.Key, version);
                        SetGlobalKmType();

                        // Preloading connects one ServiceSession to the configured baseline before
                        // any request arrives. Timing is logged only when elastic logging is
                        // configured.
                        if (CakeServicesSettings.Instance?.cake_properties?.preloadEngine != null && CakeServicesSettings.Instance.cake_properties.preloadEngine)
                        {

                            if (CakeServicesSettings.Instance.elastic_log != null)
                                Cake.Services.Core.Logging.LoggerManager.Instance.Info("Preloading engine...", typeof(Program).Name);

                            var stopWatch = new System.Diagnostics.Stopwatch();

                            stopWatch.Start();
                            int errorNum = 0;
                            string errorMsg = "";

                            var session = new ServiceSession(CakeServicesSettings.Instance.cake_properties, FeatureManager.CreateNew());
                            session.Connect(CakeServicesSettings.Instance.cake_properties.baselineName, ref errorNum, ref errorMsg);
                            stopWatch.Stop();

                            if (CakeServicesSettings.Instance.elastic_log != null)
                                Cake.Services.Core.Logging.LoggerManager.Instance.Info("¡Engine Loaded!", typeof(Program).Name, (long)stopWatch.Elapsed.TotalMilliseconds);
                        }

                        CreateAndRunWebHost(hostServerAndPort);
                    }
                    else
                    {
                        throw new Exception("Not licese server available or is invalid in servicesettings.json");
                    }
                }
            }
            catch (Exception e)
            {
                // ReadLine keeps the console window open after a failure until Enter is pressed.
                Console.WriteLine(e);
                Console.ReadLine();
            }
        }

        private static void CreateAndRunWebHost(string serverAndPort)
        {
            // The host listens on the given address with Kestrel, uses the current directory as
            // content root, and takes its services and pipeline from Startup.
            var host = new Microsoft.AspNetCore.Hosting.WebHostBuilder()
                .UseUrls(serverAndPort)
                .UseKestrel()
                .UseContentRoot(Directory.GetCurrentDirectory())
                .UseIISIntegration()
                .UseStartup<Startup>()
                .Build();

            // Crear la carpeta de logs si no existe
            string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CRUDLog");
            // CreateDirectory does nothing when the folder already exists, so no existence check
            // is needed.
            Directory.CreateDirectory(logDirectory); // Esto creará la carpeta si no existe

            // Construir la ruta completa del archivo de log
            string filePath = Path.Combine(logDirectory, "CRUDLOG.txt");

            // Asegúrate de que el archivo de log existe o intenta crearlo
            if (!File.Exists(filePath))
            {
                // File.Create returns an open stream. Disposing it at once releases the handle so
                // later writers can append to the file.
                File.Create(filePath).Dispose(); // Cierra el archivo después de crearlo
            }

            // Run blocks until the host shuts down.
            host.Run();

        }

        internal static LicenseLevel LLevel = PrivaraLicenses.Licenses.KmThesaurusWebLicense;
    }

}
