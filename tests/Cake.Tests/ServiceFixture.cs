/*
 * Hosts the service inside the test process, so every test class in the "service" collection
 * shares one running server and one HttpClient. The constructor picks a free loopback port, builds
 * a Kestrel host with the service's Startup, sends data protection keys to a temp folder and
 * starts the host. Dispose closes the client and host and deletes that folder. OpenSession opens a
 * baseline and registers it with SessionManager so the routes can find it by session id. Get, Post
 * and Delete return status and body, while GetJson and PostJson also assert 200 and parse the
 * body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privara.Licensing;
using Xunit;

namespace Cake.Tests
{
    /// <summary>The service's Startup on Kestrel, in process, on a free 127.0.0.1 port.</summary>
    public class ServiceFixture : IDisposable
    {
        private readonly IWebHost host;
        private readonly HttpClient client;
        // the data protection keys the service makes, kept here rather than in the user's profile
        private readonly string keys = Path.Combine(Path.GetTempPath(), "km-keys-" + Guid.NewGuid().ToString("N"));

        public ServiceFixture()
        {
            // The same url becomes the client's BaseAddress below, so the helpers take only a path
            // and query.
            string url = "http://127.0.0.1:" + FreePort();
            // The content root is the test binaries' folder, and the extra ConfigureServices
            // registers data protection with its keys persisted in the temp folder named by keys.
            host = new WebHostBuilder().UseKestrel().UseUrls(url)
                .UseContentRoot(AppDomain.CurrentDomain.BaseDirectory)
                .ConfigureServices(services => services.AddDataProtection().PersistKeysToFileSystem(new DirectoryInfo(keys)))
                .UseStartup<knowledgeMANAGER.Services.Startup>().Build();
            host.Start();
            client = new HttpClient { BaseAddress = new Uri(url) };
        }

        public static int FreePort()
        {
            // Port 0 asks the OS for any free port. LocalEndpoint after Start gives its number,
            // and Stop releases it so Kestrel or a child process can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A session made the way connect makes it once the licence is granted: the session of
        /// the settings, its baseline opened and registered with SessionManager.
        /// </summary>
        public ServiceSession OpenSession(string baseline)
        {
            // Each session gets the shared settings' cake_properties and its own new feature
            // manager.
            var session = new ServiceSession(CakeServicesSettings.Instance.cake_properties, FeatureManager.CreateNew());
            int errorNum = 0;
            string errorMsg = string.Empty;
            // On failure Open fills errorNum and errorMsg, and errorMsg becomes the assertion
            // message.
            Assert.True(session.Open(baseline, ref errorNum, ref errorMsg), errorMsg);
            // Routes that log actions report this name.
            session.UserName = "tester";
            // Registering makes the session reachable from the HTTP routes by its SessionId, which
            // every test passes in its requests.
            SessionManager.AddSession(session);
            return session;
        }

        public (HttpStatusCode status, string text) Get(string path)
        {
            // .Result blocks on the async call, which keeps every helper synchronous for the
            // tests.
            var response = client.GetAsync(path).Result;
            // The body is returned whatever the status, so callers can assert error codes such as
            // 500 or 400 and read the error text.
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        public byte[] GetBytes(string path)
        {
            var response = client.GetAsync(path).Result;
            // The status is asserted before reading the body, so a failing request names its path
            // and status.
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + response.StatusCode);
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        public (HttpStatusCode status, string text) Post(string path, object body)
        {
            // The body is serialized with Json.NET and sent as UTF-8 application/json; anonymous
            // objects keep their property names, for example body.sessionId.
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = client.PostAsync(path, content).Result;
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        public (HttpStatusCode status, string text) Delete(string path)
        {
            var response = client.DeleteAsync(path).Result;
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        public JToken GetJson(string path)
        {
            var (status, text) = Get(path);
            // The message carries path, status and body, so a failure shows the server's error
            // text.
            Assert.True(status == HttpStatusCode.OK, path + ": " + status + " " + text);
            return JToken.Parse(text);
        }

        public JToken PostJson(string path, object body)
        {
            var (status, text) = Post(path, body);
            Assert.True(status == HttpStatusCode.OK, path + ": " + status + " " + text);
            return JToken.Parse(text);
        }

        public void Dispose()
        {
            client.Dispose();
            host.Dispose();
            // The folder is deleted only if it exists, since no key may have been written during
            // the run.
            if (Directory.Exists(keys))
                Directory.Delete(keys, true);
        }
    }

    /// <summary>
    /// Binds the collection name to the fixture. xUnit creates one ServiceFixture for all classes
    /// marked [Collection("service")] and does not run those classes in parallel.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
