/*
 * Manages client sessions. ServiceSession checks a licence, then attaches a DataStore over a base
 * engine. EngineConnectionManager keeps one such engine per baseline name, shared by all sessions
 * on that baseline. SessionManager holds the open sessions and their locks in concurrent
 * dictionaries keyed by session id. It also looks sessions up, checks request parameters and sets
 * the engine's active user.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.EngineManagement;
using Cake.Services.Core.Domain.Enums;
using Cake.Services.Core.Properties;
using Core.CompilationMode;
using Core.CompilationMode.Enums;
using Privara.Licensing;

namespace Cake.Services.Core.Domain.Enums
{
    /// <summary>Error numbers a connection answers with.</summary>
    public enum ConnectError
    {
        /// <summary>
        /// The numbers double as the HTTP status codes Connect sends back.
        /// </summary>
        None = 0,
        Unlicensed = 403,
        EngineNotLoaded = 500
    }
}

namespace Cake.EngineManagement
{
    /// <summary>Keeps the base engine of each baseline, shared by the sessions on it.</summary>
    public class EngineConnectionManager
    {
        private readonly ConcurrentDictionary<string, CAKEEngine> engines = new ConcurrentDictionary<string, CAKEEngine>();

        public CAKEEngine GetBaseEngine(string baselineName, Cake.Services.Core.DataModel.CakeServicesSettings.CakeProperties properties)
        {
            // A null baseline is stored under the empty key and gives LoadedBaseline null;
            // properties only matter for the first session on a baseline, and later sessions get
            // the same engine whatever pivot language they ask for.
            return engines.GetOrAdd(baselineName ?? string.Empty, name => new CAKEEngine(properties.pivotLanguage, properties.pivotLanguageTwoLetters) { LoadedBaseline = name.Length > 0 ? name : null });
        }

        /// <summary>Points the session at the current base engine of its baseline.</summary>
        public bool UpdateBaseEngine(Cake.Services.Core.DataModel.ServiceSession session)
        {
            // A session that was never opened gives false.
            if (session?.DataStore == null)
                return false;
            CAKEEngine engine = GetBaseEngine(session.BaselineName, session.Properties);
            // A new DataStore is created only when the manager's engine differs from the one the
            // session uses now.
            if (engine != session.Engine)
                session.DataStore = new DataStore(engine);
            return true;
        }
    }

    public class BaseCakeSession
    {
        /// <summary>
        /// One manager shared by every session in the process.
        /// </summary>
        public static EngineConnectionManager EngineConnectionManager { get; } = new EngineConnectionManager();

        public string SessionId { get; protected set; }

        public string UserName { get; set; }

        public DataStore DataStore { get; set; }

        /// <summary>
        /// Null until the session has been opened.
        /// </summary>
        public CAKEEngine Engine => DataStore?.Engine;
    }
}

namespace Cake.Services.Core.DataModel
{
    /// <summary>A client session: its settings, its licence client and, once connected, its data store.</summary>
    public class ServiceSession : BaseCakeSession
    {
        private readonly FeatureManager featureManager;

        public ServiceSession(CakeServicesSettings.CakeProperties properties, FeatureManager featureManager)
        {
            Properties = properties;
            this.featureManager = featureManager;
            // Format "N" gives 32 hex digits with no hyphens.
            SessionId = Guid.NewGuid().ToString("N");
        }

        public CakeServicesSettings.CakeProperties Properties { get; }

        public string BaselineName { get; private set; }

        /// <summary>Checks the licence and then opens the engine of the baseline.</summary>
        public bool Connect(string baselineName, ref int errorNum, ref string errorMsg)
        {
            // The licence is checked first; when refused, no engine is opened and the refusal
            // message is returned with 403.
            if (!featureManager.IsLicensed(CAKEEngine.LicenseKey, out string message))
            {
                errorNum = (int)ConnectError.Unlicensed;
                errorMsg = message;
                return false;
            }
            return Open(baselineName, ref errorNum, ref errorMsg);
        }

        /// <summary>Opens the base engine of the baseline for this session (what Connect does once licensed).</summary>
        public bool Open(string baselineName, ref int errorNum, ref string errorMsg)
        {
            try
            {
                // BaselineName is set before the engine is fetched, so it stays set even if that
                // step throws.
                BaselineName = baselineName;
                DataStore = new DataStore(EngineConnectionManager.GetBaseEngine(baselineName, Properties));
                return true;
            }
            catch (Exception e)
            {
                // Any exception while getting the engine is reported as 500 with its message.
                errorNum = (int)ConnectError.EngineNotLoaded;
                errorMsg = e.Message;
                return false;
            }
        }
    }
}

namespace Cake.Services.Core.Managers
{
    using Cake.Services.Core.DataModel;

    /// <summary>The open sessions of the service and the checks every request goes through.</summary>
    public static class SessionManager
    {
        /// <summary>
        /// Locks are kept apart from sessions and created on first demand; nothing in this class
        /// removes either.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ServiceSession> sessions = new ConcurrentDictionary<string, ServiceSession>();
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> locks = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Read once when the class is first used; a missing file gives an empty list and read
        /// errors are dropped.
        /// </summary>
        public static readonly List<CompilationModeEnumForKM> KM_TYPE = ReadKmType();

        private static List<CompilationModeEnumForKM> ReadKmType()
        {
            string error = string.Empty;
            return CompilationModeReader.ReadCompilationModeKMFromFile(ref error) ?? new List<CompilationModeEnumForKM>();
        }

        public static void AddSession(ServiceSession session)
        {
            // Assigning through the indexer replaces any session already stored under the same id.
            sessions[session.SessionId] = session;
        }

        public static bool GetSession(string sessionId, out ServiceSession session)
        {
            session = null;
            // A null or empty id returns false before the lookup, since the dictionary rejects a
            // null key.
            return !string.IsNullOrEmpty(sessionId) && sessions.TryGetValue(sessionId, out session);
        }

        public static bool GetSession<T>(string sessionId, out T session) where T : BaseCakeSession
        {
            bool found = GetSession(sessionId, out ServiceSession serviceSession);
            // A session found but of another type returns false with session null.
            session = serviceSession as T;
            return found && session != null;
        }

        public static DataStore GetSessionDataStore(string sessionId)
        {
            return GetSession(sessionId, out ServiceSession session) ? session.DataStore : null;
        }

        public static SemaphoreSlim GetAsyncLockObject(string sessionId)
        {
            // One single-slot semaphore per id; GetOrAdd keeps one even if two requests race to
            // create it.
            return locks.GetOrAdd(sessionId, id => new SemaphoreSlim(1, 1));
        }

        /// <summary>The session must be open with a data store, and every other parameter given.</summary>
        public static bool CheckRequestParameters(string sessionId, ref DataStore dataStore, ref string errorMessage, Type controller, params object[] parameters)
        {
            // A session that exists but has no data store counts as not found.
            if (!GetSession(sessionId, out ServiceSession session) || session.DataStore == null)
            {
                errorMessage = Resource.ErrorSessionNotFound;
                return false;
            }
            // Any null argument or blank string fails, so ("abc", null) and (" ") fail, while
            // non-string values such as 0 pass.
            if (parameters != null && parameters.Any(p => p == null || p is string text && string.IsNullOrWhiteSpace(text)))
            {
                errorMessage = Resource.ErrorBadParameters;
                return false;
            }
            // dataStore is assigned only on success, so on failure the caller's variable is left
            // as it was.
            dataStore = session.DataStore;
            return true;
        }

        public static bool SetActiveUserForKMSession(string sessionId, string userName)
        {
            if (!GetSession(sessionId, out ServiceSession session) || session.Engine == null)
                return false;
            // The given name is tried both as login and as user name.
            User user = session.Engine.UserFromLoginOrName(userName, userName);
            if (user == null)
                return false;
            session.Engine.ActiveUser = user;
            // UserName takes the engine user's own name, which can differ from the text passed in.
            session.UserName = user.Name;
            return true;
        }

        public static bool IsUserSessionOpened(string userName)
        {
            // The comparison ignores case, and a null userName matches sessions that have no user
            // name.
            return sessions.Values.Any(s => string.Compare(s.UserName, userName, true) == 0);
        }
    }
}
