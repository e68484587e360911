/*
 * Manages user accounts and per-database access grants over a table storage data source, and
 * passes password hashing to an injected operator. Usernames are lowercased before use. Account
 * rows are found by a partition key built from an MD5 hash of the lowercased name, while access
 * rows are keyed by the plain lowercased name and the database name. Several lookups that find a
 * user also save a refreshed last_activity_date, so they are writes as well as reads.
 */
using System.Security;
using Lordario.UserManagement.Cassandra.Entities;
using Lordario.UserManagement.Entities;
using Lordario.UserManagement.Passwords;

namespace Lordario.UserManagement
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;
	using System.Text.RegularExpressions;

	public class UserManager : IUserManager
	{
		#region Static Members

		/// <summary>
		/// ValidatePassword enforces this for CreateUser, ChangePassword and ResetPassword, and a
		/// password of exactly 5 characters is accepted.
		/// </summary>
		public const int MIN_PASSWORD_LENGTH = 5;

	    private IPasswordOperator _passwordOperator;
	    /// <summary>
	    /// Accepts any text with at least one character on each side of an '@'; the match is
	    /// greedy, so "a@b@c" also passes.
	    /// </summary>
	    private static Regex emailValidatorRGX = new Regex(@"^(.+)(@)(.+)$", RegexOptions.Compiled);
        private ITableStorageDataSource _cassandraTableStorageDataSource;

		#endregion Static Members

		public UserManager (IPasswordOperator passwordOperator, ITableStorageDataSource tableStorageDataSource)
		{
		    _passwordOperator = passwordOperator;
		    _cassandraTableStorageDataSource = tableStorageDataSource;
		}

		#region Private Methods

		private bool CheckPassword(string password, 
			string dbSalt, 
			string dbPassword)
		{
		    // The stored salt is passed by ref; if it is null, EncodePassword substitutes a newly
		    // generated salt, so the comparison is made against a hash built with a fresh salt.
		    return EncodePassword(password, ref dbSalt) == dbPassword;
		}

		private void DeleteAccount(Iuser_entity userEntity)
		{
		    _cassandraTableStorageDataSource.Delete(userEntity);
		}

        /// <summary>
        /// Only db_name and username are set because together they form the row's key.
        /// </summary>
        private void DeleteUserAcces(string username, DbNameAccess itemToDelete)
        {
            _cassandraTableStorageDataSource.Delete(new db_name_user_entity()
            {
                db_name = itemToDelete.DbName,
                username = username
            });
        }

        /// <summary>
        /// A null salt is replaced by a new one and written back through ref, which is how the
        /// create, change and reset paths get the salt they store beside the hash. A salt that is
        /// not null is used unchanged for verification.
        /// </summary>
        private string EncodePassword(string password, ref string salt)
        {
            if (salt == null)
            {
                salt = _passwordOperator.GenerateSalt();
            }
            return _passwordOperator.EncodePassword(password, salt);
        }

        /// <summary>
        /// Returns null for a blank name or a missing row. A user that is found gets
        /// last_activity_date set to now and saved, so this lookup also writes.
        /// </summary>
        private Iuser_entity GetUser(string username)
		{
			if (String.IsNullOrWhiteSpace(username))
			{
				return null;
			}

			username = username.ToLower();

		    var partitionKey = GetPartitionKeyFromUsername(username);
		    var userEntitiy = _cassandraTableStorageDataSource.GetUsers(partitionKey.ToString()).FirstOrDefault();
		    if (userEntitiy == null)
		    {
		        return null;
		    }

            userEntitiy.last_activity_date = DateTimeOffset.UtcNow;
            _cassandraTableStorageDataSource.Update(userEntitiy);

		    return userEntitiy;
		}

        /// <summary>
        /// UnicodeEncoding yields UTF-16 little-endian bytes, and MD5 returns exactly the 16 bytes
        /// a Guid needs. Callers lowercase the name first, so "Bob" and "bob" map to the same key,
        /// and the Guid's string form becomes the user_entity partition key.
        /// </summary>
        private Guid GetPartitionKeyFromUsername(string username)
        {
            var usernameBytes = new UnicodeEncoding().GetBytes(username);
            var md5CryptoService = new MD5CryptoServiceProvider();
            var hash = md5CryptoService.ComputeHash(usernameBytes);
            var md5Hidden = new Guid(hash);
            return md5Hidden;
        }

		/// <summary>
		/// Expects a name that is already lowercased, which SetUserRole provides, and throws
		/// LordarioUserNotFoundException when no row exists.
		/// </summary>
		private void UpdateUserRole(string username, UserRole role)
		{
            var user = _cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault();

			if (user == null)
				throw new LordarioUserNotFoundException(username);

            user.role = (int)role;
            _cassandraTableStorageDataSource.Update(user);
        }

	    private bool ValidateEmail(string email)
	    {
            return emailValidatorRGX.IsMatch(email);
        }

		/// <summary>
		/// Lowercases the caller's username through ref, so access rows use the same casing as the
		/// account lookup. It throws ArgumentException for empty inputs and
		/// LordarioUserNotFoundException for a missing account, and the database name is not
		/// checked against anything.
		/// </summary>
		private void ValidateParamForSetUserAccess(ref string username, string dbName)
		{
			if (String.IsNullOrEmpty (username)) {
				throw new ArgumentException ("Username can not be empty.");
			}
			
			if (String.IsNullOrEmpty (dbName)) {
				throw new ArgumentException ("Database name can not be empty.");
			}

			username = username.ToLower ();

            if (_cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault() == null)
            {
                throw new LordarioUserNotFoundException(username);
            }
		}

		private void ValidatePassword(string password)
		{
			if (string.IsNullOrEmpty(password))
			{
				throw new ArgumentException("Password can not be empty.");
			}

			if (password.Length < MIN_PASSWORD_LENGTH)
			{
                throw new ArgumentException(String.Format("Password minimum length is {0}", MIN_PASSWORD_LENGTH));
			}
		}

		#endregion Private Methods

		#region Public Methods

	    public IEnumerable<string> GetAdmins()
	    {
	        return _cassandraTableStorageDataSource.GetUsersInRole(UserRole.LordarioAdministrator);
	    }

	    /// <summary>
	    /// ValidateUser checks the old password and also refreshes last_activity_date, so a
	    /// successful change makes two updates. An invalid new password throws only after the old
	    /// one has been verified.
	    /// </summary>
	    public bool ChangePassword(string username, string oldPassword, string newPassword)
		{
			username = username.ToLower ();

		    if (!ValidateUser(username, oldPassword))
		    {
		        return false;
		    }

		    ValidatePassword(newPassword);

            var user = _cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault();

		    if (user == null)
			{
				return false;
			}

			// Passing null forces a fresh salt, so every password change also replaces the stored
			// salt.
			string salt = null;
			user.password = EncodePassword(newPassword, ref salt);
			user.salt = salt;
            _cassandraTableStorageDataSource.Update(user);

		    return true;
		}

		/// <summary>
		/// Unlike ValidateUser, an unknown user throws here instead of returning false. A wrong
		/// password returns false without touching the timestamps.
		/// </summary>
		public bool Connect(string username, string password)
		{
			username = username.ToLower();
			var partitionKey = GetPartitionKeyFromUsername(username);
			var user = _cassandraTableStorageDataSource.GetUsers(partitionKey.ToString()).FirstOrDefault();

			if (user == null)
			{
				throw new LordarioUserNotFoundException(username);
			}

			if (!CheckPassword(password, user.salt, user.password))
			{
				return false;
			}

			var time = DateTimeOffset.UtcNow;
			user.last_activity_date = time;
			user.last_login_date = time;

            _cassandraTableStorageDataSource.Update(user);
            return true;
		}

		/// <summary>
		/// Steps run in this order: lowercase the name, validate the password, validate the email
		/// if one is given, return false for an existing name, insert, then read back. Any insert
		/// failure is replaced by a generic Exception, and a row missing on read-back throws the
		/// same message.
		/// </summary>
		public bool CreateUser(string username, string password, UserRole role = UserRole.LordarioUser, string email = null)
		{
		    username = username.ToLower();

            ValidatePassword(password);

		    if (email != null && !ValidateEmail(email))
		    {
		        throw new Exception("Wrong email");
		    }

			if (GetUser(username) != null)
			{
				return false;
			}

			try
			{
				string salt = null;
                string encodedPassword = EncodePassword(password, ref salt);
                // The partition key is the hashed username, not the random GUID the parameterless
                // constructor would assign. last_login_date starts at a fixed past value until
                // Connect sets it, and its offset comes from the local time zone because the
                // DateTime has Unspecified kind.
                var user = new user_entity(GetPartitionKeyFromUsername(username).ToString())
				{
                    username = username,
                    password = encodedPassword,
					creation_date = DateTimeOffset.UtcNow,
					email = email,
					last_activity_date = DateTimeOffset.UtcNow,
					last_login_date = new DateTimeOffset(new DateTime(1970, 1, 1)),
					role = (int)role,
					salt = salt
				};
			    _cassandraTableStorageDataSource.Insert(user);
			}
			catch (Exception)
			{
				throw new Exception("Cannot add user to database");
			}

			// Reading back confirms the row is visible, and on success it also refreshes
			// last_activity_date.
			if (GetUser(username) == null)
			{
				throw new Exception("Cannot add user to database");
			}

			return true;
		}

		/// <summary>
		/// Access rows are removed before the account, so if an access deletion fails the account
		/// row is still present. Any exception is rethrown as a generic one.
		/// </summary>
		public bool DeleteUser(string username)
		{
			username = username.ToLower();

		    Guid partitionKey = GetPartitionKeyFromUsername(username);
		    var user = _cassandraTableStorageDataSource.GetUsers(partitionKey.ToString()).FirstOrDefault();
			if (user == null)
			{
				return false;
			}

			try
			{
				var deleteAccesses = GetDbNamesAccessForUser(username);

			    foreach (var itemToDelete in deleteAccesses)
			    {
                    DeleteUserAcces(username, itemToDelete);
			    }

				DeleteAccount(user);
			}
			catch (Exception)
			{
				throw new Exception("Cannot delete user");
			}

			return true;
		}

		/// <summary>
		/// Does nothing; only the overload that takes a username records activity.
		/// </summary>
		public void Disconnect()
		{
		}

		/// <summary>
		/// An unknown user is ignored. Otherwise only last_activity_date is refreshed, and
		/// last_login_date stays as it was.
		/// </summary>
		public void Disconnect(string username)
		{
		    username = username.ToLower();
            var user = _cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault();

            if (user == null)
		    {
		        return;
		    }

		    user.last_activity_date = DateTimeOffset.UtcNow;
            _cassandraTableStorageDataSource.Update(user);
        }

		/// <summary>
		/// Reads every user row with no filter; password and salt are not copied into User.
		/// </summary>
		public List<User> GetUsers()
		{
		    var rows = _cassandraTableStorageDataSource.GetUsers();
            var listOfUsers = new List<User>();

            foreach (Iuser_entity row in rows)
		    {
		        var newUser = new User()
                {
                    Email = row.email,
                    Username = row.username,
                    Role = (UserRole) row.role
                };

		        listOfUsers.Add(newUser);
		    }

			return listOfUsers;
		}

		/// <summary>
		/// Checks existence without the write that GetUser performs, so last_activity_date is left
		/// alone.
		/// </summary>
		public bool IsUserExist(string username)
		{
			if (String.IsNullOrEmpty(username))
			{
				throw new ArgumentException("Username can not be empty.");
			}

			username = username.ToLower();

            return _cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault() != null;
		}

		/// <summary>
		/// Sets a new password without checking the old one. For an unknown user it returns false,
		/// but only after the new password has passed validation.
		/// </summary>
		public bool ResetPassword(string username, string newPassword)
		{
			username = username.ToLower();

			ValidatePassword(newPassword);

            Iuser_entity user = _cassandraTableStorageDataSource.GetUsers(GetPartitionKeyFromUsername(username).ToString()).FirstOrDefault();
			if (user == null)
			{
				return false;
			}

			string salt = null;
			user.password = EncodePassword(newPassword, ref salt);
			user.salt = salt;
			_cassandraTableStorageDataSource.Update(user);
		    return true;
		}

		/// <summary>
		/// Returns false both for an unknown user and for a wrong password, and refreshes
		/// last_activity_date only on success.
		/// </summary>
		public bool ValidateUser(string username, string password)
		{
		    username = username.ToLower();
            var partitionKey = GetPartitionKeyFromUsername(username);
            var user = _cassandraTableStorageDataSource.GetUsers(partitionKey.ToString()).FirstOrDefault();

            if (user == null)
			{
				return false;
			}

			if (!CheckPassword(password, user.salt, user.password))
			{
				return false;
			}

            user.last_activity_date = DateTimeOffset.UtcNow;
            _cassandraTableStorageDataSource.Update(user);
            return true;
		}

		/// <summary>
		/// Deletes by the (db_name, username) key, with no check that the grant exists first.
		/// </summary>
		public void RemoveUserAccess(string username, string dbName)
		{
			ValidateParamForSetUserAccess(ref username, dbName);

            db_name_user_entity dbNameUserAccess = new db_name_user_entity()
            {
                db_name = dbName,
                username = username
            };

            _cassandraTableStorageDataSource.Delete(dbNameUserAccess);
		}

		/// <summary>
		/// Queries access rows by the plain lowercased name, not the hashed partition key. Each int
		/// access_level is cast to AccessLevel without a range check.
		/// </summary>
		public List<DbNameAccess> GetDbNamesAccessForUser(string username)
		{
			if (String.IsNullOrWhiteSpace(username))
			{
				throw new ArgumentException("Username can not be empty.");
			}

			username = username.ToLower();

			var queryResult = _cassandraTableStorageDataSource.GetDbNamesForUser(username);

			var dbNameAccesses = new List<DbNameAccess>();

			foreach (var result in queryResult)
			{
				dbNameAccesses.Add(new DbNameAccess
				{
					Access = (AccessLevel)result.access_level,
					DbName = result.db_name
				});
			}
			
			return dbNameAccesses;
		}

		/// <summary>
		/// Validates and lowercases the name but, unlike SetUserAccess, does not check that the
		/// account exists. The nullable result comes straight from the data source.
		/// </summary>
		public AccessLevel? GetUserAccess(string username, string keyspace)
		{
			if (String.IsNullOrEmpty (username)) {
				throw new ArgumentException ("Username can not be empty.");
			}
			
			if (String.IsNullOrEmpty (keyspace)) {
				throw new ArgumentException ("Database name can not be empty.");
			}

			username = username.ToLower ();

		    return _cassandraTableStorageDataSource.GetUserAccess(username, keyspace);
		}

		 public UserRole GetUserRole(string username)
		{
			if (String.IsNullOrEmpty (username)) {
				throw new ArgumentException ("Username can not be empty.");
			}

			username = username.ToLower ();

            return _cassandraTableStorageDataSource.GetUserRole(GetPartitionKeyFromUsername(username).ToString());
		}

		/// <summary>
		/// keyspace is neither validated nor lowercased, so it must match the stored db_name
		/// exactly.
		/// </summary>
		public List<DbNameUserAccess> GetUsersAccessForDbName(string keyspace)
		{
			var dbNameUserAccesses = new List<DbNameUserAccess>();

			foreach (var result in _cassandraTableStorageDataSource.GetUsersForDbName(keyspace))
			{
				dbNameUserAccesses.Add(new DbNameUserAccess
				{
					Access = (AccessLevel)result.access_level,
					DbName = result.db_name,
					Username = result.username
				});
			}

			return dbNameUserAccesses;
		}

		/// <summary>
		/// Cassandra inserts are upserts, so granting again with the same database and username
		/// replaces the previous level.
		/// </summary>
		public void SetUserAccess(string username, AccessLevel accessLevel, string keyspace)
		{
			ValidateParamForSetUserAccess (ref username, keyspace);

            db_name_user_entity dbNameUserAccess = new db_name_user_entity()
            {
                access_level = (int)accessLevel,
                db_name = keyspace,
                username = username
            };

            _cassandraTableStorageDataSource.Insert(dbNameUserAccess);
		}

		public void SetUserRole(string username, UserRole role)
		{
			if (String.IsNullOrEmpty (username)) {
				throw new ArgumentException ("Username can not be empty.");
			}

			UpdateUserRole (username.ToLower (), role);
		}

		/// <summary>
		/// Every entry is validated, and its Username lowercased in place, before any row is built,
		/// so one bad entry throws before anything is written. An empty list writes nothing.
		/// </summary>
		public void SetUsersAccess(List<DbNameUserAccess> dbNameUserAccesses)
		{
			for (int i = 0; i < dbNameUserAccesses.Count; i++)
			{
				ValidateParamForSetUserAccess(ref dbNameUserAccesses[i].Username, dbNameUserAccesses[i].DbName);
			}

            List<Idb_name_user_entity> listOfDbNameUserAccesses = dbNameUserAccesses.Select<DbNameUserAccess, Idb_name_user_entity>(x => new db_name_user_entity()
            {
                access_level = (int)x.Access,
                db_name = x.DbName,
                username = x.Username
            }).ToList();

		    if (listOfDbNameUserAccesses.Count > 0)
		    {
                _cassandraTableStorageDataSource.Insert(listOfDbNameUserAccesses);
            }
		}

		/// <summary>
		/// Reads the grants for the database and deletes them as one batch; nothing is sent when
		/// there are none.
		/// </summary>
		public void DeleteAccessToDatabase(string keyspace)
		{
			var deleteAccessList = GetUsersAccessForDbName(keyspace);

            List<Idb_name_user_entity> listOfDbNameUserAccesses = deleteAccessList.Select<DbNameUserAccess, Idb_name_user_entity>(x => new db_name_user_entity()
            {
                access_level = (int)x.Access,
                db_name = x.DbName,
                username = x.Username
            }).ToList();

            if (listOfDbNameUserAccesses.Count > 0)
            {
                _cassandraTableStorageDataSource.Delete(listOfDbNameUserAccesses);
            }
        }

		/// <summary>
		/// Disposes the injected password operator, so it cannot be used again after this instance
		/// is disposed.
		/// </summary>
		public void Dispose()
		{
		    _passwordOperator.Dispose();
		}

		#endregion Public Methods

	}
}
