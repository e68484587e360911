/*
 * Runs the service executable as a separate process through mono, from a fresh temp folder holding
 * only a servicesettings.json written by the test. One test gives no licence server and expects
 * the program to report that and exit. The other names a licence server on a free port where
 * nothing listens, and expects the program to serve HTTP and refuse /connect with 403. Dispose
 * deletes the folder with the settings and whatever the program wrote under HOME.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Cake.Tests
{
    /// <summary>Program.Main under Mono, with the settings file in its working folder.</summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// The folder name is unique per instance, and xUnit builds a new instance for each test,
        /// so the two tests never share a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "km-start-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Standard input is redirected so a test can close it, and standard output so a test can
        /// read what the program prints.
        /// </summary>
        private Process Start(string settings)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "servicesettings.json"), settings);
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "knowledgeMANAGER.Services.exe") + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // the program's home is its folder: what it keeps in the user's profile (the data protection keys) goes with it
            info.EnvironmentVariables["HOME"] = folder;
            return Process.Start(info);
        }

        [Fact]
        public void WithoutLicenceServerItReportsSoAndServesNothing()
        {
            // The settings name a server_uri on a free port but carry no license_server entry.
            using (var process = Start("{ \"server_uri\": \"http://127.0.0.1:" + ServiceFixture.FreePort() + "\" }"))
            {
                // Closing standard input gives the program end of input at once instead of leaving
                // the console open.
                process.StandardInput.Close();
                // ReadToEnd returns once the program closes its output; WaitForExit then allows up
                // to 60 seconds for the exit itself.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Contains("Not licese server available", output);
            }
        }

        [Fact]
        public void WithLicenceServerItListensAndConnectAnswersTheRefusal()
        {
            string url = "http://127.0.0.1:" + ServiceFixture.FreePort();
            // Two FreePort calls give two ports: one for the service url and one for a licence
            // server port where nothing listens.
            using (var process = Start("{ \"server_uri\": \"" + url + "\", \"license_server\": { \"host\": \"127.0.0.1\", \"port\": " + ServiceFixture.FreePort() + " } }"))
            using (var client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = null;
                    // Polls up to 120 times with 500 ms after each failed connection, about a
                    // minute in all. Any HTTP answer ends the loop, whatever its status.
                    for (int i = 0; i < 120 && response == null; i++)
                    {
                        // A refused connection surfaces from .Result as an AggregateException,
                        // which means the server is not listening yet.
                        try { response = client.GetAsync(url + "/connect").Result; }
                        catch (AggregateException) { Thread.Sleep(500); }
                    }
                    Assert.NotNull(response);
                    Assert.Equal(403, (int)response.StatusCode);
                    Assert.Contains("No licence", response.Content.ReadAsStringAsync().Result);
                }
                finally
                {
                    // Killing in finally keeps the process from outliving a failed assertion, and
                    // WaitForExit lets it end before the Process is disposed.
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }
    }
}
