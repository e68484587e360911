/*
 * Tests the licence manager of product number 3 on the real machine registry, reaching its private
 * methods by reflection through Call and Scope. Because the tests write licence keys, the
 * constructor snapshots the product's key in both the machine and the user hive, and Dispose puts
 * it back. For each hive the snapshot is either the shortest missing prefix of the key path, which
 * Dispose deletes as a whole tree, or the key's value set, which Dispose restores exactly. This
 * order, snapshot before any test and restore after, is what keeps a run from leaving licence
 * state behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Quarinor.Licensing;
using Xunit;

namespace CakeLibs.Tests
{
    /// <summary>Each test runs on the machine's registry and puts the licence key of its product back as it found it.</summary>
    public class LicenseManagerTests : IDisposable
    {
        private const int KnowledgeManager = 3;
        private static readonly RegistryKey[] Hives = { Registry.LocalMachine, Registry.CurrentUser };
        /// <summary>
        /// The key path comes from the manager's own private method, so the snapshot follows
        /// wherever the manager writes.
        /// </summary>
        private readonly string path = (string)Call("GetRegistryKeyPath", KnowledgeManager);
        // per hive: the first key of the licence key's path that it lacked, else the key's values
        private readonly string[] missing = new string[2];
        /// <summary>
        /// Filled only for hives where the key already existed; elsewhere the slot stays null.
        /// </summary>
        private readonly Dictionary<string, object>[] values = new Dictionary<string, object>[2];

        public LicenseManagerTests()
        {
            string[] parts = path.Split('\\');
            for (int h = 0; h < Hives.Length; h++)
            {
                // Tries ever longer prefixes: for a path A\B\C it opens A, then A\B, then A\B\C,
                // and keeps the first that does not open, so if only A exists it keeps A\B.
                missing[h] = Enumerable.Range(1, parts.Length).Select(i => string.Join("\\", parts, 0, i))
                    .FirstOrDefault(k => { using (RegistryKey key = Hives[h].OpenSubKey(k)) return key == null; });
                // Only a key that exists in full has values to record.
                if (missing[h] == null)
                    using (RegistryKey key = Hives[h].OpenSubKey(path))
                        values[h] = key.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
            }
        }

        public void Dispose()
        {
            for (int h = 0; h < Hives.Length; h++)
                if (missing[h] != null)
                    Hives[h].DeleteSubKeyTree(missing[h], false);
                else
                    using (RegistryKey key = Hives[h].CreateSubKey(path))
                    {
                        // Values the test added are removed first, then every recorded value is
                        // written back, which also undoes changed values.
                        foreach (string name in key.GetValueNames().Except(values[h].Keys))
                            key.DeleteValue(name);
                        foreach (KeyValuePair<string, object> value in values[h])
                            key.SetValue(value.Key, value.Value);
                    }
        }

        private static object Call(string method, params object[] arguments)
        {
            // Looks up a private static method by name and invokes it with no instance.
            return typeof(LicenseManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
        }

        private static object Scope(string name)
        {
            // Parses a member name of the private nested enum into a value the private methods
            // accept.
            return Enum.Parse(typeof(LicenseManager).GetNestedType("RegistryScope", BindingFlags.NonPublic), name);
        }

        [Fact]
        public void RefusesAWrongCode()
        {
            DateTime finalDate = DateTime.MinValue;
            // A made-up code must fail validation with -1 for version 1.0.
            Assert.Equal(-1, LicenseManager.ValidateLicenseCode(KnowledgeManager, "0123456789ABCDEF", new Version(1, 0), ref finalDate, false));
            // Saving the same code must also be refused, and the product must then count as
            // unlicensed.
            Assert.False(LicenseManager.SaveLicense(KnowledgeManager, "0123456789ABCDEF", DateTime.Today, false));
            Assert.False((bool)Call("IsLicensed", KnowledgeManager, new Version(1, 0), false));
        }

        /// <summary>Behind the code check: the machine date a saved licence leaves starts the trial, the check then keeps the user's date.</summary>
        [Fact]
        public void StartsAndChecksATrialPeriod()
        {
            // The start date is written as text in Spanish culture, five days before today.
            string start = DateTime.Today.AddDays(-5).ToString(CultureInfo.GetCultureInfo("es-es"));
            Assert.True((bool)Call("SaveDate", KnowledgeManager, start, Scope("Machine")));

            // Five days into a 30-day trial is inside the period.
            Assert.True((bool)Call("ValidateTrialPeriod", KnowledgeManager, 30));
            // The check leaves a date in the user scope as well.
            Assert.NotEqual(string.Empty, Call("LoadDate", KnowledgeManager, Scope("CurrentUser")));
            // A second check, now with the user-scope date present, still passes.
            Assert.True((bool)Call("ValidateTrialPeriod", KnowledgeManager, 30));
            // The machine date is five days old, so it is not within 4 days.
            Assert.False((bool)Call("IsDateWithinDays", Call("LoadDate", KnowledgeManager, Scope("Machine")), 4));
        }
    }
}
