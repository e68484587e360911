/*
 * Tests the editor's server connection below the windows, against one server that the class
 * fixture shares across all tests. Each test builds its connection with Connect, creates its own
 * database under a random name, and writes or queries through it. DownloadFromLordarioSync waits
 * for the given jobs and returns what the callback gives for them, so the tests pass a callback
 * that reads the result only once the job is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.Client;
using Lordario.Client.WCF;
using LordarioServer.Tests;
using FluentEditor2015;
using FluentEditor2015.LordarioInterop;
using Xunit;

namespace Editor.Tests
{
    /// <summary>The editor's Lordario connection (export of a module, its jobs and results) below the windows.</summary>
    public class LordarioConnectionTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        /// <summary>
        /// A random name per test instance keeps tests on the shared server out of each other's
        /// databases.
        /// </summary>
        readonly string db = "ed" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public LordarioConnectionTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>The editor's connection data, connected as the connect dialog leaves it.</summary>
        LordarioInteropConnectionData Connect(string db)
        {
            var helper = new WCFHelper();
            var conn = new LordarioInteropConnectionData(null) { lordarioEndpoint = server.Address, dbName = db, username = "admin", password = "admin" };
            // The WCF service and channel factory come from the same helper as in the connect
            // dialog.
            conn.SetLordarioConnection(helper.CreateWCFService(server.Address, conn.username, conn.password), helper.LordarioChannelFactory);
            return conn;
        }

        [Fact]
        public void ExportedModuleIsWaitedForAndReadBack()
        {
            var conn = Connect(db);
            Assert.True(conn.IsConnected);
            conn.Lordario.CreateDatabase(db, "http://zoo.example/animals#");
            // Saving returns a job id, which the wait below takes.
            var jobs = new List<Guid> { conn.Lordario.SaveChangesEN(db, new[] { "Every cat is a mammal.", "Tom is a cat." }, null, false) };

            // Waits for the save job, then returns the knowledge version read by the callback.
            var versions = conn.DownloadFromLordarioSync(jobs, conn, id => conn.Lordario.GetKnowledgeVersion(db));

            Assert.True(conn.IsUploaded(jobs));
            Assert.Single(versions);
            Assert.Equal(new[] { "Every cat is a mammal.", "Tom is a cat." }, conn.Lordario.GetStatements(db).Select(s => s.Statement).OrderBy(s => s));
        }

        [Fact]
        public void SparqlResultIsDownloadedOnceTheJobIsDone()
        {
            var conn = Connect(db);
            conn.Lordario.CreateDatabase(db, "http://zoo.example/animals#");
            // The callback returns null because only the wait for the save matters here.
            conn.DownloadFromLordarioSync(new List<Guid> { conn.Lordario.SaveChangesEN(db, new[] { "Every cat is a mammal.", "Tom is a cat." }, null, false) }, conn, id => null);
            var ask = conn.Lordario.SparqlQueryGraphAsk(db, conn.Lordario.FormatSparqlQuery(db, "ASK { :Tom a :mammal }"));

            // Returns the ASK result once the query job has completed, else null.
            var answer = conn.DownloadFromLordarioSync(ask, conn, id => conn.Lordario.IsProcessCompleted(id) ? (object)conn.Lordario.GetSparqlQueryGraphAskResult(id) : null);

            Assert.Equal(true, answer);
        }

        [Fact]
        public void ClosedConnectionStopsTheWait()
        {
            var conn = Connect(db);
            conn.CloseLordarioConnection();

            Assert.False(conn.IsConnected);
            // With the connection closed, asking about jobs throws instead of waiting.
            Assert.Throws<LordarioException>(() => conn.IsUploaded(new List<Guid> { Guid.NewGuid() }));
        }
    }
}
