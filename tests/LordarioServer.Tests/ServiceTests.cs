/*
 * Runs query, access, job, user, log, agent-message, OWL export and prefix-mapping calls against
 * the shared in-process server. For each test a fresh database named "svc" plus eight hex
 * characters is created and loaded with four sentences: a cat class under mammal, one cat, one
 * other mammal, and one liking between the two. The constructor waits for that save job, so every
 * fact starts from the same small graph. Users made inside tests get random suffixes as well, so
 * reruns against one server do not clash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils.CommonTables;
using Lordario.Client;
using Lordario.UserManagement;
using Xunit;

namespace LordarioServer.Tests
{
    [Collection("server")]
    public class ServiceTests
    {
        readonly ServerFixture server;
        readonly ILordarioClient client;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database.
        /// </summary>
        readonly string db = "svc" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public ServiceTests(ServerFixture server)
        {
            this.server = server;
            client = server.Client();
            client.CreateDatabase(db, "http://zoo.example/animals#");
            // Waiting here lets every fact query at once without waiting for the load.
            ServerFixture.Wait(client, client.SaveChangesEN(db, new[] { "Every cat is a mammal.", "Tom is a cat.", "Jerry is a mammal.", "Tom likes Jerry." }, null, false));
        }

        [Fact]
        public void SparqlAskAndSelectOverTheGraph()
        {
            var ask = client.SparqlQueryGraphAsk(db, client.FormatSparqlQuery(db, "ASK { :Tom a :mammal }"));
            ServerFixture.Wait(client, ask);
            // The ask holds only by inference: the individual is stated to be a cat, and every cat
            // is a mammal.
            Assert.True(client.GetSparqlQueryGraphAskResult(ask));

            var select = client.SparqlQueryGraphSelect(db, new InputParametersForSparqlQuery { QuerySelect = client.FormatSparqlQuery(db, "SELECT ?x ?y WHERE { ?x :likes ?y . ?y a :mammal }") });
            ServerFixture.Wait(client, select);
            var result = client.GetSparqlQueryGraphSelectResult(select);
            Assert.Equal(new[] { "x", "y" }, result.ColumnNames);
            // One subject likes something, and its object is a mammal, so there is exactly one
            // row, and values come back as full IRIs in the database's namespace.
            Assert.Equal("http://zoo.example/animals#Jerry", result.Rows.Single().Columns["y"]);
        }

        [Fact]
        public void RuleGraphNeedsAccessToTheDatabase()
        {
            var user = "eve" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(client.CreateUser(user, "secret-word", UserRole.ontouser));
            // The new user has no grant on the database, so the fault names missing access;
            // ThrowsAny accepts any FaultException subtype.
            Assert.Contains("does not have access", Assert.ThrowsAny<FaultException>(() => server.Client(user, "secret-word").GetRuleGraph(db)).Message);
        }

        [Fact]
        public void CallsWaitForNoServerVersionJob()
        {
            client.GetDatabases();
            var watch = Stopwatch.StartNew();
            for (int i = 0; i < 3; i++)
                client.GetDatabases();
            // After one warm-up call, three more must finish within 1500 ms in total, about 500 ms
            // each.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 1500);
        }

        [Fact]
        public void JobStatusAndCancel()
        {
            var job = client.GetInstances(db, "a mammal");
            // A job cancelled right after it starts counts as completed.
            client.CancelProcess(job);
            Assert.True(client.IsProcessCompleted(job));

            job = client.GetInstances(db, "a mammal");
            ServerFixture.Wait(client, job);
            // A finished job has exactly one status entry, with progress 1.0.
            Assert.Equal(1.0, client.StatusOfProcess(job).Single().Progress);
            // Both individuals are found, one only through the subclass rule, and come back as
            // short names in this order.
            Assert.Equal(new[] { "Jerry", "Tom" }, client.GetInstancesResult(job));
        }

        [Fact]
        public void UsersAndLogsThroughTheService()
        {
            var user = "ann" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(client.CreateUser(user, "secret-word", UserRole.ontouser));
            Assert.Contains(client.GetUsers(), u => u.Username == user);
            // Without a grant the database is hidden from the user's list, and reading its
            // statements faults.
            Assert.DoesNotContain(db, server.Client(user, "secret-word").GetDatabases());
            Assert.Contains("does not have access", Assert.Throws<FaultException<LordarioExceptionFault>>(() => server.Client(user, "secret-word").GetStatements(db)).Message);

            client.SetUserAccess(user, AccessLevel.Read, db);
            var ann = server.Client(user, "secret-word");
            Assert.Contains(db, ann.GetDatabases());
            // A grant made as AccessLevel.Read is read back as AccessLevel.ReadOnly.
            Assert.Equal(AccessLevel.ReadOnly, ann.GetUserAccess(user, db));
            // A wrong password already fails on the first call.
            Assert.ThrowsAny<Exception>(() => server.Client(user, "wrong-word").GetDatabases());

            // Creating the database in the constructor logged an entry carrying its namespace
            // under the admin user.
            Assert.Contains(client.GetLogs(db), l => l.Action == "CreateDatabase namespace: http://zoo.example/animals#" && l.Username == "admin");
        }

        [Fact]
        public void AgentMessagesOfTheStartDayAreRead()
        {
            // Connects to Cassandra on the local node directly, to the keyspace named "lordario_"
            // plus the database name, so a message can be planted without going through the
            // service.
            var session = Cluster.Builder().AddContactPoint("127.0.0.1").Build().Connect("lordario_" + db);
            var table = session.GetTable<agents_messages>();
            table.CreateIfNotExists();
            // The day key is midnight UTC of that day, and the time is a time-based UUID for half
            // past nine on the same day.
            table.Insert(new agents_messages { day = new DateTime(2026, 1, 5, 0, 0, 0, DateTimeKind.Utc), time = TimeUuid.NewId(new DateTimeOffset(2026, 1, 5, 9, 30, 0, TimeSpan.Zero)), message = "The cat is fed." }).Execute();

            // Reading from eight o'clock that day, with a default end and -1 as the last argument,
            // must return the planted row.
            var messages = client.GetAgentsMessages(db, new DateTimeOffset(2026, 1, 5, 8, 0, 0, TimeSpan.Zero), default(DateTimeOffset), -1);

            Assert.Equal("The cat is fed.", messages.Single().Message);
            // The message date read back equals the moment encoded in the time UUID.
            Assert.Equal(new DateTimeOffset(2026, 1, 5, 9, 30, 0, TimeSpan.Zero), messages.Single().Date);
        }

        [Fact]
        public void OwlExport()
        {
            var owl = client.ToOwl(db, "Namespace: 'http://zoo.example/animals#'.\r\nEvery cat is a mammal.\r\nTom is a cat.", null, OwlFormat.OwlXml);

            // Line breaks and double spaces are stripped so the match does not depend on how the
            // writer indents.
            Assert.Contains("<SubClassOf><Class IRI=\"http://zoo.example/animals#cat\" /><Class IRI=\"http://zoo.example/animals#mammal\" /></SubClassOf>", owl.Replace("\r\n", "").Replace("\n", "").Replace("  ", ""));
            Assert.Contains("<NamedIndividual IRI=\"http://zoo.example/animals#Tom\" />", owl);
        }

        [Fact]
        public void PrefixMappingsAndIris()
        {
            // Adding a single prefix mapping reports a count of 1.
            Assert.Equal(1, client.AddMapping(db, new Dictionary<string, string> { { "http://farm.example/stock#", "farm" } }, MappingType.Default));
            var refs = new CnlReferenceManager(client.GetAllMappings(db));
            Assert.Equal("http://farm.example/stock#", refs.Pfx2Ns("farm"));
            // Serialize writes a "References:" header and then each mapping as "[prefix]
            // 'namespace'.", separated by CRLF.
            Assert.Equal("References:\r\n[farm] 'http://farm.example/stock#'.", refs.Serialize());

            Assert.Equal("a cat", client.Iri2Cnl(db, "http://zoo.example/animals#cat", EntKind.Concept));
            // An IRI in the default namespace becomes a concept with an article, while one in the
            // mapped namespace is written with its prefix in brackets.
            Assert.Equal("Daisy[farm]", client.Iri2Cnl(db, "http://farm.example/stock#Daisy", EntKind.Instance));
        }

        [Fact]
        public void MappingsForCnlNeedAccessToTheDatabase()
        {
            var user = "bob" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(client.CreateUser(user, "secret-word", UserRole.ontouser));
            var bob = server.Client(user, "secret-word");
            // Without a grant, asking for CNL mappings faults; after read access is granted, a
            // result comes back.
            Assert.ThrowsAny<FaultException>(() => bob.GetMappingsForCnl(db, new[] { "Every cat is a mammal." }));

            client.SetUserAccess(user, AccessLevel.Read, db);
            Assert.NotNull(bob.GetMappingsForCnl(db, new[] { "Every cat is a mammal." }));
        }
    }
}
