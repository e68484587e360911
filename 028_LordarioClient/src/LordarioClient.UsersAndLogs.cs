/*
 * Manages the client side of user sessions, user and access administration, log reading,
 * annotation saving, SPARQL prefix handling and statement listing for databases stored as
 * Cassandra keyspaces. The current user comes from the name set by Connect, or else from the WCF
 * security context. Callers pass plain database names, and KEYSPACE_PFX is prepended before they
 * reach the user manager, log manager or Cassandra session; names coming back are stripped of it.
 * Most public members test the caller with HaveAccess or CheckLoggedUserAccess, delegate to
 * _userManager or _logManager, and trace any failure before rethrowing it as LordarioException
 * with the original as inner exception.
 */
namespace Lordario.Client
{
    using Cassandra;
    using Cassandra.Data.Linq;
    using CassandraUtils;
    using Lordario.Configuration;
    using Lordario.Dispatching;
    using Lordario.LogManagement;
    using Lordario.UserManagement;
    using Lordario.CNL.EN;
    using Lordario.CNL.DL;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
using System.Diagnostics;
using Lordario.CNL;
using Lordario.Graph;
    using WordKind = Lordario.CNL.EN.endict.WordKind;
    /// <summary>
    /// Lordario class client, implement all Lordario.Client interfaces.
    /// </summary>    
    public partial class LordarioClient : ILordarioClient, IUserManager, ILogManagerReader, IDisposable
    {

        /// <summary>
        /// Turns annotation records into serialized DL annotation axioms for one database. A null
        /// or empty list returns an empty list before any database or access check runs. Any
        /// failure, including a failed access check, is rethrown as an LordarioException carrying
        /// only the message, so the inner exception is not kept.
        /// </summary>
        private List<string> ExtractAnnotationsFromAnnotationStructure(string dbName, List<AnnotationResult> annotations)
        {
            if (annotations == null || annotations.Count == 0)
            {
                return new List<string>();
            }
            List<string> result = new List<string>();
            try
            {
                if (!this.IsDatabaseExist(dbName))
                {
                    throw new ArgumentException(String.Format("Database: {0} doesn't exists.", dbName));
                }
                this.CheckLoggedUserAccess(AccessLevel.Read, dbName);
                AnnotationManager annotationManager = new AnnotationManager();

                foreach (var ctx in annotations)
                {
                    // The initial Concept value is always overwritten by TryParse. Parsing ignores
                    // case, so "statement", "Statement" and "STATEMENT" all select the same kind;
                    // any other text stops the whole batch.
                    ARS.EntityKind subjectKind = ARS.EntityKind.Concept;
                    if (!Enum.TryParse<ARS.EntityKind>(ctx.SubjectType, true, out subjectKind))
                    {
                        throw new LordarioException("The subject type " + ctx.SubjectType + " is not known.");
                    }

                    string subject = ctx.Subject;
                    // A Statement subject is a full sentence, not a name. It is parsed from
                    // English into a DL tree using the prefix map of this keyspace, then
                    // serialized back to DL text.
                    if (subjectKind == ARS.EntityKind.Statement)
                    {
                        subject = this.tools.SerializeDLAst(this.tools.GetEN2DLAst(subject, false, true, getPfx2NsSource(KEYSPACE_PFX + dbName)), false);
                    }
                    else
                    {
                        if (subjectKind == ARS.EntityKind.Concept)
                        {
                            // Only lowercase leading articles are removed. "a cat" becomes "cat".
                            // "an apple" fails the "a " test because its second character is 'n',
                            // and then matches "an " to give "apple". "A cat" is left unchanged.
                            if (subject.StartsWith("a "))
                            {
                                subject = subject.Substring(2);
                            }
                            else if (subject.StartsWith("an "))
                            {
                                subject = subject.Substring(3);
                            }
                        }
                        // The English name is turned into a DL name for this keyspace. Object and
                        // data properties are converted with WordKind.Concept, and every other
                        // non-statement kind with WordKind.Role.
                        subject = dlEnConverter.DL(KEYSPACE_PFX + dbName, subject, subjectKind == ARS.EntityKind.ObjectProperty || subjectKind == ARS.EntityKind.DataProperty ? WordKind.Concept : WordKind.Role);
                    }
                    // Each record contributes one non-external W3C annotation. Its property name
                    // is converted to DL as a role, while the value and language pass through
                    // unchanged.
                    annotationManager.Add(subject, subjectKind.ToString(), new List<W3CAnnotation>() { new W3CAnnotation(true) { External = false, Language = ctx.Language, Type = dlEnConverter.DL(KEYSPACE_PFX + dbName, ctx.Property, WordKind.Role), Value = ctx.Value } });
                }

                // The manager groups axioms by key. Each axiom is wrapped alone in a paragraph and
                // serialized, so the result holds one DL string per axiom rather than one per
                // group.
                foreach (var kvp in annotationManager.getDLAnnotationAxioms(null))
                {
                    foreach (var dlaa in kvp.Value)
                    {
                        result.Add(this.tools.SerializeDLAst(new Lordario.CNL.DL.Paragraph(null) { Statements = new List<Lordario.CNL.DL.Statement>() { dlaa } }, false));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new LordarioException(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Both lists are converted before anything is saved, so a bad record in either list stops
        /// the save. The database existence and access checks run once for each list that is not
        /// empty. The Guid comes from SaveChangesDL, which is called with false as its last
        /// argument.
        /// </summary>
        public Guid SaveAnnotations(string dbName, List<AnnotationResult> annotationsToAdd, List<AnnotationResult> annotationsToRemove)
        {
            List<string> toAdd = ExtractAnnotationsFromAnnotationStructure(dbName, annotationsToAdd);
            List<string> toRemove = ExtractAnnotationsFromAnnotationStructure(dbName, annotationsToRemove);

            // Null and empty lists both convert to empty lists. For example, an empty add list
            // with one record to remove passes this check and only removes.
            if (toAdd.Count == 0 && toRemove.Count == 0)
            {
                throw new LordarioException("Nothing to save.");
            }

            return SaveChangesDL(dbName, toAdd.ToArray(), toRemove.ToArray(), false);            
        }

        /// <summary>
        /// Adds to a SPARQL query any prefix lines it lacks, and returns it unchanged when all are
        /// present. The default namespace line is prepended first, using "\r\n". Then each common
        /// prefix is prepended with "\n", so the last missing entry in _commonSparqlPrefixes ends
        /// up at the very top.
        /// </summary>
        public string FormatSparqlQuery(string dbName, string query)
        {
            // For a database whose default namespace is N, the line becomes "PREFIX : <N>".
            const string BASE_QUERY = "PREFIX : <{0}>";
            string baseQuery = String.Format(BASE_QUERY, GetDefaultNamespace(dbName));
            // This is a plain substring test, so the line counts as present wherever it occurs in
            // the text.
            if (!query.Contains(baseQuery))
            {
                query = baseQuery + "\r\n" + query;
            }

            foreach(string prefix in _commonSparqlPrefixes)
            {
                if (!query.Contains(prefix))
                {
                    query = prefix + "\n" + query;
                }
            }
            return query;
        }

        /// <summary> 
        /// Removes access for spesific database
        /// </summary>
        /// <param name="username">
        /// Username of user.
        /// </param>
        /// <param name="dbName">
        /// Specific database name.
        /// </param>
        public void RemoveUserAccess(string username, string dbName)
        {
            // Changing another user's access to a database requires Master on that database.
            const AccessLevel currenAccessLevel = AccessLevel.Master;
            try
            {
                // Three cases are refused: the caller targets themself, the target is a sysadmin,
                // or the caller's role and access do not reach Master. The public GetUserAccess
                // used here adds the keyspace prefix itself. These checks run before the
                // empty-name check below.
                if (username == GetLoggedInUsername() || _userManager.GetUserRole(username) == UserRole.sysadmin ||
                    !HaveAccess(GetUserRole(GetLoggedInUsername()), currenAccessLevel, GetUserAccess(GetLoggedInUsername(), dbName)))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                if (string.IsNullOrEmpty(dbName))
                {
                    throw new Exception("DbName cannot be empty");
                }

                // The user manager stores access under the prefixed keyspace name, never the plain
                // database name.
                this._userManager.RemoveUserAccess(username, KEYSPACE_PFX + dbName);
            }
            catch (Exception ex)
            {
                // Unlike the annotation extractor, this keeps the original exception as the inner
                // exception.
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(), ex);
            }

        }

        /// <summary>
        /// Checks if user is loged in.
        /// </summary>
        /// <returns>
        /// True if user is loged in, otherwise false.  
        /// </returns>
        public bool IsLoggedIn()
        {
            return GetLoggedInUsername() != null;
        }

        /// <summary>
        /// Gets the name of the currently logged user.
        /// </summary>
        /// <returns>
        /// Username of currently logged user.
        /// </returns>
        public string GetLoggedInUsername()
        {
            // The name set by Connect takes priority. Without it, a WCF call uses the primary
            // identity name and falls back to the Windows identity name. Outside a service call,
            // the method returns _username, which is null at that point.
            if (_username != null)
                return _username;

            if (ServiceSecurityContext.Current != null)
            {
                if (ServiceSecurityContext.Current.PrimaryIdentity.Name != null)
                    return ServiceSecurityContext.Current.PrimaryIdentity.Name;
                return ServiceSecurityContext.Current.WindowsIdentity.Name;
            }
            return _username;
        }

        /// <summary>
        /// Checks if user is loged in and returns username of logged user by out parameter.
        /// </summary>
        /// <param name="username">Usename of logged user</param>
        /// <returns>
        /// True if user is loged in, otherwise returns false and out username parametar is null.
        /// </returns>
        public bool IsLoggedIn(out string username)
        {
            // Username is null whenever the result is false, so callers can rely on the out value
            // matching the return.
            if (GetLoggedInUsername() == null)
            {
                username = null;
                return false;
            }
            username = GetLoggedInUsername();
            return true;
        }

        /// <summary>
        /// Provides the ability to connect to Lordario client. 
        /// </summary>
        /// <param name="username">Username of user.</param>
        /// <param name="password">Users password.</param>
        /// <returns>
        /// True if user is connected, otherwise false.
        /// </returns>
        public bool Connect(string username, string password)
        {
            try
            {
                string log = null;
                // Connecting as a different user first disconnects the current one. If the server
                // check or credentials then fail, the earlier user has already been disconnected
                // here. Reconnecting as the same user skips this step.
                if (GetLoggedInUsername() != null && GetLoggedInUsername() != username)
                {
                    Disconnect(GetLoggedInUsername());
                }
                // When the server is not ready, the log text it reports becomes the message of the
                // exception. The catch below then wraps it in a LordarioException.
                if (!IsLordarioServerReady(out log))
                {
                    throw new Exception(log);
                }
                if (_userManager.Connect(username, password))
                {
                    // _username is set only on success, so a false result leaves no explicit login
                    // behind.
                    _username = username;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Disconnects user from Lordario client.
        /// </summary>
        /// <param name="username">Username of user to disconnect.</param>
        public void Disconnect(string username)
        {
            // A name mismatch throws a plain Exception that is not wrapped or traced, unlike most
            // members here.
            if (GetLoggedInUsername() != username)
                throw new Exception("The user that you want to disconnect is not currently logged in.");

            Disconnect();
        }

        /// <summary>
        /// Disconnects user from Lordario client.        
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // Failures are traced and swallowed. _username is cleared only when the user
                // manager call succeeds, so after a failure the same user is still reported as
                // logged in.
                _userManager.Disconnect(GetLoggedInUsername());
                _username = null;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
            }

        }

        /// <summary>
        /// Creates the user.
        /// </summary>
        /// <param name="username">Username of user.</param>
        /// <param name="password">Users password.</param>
        /// <param name="role">The user role.</param>
        /// <returns>
        /// True if user is created, otherwise false.
        /// </returns>
        public bool CreateUser(string username, string password, UserRole role = UserRole.ontouser, string email = null)
        {
            try
            {
                // The caller's role is tested against sysadmin before any user is created.
                if (!HaveAccess(UserRole.sysadmin, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                bool result = this._userManager.CreateUser(username, password, role, email);

                // Master access for all admins is reapplied across every prefixed keyspace, but
                // only when creation reports success.
                if (result)
                    AddMasterAccessForAdmins();  

                return result;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Gives every admin Master access on every keyspace in the cluster metadata whose name
        /// starts with KEYSPACE_PFX. The admin list is read once. Keyspace names are passed already
        /// prefixed because they come from the cluster itself.
        /// </summary>
        private void AddMasterAccessForAdmins()
        {
            IEnumerable<string> admins = _userManager.GetAdmins();

            foreach (var keyspace in traceingCluster.Metadata.GetKeyspaces())
            {
                if (keyspace.StartsWith(KEYSPACE_PFX))
                {
                    AddAccessToKeyspaceForUsers(keyspace, AccessLevel.Master, admins);
                }
            }
        }

        

        /// <summary>
        /// Deletes user.
        /// </summary>
        /// <param name="username">Username of user to be deleted.</param>
        /// <returns>
        /// True if user is deleted, otherwise false.
        /// </returns>
        public bool DeleteUser(string username)
        {
            try
            {
                // Deleting a user requires the caller's role to pass the sysadmin test.
                if (!HaveAccess(UserRole.sysadmin, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.DeleteUser(username);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }

        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="username">Username of user.</param>
        /// <param name="oldPassword">Users old password.</param>
        /// <param name="newPassword">Users new password</param>
        /// <returns>
        /// True if password is changed, otherwise false.
        /// </returns>
        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            try
            {
                // Only your own password can be changed this way, and the caller's role must pass
                // the test against UserRole.none. The old password is checked by the user manager,
                // not here.
                if (!HaveAccess(UserRole.none, GetUserRole(GetLoggedInUsername())) || username != GetLoggedInUsername())
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.ChangePassword(username, oldPassword, newPassword);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Add access to database for specific user access level.
        /// </summary>
        /// <param name="username">
        /// Username of user.
        /// </param>
        /// <param name="accessLevel">
        /// Specific access level.
        /// </param>
        /// <param name="dbName">
        /// Specific database name.
        /// </param>
        public void SetUserAccess(string username, AccessLevel accessLevel, string dbName)
        {
            try
            {

                // These are the same refusal rules as RemoveUserAccess: no self-change, no changes
                // to sysadmins, and the caller must have Master on the database.
                if (username == GetLoggedInUsername() || _userManager.GetUserRole(username) == UserRole.sysadmin ||
                     !HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.Master, GetUserAccess(GetLoggedInUsername(), dbName)))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }

                if (string.IsNullOrEmpty(dbName))
                {
                    throw new Exception("DbName cannot be empty");
                }
                // GetDatabases yields plain names, so dbName is compared before the prefix is
                // added. A database the caller cannot list is treated as missing.
                if (!GetDatabases().ToList().Contains(dbName))
                {
                    throw new Exception(string.Format("The database {0} do not exists or you do not have access to it.", dbName));
                }
                this._userManager.SetUserAccess(username, accessLevel, KEYSPACE_PFX + dbName);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// Gets the databases and access that user have.
        /// </summary>
        /// <param name="username">
        /// Username of user.
        /// </param>
        public AccessLevel? GetUserAccess(string username, string dbName)
        {
            try
            {
                // Asking about your own access skips the check. Asking about someone else requires
                // Read on that database. The caller's own access is read straight from
                // _userManager, because calling this public method again would recurse.
                if (username != GetLoggedInUsername() &&
                    !HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.Read, this._userManager.GetUserAccess(GetLoggedInUsername(), KEYSPACE_PFX + dbName)))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.GetUserAccess(username, KEYSPACE_PFX + dbName);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// Resets the password of a user.
        /// </summary>
        /// <param name="username">      
        /// Username of user.
        /// </param>
        /// <param name="newPassword">
        /// New users password.
        /// </param>
        /// <returns></returns>
        public bool ResetPassword(string username, string newPassword)
        {
            try
            {
                // This passes when the caller is a sysadmin or is resetting their own password. No
                // old password is required.
                if (!HaveAccess(UserRole.sysadmin, GetUserRole(GetLoggedInUsername())) && username != GetLoggedInUsername())
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return _userManager.ResetPassword(username, newPassword);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);

            }
        }

        /// <summary>
        /// Gets the databases and access that user have.
        /// </summary>
        /// <param name="username">
        /// Username of user.
        /// </param>
        public List<DbNameAccess> GetDbNamesAccessForUser(string username)
        {
            try
            {
                // Users may list their own databases. Listing another user's requires the caller's
                // role to pass the guest test.
                if (username != GetLoggedInUsername() && !HaveAccess(UserRole.guest, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                // The first KEYSPACE_PFX.Length characters are cut off, so a stored name made of
                // the prefix followed by "sales" comes back as "sales". A stored name shorter than
                // the prefix makes Remove throw, and that error is wrapped below.
                return _userManager.GetDbNamesAccessForUser(username).Select(x => new DbNameAccess() { DbName = x.DbName.Remove(0, KEYSPACE_PFX.Length), Access = x.Access }).ToList();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Gets the users and their access for specific database.
        /// </summary>
        /// <param name="dbName">
        /// Name of database.
        /// </param>
        public List<DbNameUserAccess> GetUsersAccessForDbName(string dbName)
        {
            try
            {
                // The caller needs Read on the database. The prefix is added for the lookup and
                // stripped again from every returned row.
                if (!HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.Read, GetUserAccess(GetLoggedInUsername(), dbName)))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return _userManager.GetUsersAccessForDbName(KEYSPACE_PFX + dbName).Select(x => new DbNameUserAccess() { DbName = x.DbName.Remove(0, KEYSPACE_PFX.Length), Username = x.Username, Access = x.Access }).ToList();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }

        }

        /// <summary>
        /// Sets user role.
        /// </summary>
        /// <param name="username">Username of user.</param>
        /// <param name="role">User role.</param>
        public void SetUserRole(string username, UserRole role)
        {
            try
            {
                // A sysadmin cannot change their own role, and only callers who pass the sysadmin
                // test can change anyone's.
                if (username == GetLoggedInUsername() || !HaveAccess(UserRole.sysadmin, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                _userManager.SetUserRole(username, role);
                // Promotion to sysadmin also grants Master on every prefixed keyspace in one
                // batch. The names stay prefixed because they go directly to _userManager. For
                // other roles no access entries are changed here.
                if (role == UserRole.sysadmin)
                {
                    List<DbNameUserAccess> dbAccesses = new List<DbNameUserAccess>();
                    foreach (var keyspace in this.traceingCluster.Metadata.GetKeyspaces())
                    {
                        if (keyspace.StartsWith(KEYSPACE_PFX))
                            dbAccesses.Add(new DbNameUserAccess { Access = AccessLevel.Master, DbName = keyspace, Username = username });
                    }
                    _userManager.SetUsersAccess(dbAccesses);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Gets user role.
        /// </summary>
        /// <param name="username">Username of user .</param>
        /// <returns>Role of user.</returns>
        public UserRole GetUserRole(string username)
        {
            try
            {
                // The caller's role is read from _userManager directly, because calling this
                // public method for the caller would recurse without end.
                if (GetLoggedInUsername() != username && !HaveAccess(UserRole.guest, this._userManager.GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.GetUserRole(username);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);

            }
        }

        /// <summary>
        /// Gets all users.
        /// </summary>
        public List<User> GetUsers()
        {
            try
            {
                // Listing all users requires the caller's role to pass the guest test.
                if (!HaveAccess(UserRole.guest, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.GetUsers();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Checks if username exists
        /// </summary>
        /// <param name="username">Username of user.</param>
        /// <returns>True if user if exsits, otherwise false</returns>
        public bool IsUserExist(string username)
        {
            try
            {
                // Users may check their own name; checking any other name requires the sysadmin
                // test.
                if (GetLoggedInUsername() != username
                    && !HaveAccess(UserRole.sysadmin, GetUserRole(GetLoggedInUsername())))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }
                return this._userManager.IsUserExist(username);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Checks every entry with the same rules as SetUserAccess, then writes them all in one
        /// call. Nothing is stored unless every entry passes, and an empty list goes straight
        /// through. The caller's role is fetched once, before the loop.
        /// </summary>
        public void SetUsersAccess(List<DbNameUserAccess> dbNameUserAccesses)
        {
            try
            {
                var logginUserRole = GetUserRole(GetLoggedInUsername());
                foreach (var dbNameUserAccess in dbNameUserAccesses)
                {

                    if (dbNameUserAccess.Username == GetLoggedInUsername() || _userManager.GetUserRole(dbNameUserAccess.Username) == UserRole.sysadmin ||
                        !HaveAccess(logginUserRole, AccessLevel.Master, GetUserAccess(GetLoggedInUsername(), dbNameUserAccess.DbName)))
                    {
                        throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                    }

                    if (string.IsNullOrEmpty(dbNameUserAccess.DbName))
                    {
                        throw new Exception("DbName cannot be empty");
                    }

                    // The caller's objects are changed in place to hold prefixed names. If a later
                    // entry is refused, the entries already processed keep their prefixed names.
                    dbNameUserAccess.DbName = KEYSPACE_PFX + dbNameUserAccess.DbName;
                }
                _userManager.SetUsersAccess(dbNameUserAccesses);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        public void DeleteAccessToDatabase(string dbName)
        {
            try
            {
                // Removing all access to a database requires the caller to have Master on it. The
                // empty-name check runs only after this test.
                if (!HaveAccess(GetUserRole(GetLoggedInUsername()), AccessLevel.Master, GetUserAccess(GetLoggedInUsername(), dbName)))
                {
                    throw new UnauthorizedAccessException(string.Format("User {0} does not have access", GetLoggedInUsername()));
                }

                if (string.IsNullOrEmpty(dbName))
                {
                    throw new Exception("DbName cannot be empty");
                }

                _userManager.DeleteAccessToDatabase(dbName);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }

        /// <summary>
        /// Forwards to the log manager through its writer interface. The database name is passed
        /// exactly as given, and added and deleted default to null when an action has no content.
        /// </summary>
        private void WriteLog(string dbName, string userName, Guid processId, string action, string added = null, string deleted = null)
        {
            (_logManager as ILogManagerWriter).WriteLog(dbName, userName, processId, action, added, deleted);
        }

        public Log GetLastLog(string dbName)
        {
            try
            {
                this.CheckLoggedUserAccess(AccessLevel.Read, dbName);
                // The caller needs Read on the database. The log is then looked up under the
                // prefixed keyspace name.
                return (_logManager as ILogManagerReader).GetLastLog(String.Format("{0}{1}", KEYSPACE_PFX, dbName));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// This paged overload passes pageIndex and pageSize through unchanged, so their meaning
        /// and bounds are set by the log manager.
        /// </summary>
        public List<Log> ReadLogs(string dbName, int pageIndex, int pageSize, DateTimeOffset sinceDateTimeLog, DateTimeOffset? toDateTimeLog = null)
        {
            try
            {
                this.CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return (_logManager as ILogManagerReader).ReadLogs(String.Format("{0}{1}", KEYSPACE_PFX, dbName), pageIndex, pageSize, sinceDateTimeLog, toDateTimeLog);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// This overload selects logs by time, with an optional maximum count and an optional end
        /// time. Null values are passed through for the log manager to handle.
        /// </summary>
        public List<Log> ReadLogs(string dbName, DateTimeOffset sinceDateTimeLog, int? maxResults = null, DateTimeOffset? toDateTimeLog = null)
        {
            try
            {
                this.CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return (_logManager as ILogManagerReader).ReadLogs(String.Format("{0}{1}", KEYSPACE_PFX, dbName), sinceDateTimeLog, maxResults, toDateTimeLog);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// The access check and the lookup run inside the try, so failures at that point are
        /// wrapped like the other log readers.
        /// </summary>
        public IEnumerable<Log> GetLogs(string dbName)
        {
            try
            {
                this.CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return (_logManager as ILogManagerReader).GetLogs(String.Format("{0}{1}", KEYSPACE_PFX, dbName));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString(dbName));
                throw new LordarioException(ex.GetXmlString(dbName), ex);
            }
        }

        /// <summary>
        /// Releases the user manager and shuts down the tracing cluster, each only when it is not
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (_userManager != null)
            {
                _userManager.Dispose();
            }
            if (traceingCluster != null)
            {
                traceingCluster.Shutdown(-1);
            }
        }

        /// <summary>
        /// Expects an already prefixed keyspace name. It reads rows of one statement type, or all
        /// rows when the type is null, with Quorum consistency, and turns each row into a
        /// StatementResult. The prefix is removed again only to look up the default namespace.
        /// </summary>
        private List<StatementResult> _getStatements(string dbName, StatementType? statementsType)
        {
            List<Splitting.Cassandra.knowledge_by_sentence> statementsFromDB = new List<Splitting.Cassandra.knowledge_by_sentence>();

            if (statementsType != null)
            {
                String kind = null, kind2 = null;
                // Each statement type maps to one stored kind code, except Rule, which covers two
                // codes. _distributeStatement performs the reverse mapping, so the two switches
                // must stay in step.
                switch (statementsType.Value)
                {
                    case StatementType.Concept: kind = "SC"; break;
                    case StatementType.Constraint: kind = "C"; break;
                    case StatementType.Instance: kind = "SI"; break;
                    case StatementType.Role: kind = "SR"; break;
                    case StatementType.Rule: kind = "AR"; kind2 = "RU"; break;
                    default: throw new ArgumentException(Enum.GetName(typeof(StatementType), statementsType) + " is unsupported.");
                }
                // kind is not part of the table's key for this query, so AllowFiltering is needed
                // and the filter scans the table.
                statementsFromDB = tracingSession.GetTable<Splitting.Cassandra.knowledge_by_sentence>(null, dbName).Where(kbs => kbs.kind == kind).AllowFiltering().SetConsistencyLevel(ConsistencyLevel.Quorum).Execute().ToList();
                // For Rule, the "RU" rows are appended after the "AR" rows, so results are grouped
                // by code rather than interleaved.
                if (kind2 != null)
                {
                    var statementsFromDB2 = tracingSession.GetTable<Splitting.Cassandra.knowledge_by_sentence>(null, dbName).Where(kbs => kbs.kind == kind2).AllowFiltering().SetConsistencyLevel(ConsistencyLevel.Quorum).Execute().ToList();
                    statementsFromDB.AddRange(statementsFromDB2);
                }
            }
            else
            {
                // With no type given, every row in the table is read without filtering.
                statementsFromDB = tracingSession.GetTable<Splitting.Cassandra.knowledge_by_sentence>(null, dbName).SetConsistencyLevel(ConsistencyLevel.Quorum).Execute().ToList();
            }

            var res = new List<StatementResult>();
            string dbDefaultNamespace = GetDefaultNamespace(dbName.Replace(KEYSPACE_PFX, ""));
            foreach (var stmntDL in statementsFromDB)
            {
                // Each row yields exactly one result, in the order the rows were read.
                res.Add(_distributeStatement(dbName, dbDefaultNamespace, stmntDL));
            }

            return res;
        }
        /// <summary>
        /// Builds the English result for one stored row. The kind code becomes a StatementType, the
        /// typed element names are collected, and the stored DL expression is rendered as English.
        /// </summary>
        private StatementResult _distributeStatement(string dbName, string dbDefaultNamespace, Splitting.Cassandra.knowledge_by_sentence stmntDL)
        {
            StatementType type;
            switch (stmntDL.kind)
            {
                case "SC": type = StatementType.Concept; break;
                case "SI": type = StatementType.Instance; break;
                case "C": type = StatementType.Constraint; break;
                case "SR": type = StatementType.Role; break;
                case "AR":
                case "RU": type = StatementType.Rule; break;
                // A kind code missing from the mapping, including a null one, stops the whole
                // listing, because _getStatements does not catch this exception.
                default: throw new ArgumentException("Internal error while retrieving statements.");
            }
            var concepts = new HashSet<string>();
            var roles = new HashSet<string>();
            var dataRoles = new HashSet<string>();
            var instances = new HashSet<string>();

            // Elements are tagged by a two-character prefix, for example "C:x" goes to concepts
            // and "I:x" to instances. Each name is converted to English, with true passed only for
            // instances. The sets drop duplicates, and elements with any other tag are ignored.
            foreach (var elem in stmntDL.elements)
            {
                if (elem.StartsWith("C:"))
                    concepts.Add(dlEnConverter.EN(dbName, elem.Substring(2), false, WordKind.Role));
                if (elem.StartsWith("I:"))
                    instances.Add(dlEnConverter.EN(dbName, elem.Substring(2), true, WordKind.Role));
                if (elem.StartsWith("R:"))
                    roles.Add(dlEnConverter.EN(dbName, elem.Substring(2), false, WordKind.Role));
                if (elem.StartsWith("D:"))
                    dataRoles.Add(dlEnConverter.EN(dbName, elem.Substring(2), false, WordKind.Role));
            }
            // The stored expression is parsed into a DL tree, and the visitor rewrites it with the
            // database's default namespace before rendering. Only the first statement of the
            // parsed paragraph is turned into English.
            var par = this.tools.GetDLAst(stmntDL.expression, true);
            new RemoveDefaultPfxVisitor(null, dbDefaultNamespace).Visit(par);
            string en = this.tools.GetENDLFromAst(par.Statements.First(), false, getNs2PfxSource(dbName));
            
            return new StatementResult()
            {
                Statement = en,
                Concepts = concepts,
                Instances = instances,
                Roles = roles,
                DataRoles = dataRoles,
                Type = type
            };
        }

        /// <summary>
        /// Requires Read on the database and lists statements of every type under the prefixed
        /// keyspace name.
        /// </summary>
        public List<StatementResult> GetStatements(string dbName)
        {
            try
            {
                CheckLoggedUserAccess(AccessLevel.Read, dbName);
                return _getStatements(KEYSPACE_PFX + dbName, null);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.GetXmlString());
                throw new LordarioException(ex.GetXmlString(), ex);
            }
        }
    }
}
