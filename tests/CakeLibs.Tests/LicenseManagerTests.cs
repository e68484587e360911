using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Quarinor.Licensing;
using Xunit;

namespace CakeLibs.Tests
{
    public class LicenseManagerTests
    {
        private const int KnowledgeManager = 3;

        private static object Call(string method, params object[] arguments)
        {
            return typeof(LicenseManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
        }

        private static object Scope(string name)
        {
            return Enum.Parse(typeof(LicenseManager).GetNestedType("RegistryScope", BindingFlags.NonPublic), name);
        }

        [Fact]
        public void RefusesAWrongCode()
        {
            DateTime finalDate = DateTime.MinValue;
            Assert.Equal(-1, LicenseManager.ValidateLicenseCode(KnowledgeManager, "0123456789ABCDEF", new Version(1, 0), ref finalDate, false));
            Assert.False(LicenseManager.SaveLicense(KnowledgeManager, "0123456789ABCDEF", DateTime.Today, false));
            Assert.False((bool)Call("IsLicensed", KnowledgeManager, new Version(1, 0), false));
        }

        /// <summary>Behind the code check: the machine date a saved licence leaves starts the trial, the check then keeps the user's date.</summary>
        [Fact]
        public void StartsAndChecksATrialPeriod()
        {
            string path = (string)Call("GetRegistryKeyPath", KnowledgeManager);
            try
            {
                string start = DateTime.Today.AddDays(-5).ToString(CultureInfo.GetCultureInfo("es-es"));
                Assert.True((bool)Call("SaveDate", KnowledgeManager, start, Scope("Machine")));

                Assert.True((bool)Call("ValidateTrialPeriod", KnowledgeManager, 30));
                Assert.NotEqual(string.Empty, Call("LoadDate", KnowledgeManager, Scope("CurrentUser")));
                Assert.True((bool)Call("ValidateTrialPeriod", KnowledgeManager, 30));
                Assert.False((bool)Call("IsDateWithinDays", Call("LoadDate", KnowledgeManager, Scope("Machine")), 4));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void ReportsTheVolumeSerialItBindsTo()
        {
            string machineId = Path.GetTempFileName();
            string before = Kernel32.VolumeInformation.MachineIdPath;
            try
            {
                File.WriteAllText(machineId, "0000abcd5e6f7a8b9c0d1e2f3a4b5c6d\n");
                Kernel32.VolumeInformation.MachineIdPath = machineId;
                Assert.Equal("43981", LicenseManager.GetSystemDriveSerial());
            }
            finally
            {
                Kernel32.VolumeInformation.MachineIdPath = before;
                File.Delete(machineId);
            }
        }
    }
}
