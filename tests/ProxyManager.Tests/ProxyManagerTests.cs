using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using Cake.ConnectionFactory;
using Cake.ConnectionFactory.Enums;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Cake.DomainReuser.BLL;
using Core.Windows.Service;
using ProxyManager.Bll;
using ProxyManager.Login;
using Xunit;

namespace ProxyManager.Tests
{
    // The Bll keeps its data in folders set once per process: the tests of this class run one
    // after another, each in fresh folders.
    public class ProxyManagerTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives 32 hex digits without dashes, so each test class instance
        /// gets its own root folder; xUnit builds a new instance for every test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "ProxyManagerTests-" + Guid.NewGuid().ToString("N"));

        public ProxyManagerTests()
        {
            // Both static folders must be set before any Bll or Service call, because they apply
            // to the whole process.
            BllSettings.DataDirectory = Path.Combine(_root, "data");
            Service.RegistryDirectory = Path.Combine(_root, "registry");
        }

        public void Dispose()
        {
            // Uninstalls everything the registry lists, including the non-proxy "Other" service;
            // the error text from each uninstall is discarded.
            foreach (Service service in Service.GetServices())
            {
                string ignored = string.Empty;
                service.Uninstall(ref ignored);
            }
            // Recursive, so the data and registry folders and any service folders under the root
            // go with it.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Fills only the port and the database part, all as strings: port 28001 becomes "28001",
        /// DbType becomes "MySQL", and UseWindowsAuthentication becomes "False".
        /// </summary>
        private static ProxySettings MariaDbSettings(int port)
        {
            return new ProxySettings
            {
                DeploymentSettings = new DeploymentSettings { Port = port.ToString() },
                DatabaseSettings = new DatabaseSettings
                {
                    DbServer = "127.0.0.1",
                    DbName = "cakeproxy",
                    DbUser = "cakeproxy",
                    DbPassword = "cakeproxy",
                    DbType = CAKEDBConnectionType.MySQL.ToString(),
                    UseWindowsAuthentication = false.ToString()
                }
            };
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free loopback port, which is read back and released so
            // the started service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void LogInWithRightAndWrongPassword()
        {
            string error = string.Empty;
            // The login must exist in the data folder before the view model can validate against
            // it.
            Assert.NotNull(LoginControllerBL.CreateLogin("admin", "s3cret", ref error));

            var right = new LoginWindowViewModel { UserName = "admin", Password = "s3cret" };
            Assert.True(right.IsValid());

            var wrong = new LoginWindowViewModel { UserName = "admin", Password = "guess" };
            Assert.False(wrong.IsValid());
            // A failed IsValid leaves the message in Error instead of throwing.
            Assert.Equal("Wrong user name or password.", wrong.Error);
        }

        [Fact]
        public void ListsTheConfiguredProxyServicesOnly()
        {
            string error = string.Empty;
            Assert.NotNull(ServicesControllerBL.CreateProxyService("ProxyA", "Proxy A", MariaDbSettings(28001), ref error));
            // A second service in the same registry that is not a proxy, so the listing below must
            // filter it out.
            Assert.NotNull(Service.Install("Other", "Other", Path.Combine(_root, "other.exe"), string.Empty, ref error));

            Assert.Equal(new[] { "ProxyA" }, ServicesControllerBL.GetProxyServices().Select(s => s.ServiceName));
        }

        [Fact]
        public void AddsEditsAndDeletesAServiceConfiguration()
        {
            string error = string.Empty;
            Service service = ServicesControllerBL.CreateProxyService("ProxyB", "Proxy B", MariaDbSettings(28002), ref error);
            // CreateProxyService copies a binary into a per-service folder; the error text is
            // shown if it is missing.
            Assert.True(File.Exists(service.BinaryPath), error);
            Assert.Equal("28002", ServicesControllerBL.GetProxySettingsFromService(service, ref error).DeploymentSettings.Port);

            ProxySettings settings = ServicesControllerBL.GetProxySettingsFromService(service, ref error);
            settings.DeploymentSettings.Port = "28003";
            // Edits go through a settings object that was read back from the service, not the one
            // used at creation.
            Assert.True(ServicesControllerBL.EditProxyService(service, settings, ref error));
            Assert.Equal("28003", ServicesControllerBL.GetProxySettingsFromService(service, ref error).DeploymentSettings.Port);

            Assert.True(ServicesControllerBL.DeleteProxyService(service, ref error), error);
            Assert.Empty(ServicesControllerBL.GetProxyServices());
            // Deleting removes the whole folder that held the binary, not just the registry entry.
            Assert.False(Directory.Exists(Path.GetDirectoryName(service.BinaryPath)));
        }

        [Fact]
        public void RefusesANewServiceUnderATakenName()
        {
            string error = string.Empty;
            Assert.NotNull(ServicesControllerBL.CreateProxyService("ProxyF", "Proxy F", MariaDbSettings(28006), ref error));

            // A taken name makes creation return null and set the message below; the name "ProxyF"
            // is reused with a different port.
            Assert.Null(ServicesControllerBL.CreateProxyService("ProxyF", "Proxy F again", MariaDbSettings(28007), ref error));
            Assert.Equal("A service named ProxyF already exists.", error);
            // The first service keeps port 28006, so the refused call changed nothing on disk.
            Assert.Equal("28006", ServicesControllerBL.GetProxySettingsFromService(ServicesControllerBL.GetProxyServices().Single(), ref error).DeploymentSettings.Port);
        }

        [Fact]
        public void TestsTheDatabaseConnectionOfAServiceConfiguration()
        {
            string error = string.Empty;
            Service service = ServicesControllerBL.CreateProxyService("ProxyC", "Proxy C", MariaDbSettings(28004), ref error);
            DatabaseSettings db = ServicesControllerBL.GetProxySettingsFromService(service, ref error).DatabaseSettings;
            // DbType is stored as the enum name, so it parses back to the enum value.
            Assert.True(Enum.TryParse(db.DbType, out CAKEDBConnectionType type));

            Assert.True(ConnectionTester.TestConnection(type, db.DbServer, db.DbName, db.DbUser, db.DbPassword, false, db.SecurityInformation, ref error), error);
            // With the wrong password the test expects the error text to contain "denied".
            Assert.False(ConnectionTester.TestConnection(type, db.DbServer, db.DbName, db.DbUser, "wrong", false, db.SecurityInformation, ref error));
            Assert.Contains("denied", error);
        }

        [Fact]
        public void StartsAndStopsAServiceInstance()
        {
            string error = string.Empty;
            // A fresh free port keeps the start from colliding with another listener.
            Service service = ServicesControllerBL.CreateProxyService("ProxyD", "Proxy D", MariaDbSettings(FreePort()), ref error);
            Assert.Equal(ServiceControllerStatus.Stopped, service.Status);

            Assert.True(service.Start(ref error), error);
            // Gives the service a second to move from StartPending to Running before the status
            // check.
            Thread.Sleep(1000);
            Assert.Equal(ServiceControllerStatus.Running, service.Status);

            Assert.True(service.Stop(ref error), error);
            Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
        }

        [Fact]
        public void AddsChangesAndRemovesLogins()
        {
            string error = string.Empty;
            ILogin login = LoginControllerBL.CreateLogin("operator", "first", ref error);
            // User names clash regardless of case: "OPERATOR" is refused after "operator".
            Assert.Null(LoginControllerBL.CreateLogin("OPERATOR", "other", ref error));

            // Renames and re-passwords in one call; login is passed by ref and comes back as the
            // updated object.
            Assert.True(LoginControllerBL.UpdateLogin("op", "second", ref login, ref error), error);
            Assert.False(LoginControllerBL.Login("operator", "first", ref error));
            Assert.True(LoginControllerBL.Login("op", "second", ref error));

            // Deletes through the object returned by UpdateLogin, which carries the new name "op".
            LoginControllerBL.DeleteLogins(new[] { login });
            Assert.DoesNotContain(LoginControllerBL.GetLogins(), l => l.UserName == "op");
        }

        [Fact]
        public void SavesAndReadsBackAdRulesAndTheValidationSystem()
        {
            string error;
            var rules = new ObservableCollection<ADRule> { new ADRule { Domain = "CORP", Group = "ProxyAdmins" } };
            // The rule is stored as separate domain and group and read back as the single pair
            // CORP\ProxyAdmins.
            Assert.True(ProxyManager.Bll.ADRulesManager.SaveRules(rules, out error));
            Assert.Equal("CORP\\ProxyAdmins", ProxyManager.Bll.ADRulesManager.GetAdRules().Select(r => r.Domain + "\\" + r.Group).Single());

            // "AD" selects directory sign-in, so ReadConfigurations reports that the built-in
            // logins are not used.
            Assert.True(ProxyManager.Bll.ValidationSystemManager.SaveValidationSystem("AD", out error));
            ProxyManager.Bll.ValidationSystemManager.ReadConfigurations(out bool useBuiltin);
            Assert.False(useBuiltin);
            // no directory is reachable: nobody signs in through Active Directory
            string loginError = string.Empty;
            // The current Windows user with an empty password still has to be refused.
            Assert.False(LoginControllerBL.Login(UsersRepository.GetCurrentUser(), string.Empty, ref loginError));

            // An empty system name switches back to the built-in logins.
            Assert.True(ProxyManager.Bll.ValidationSystemManager.SaveValidationSystem(string.Empty, out error));
            ProxyManager.Bll.ValidationSystemManager.ReadConfigurations(out useBuiltin);
            Assert.True(useBuiltin);
        }

        [Fact]
        public void MigratesServiceConfigurationsOlderThan271()
        {
            string error = string.Empty;
            Service service = ServicesControllerBL.CreateProxyService("ProxyE", "Proxy E", MariaDbSettings(28005), ref error);
            string settingsPath = Path.Combine(Path.GetDirectoryName(service.BinaryPath), ProxySettings.FILE_NAME);
            // Removing the UseContinuousSecurity element makes the file look like one written
            // before that element existed, which is what the migration check detects.
            File.WriteAllText(settingsPath, File.ReadAllText(settingsPath).Replace("<UseContinuousSecurity>false</UseContinuousSecurity>", string.Empty));
            Service[] services = ServicesControllerBL.GetProxyServices().ToArray();

            Assert.True(ServicesControllerBL.IsMigrateServiceConfigsNeeded(services));
            // The return value is the number of services migrated: one edited file gives 1.
            Assert.Equal(1, ServicesControllerBL.MigrateServiceConfigsV271(services));
            // The same array is checked again, so the migration must have rewritten the files on
            // disk.
            Assert.False(ServicesControllerBL.IsMigrateServiceConfigsNeeded(services));
        }
    }
}
