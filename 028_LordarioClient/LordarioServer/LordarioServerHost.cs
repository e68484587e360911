using System;
using System.IdentityModel.Selectors;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Cassandra;
using Lordario.Client;
using Lordario.Client.WCF;
using Lordario.UserManagement;
using Lordario.UserManagement.Cassandra;
using Lordario.UserManagement.Cassandra.CassandraTableStorage;

namespace Lordario.Server
{
    /// <summary>
    /// The Lordario server: LordarioClient served over WCF at an address, with the bindings and
    /// behaviours of the server's configuration file (WCFHelper), and the job worker.
    /// </summary>
    public class LordarioServerHost : IDisposable
    {
        public ServiceHost Host { get; private set; }
        public JobWorker Worker { get; private set; }

        public static LordarioServerHost Start(string address)
        {
            // Mono's WCF keeps pool threads waiting for channels and requests. Its HttpListener answers
            // a call's first request 401 (callers send their credentials when asked) and then waits on a
            // pool thread, a second at most, for that request's body; with no pool thread free to read
            // it, it drops the connection and the signed-in repeat of the call fails.
            int workers, io;
            ThreadPool.GetMinThreads(out workers, out io);
            ThreadPool.SetMinThreads(workers + 16, io);
            var helper = new WCFHelper();
            var config = helper.GetConfigFile(Path.Combine(Path.GetDirectoryName(typeof(LordarioServerHost).Assembly.Location), "LordarioServer.exe.config"));
            var cluster = Cluster.Builder().AddContactPoints(helper.GetEndpointsFromConfiguration()).Build();
            var server = new LordarioServerHost { Worker = new JobWorker(cluster) };
            // the back end's first client sets up the system keyspace and the first admin user
            new LordarioClient(helper.GetEndpointsFromConfiguration()).Dispose();
            server.Worker.Start();
            var baseAddress = new Uri(address);
            server.Host = new ServiceHost(typeof(LordarioClient), baseAddress);
            helper.AddBindings(server.Host, config, baseAddress);
            helper.AddBehaviors(server.Host, config);
            server.Host.Description.Behaviors.Add(new SignedInClients());
            // PerSession over a binding without sessions means one instance per call; Mono's WCF
            // keeps one per connection instead, so the call's user could be another's.
            server.Host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            server.Host.Open();
            return server;
        }

        public void Dispose()
        {
            Host.Close();
            Worker.Stop();
        }
    }

    /// <summary>Checks the user name and password of a call against the Lordario users.</summary>
    public class UserValidator : UserNamePasswordValidator
    {
        static IUserManager users;

        public override void Validate(string userName, string password)
        {
            if (users == null)
                users = new UserManager(new PasswordOperator(), new CassandraUserTableStorageDataSource((Session)Cluster.Builder().AddContactPoints(new WCFHelper().GetEndpointsFromConfiguration()).Build().Connect()));
            if (!users.Connect(userName, password))
                throw new FaultException("Unknown user name or wrong password.");
        }
    }
}
