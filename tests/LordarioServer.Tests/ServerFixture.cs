using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Lordario.Client;
using Lordario.Client.WCF;
using Lordario.Server;
using Xunit;

namespace LordarioServer.Tests
{
    /// <summary>The Lordario server started in process on a free 127.0.0.1 port.</summary>
    public class ServerFixture : IDisposable
    {
        public readonly string Address;
        readonly LordarioServerHost server;

        public ServerFixture()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Address = "http://127.0.0.1:" + port + "/LordarioService";
            server = LordarioServerHost.Start(Address);
        }

        /// <summary>A WCF client of the server made by WCFHelper, signed in as the given user.</summary>
        public ILordarioClient Client(string user = "admin", string password = "admin")
        {
            return new WCFHelper().CreateWCFService(Address, user, password);
        }

        /// <summary>Waits for a job and tells whether it went well.</summary>
        public static void Wait(ILordarioClient client, Guid job)
        {
            for (int i = 0; i < 600 && !client.IsProcessCompleted(job); i++)
                Thread.Sleep(50);
            var status = client.StatusOfProcess(job);
            Assert.True(status.Length > 0 && !status[0].Failture, status.Length > 0 ? status[0].Result : "no status");
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
