/*
 * Connects a client object to a Cassandra-backed Lordario back end and offers database,
 * configuration, user and label-lookup operations on top of it. Every constructor funnels into
 * LordarioClientCommon, which builds the cluster and the "lordariosys" system session and then
 * creates the job requester, the log and user managers and the converter that later calls depend
 * on. Server work is queued as XML command jobs through the job requester and polled until it
 * completes. Public database names are mapped to keyspaces by adding KEYSPACE_PFX, and a database
 * counts as complete only when its keyspace holds a "done" table. Each public operation first
 * checks the logged-in user's role or per-database access level.
 */
namespace Lordario.Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using Cassandra;
    using Cassandra.Data.Linq;
    using Lordario.CNL;
    using Lordario.Configuration;
    using Lordario.Dispaching;
    using Lordario.Dispatching.Cassandra.WithCache;
    using Lordario.Graph;
    using Lordario.Graph.Cassandra;
    using Lordario.LogManagement;
    using Lordario.LogManagement.Cassandra;
    using Lordario.OwlIntegration;
    using Lordario.OwlIntegration.Cassandra;
    using Lordario.UserManagement;
    using Lordario.UserManagement.Cassandra;
    using Lordario.UserManagement.Passwords;
    using Lordario.XmlCommand;
    using CassandraNamespaceManager = Lordario.OwlIntegration.Cassandra.CassandraNamespaceManager;
    using Lordario.Client.WCF;
    using ICSharpCode.SharpZipLib.Zip;
    using System.ServiceModel.Activation;
    using System.ServiceModel;

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class LordarioClient : ILordarioClient, IUserManager, ILogManagerReader, IDisposable
    {
        /// <summary>
        /// Upper bound, in seconds, for polling the server-version job; with the 0.5-second slice
        /// this allows at most 120 polls.
        /// </summary>
        private const double TIME_WAITING_FOR_SERVER_SECONDS = 60;

        /// <summary>
        /// Amount added to the waited time on each poll; the loop's Thread.Sleep(500) matches this
        /// value, so the two must be changed together for the 60-second budget to hold.
        /// </summary>
        private const double TIME_WAITING_FOR_SERVER_SLICE_SECONDS = 0.5;

        /// <summary>
        /// Either injected through a constructor or, when null, created over the system session in
        /// LordarioClientCommon.
        /// </summary>
        private IUserManager _userManager;
        /// <summary>
        /// Same rule as _userManager: an injected manager is kept, otherwise one is built over the
        /// system session.
        /// </summary>
        private ILogManager _logManager;
        /// <summary>
        /// Replaced in LordarioClientCommon by the given endpoints, or by a single "localhost"
        /// entry when none are given.
        /// </summary>
        private string[] _endpoints = new string[] { "10.0.0.4" };

        /// <summary>
        /// Stays null here; not assigned by any code in this file.
        /// </summary>
        private string _username = null;


        /// <summary>
        /// Per-instance cache of the server version; once set, GetLordarioServerVersion returns it
        /// without consulting the shared dictionary or the server.
        /// </summary>
        private Version _lordarioServerVersion = null;
        // the server version of each back end (by its seeds), asked once in a process
        private static readonly ConcurrentDictionary<string, Version> _lordarioServerVersions = new ConcurrentDictionary<string, Version>();

        /// <summary>
        /// Created over the system session in LordarioClientCommon; all server commands in this
        /// file, such as version queries and database creation steps, are queued through it.
        /// </summary>
        private JobRequesterInterface jobRequester;

        /// <summary>
        /// Holds -1 until SetDefaultPageSize is called with another value.
        /// </summary>
        [ThreadStatic]
        private int _defaultPageSize = -1;
        
        /// <summary>
        /// Keyed by database name; recreated empty each time LordarioClientCommon runs.
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _ns2pfxByDb;
        /// <summary>
        /// Keyed by database name and filled lazily by getDefaultMappingsManager, so each database
        /// normally gets one namespace manager per client.
        /// </summary>
        ConcurrentDictionary<string, NamespaceManager> _defaultMappingsManagerByDb;

        /// <summary>
        /// Built at the end of LordarioClientCommon; FindLabelsStartingAt uses it to turn stored
        /// full names into prefixed names.
        /// </summary>
        DLENConverter dlEnConverter;

        /// <summary>
        /// Starts as Ordering.None and changes only through SetOrdering.
        /// </summary>
        [ThreadStatic]
        private Ordering _ordering = Ordering.None;

        /// <summary>
        /// Rebuilt by LordarioClientCommon, which shuts down any previous cluster first; its
        /// metadata is used for keyspace listing and existence checks.
        /// </summary>
        private Cluster traceingCluster;
        /// <summary>
        /// Bound to the "lordariosys" keyspace; other keyspaces are reached by naming them
        /// explicitly, as in the GetTable and CreateKeyspace calls.
        /// </summary>
        private Session tracingSession;
        private CNLTools tools;

        /// <summary>
        /// Languages whose CNL factories are registered once per process in the static constructor.
        /// </summary>
        static string[] langs;
        /// <summary>
        /// Filled by the static constructor with 52 one-letter strings: "a" to "z" followed by "A"
        /// to "Z".
        /// </summary>
        private static readonly string[] ALPHABET;

        private const string KEYSPACE_PFX = "lordario_";
        private const string KEYSPACE_PFX_CUMULUS = "cumulus_";

        /// <summary>
        /// Static, so it is shared by every client instance in the process.
        /// </summary>
        private static ConcurrentDictionary<Tuple<string, string, AccessLevel>, DateTimeOffset> accesses = new ConcurrentDictionary<Tuple<string, string, AccessLevel>, DateTimeOffset>();
        private static List<string> _commonSparqlPrefixes;

        /// <summary>
        /// Read by the cluster builder, the version cache key and GetConfigurationDetails.
        /// </summary>
        private string[] Endpoints { get { return _endpoints; } }

        /// <summary>
        /// Returns the first IPv4 address found under one fixed prefix if the host has one,
        /// otherwise the last IPv4 address in the host's list, or "?" when there is none.
        /// </summary>
        private static string GetLocalIP()
        {
            string localIP = "?";
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // "InterNetwork" is the AddressFamily name for IPv4, so IPv6 addresses are
                // skipped.
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    localIP = ip.ToString();
                    if (localIP.StartsWith("192.168.13."))
                        return localIP;
                }
            }
            return localIP;
        }

        /// <summary>
        /// Performs the whole connection setup in order: trace listener, cluster and session,
        /// system keyspace, job requester, managers, a default admin, caches and converter. Any
        /// failure disposes the partly built client and rethrows as LordarioException, so callers
        /// never receive a half-initialised object.
        /// </summary>
        private void LordarioClientCommon(string[] endpoints, ClientFailover failoverPower = ClientFailover.Normal)
        {
            try {
            
                tools = new CNLTools("EN");
                
                // With no endpoints, splitting this value on commas yields a single contact point,
                // ["localhost"].
                string endpointsStr = "localhost";

                if (endpoints != null)
                    _endpoints = endpoints;
                else
                    _endpoints = endpointsStr.Split(',');

                // Trace.Listeners is process-wide, so listeners left by earlier clients are
                // removed first; this keeps one LordarioTraceListener from this path and stops
                // duplicate log lines.
                if (Trace.Listeners.Count > 0) {
                    // The matches are collected before removal because the listener collection
                    // cannot be changed while the foreach is enumerating it.
                    List<TraceListener> remv = new List<TraceListener>();
                    foreach (TraceListener traceListener in Trace.Listeners) {
                        if (traceListener is LordarioTraceListener) {
                            remv.Add(traceListener);
                        }
                    }
                    foreach (TraceListener t in remv) {
                        Trace.Listeners.Remove(t);                        
                    }
                }

                // The listener is registered now but receives its session only after the system
                // keyspace exists, further down.
                var tracelistener =
                    new LordarioTraceListener("WCF " + GetLocalIP());
                Trace.Listeners.Add(tracelistener);

                // Captured once, so the elapsed time in the Normal reconnection handler is
                // measured from the start of this setup.
                var tStartConnection = DateTime.Now;

                // On a repeated setup the previous cluster is shut down before a new one is built,
                // so its connections are not left open.
                if (traceingCluster != null) {
                    traceingCluster.Shutdown(-1);
                }

                var builder = Cluster.Builder().AddContactPoints(Endpoints);

                // Normal mode reconnects every 1000 ms, but the handler throws
                // CassandraConnectionException once more than a second has passed since
                // tStartConnection; the outer catch turns this into the "Cannot connect"
                // LordarioException.
                if (failoverPower == ClientFailover.Normal) {
                    var cassandraRoundRobinPolicy = new RetryLoadBalancingPolicy(new RoundRobinPolicy(), new ConstantReconnectionPolicy(1000));
                    cassandraRoundRobinPolicy.ReconnectionEvent += (object sender, RetryLoadBalancingPolicyEventArgs ev) => {
                        Trace.TraceWarning("Connection to Lordario Server lost");
                        // The handler itself sleeps for the requested delay, which blocks the
                        // thread that raised the event.
                        Thread.Sleep((int)ev.DelayMs);
                        ev.Cancel = false;
                        if (DateTime.Now.Subtract(tStartConnection).TotalSeconds > 1) { // initial query timeout is 1 second
                            throw new CassandraConnectionException("Cannot connect to Lordario Server");
                        }
                    };
                    // Query timeout is given in milliseconds: 100000 ms is 100 seconds.
                    builder.WithQueryTimeout(100000).WithLoadBalancingPolicy(cassandraRoundRobinPolicy);
                } else if (failoverPower == ClientFailover.Strong) {
                    // Strong mode waits through a growing schedule of delays from 10 ms up to 50
                    // seconds, never gives up in the handler, retries every query, and allows 180
                    // seconds per query.
                    var cassandraRoundRobinPolicy = new RetryLoadBalancingPolicy(new RoundRobinPolicy(), new FixedReconnectionPolicy(10,100,200,300,400,500,1 * 1000,10 * 1000,50 * 1000));
                    cassandraRoundRobinPolicy.ReconnectionEvent += (object sender, RetryLoadBalancingPolicyEventArgs ev) => {
                        Trace.TraceWarning("Connection to Lordario Server lost");
                        Thread.Sleep((int)ev.DelayMs);
                        ev.Cancel = false;
                    };
                    builder.WithRetryPolicy(new LoggingRetryPolicy(new AlwaysRetryPolicy()))
                        .WithQueryTimeout(180000).WithLoadBalancingPolicy(cassandraRoundRobinPolicy);
                } else if (failoverPower == ClientFailover.Weak) {
                    builder.WithRetryPolicy(new LoggingRetryPolicy(FallthroughRetryPolicy.Instance));
                }
                
                
                // Any ClientFailover value other than the three handled above falls through to a
                // plain builder with default policies.
                traceingCluster = builder.Build();
                
                // The cast requires that Connect returns a Session; a different type would fail
                // here and be reported through the general catch.
                tracingSession = (Session)traceingCluster.Connect();
                // The system keyspace is created on first use, so connecting to a fresh cluster
                // succeeds.
                tracingSession.CreateKeyspaceIfNotExists("lordariosys", Constants.ReplicationFactor, true);
                tracingSession.ChangeKeyspace("lordariosys");

                tracelistener.SetupSession(tracingSession);

                jobRequester = new CassandraJobRequesterWithCache(tracingSession);
                // Managers passed to a constructor are kept; defaults are created only when none
                // was given.
                if (_logManager == null)
                {
                    _logManager = new LogManager(tracingSession);
                }
                if (_userManager == null)
                {
                    _userManager = new UserManager(new Lordario.UserManagement.Cassandra.PasswordOperator(), new Lordario.UserManagement.Cassandra.CassandraTableStorage.CassandraUserTableStorageDataSource(tracingSession));
                }

                // Runs on every client setup: when no admin exists, an admin user is created so
                // the back end always has at least one administrator.
                var admins = _userManager.GetAdmins();

                // If cannot find any admin user, create one
                if (admins == null || admins.Count() == 0)
                    _userManager.CreateUser("admin", "admin", UserRole.Admin);
                    
                // Executed after the admin check, so a newly created admin is included.
                AddMasterAccessForAdmins();

                // The per-database caches are reset here, so a repeated setup drops mappings tied
                // to the previous cluster.
                _ns2pfxByDb = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
                _defaultMappingsManagerByDb = new ConcurrentDictionary<string, NamespaceManager>();

                dlEnConverter = new DLENConverter(tools, _ns2pfx, getPfx2NsSource, defaultNamespaceProvider);

                Trace.TraceInformation("Welcome to Lordario WCF Endpoint!");

            } catch (CassandraConnectionException ex) {
                this.Dispose();
                throw new LordarioException("Cannot connect to the Lordario Server backend", ex);
            } catch (NotSupportedException ex) {
                this.Dispose();
                throw new LordarioException("Cannot connect to the Lordario Server backend.", ex);
            } catch (Exception ex) {
                this.Dispose();
                throw new LordarioException("Could not initialize the Lordario Client:" + ex.Message + ".\n Please check the inner exception for more details.", ex);
            }
        }

        /// <summary>
        /// Tell if Lordario Server is in good shape to answer the Lordario Client call. Check Cassandra and Lordario Server version.
        /// </summary>
        /// <param name="errorMessage">If Lordario Server is not in good shape to answer the calls, errorMessage will be not null and will provide a description of the error</param>
        /// <returns>True if LordarioServer is in good shape. False otherwise.</returns>
        public bool IsLordarioServerReady(out string errorMessage)
        {
            // May throw LordarioException on a timeout or server error rather than returning
            // false; only a missing job result gives the "does not run" answer.
            Version lordarioServerVersion = GetLordarioServerVersion();
            // The client version is the version of the assembly containing this class.
            Version lordarioClientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            errorMessage = null;
            if (lordarioServerVersion == null) {
                errorMessage = "Lordario Server does not run.";
                return false;
            }

            if (!ServerClientCompatibility.AreServerAndClientCompatible(lordarioServerVersion, lordarioClientVersion)) {
                errorMessage = String.Format("Cannot connect to Lordario Server because Lordario Server Version is {0} while this Lordario Client is at Version: {1}.", lordarioServerVersion.ToString(), lordarioClientVersion.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the version first in this instance, then in the process-wide dictionary keyed
        /// by the endpoints joined with commas (["a","b"] gives "a,b"), and only then asks the
        /// server through a GetServerVersion job.
        /// </summary>
        private Version GetLordarioServerVersion()
        {
            // TryGetValue writes straight into the instance field, so a hit in the shared
            // dictionary also fills the per-instance cache.
            if (_lordarioServerVersion != null || _lordarioServerVersions.TryGetValue(string.Join(",", Endpoints), out _lordarioServerVersion))
                return _lordarioServerVersion;

            try {

                //To issue a command, we use jobRequester directly, not the callwrapper, because eventhough the version is stored in a variable, we might change this way of doing things.
                Guid pid = jobRequester.AddJob(null, GetLoggedInUsername(), LordarioCommands.ToXml(new GetServerVersion()), 0);
                // Throws TimeoutException after about 60 seconds without completion; that is
                // reported as a LordarioException with the same message.
                WaitForCheckServerVersionJobIsCompleted(pid);

                    Lordario.Dispaching.JobInfo jobInfoResult;
                    // A completed job with no stored result yields null, which
                    // IsLordarioServerReady reports as a server that does not run.
                    if (jobRequester.TryGetJobResult(pid, out jobInfoResult)) {
                        _lordarioServerVersion = (LordarioCommands.ParseXml(jobInfoResult.Result) as ServerVersion).LordarioServerVersion;
                        // Stored under the same joined-endpoint key used by the lookup above, so
                        // later clients for the same seeds skip the job.
                        _lordarioServerVersions[string.Join(",", Endpoints)] = _lordarioServerVersion;
                        return _lordarioServerVersion;
                    } else {
                        _lordarioServerVersion = null;
                        return null;
                    }

            } catch (TimeoutException ex) {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.Message);
            } catch (Exception ex) {
                // An older server rejects the command with exactly this message, which is mapped
                // to a clearer "too old" error.
                if (ex.Message == "Unknown identifier command") {
                    string message = "The Lordario Server version is too old.";
                    Trace.TraceError(message);
                    throw new LordarioException(message);
                }
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException("Undefined error when connecting to Lordario:" + ex.Message);
            }
        }

        /// <summary>
        /// Polls IsProcessCompleted, sleeping 500 ms between polls; the count rises by 0.5 per poll
        /// whether or not it slept, so at most 120 polls occur before the TimeoutException.
        /// </summary>
        private void WaitForCheckServerVersionJobIsCompleted(Guid pid)
        {
            double waitingTime = 0;
            bool isJobCompleted = false;
            //Wait for the server to do call back
            while (waitingTime < TIME_WAITING_FOR_SERVER_SECONDS && !isJobCompleted) {
                isJobCompleted = jobRequester.IsProcessCompleted(pid);
                if (!isJobCompleted)
                    Thread.Sleep(500);
                waitingTime += TIME_WAITING_FOR_SERVER_SLICE_SECONDS;
            }

            if (!isJobCompleted) {
                throw new TimeoutException("Waited for an answer from the Lordario Server for " + TIME_WAITING_FOR_SERVER_SECONDS + " seconds and received no answer. Is the Lordario Server running?");
            }
        }

        /// <summary>
        /// Reads endpoints from the WCF configuration and always uses the default managers and
        /// Normal failover.
        /// </summary>
        public LordarioClient()
        {
            _userManager = null;
            _logManager = null;
            LordarioClientCommon(new WCFHelper().GetEndpointsFromConfiguration(), ClientFailover.Normal);
        }

        /// <summary>
        /// Create an instance of LordarioClient that can be used to communicate with the Lordario Server backend 
        /// </summary>
        /// <param name="endpoints">One or many IP addresses of a cassandra seed needeed to connect to the Lordario Server backend. The IP address can be obtained using the GetConfigurationDetails method if you know one of the endpoint or via enquiries to your IT departement. It is recommended to provide more than one IP address of the seeds to increase the change of successfully connecting to the backend in case of failure of one of the seeds.</param>
        /// <param name="logManager">An optional ILogManager used to write logs. If not filled, logs are logged directly in the Lordario Server backend</param>
        /// <param name="userManager">An optional IUserManager used to manage users. If not filled, users are managed directly in the Lordario Server backend</param>
        /// <param name="failoverPower">An enum used to specify failure strategy</param>
        /// <example>
        /// <code>
        /// LordarioClient client = new LordarioClient(new[] { "XXX.XXX.XXX.XXX" }, userManager: userManager, failoverPower: ClientFailover.Normal);
        /// </code>
        /// </example>
        /// <exception cref="LordarioException">In the case that it could not reach the Lordario Server backend respecting the failover strategy</exception>
        public LordarioClient(string[] endpoints, ILogManager logManager = null, IUserManager userManager = null, ClientFailover failoverPower = ClientFailover.Normal)
        {
            _userManager = userManager;
            _logManager = logManager;
            LordarioClientCommon(endpoints, failoverPower);
        }

        /// <summary>
        /// The string is used as one contact point as it is; it is not split on commas.
        /// </summary>
        public LordarioClient(string endpoints, ILogManager logManager = null, IUserManager userManager = null)
        {
            _userManager = userManager;
            _logManager = logManager;
            var _endpoints = new[] { endpoints };
            LordarioClientCommon(_endpoints, ClientFailover.Normal);
        }

        /// <summary>
        /// Returns the Lordario Client version number.
        /// </summary>
        /// <returns>This client version number.</returns>
        public ClientVersion GetLordarioClientVersion()
        {
            // Copies the four parts of the executing assembly's version into the ClientVersion
            // shape.
            Version thisClientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return new ClientVersion(thisClientVersion.Major, thisClientVersion.Minor, thisClientVersion.Build, thisClientVersion.Revision);
        }

        /// <summary>
        /// Return a string containing details about the connection to the Lordario Server.
        /// </summary>
        /// <returns></returns>
        public string GetConfigurationDetails()
        {
            string config = "Cassandra: ";
            foreach (string ipaddr in this.Endpoints) {
                config += ipaddr + " ";
            }
            return config;
        }

        /// <summary>
        /// Runs once per process, before any instance: registers the CNL factories and fills the
        /// shared SPARQL prefixes and alphabet.
        /// </summary>
        static LordarioClient() {
            langs = new string[] { "EN" };

            foreach (var lang in langs)
            {
                // An assembly named after the language is preferred; otherwise the factory type is
                // looked up in the CNLTools assembly, e.g. "Lordario.CNL.EN.CNLFactory" for "EN".
                var factoryType = (Assembly.LoadWithPartialName(lang) ?? typeof(CNLTools).Assembly).GetType("Lordario.CNL." + lang.ToUpper() + ".CNLFactory");
                CNLTools.RegisterCNLFactory(lang, factoryType);
            }

            // Standard namespace prefixes for RDF, RDFS, XML Schema, XPath functions and OWL.
            _commonSparqlPrefixes = new List<string>(new[]{
                "PREFIX rdf: <http://www.w3.org/1999/02/22-rdf-syntax-ns#>",
                "PREFIX rdfs: <http://www.w3.org/2000/01/rdf-schema#>",
                "PREFIX xsd: <http://www.w3.org/2001/XMLSchema#>",
                "PREFIX fn: <http://www.w3.org/2005/xpath-functions#>",
                "PREFIX owl: <http://www.w3.org/2002/07/owl#>"
            });

            var alphabet = new List<string>();
            for (char c = 'a'; c <= 'z'; ++c) alphabet.Add(c.ToString());
            for (char c = 'A'; c <= 'Z'; ++c) alphabet.Add(c.ToString());

            ALPHABET = alphabet.ToArray();
        }

        /// <summary>
        /// Callers pass the full keyspace name (with KEYSPACE_PFX); without a session the system
        /// session is used, and the client assembly version is handed to every configuration
        /// manager.
        /// </summary>
        private Lordario.Configuration.ConfigurationManager GetConfigurationManager(string dbName, string default_namespace = null, Lordario.Configuration.GraphBackend graphdb = default(GraphBackend), Session session = null) {
            return new CassandraUtils.CassandraConfigurationManager(session ?? tracingSession, dbName, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, graphdb, default_namespace);
        }

        /// <summary>
        /// The default namespace stored for the database becomes the namespace manager's default.
        /// </summary>
        private CassandraNamespaceManager createDefaultMappingsManager(string dbName) {
            var configManager = GetConfigurationManager(dbName);
            return new CassandraNamespaceManager(tracingSession, dbName, configManager.DefaultNamespace);
        }

        /// <summary>
        /// GetOrAdd may run the factory more than once under concurrent calls, but only one manager
        /// is kept per database; the cast is needed because the dictionary holds the base type.
        /// </summary>
        private CassandraNamespaceManager getDefaultMappingsManager(string dbName) {
            return (CassandraNamespaceManager)_defaultMappingsManagerByDb.GetOrAdd(dbName, createDefaultMappingsManager);
        }

        /// <summary>
        /// Retrieve the default value of the page size for sliced requests. It MUST be > 0.
        /// </summary>
        public int GetDefaultPageSize()
        {
            return _defaultPageSize;
        }

        /// <summary>
        /// Set the default value of the page size for sliced requests. It MUST be > 0.
        /// </summary>
        public void SetDefaultPageSize(int pageSize) 
        {
            if (pageSize == 0)    // 0 is not valid, next time try with -1
                throw new LordarioException("Page size can be either -1 (disabled) either > 0.");

            _defaultPageSize = pageSize;
        }

        /// <summary>
        /// Get the search ordering
        /// </summary>
        public Ordering GetOrdering()
        {
            return _ordering;
        }

        /// <summary>
        /// Set the search ordering: Ascending or Descending (or Unknown, that is equal to Ascending)
        /// </summary>
        public void SetOrdering(Ordering order)
        {
            _ordering = order;
        }

        /// <summary>
        /// Retrieve the value of the desired database configuration
        /// </summary>
        /// <param name="dbName">Name of the database to retrieve the configuration from</param>
        public string GetDatabaseConfiguration(string dbName, ConfigurationEntry confEntry)
        {
            // Read access is enough; the public name is prefixed, so "sales" reads keyspace
            // "lordario_sales".
            CheckLoggedUserAccess(AccessLevel.Read, dbName);

            return GetConfigurationManager(KEYSPACE_PFX + dbName, null).getDatabaseConfiguration()[confEntry];
        }

        /// <summary>
        /// Change a configuration value for a specific configuration entry
        /// </summary>
        /// <param name="dbName">Name of the database to retrieve the configuration from</param>
        public void ChangeDatabaseConfiguration(string dbName, Dictionary<ConfigurationEntry, Object> configToChange) 
        {
            // Changing configuration requires Master access on that database.
            CheckLoggedUserAccess(AccessLevel.Master, dbName);

            GetConfigurationManager(KEYSPACE_PFX + dbName, null).changeDatabaseConfiguration(configToChange);
        }

        /// <summary>
        /// Provides the names of currently availables databases. 
        /// Only databases that the user have the privileges to access are availables to him
        /// </summary>
        /// <returns>Return an array of database names</returns>
        /// <exception cref="System.UnauthorizedAccessException">If user does not have access</exception>
        /// <exception cref="LordarioException"></exception>
        public string[] GetDatabases()
        {
            try {
                if (!HaveAccess(UserRole.User, GetUserRole(GetLoggedInUsername()))) {
                    throw new System.UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                }

                var dbslist = new List<string>();
                var username = GetLoggedInUsername();

                // The result comes from the user's access records, not from listing every
                // keyspace.
                var dbnamesAccessList = _userManager.GetDbNamesAccessForUser(username);

                // Refreshing the schema first lets newly created or dropped keyspaces be seen by
                // the checks below.
                traceingCluster.Metadata.RefreshSchema(null, null);

                var keyspacesList = traceingCluster.Metadata.GetKeyspaces().ToList();
                foreach (var dbNameAccess in dbnamesAccessList) {
                        // An access record whose keyspace is gone is deleted, so this read also
                        // prunes stale grants.
                        if (!keyspacesList.Contains(dbNameAccess.DbName)) {
                            _userManager.DeleteAccessToDatabase(dbNameAccess.DbName);
                        } else if ((traceingCluster.Metadata.GetKeyspace(dbNameAccess.DbName)).GetTablesNames().Contains("done")) {
                            // Keyspaces without KEYSPACE_PFX are skipped, and the prefix is
                            // removed from the returned names.
                            if (dbNameAccess.DbName.StartsWith(KEYSPACE_PFX)) {
                                dbslist.Add(dbNameAccess.DbName.Substring(KEYSPACE_PFX.Length));
                            }
                        }
                }
                return dbslist.ToArray();
            } catch (Exception ex) {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Says if this client version is compatible with the queried version.
        /// </summary>
        public bool IsClientCompatible(ClientVersion version)
        {
            Version thisClientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (version.Major == thisClientVersion.Major && version.Minor >= thisClientVersion.Minor)
                return true;

            return false;
        }

        /// <summary>
        /// Test if a specific database exists
        /// </summary>
        /// <param name="dbName">the name of the database to test</param>
        /// <returns>true if the specified database exists, false otherwise</returns>
        /// <exception cref="System.UnauthorizedAccessException">If user does not have access.</exception>
        public bool IsDatabaseExist(string dbName)
        {
            try {
                if (!HaveAccess(UserRole.User, GetUserRole(GetLoggedInUsername()))) {
                    throw new System.UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                }

                foreach (string name in traceingCluster.Metadata.GetKeyspaces()) {
                    if (name.StartsWith(KEYSPACE_PFX) && name.Substring(KEYSPACE_PFX.Length) == dbName)
                        return true;
                }
                return false;
            } catch (Exception ex) {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        public bool IsSparqlEndpointPublic(string dbName)
        {
            // Reads the flag from the database's configuration manager.
            return GetConfigurationManager(KEYSPACE_PFX + dbName, null).IsSPARQLEndpointPublic;
        }

        public void SetSparqlEndpointAccessModifier(string dbName, bool isPublic)
        {
            // Changing the flag requires the Admin role, not a per-database access level.
            if (!HaveAccess(UserRole.Admin, GetUserRole(GetLoggedInUsername()))) {
                throw new LordarioException(string.Format("User {0} does not have access", GetLoggedInUsername()));
            }
            GetConfigurationManager(KEYSPACE_PFX + dbName, null).IsSPARQLEndpointPublic = isPublic;
        }

        /// <summary>
        /// Provide a list of 'begining' keys that matches a given begining, by respecting a max.
        /// Ok for databases bigger than memory (no blind scan of the ontology).
        /// Can be used to provide autocompletion.
        /// </summary>
        /// <param name="dbName">Database name.</param>
        /// <param name="begining">Begining of the search, like "Child".</param>
        /// <param name="kindsAndForms">A list of acceptable result types. Order defines order of elements in the result.</param>
        /// <param name="max">The threshold.</param>
        public List<KeyValuePair<string, string>> FindLabelsStartingAt(string dbName, string begining, IEnumerable<KeyValuePair<string, string>> kindsAndForms, int max)
        {
            CheckLoggedUserAccess(AccessLevel.Read, dbName);

            // An empty list of kinds gives an empty result without querying.
            if (kindsAndForms.Count() == 0)
                return new List<KeyValuePair<string, string>>();
            // A "role" request also matches data roles: a "datarole" entry with the same form is
            // appended, after the caller's entries.
            if (kindsAndForms.Any(x => x.Key == "role")) {
                var dataElem = kindsAndForms.First(x => x.Key == "role");
                var kindsAndFormsList = kindsAndForms.ToList();
                kindsAndFormsList.Add(new KeyValuePair<string, string>("datarole", dataElem.Value));
                kindsAndForms = kindsAndFormsList;
            }
            var labs = kindsAndForms.Select(x => LinkedDataTools.FormKind2Label(x.Key, x.Value));
            var labels = tracingSession.GetTable<graph_labels>(keyspace: KEYSPACE_PFX + dbName);
            IEnumerable<graph_labels> foundLabels;
            // An empty beginning selects only rows whose onechar column is empty.
            if (string.IsNullOrEmpty(begining)) {
                foundLabels = labels.Where(x => labs.Contains(x.label) && x.onechar == "").Take(max).Execute();
            }
            else {
                // For "Child" this selects rows with onechar "C" and realname ordered at or after
                // "Child" for the requested labels.
                foundLabels = labels.Where(x => labs.Contains(x.label) && (x.onechar == begining.Substring(0,1)) && (x.realname.CompareTo(begining) >= 0)).Take(max).Execute();
            }
            // Each key is "i:" + kind + ":" + form and each value is the prefixed name; rows whose
            // prefixed name does not start with the beginning are dropped here.
            return foundLabels.Where(x => dlEnConverter.ENNamespaceToPrefix(KEYSPACE_PFX + dbName, x.realname).StartsWith(begining)).Select(x => new KeyValuePair<String, String>("i:" + LinkedDataTools.Label2Kind(x.label) + ":" + LinkedDataTools.Label2Form(x.label), dlEnConverter.ENNamespaceToPrefix(KEYSPACE_PFX + dbName, x.realname))).ToList();
        }

        public static bool IsUrlWellFormed(string url)
        {
            if (url == null)
                return false;
            if (!url.StartsWith("http://") && !url.StartsWith("file:"))
                return false;
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri);
        }

        /// <summary>
        /// An existing complete database is ignored, LordarioException passes through unchanged,
        /// and any other error is logged and wrapped.
        /// </summary>
        public void CreateDatabaseIfNotExists(string dbName, string default_namespace = "http://www.ontology.example/testontology.owl#", GraphBackend graphDb = default(GraphBackend), int replicationFactor = 1)
        {
            try {
                _createDatabase(dbName, default_namespace, graphDb, replicationFactor);
            } catch (DatabaseAlreadyExistsException) {
                // Do nothing...
            } catch (LordarioException) {
                throw;
            } catch (Exception ex) {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// Unlike CreateDatabaseIfNotExists, an existing database is also reported as a
        /// LordarioException.
        /// </summary>
        public void CreateDatabase(string dbName, string default_namespace = "http://www.ontology.example/testontology.owl#", GraphBackend graphdb = default(GraphBackend), int replicationFactor = 1)
        {
            try {
                _createDatabase(dbName, default_namespace, graphdb, replicationFactor);
            } catch (Exception ex) {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        #region private methods
        /// <summary>
        /// Creates the keyspace, runs the server's start job, stores the configuration, grants
        /// Master access to the creator and every admin, runs the finish job, then logs and
        /// refreshes the schema.
        /// </summary>
        private void _createDatabase(string dbName, string default_namespace, GraphBackend graphdb, int replicationFactor)
        {
            if (!HaveAccess(UserRole.DbAdmin, GetUserRole(GetLoggedInUsername()))) {
                throw new System.UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
            }
            if (!IsUrlWellFormed(default_namespace))
                throw new Exception("Namespace is malformed. Expecting something like: http://*.*/***");

            if (!default_namespace.EndsWith("#") && !default_namespace.EndsWith("/"))
                default_namespace = default_namespace + "#";

            // A keyspace without the "done" table is treated as an unfinished creation and dropped
            // so it is built again from scratch.
            if (KeyspaceExist(dbName)) {
                if (DatabaseExists(dbName)) {
                    throw new DatabaseAlreadyExistsException("A database with name " + dbName + " already exist");
                } else {
                    tracingSession.DeleteKeyspaceIfExists(KEYSPACE_PFX + dbName);
                }
            }
            if (string.IsNullOrWhiteSpace(dbName)) {
                throw new ArgumentException("Database name can't be empty or whitespace.");
            }
            if (replicationFactor < 1) {
                throw new ArgumentException("Value of replication can not be less than 1");
            }
            // The replication factor must lie between 1 and the number of hosts the cluster knows.
            if (replicationFactor > tracingSession.Cluster.AllHosts().Count()) {
                throw new ArgumentException("Value of replication can not exceed number of nodes.");
            }

            // SimpleStrategy places copies without regard to datacenters; the factor comes from
            // the checked argument.
            tracingSession.CreateKeyspaceIfNotExists(KEYSPACE_PFX + dbName, new Dictionary<string, string> { { "class", "SimpleStrategy" }, { "replication_factor", replicationFactor.ToString() } }, true);

            var pid = jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(),
                                               LordarioCommands.ToXml(new EmptyCommand() { CmdType = EmptyCommandType.CreateDatabaseStart }), 0);
            _waitForProcessSuccessfullyCompleted(pid);

            // Called only for construction with the namespace and graph backend; the returned
            // manager is discarded.
            GetConfigurationManager(KEYSPACE_PFX + dbName, default_namespace, graphdb , null);

            // The creator gets Master access before the finish job runs.
            _userManager.SetUserAccess(GetLoggedInUsername(), AccessLevel.Master, KEYSPACE_PFX + dbName);

            AddAccessToKeyspaceForUsers(KEYSPACE_PFX + dbName, AccessLevel.Master, _userManager.GetAdmins());

            pid = jobRequester.AddJob(KEYSPACE_PFX + dbName, GetLoggedInUsername(),
                                               LordarioCommands.ToXml(new EmptyCommand() { CmdType = EmptyCommandType.CreateDatabaseFinish }), 0);
            _waitForProcessSuccessfullyCompleted(pid);

            WriteLog(KEYSPACE_PFX + dbName, GetLoggedInUsername(), default(Guid), string.Format("CreateDatabase namespace: {0}",default_namespace) , null, null);
            // Refreshes the schema so later existence checks see the new keyspace.
            traceingCluster.RefreshSchema(null, null);
        }

        /// <summary>
        /// Grants the same level on one keyspace to each user in order; an empty list changes
        /// nothing.
        /// </summary>
        private void AddAccessToKeyspaceForUsers(string keyspace, AccessLevel accessLevel, IEnumerable<string> users) {
            foreach (string user in users) {
                _userManager.SetUserAccess(user, accessLevel, keyspace);
            }
        }
        #endregion

        /// <summary>
        /// Retreive the list of admin users
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAdmins()
        {
            try {
                if (!HaveAccess(UserRole.Admin, GetUserRole(GetLoggedInUsername()))) {
                    throw new System.UnauthorizedAccessException(String.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return _userManager.GetAdmins();
            } catch (Exception ex) {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// A database is complete only when its keyspace exists and holds the "done" table.
        /// </summary>
        private bool DatabaseExists(string dbName) {
            return KeyspaceExist(dbName) && tracingSession.Cluster.Metadata.GetKeyspace(KEYSPACE_PFX + dbName).GetTablesNames().Contains("done");
        }

        /// <summary>
        /// Uses the cluster's cached metadata and does not refresh it.
        /// </summary>
        private bool KeyspaceExist(string dbName) {
            return tracingSession.Cluster.Metadata.GetKeyspaces().Contains(KEYSPACE_PFX + dbName);
        }
    }
}
