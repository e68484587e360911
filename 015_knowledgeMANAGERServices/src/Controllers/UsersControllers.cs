/*
 * Exposes HTTP endpoints to list, create, edit and delete users, and to set the languages each
 * user may use. Every action first passes the session id to SessionManager.CheckRequestParameters,
 * which supplies the DataStore whose Engine and Users objects do the lookups, validation and
 * changes. The POST actions read a JSON body whose fields sit under a top-level body property.
 * After a change they save the user and append a line to the CRUD log naming the acting session
 * user. Three of the four POST actions then answer by calling GetUsers, so the client gets the
 * refreshed list. A rejected session gives 400, an unknown user gives 404 in two actions, and
 * failures or exceptions give 500 with a resource message.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using knowledgeMANAGER.Services.Properties;
using knowledgeMANAGER.Services.Utils;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static Cake.Engine.PermisionExTensions;
using Permission = Cake.Engine.Permission;

namespace knowledgeMANAGER.Services.Controllers
{
    /// <summary>
    /// Routes are declared per action with bare names such as getUsers, and no route prefix is
    /// applied at class level.
    /// </summary>
    public class UsersControllers : Controller
    {
        /// <summary>
        /// Gets the list of users that are not removed, with their available languages
        /// </summary>
        /// <param name="sessionId">Session identifier</param>
        /// <returns>Object result with the data and state</returns>
        [HttpGet, Route("getUsers")]
        public ObjectResult GetUsers(string sessionId)
        {
            // dbModel starts null and is filled through the ref argument of
            // CheckRequestParameters; it is only dereferenced once that call has returned true.
            ObjectResult result = null;
            DataStore dbModel = null;
            string outMessage = string.Empty;

            try
            {
                // CheckRequestParameters validates the session and, by ref, sets the DataStore and
                // any error text used by the 400 branch.
                if (Cake.Services.Core.Managers.SessionManager.CheckRequestParameters(sessionId,
                    ref dbModel, ref outMessage, typeof(Cake.Services.Core.Controllers.SessionController)))
                {
                    //Check basic login params and basic DB info. If OK, then, process
                    List<object> listdata = new List<object>();
                    // Removed users are filtered out; every other state is listed. With no users
                    // left, the loop is skipped and the response is 200 with an empty array.
                    IEnumerable<User> listUsers = dbModel.Engine.Users.Values.Where(
                        u => u.State != Cake.Engine.Enums.CAKEElementState.Removed);

                    if (listUsers != null && listUsers.Count() > 0)
                    {
                        foreach (User user in listUsers)
                        {
                            // The language list is computed per user, with the second argument
                            // being the negation of CAKEEngine.IsImola.
                            var userLanguages = dbModel.Engine.GetLanguagesAvailableForUser(user, !CAKEEngine.IsImola);
                            // Each entry is an anonymous object, so the JSON element carries a
                            // user field and a languages field side by side.
                            listdata.Add(new { user, languages = userLanguages });
                        }
                    }

                    result = this.StatusCode(200, listdata);
                }
                else
                {
                    // Prefers the message written by the session check, and falls back to the
                    // generic bad-parameters text when none was set.
                    result = this.StatusCode(400, String.IsNullOrEmpty(outMessage) ? Resource.ErrorBadParameters : outMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged before the 500 reply, which carries only the message
                // prefixed by the generic error text.
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Updates the attributes of a user
        /// </summary>
        /// <returns>Object result with the data and state</returns>
        [HttpPost, Route("setUserAttributes")]
        public ObjectResult SetUserAttributes()
        {
            DataStore dbModel = null;
            string outMessage = string.Empty;
            ObjectResult result;

            try
            {
                string body;
                // The body is read whole as text because the fields are taken from a dynamic JSON
                // object, not from model binding.
                using (var reader = new System.IO.StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }
                // Expects a shape like {"body":{"sessionId":...,"userId":5,...}}; missing fields
                // come back as null, and a missing userId fails the int conversion, which ends in
                // the 500 catch branch.
                var body2 = JsonConvert.DeserializeObject<dynamic>(body).body;
                string sessionId = body2.sessionId;
                int userId = body2.userId;
                string username = body2.username;
                string login = body2.login;
                string password = body2.password;
                string password2 = body2.password2;
                string role = body2.role;

                if (Cake.Services.Core.Managers.SessionManager.CheckRequestParameters(sessionId,
                    ref dbModel, ref outMessage, typeof(Cake.Services.Core.Controllers.SessionController)))
                {
                    //Check basic login params and basic DB info. If OK, then, process
                    User user = dbModel.Engine.UserFromCode(userId);

                    if (user != null)
                    {
                        // When both password fields are left empty, the stored password is
                        // decrypted into both of them. The pair then matches, and validation and
                        // update see the current password instead of an empty one.
                        if (String.IsNullOrEmpty(password) && String.IsNullOrEmpty(password2))
                        {
                            password = RSACryptography.Decrypt(user.Password);
                            password2 = RSACryptography.Decrypt(user.Password);
                        }

                        // The role string is turned into the Permission handed to UpdateUser, with
                        // (Permission)8 given as the second argument.
                        Permission expectedPermission = GetExpectedPermissionPermission_Smart(role, (Permission)8);

                        bool boolvalidate = dbModel.Users.ValidateUsers(user, username, login, password, password2, role);
                        // The && short-circuit means UpdateUser runs only when ValidateUsers has
                        // accepted the values.
                        bool boolUpdated = boolvalidate && dbModel.Users.UpdateUser(user, username, login, password, password2, expectedPermission);

                        if (boolUpdated)
                        {
                            // Saving happens only after a successful update, so a rejected edit
                            // leaves the stored user untouched.
                            user.Save(true);

                            Cake.Services.Core.DataModel.ServiceSession session;
                            // The session is fetched again only to obtain the acting user's name
                            // for the audit line.
                            Cake.Services.Core.Managers.SessionManager.GetSession(sessionId, out session);
                            // Timestamps are written month first with a 24-hour clock, followed by
                            // the actor and the target user's name.
                            Utils.CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has updated the user with name '" + user.Name + "'.");
                            // Success reuses GetUsers, so the reply has the same shape and status
                            // rules as the getUsers endpoint.
                            result = GetUsers(sessionId);
                        }
                        else
                            result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, outMessage));
                    }
                    else
                        result = this.StatusCode(404, Resource.ErrorBadParameters);
                }
                else
                {
                    result = this.StatusCode(400, String.IsNullOrEmpty(outMessage) ? Resource.ErrorBadParameters : outMessage);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Creates a new user
        /// </summary>
        /// <returns>Object result with the data and state</returns>
        [HttpPost, Route("setNewUser")]
        public ObjectResult POSTNewuser()
        {
            DataStore dbModel = null;
            string outMessage = string.Empty;
            ObjectResult result;

            try
            {
                string body;
                using (var reader = new System.IO.StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }

                var body2 = JsonConvert.DeserializeObject<dynamic>(body).body;
                string sessionId = body2.sessionId;

                // The name is read from the usuario field, whereas setUserAttributes reads
                // username.
                string username = body2.usuario;
                string login = body2.login;
                string role = body2.role;
                string password = body2.password;

                if (Cake.Services.Core.Managers.SessionManager.CheckRequestParameters(sessionId,
                    ref dbModel, ref outMessage, typeof(Cake.Services.Core.Controllers.SessionController)))
                {
                    User user = null;
                    //Check basic login params and basic DB info. If OK, then, process
                    bool boolvalidate = dbModel.Users.ValidateUsers(null, username, login, password, password, role);

                    if (boolvalidate)
                    {
                        Permission expectedPermission = GetExpectedPermissionPermission_Smart(role, (Permission)8);

                        // InsertUser returns the created user through the out parameter, and only
                        // then is it saved and logged.
                        if (dbModel.Users.InsertUser(username, login, password, password, expectedPermission, out user))
                        {
                            if (user != null)
                                user.Save(true);

                            Cake.Services.Core.DataModel.ServiceSession session;
                            Cake.Services.Core.Managers.SessionManager.GetSession(sessionId, out session);
                            Utils.CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has created a new user with name '" + user.Name + "'.");
                        }

                        // The refreshed list is returned even when InsertUser reports false, so a
                        // failed insert still yields the GetUsers result.
                        result = GetUsers(sessionId);
                    }
                    else
                    {
                        // Validation failure is reported as 500 with the dedicated validate-user
                        // message.
                        result = this.StatusCode(500, Resource.ErrorValidateUser);
                    }
                }
                else
                {
                    result = this.StatusCode(400, String.IsNullOrEmpty(outMessage) ? Resource.ErrorBadParameters : outMessage);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Deletes a user that has no open session
        /// </summary>
        /// <returns>Object result with the data and state</returns>
        [HttpPost, Route("deleteUser")]
        public ObjectResult RemoveUser()
        {
            ObjectResult result = null;
            DataStore dbModel = null;
            string outMessage = string.Empty;

            try
            {
                string body;
                using (var reader = new System.IO.StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }

                var body2 = JsonConvert.DeserializeObject<dynamic>(body).body;
                string sessionId = body2.sessionId;
                int userId = body2.userId;

                if (Cake.Services.Core.Managers.SessionManager.CheckRequestParameters(sessionId,
                    ref dbModel, ref outMessage, typeof(Cake.Services.Core.Controllers.SessionController)))
                {
                    User user = dbModel.Engine.UserFromCode(userId);
                    // Deletion is allowed only for an existing user with no open session. An
                    // unknown id and an open session both fall to the 500 branch below.
                    if (user != null && !Cake.Services.Core.Managers.SessionManager.IsUserSessionOpened(user.Name))
                    {
                        // Logging and the final Save run only when DeleteUser reports success.
                        if (dbModel.Users.DeleteUser(user))
                        {
                            Cake.Services.Core.DataModel.ServiceSession session;
                            Cake.Services.Core.Managers.SessionManager.GetSession(sessionId, out session);
                            Utils.CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has deleted the user with name '" + user.Name + "'.");

                            if (user != null)
                                user.Save(true);
                        }

                        // As in creation, the list is returned whether or not DeleteUser
                        // succeeded.
                        result = GetUsers(sessionId);
                    }
                    else
                        result = this.StatusCode(500, String.IsNullOrEmpty(outMessage) ? Resource.ErrorUserSessionOpened : outMessage);
                }
                else
                {
                    result = this.StatusCode(400, String.IsNullOrEmpty(outMessage) ? Resource.ErrorBadParameters : outMessage);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Sets the languages of a user
        /// </summary>
        /// <returns>Object result with the data and state</returns>
        [HttpPost, Route("setUserLanguages")]
        public ObjectResult POSTUserlanguages()
        {
            ObjectResult result = null;
            DataStore dbModel = null;
            string outMessage = string.Empty;

            try
            {
                string body;
                using (var reader = new System.IO.StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }

                var body2 = JsonConvert.DeserializeObject<dynamic>(body).body;
                string sessionId = body2.sessionId;
                int userId = body2.userId;
                // The dynamic languages array is serialized and read back to get a plain int
                // array, e.g. [1,3] becomes {1,3}. A missing field yields null here, and the loop
                // below then throws into the 500 branch.
                int[] jclanguages = JsonConvert.DeserializeObject<int[]>(JsonConvert.SerializeObject(body2.languages));

                if (Cake.Services.Core.Managers.SessionManager.CheckRequestParameters(sessionId,
                    ref dbModel, ref outMessage, typeof(Cake.Services.Core.Controllers.SessionController)))
                {
                    List<Language> languages = new List<Language>();

                    //Check basic login params and basic DB info. If OK, then, process
                    User user = dbModel.Engine.UserFromCode(userId);

                    if (user != null)
                    {
                        foreach (var i in jclanguages)
                        {
                            // Each integer is resolved through LanguageFromJC, and the result is
                            // added in request order.
                            Language l = dbModel.Engine.LanguageFromJC(i);
                            languages.Add(l);
                        }

                        // IMO_User2Languages applies the whole list at once. On false the method
                        // returns 500 immediately, skipping Save and the log line.
                        bool ok = user.Engine.BuiltInRules.IMO_User2Languages(user, languages);
                        if (!ok)
                            return this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, outMessage));
                        user.Save(true);

                        Cake.Services.Core.DataModel.ServiceSession session;
                        Cake.Services.Core.Managers.SessionManager.GetSession(sessionId, out session);
                        Utils.CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has edited the languages of the user with name '" + user.Name + "'.");
                        // Unlike the other POST actions, this one answers with the resolved
                        // language list instead of the user list.
                        result = this.StatusCode(200, languages);
                    }
                    else
                        result = this.StatusCode(404, Resource.ErrorBadParameters);
                }
                else
                {
                    result = this.StatusCode(400, String.IsNullOrEmpty(outMessage) ? Resource.ErrorBadParameters : outMessage);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                // Any exception, including a malformed body or failed conversion, ends here as
                // 500.
                result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }
    }
}
