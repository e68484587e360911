/*
 * Takes databases through their lifecycle via a WCF client of the in-process server that the
 * "server" collection shares: create, list, read and change configuration, truncate and drop. Each
 * test uses its own database name. Server errors reach the client as
 * FaultException<LordarioExceptionFault>.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Lordario.Client;
using Lordario.Configuration;
using Xunit;

namespace LordarioServer.Tests
{
    [Collection("server")]
    public class DatabaseTests
    {
        readonly ServerFixture server;

        /// <summary>
        /// xUnit passes in the shared fixture because the class belongs to the "server" collection.
        /// </summary>
        public DatabaseTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void DatabaseIsCreatedListedConfiguredAndDropped()
        {
            var client = server.Client();
            client.CreateDatabase("lifecycle", "http://zoo.example/animals#");

            Assert.Contains("lifecycle", client.GetDatabases());
            // The namespace given on creation is read back as the default_namespace entry.
            Assert.Equal("http://zoo.example/animals#", client.GetDatabaseConfiguration("lifecycle", ConfigurationEntry.default_namespace));
            client.ChangeDatabaseConfiguration("lifecycle", new Dictionary<ConfigurationEntry, object> { { ConfigurationEntry.reasoning_radius, 3 } });
            // The radius set as the integer 3 is read back as the string "3".
            Assert.Equal("3", client.GetDatabaseConfiguration("lifecycle", ConfigurationEntry.reasoning_radius));

            client.DropDatabase("lifecycle");
            Assert.DoesNotContain("lifecycle", client.GetDatabases());
            Assert.False(client.IsDatabaseExist("lifecycle"));
            // Once the database is dropped, reading its statements faults instead of giving an
            // empty list.
            Assert.Throws<FaultException<LordarioExceptionFault>>(() => client.GetStatements("lifecycle"));
        }

        [Fact]
        public void CreatingAnExistingDatabaseFails()
        {
            var client = server.Client();
            client.CreateDatabaseIfNotExists("twice", "http://zoo.example/animals#");
            // The repeated IfNotExists call is accepted, while plain CreateDatabase on the same
            // name faults with an "already exist" message.
            client.CreateDatabaseIfNotExists("twice", "http://zoo.example/animals#");

            var ex = Assert.Throws<FaultException<LordarioExceptionFault>>(() => client.CreateDatabase("twice", "http://zoo.example/animals#"));
            Assert.Contains("A database with name twice already exist", ex.Message);
        }

        [Fact]
        public void TruncatedDatabaseKeepsNoStatements()
        {
            var client = server.Client();
            client.CreateDatabase("truncated", "http://zoo.example/animals#");
            // SaveChangesEN returns a job id, and Wait polls it and asserts success before the
            // statements are read.
            ServerFixture.Wait(client, client.SaveChangesEN("truncated", new[] { "Every cat is an animal." }, null, false));
            Assert.Single(client.GetStatements("truncated"));

            client.TruncateDatabase("truncated");
            Assert.Empty(client.GetStatements("truncated"));
            // Truncation removes the statements but keeps the database listed.
            Assert.Contains("truncated", client.GetDatabases());
        }
    }
}
