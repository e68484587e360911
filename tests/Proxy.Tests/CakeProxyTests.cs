/*
 * Tests CakeProxy, a database proxy, both called directly and through a WCF service host on
 * net.tcp. For each test a three-column table with a random name is made: raw SQL creates a model
 * table, CreateTable builds the test table from it, and the model is dropped. Dispose drops the
 * test table if it still exists. Rows builds input DataTables and Scalar runs scalar queries, both
 * on the connection field that proxy calls take by ref. Test parallelization is turned off for the
 * assembly because several tests bind the same configured port.
 */
using System;
using System.Data;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Cake.ConnectionFactory.Proxy.Library;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Cake.ConnectionFactory.Proxy.Library.Service;
using Cake.ConnectionFactory.Proxy.Library.Service.DataModel;
using Cake.ConnectionFactory.Proxy.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Proxy.Tests
{
    // Needs the MariaDB database that 013's ProxySettings.xml names (.ci/run creates it).
    public class CakeProxyTests : IDisposable
    {
        /// <summary>
        /// One proxy per test instance, disposed in Dispose.
        /// </summary>
        private readonly CakeProxy _proxy = new CakeProxy();
        /// <summary>
        /// The random twelve-hex suffix keeps tables of separate tests and runs apart.
        /// </summary>
        private readonly string _table = "proxy_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Starts null and is passed by ref to every proxy call that takes a connection.
        /// </summary>
        private string _connection;

        public CakeProxyTests()
        {
            string model = _table + "_model";
            string sql = "CREATE TABLE `" + model + "` (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Amount INT)";
            _proxy.ExecuteNonQuery(_proxy.CreateCommand(ref _connection, ref sql, 30));
            // Once the test table is built from the model's structure, the model is dropped, so
            // only the test table is left.
            Assert.True(_proxy.CreateTable(ref _connection, _table, model));
            _proxy.DropTable(ref _connection, model);
        }

        public void Dispose()
        {
            // A test may already have dropped the table, so it is checked first.
            if (_proxy.ExistsTable(ref _connection, _table))
                _proxy.DropTable(ref _connection, _table);
            _proxy.Dispose();
        }

        private DataTable Rows(params object[] nameAmounts)
        {
            var data = new DataTable(_table);
            data.Columns.Add("Id", typeof(int));
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("Amount", typeof(int));
            for (int i = 0; i < nameAmounts.Length; i += 2)
                data.Rows.Add(null, nameAmounts[i], nameAmounts[i + 1]);
            return data;
        }

        private object Scalar(string sql)
        {
            string command = null;
            // Passes SQL text with no prepared command; elsewhere a prepared command is passed
            // with null text instead.
            return _proxy.ExecuteLoadScalar(sql, ref _connection, ref command, null);
        }

        // Program opens its host with this base address, contract and credentials. Mono's WCF
        // implements neither BinaryMessageEncodingBindingElement.CompressionFormat nor the
        // security elements (TransportSecurityBindingElement.GetProperty throws
        // NotImplementedException, WindowsStreamSecurityBindingElement does not hand on the
        // message version), so the binding keeps only the binary encoder and the TCP transport.
        private static ServiceHost OpenHost(out Binding binding)
        {
            int port = int.Parse(ProxySettings.Instance.DeploymentSettings.Port);
            var host = new ServiceHost(typeof(CakeProxy), new Uri(string.Format("net.tcp://{0}:{1}/CakeProxy", Environment.MachineName, port)));
            // Maximum buffer and message sizes let whole DataTables pass in one message.
            binding = new CustomBinding(new BinaryMessageEncodingBindingElement(), new TcpTransportBindingElement { MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = int.MaxValue });
            // The empty relative address puts the endpoint at the base address itself, which the
            // tests' channel factories use.
            host.AddServiceEndpoint(typeof(ICakeProxy), binding, string.Empty);
            host.Open();
            return host;
        }

        [Fact]
        public void ServiceListensOnItsConfiguredPort()
        {
            Binding binding;
            ServiceHost host = OpenHost(out binding);
            try
            {
                using (var client = new TcpClient(Environment.MachineName, int.Parse(ProxySettings.Instance.DeploymentSettings.Port)))
                    Assert.True(client.Connected);
                var factory = new ChannelFactory<ICakeProxy>(binding, host.BaseAddresses[0].ToString());
                ICakeProxy channel = factory.CreateChannel();
                channel.SetMessage("remote");
                // The message set in one call is read back in a second call on the same channel.
                Assert.Equal("remote", channel.GetMessage());
                factory.Close();
            }
            finally
            {
                // Closing in finally frees the port for the next test even when an assertion
                // fails.
                host.Close();
            }
        }

        [Fact]
        public void ProgramStopsWhenItsConfiguredPortIsTaken()
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(ProxySettings.Instance.DeploymentSettings.Port));
            listener.Start();
            // Empty standard input gives end of input at once, so Main cannot block waiting on the
            // console.
            Console.SetIn(new StringReader(string.Empty));
            try
            {
                MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                // Invoke wraps what Main throws in TargetInvocationException, and the test expects
                // the inner exception to be an ArgumentException.
                var exception = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] }));
                Assert.IsType<ArgumentException>(exception.InnerException);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CallerWithAnyUserNameIsRefused()
        {
            // Program's own user name check, as Program gives it to WCF (a UserNamePasswordDelegateValidator
            // over the check). It decrypts the stored user with HybridService, whose stand-in decodes nothing.
            MethodInfo check = typeof(Program).GetNestedTypes(BindingFlags.NonPublic)
                .SelectMany(o => o.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
                .Single(o => o.ReturnType == typeof(bool) && o.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(string), typeof(string) }));
            // The nested type's instance method is found by its shape, bool from two strings, and
            // bound to a new instance of that type as a Func.
            var validation = (Func<string, string, bool>)Delegate.CreateDelegate(typeof(Func<string, string, bool>), Activator.CreateInstance(check.DeclaringType), check);
            UserNamePasswordValidator validator = new UserNamePasswordDelegateValidator(validation);

            // The two passwords end in different exceptions: CryptographicException for a
            // non-blank one, SecurityTokenException for a single space.
            Assert.Throws<CryptographicException>(() => validator.Validate("anyone", "secret"));
            Assert.Throws<SecurityTokenException>(() => validator.Validate("anyone", " "));
        }

        [Fact]
        public void CreateTableTakesTheModelStructure()
        {
            Assert.True(_proxy.ExistsTable(ref _connection, _table));
            // Counts the table's columns in the current schema through information_schema, with
            // the table name bound as a parameter.
            string sql = "SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table";
            DbParameterStructure[] parameters = { new DbParameterStructure { Name = "@table", DbType = DbType.String, Value = _table } };
            // The returned string identifies the prepared command and is later passed in place of
            // SQL text.
            string command = _proxy.CreateCommandWithParameters(ref sql, ref parameters, 30, null, ref _connection);
            // Three columns show the table took the model's Id, Name and Amount structure.
            Assert.Equal(3L, Convert.ToInt64(_proxy.ExecuteLoadScalar(null, ref _connection, ref command, null)));
        }

        [Fact]
        public void InsertRowsWithParametersAndReturningId()
        {
            string sql = "INSERT INTO `" + _table + "` (Name, Amount) VALUES (@name, @amount)";
            DbParameterStructure[] parameters =
            {
                new DbParameterStructure { Name = "@name", DbType = DbType.String, Value = "first" },
                new DbParameterStructure { Name = "@amount", DbType = DbType.Int32, Value = 5 }
            };
            string command = _proxy.CreateCommandWithParameters(ref sql, ref parameters, 30, null, ref _connection);
            // The proxy marks each parameter Added and gives each a ParameterGuid.
            Assert.True(parameters.All(o => o.Added && o.ParameterGuid != null));
            Assert.Equal(1, _proxy.ExecuteNonQuery(command));

            string insert = "INSERT INTO `" + _table + "` () VALUES ()";
            int id = 0;
            // An empty column list inserts defaults, and since this fresh table already holds one
            // row with Id 1, the new row's id is 2.
            Assert.True(_proxy.InsertElementReturningID(ref insert, ref id));
            Assert.Equal(2, id);
        }

        [Fact]
        public void InsertBulkWritesEveryRowAndGivesBackTheKeys()
        {
            // Rows leaves Id null, and the keys 3 to 5 checked below show that these two rows took
            // 1 and 2.
            Assert.True(_proxy.InsertBulk_1("INSERT INTO `" + _table + "` (Id, Name, Amount) VALUES ", Rows("a", 1, "b", 2), null, "({0},{1},{2})"));
            DataTable data = Rows("c", 3, "d", 4, "e", 5);
            // The DataTable, passed by ref, comes back holding the generated keys in its Id
            // column.
            Assert.True(_proxy.InsertBulk_3(ref data, true));

            Assert.Equal(new[] { 3, 4, 5 }, data.Rows.Cast<DataRow>().Select(o => (int)o["Id"]));
            // Amounts 1 + 2 + 3 + 4 + 5 over both inserts give 15.
            Assert.Equal(15m, Convert.ToDecimal(Scalar("SELECT SUM(Amount) FROM `" + _table + "`")));
        }

        [Fact]
        public void ReadDataTableThroughTheHost()
        {
            DataTable data = Rows("x", 7, "y", 8);
            _proxy.InsertBulk_3(ref data, true);
            Binding binding;
            ServiceHost host = OpenHost(out binding);
            try
            {
                var factory = new ChannelFactory<ICakeProxy>(binding, host.BaseAddresses[0].ToString());
                ICakeProxy channel = factory.CreateChannel();
                string connection = null, command = null;
                bool notMigrated;
                // Over the channel, connection and command start null, and the SQL text alone
                // selects the rows.
                DataTable table = channel.ExecuteLoadDataTable("SELECT Name, Amount FROM `" + _table + "` ORDER BY Id", ref connection, ref command, null, out notMigrated);

                Assert.False(notMigrated);
                // ORDER BY Id returns the rows in insertion order.
                Assert.Equal(new[] { "x", "y" }, table.Rows.Cast<DataRow>().Select(o => (string)o["Name"]));
                factory.Close();
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ReadingATableTheDatabaseLacksReportsANotMigratedDatabase()
        {
            string command = null;
            bool notMigrated;
            // A missing table yields null with notMigrated set, not an exception.
            Assert.Null(_proxy.ExecuteLoadDataTable("SELECT * FROM `" + _table + "_missing`", ref _connection, ref command, null, out notMigrated));
            Assert.True(notMigrated);
        }

        [Fact]
        public void LoadScalar()
        {
            DataTable data = Rows("x", 7, "y", 8);
            _proxy.InsertBulk_3(ref data, true);
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM `" + _table + "`")));
        }

        [Fact]
        public void UpdateRowsFromParameterRows()
        {
            DataTable data = Rows("x", 7, "y", 8, "z", 9);
            _proxy.InsertBulk_3(ref data, true);
            DbParameterStructure[][] rows = new[] { "x", "z" }.Select(name => new[]
            {
                new DbParameterStructure { Name = "@name", DbType = DbType.String, Value = name },
                new DbParameterStructure { Name = "@amount", DbType = DbType.Int32, Value = 100 }
            }).ToArray();

            // The update runs once per parameter row, and the two rows each match one name, so 2
            // rows are affected.
            Assert.Equal(2, _proxy.ABMDataTableToDB("UPDATE `" + _table + "` SET Amount = @amount WHERE Name = @name", false, rows, true, 30, null));
            // The first and third rows are set to 100 and the second keeps 8, so 100 + 8 + 100 =
            // 208.
            Assert.Equal(208m, Convert.ToDecimal(Scalar("SELECT SUM(Amount) FROM `" + _table + "`")));
        }

        [Fact]
        public void DropTable()
        {
            Assert.True(_proxy.DropTable(ref _connection, _table));
            // After this drop, Dispose finds no table and skips its own drop.
            Assert.False(_proxy.ExistsTable(ref _connection, _table));
        }
    }
}
