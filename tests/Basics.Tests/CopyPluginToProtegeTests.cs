/*
 * Runs the CopyPluginToProtege console program in-process against throwaway folders and checks
 * which jars end up in a Protege plugins folder. Each test gets its own temporary root, which
 * Dispose deletes again. Install points the current directory at that root for the call to Main
 * and restores it afterwards. Test parallelization is turned off for the whole assembly because
 * these tests replace the process-wide console streams and current directory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Basics.Tests
{
    public class CopyPluginToProtegeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder named by a
        /// new GUID.
        /// </summary>
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void FolderWithoutRunBatIsRefused()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // Empty input makes any console read see end of input at once instead of waiting.
            Console.SetIn(new StringReader(""));
            // The root has no run.bat, so the program must refuse it and report why on the
            // redirected output.
            CopyPluginToProtege.Program.Main(new[] { "NO", "true", root });
            Assert.Contains("Cannot find the file 'run.bat'", output.ToString());
        }

        // Makes a Protege folder with run.bat and an older plug-in build, and the jars to copy in the current folder.
        string Install(string overwrite)
        {
            var plugins = Directory.CreateDirectory(Path.Combine(root, "Protege", "plugins")).FullName;
            File.WriteAllText(Path.Combine(root, "Protege", "run.bat"), "");
            File.WriteAllText(Path.Combine(plugins, "org.protege.fluenteditor2014-ProtegeBeta24Up-V1.0.jar"), "old");
            File.WriteAllText(Path.Combine(plugins, "owlapi-distribution.jar"), "old");
            var jars = Directory.CreateDirectory(Path.Combine(root, "ProtegePluginJars")).FullName;
            foreach (var jar in new[] { "org.protege.fluenteditor2014-ProtegeBeta24Up-V2.0.jar", "org.protege.fluenteditor2014-V2.0.jar", "owlapi-distribution.jar", "google-collections-1.0.jar" })
                File.WriteAllText(Path.Combine(jars, jar), "new");
            var cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(root);
            Console.SetIn(new StringReader(""));
            // Restoring the directory in finally keeps later tests, and Dispose's recursive
            // delete, from running with the process still inside the root.
            try { CopyPluginToProtege.Program.Main(new[] { overwrite, "true", Path.Combine(root, "Protege") }); }
            finally { Directory.SetCurrentDirectory(cwd); }
            return plugins;
        }

        [Fact]
        public void NoKeepsOwlApiAndReplacesOlderPlugin()
        {
            var plugins = Install("NO");
            // GetFiles gives no order, so names are sorted ordinally first; the expected pair
            // shows the V1.0 plug-in gone and neither the other V2.0 jar nor google-collections
            // copied.
            Assert.Equal(new[] { "org.protege.fluenteditor2014-ProtegeBeta24Up-V2.0.jar", "owlapi-distribution.jar" },
                Array.ConvertAll(Directory.GetFiles(plugins), Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("old", File.ReadAllText(Path.Combine(plugins, "owlapi-distribution.jar")));
        }

        [Fact]
        public void YesOverwritesOwlApi()
        {
            var plugins = Install("YES");
            // With "YES" the existing owlapi jar is replaced, and google-collections is copied as
            // well.
            Assert.Equal("new", File.ReadAllText(Path.Combine(plugins, "owlapi-distribution.jar")));
            Assert.True(File.Exists(Path.Combine(plugins, "google-collections-1.0.jar")));
        }
    }
}
