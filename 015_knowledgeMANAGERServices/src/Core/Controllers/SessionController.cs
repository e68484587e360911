using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.EngineManagement;
using Cake.Services.Core;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using Cake.Utilities;
using knowledgeMANAGER.Services.Core.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading;
using CakeResource = Cake.Services.Core.Properties.Resource;
using KMResource = knowledgeMANAGER.Services.Core.Properties.Resource;

namespace knowledgeMANAGER.Services.Core.Controllers
{
    /// <summary>
    /// Handles sessions connection on the Server
    /// This service is a copy of CAKE_V3/Cake.Services.Core.Controllers.SessionController 
    /// </summary>
    public class SessionController : Cake.Services.Core.Controllers.SessionController
    {
        private const string ERROR_COULD_NOT_SET_KM_USER = "Could not set KM User";
        private const string ERROR_INVALID_TOKEN = "Invalid token";
        /// <summary>
        /// This is the session type tag returned to the client.
        /// </summary>
        private const string USER = "USER";

        /// <summary>
        /// Connects to the engine (from Cake.Core) and returns client information
        /// </summary>
        /// <param name="kmUser">KM username (if not informed authentication will be SQL based)</param>
        /// <param name="dbType">
        /// CAKE database type: SqlServer or Oracle (data stride).
        /// These data comes from appsettings.json file.
        /// </param>
        /// <param name="dbServer">CAKE database server (data stride). This data comes from appsettings.json file</param>
        /// <param name="dbName">CAKE database name (data stride). This data comes from appsettings.json file</param>
        /// <param name="dbUser">CAKE database user (data stride). This data comes from appsettings.json file</param>
        /// <param name="dbPassword">CAKE database password (data stride). This data comes from appsettings.json file</param>
        /// <param name="userWindowsAuthentication">Flag for exclusive Windws auth (data stride). This data comes from appsettings.json file</param>
        /// <param name="timeOutSeconds">Request protection timeout. Default value is 600 (10 minutes)</param>
        /// <param name="languageJC">With language convers parameter. Default value is 0 (Ignore)</param>
        /// <param name="indexerMode">Indexation mode. Default 3: Any</param>
        /// <param name="retrievalMode">Retrieval mode. Default -1: Ignore</param>
        /// <param name="baseEngineRefreshTimeout">Timeout to reconnect the shared Base Engine</param>
        /// <param name="baselineName">Name of baseline (Ontology)</param>
        /// <param name="id">Request ID. This data is for tracing</param>
        /// <returns>Client information</returns>
        [DoneAll]
        [HttpGet, Route(CONNECT)]
        [Display(Description = "SessionConnectDescription")]
        public override ObjectResult Connect(string kmUser = null, string dbType = null, string dbServer = null, string dbName = null, string dbUser = null, string dbPassword = null,
           bool? userWindowsAuthentication = null,
           long? timeOutSeconds = 600, int? languageJC = null,
           byte? indexerMode = null, byte? retrievalMode = null,
           int? baseEngineRefreshTimeout = 10, string baselineName = null, string id = null)
        {
            ObjectResult result;
            try
            {
                result = base.Connect(kmUser, dbType, dbServer, dbName, dbUser, dbPassword, userWindowsAuthentication,
                    timeOutSeconds, languageJC, indexerMode, retrievalMode, baseEngineRefreshTimeout, baselineName, id);

                // Only a successful base connect gets the semantic type names added. Any other
                // status from the base is returned unchanged.
                if (result.StatusCode == 200)
                {
                    // The converted object accepts the extra members assigned below, and it
                    // replaces the original value as the response body.
                    dynamic client = ((object)result.Value).ConvertToExpando();
                    SemaphoreSlim semaphore = null;
                    // The lock is per session. With a blank session id no semaphore is taken, and
                    // the reads below run unlocked.
                    if (!string.IsNullOrWhiteSpace(client.sessionId))
                    {
                        semaphore = SessionManager.GetAsyncLockObject(client.sessionId);
                    }

                    try
                    {
                        // Waiting blocks the request thread until no other holder of this
                        // session's lock is using its data store.
                        semaphore?.Wait();

                        DataStore dataStore = SessionManager.GetSessionDataStore(client.sessionId);
                        // execute all queries to return vital information it can be 
                        // in the client.

                        client.antonymy = dataStore.Engine.Semantics_AntonymType.Name;

                        client.association = dataStore.Engine.Semantics_AssociationType.Name;

                        client.metadata = dataStore.Engine.Semantics_Acc_MetadataCatalog.Name;

                        client.dependency = dataStore.Engine.Semantics_Dependency.Name;

                        client.organizational = dataStore.Engine.Semantics_GeneralizationSpecialization.Name;

                        client.instances = dataStore.Engine.Semantics_Acc_MetadataInstances.Name;

                        client.synonymy = dataStore.Engine.Semantics_EquivalenceType.Name;

                        client.thesaurus = dataStore.Engine.Semantics_Thesaurus.Name;

                        client.pbs = dataStore.Engine.Semantics_Composition.Name;

                        client.translation = dataStore.Engine.Semantics_Translation.Name;

                        client.unclassified = dataStore.Engine.Unclassified_NounType.Description;

                        client.stopword = dataStore.Engine.StopWordType.Description;

                        client.version = dataStore.Engine.GetVersion();

                        client.lrPivot = dataStore.Engine.PivotLanguage;

                        // This is the JC of the pivot language sent as a separate field, alongside
                        // the full language object in lrPivot.
                        client.lrpivotid = dataStore.Engine.PivotLanguage.JC;

                        client.baseline = dataStore.Engine.LoadedBaseline;

                        client.isBaselineMode = dataStore.Engine.CM_IsInBaselineMode;
                    }
                    catch (Exception ex)
                    {
                        // A failed read is only logged. The connect still answers 200, and only
                        // the fields assigned before the failure are present.
                        LogV15.GetInstance().WriteException(ex);
                    }
                    finally
                    {
                        // Release runs only when a semaphore was obtained. It is reached even when
                        // a read below throws, so the session lock is never left held.
                        semaphore?.Release();
                    }

                    // The status is always 200 here, whether or not the enrichment above
                    // completed.
                    result = StatusCode(200, client);
                }
            }
            catch (Exception exception)
            {
                GenericLog.GetInstance().WriteException(exception);
                // Exceptions from the base connect or the conversion become a 500 whose text
                // carries the exception message.
                result = StatusCode(500, string.Format("{0}: {1}", CakeResource.ErrorOcurred, exception.Message));
            }

            return result;
        }

        /// <summary>
        /// Sets the active user for a Kmanager session after connect
        /// </summary>
        /// <param name="sessionId">The id of the session</param>
        /// <param name="username">The username of the kmanager user</param>
        /// <returns>Returns true if the operation was successfully or false otherwise</returns>
        [DoneAll]
        [HttpGet, Route(SET_ACTIVE_USER)]
        public ObjectResult SetActiveUser(string sessionId, string username)
        {
            try
            {
                // A false result is turned into an exception so it leaves through the same logged
                // 500 path. A 200 response therefore always carries true.
                if (SessionManager.SetActiveUserForKMSession(sessionId, username))
                {
                    return StatusCode(200, true);
                }

                throw new Exception(ERROR_COULD_NOT_SET_KM_USER);
            }
            catch (Exception exception)
            {
                GenericLog.GetInstance().WriteException(exception);
                return StatusCode(500, string.Format("{0}: {1}", CakeResource.ErrorOcurred, exception.Message));
            }
        }

        [DoneAll]
        [HttpPost, Route(RELOAD_ONT)]
        public ObjectResult ReloadOntology()
        {
            DataStore dataStore = null;
            string error = string.Empty;

            try
            {
                string body;

                // Disposing the reader also disposes the request body stream, so the body can be
                // read only once in this request.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }

                dynamic requestBody = JsonConvert.DeserializeObject<object>(body);

                // The payload must have the shape {"body":{"sessionId":...}}. A missing member
                // fails at runtime and ends as a 500.
                string sessionId = requestBody.body.sessionId;

                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref error, typeof(SessionController)))
                {
                    // This still answers 200 when the session is not found or the base engine
                    // update fails; the body is then false.
                    return StatusCode(200,
                        SessionManager.GetSession(sessionId, out ServiceSession session) && session != null &&
                        BaseCakeSession.EngineConnectionManager.UpdateBaseEngine(session));
                }
                else
                {
                    return StatusCode(400, "Could not load base engine");
                }
            }
            catch (Exception exception)
            {
                GenericLog.GetInstance().WriteException(exception);
                return StatusCode(500, string.Format("{0}: {1}", KMResource.ErrorOcurred, exception.Message));
            }
        }

        /// <summary>
        /// Authenticates the user using Windows Authentication and connects to the CAKE-KM engine if the user is valid
        /// </summary>
        /// <returns>The user session to connect and the user ldap login</returns>
        [DoneAll]
        [HttpGet, Route(WINDOWS_AUTH)]
        public ObjectResult WindowsAuthentication()
        {
            ObjectResult client;
            try
            {
                var cakeProperties = CakeServicesSettings.Instance.cake_properties;

                // Enum.Parse throws when dbType in the settings is not a member name of the enum.
                // That exception ends as a 500.
                var connectionData = new CAKEConnectionData
                {
                    ConnectionType =
                        (Cake.ConnectionFactory.Enums.CAKEDBConnectionType) Enum.Parse(
                            typeof(Cake.ConnectionFactory.Enums.CAKEDBConnectionType), cakeProperties.dbType),
                    Server = cakeProperties.dbServer,
                    DataBase = cakeProperties.dbName,
                    User = cakeProperties.dbUser,
                    Password = cakeProperties.dbPassword,
                    UseWindowsAuthentication = cakeProperties.useWindowsAuthentication
                };

                // The name is null when the request carries no authenticated identity.
                var user = HttpContext.User.Identity.Name;
                if (user != null)
                {
                    // This calls the override above, so the response already carries the semantic
                    // names. The timeout is 600 seconds.
                    client = Connect(null, null, null, null, null, null, null, 600);

                    if (client != null)
                    {
                        if (client.StatusCode == 200)
                        {
                            dynamic userSession = client.Value;

                            bool externalUser = false;

                            if (SessionManager.GetSession(userSession.sessionId, out ServiceSession session) &&
                                session?.DataStore != null)
                            {
                                // When the session cannot be found, externalUser stays false and
                                // the reply reports Windows authentication as 1.
                                session.DataStore.Users.ValidateLdap(user, out externalUser);
                                session.Engine.SetActiveADUser(user, user);
                            }

                            // The wrapped result has no explicit status code. It pairs the session
                            // credentials with the connect payload.
                            client = new ObjectResult(
                                new
                                {
                                    session = new
                                    {
                                        type = USER,
                                        userName = user,
                                        password = string.Empty,
                                        useWindowsAuthentication = !externalUser ? 1 : 0
                                    },
                                    userSession
                                });
                        }
                    }
                    else
                    {
                        client = StatusCode(500,
                            string.Format("{0}: {1}", CakeResource.ErrorOcurred,
                                "Unexpected error when connecting. Please check log file"));
                    }
                }
                else
                {
                    // An unauthenticated caller gets false with no explicit status code, not an
                    // error.
                    client = new ObjectResult(false);
                }
            }
            catch (Exception exception)
            {
                client = StatusCode(500, string.Format("{0}: {1}", CakeResource.ErrorOcurred, exception.Message));
            }

            return client;
        }
    }
}
