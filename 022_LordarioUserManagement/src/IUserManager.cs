/*
 * Service contract for the user management service. It covers sign-in and sign-out, account life
 * cycle (create, delete, password change and reset), roles, and per-database access levels, read
 * and written singly, in batches or removed for a whole database. Parameters and results are
 * strings or the DataContract types User, DbNameAccess, DbNameUserAccess, AccessLevel and
 * UserRole, which the ServiceKnownType attributes list for serialization.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Lordario.UserManagement
{
     /// <summary>
     /// Each operation may report failures as a LordarioUserManagerFault, which clients receive as
     /// a typed FaultException.
     /// </summary>
     [ServiceContract]
    public interface IUserManager
    {
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool ChangePassword(string username, string oldPassword, string newPassword);
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool Connect(string username, string password);
        /// <summary>
        /// The optional defaults, InstanceCreator and a null email, apply only to C# callers of
        /// this interface; service metadata does not carry default parameter values, so remote
        /// clients always send both.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(UserRole))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool CreateUser(string username, string password, UserRole role = UserRole.InstanceCreator, string email = null);
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool DeleteUser(string username);
        /// <summary>
        /// Service operations must have unique names, so this overload is exposed as DisconnectUser
        /// while the parameterless one keeps the name Disconnect; renaming either changes the wire
        /// contract clients bind to.
        /// </summary>
        [OperationContract(Name = "DisconnectUser")]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void Disconnect(string username);
        [OperationContract(Name = "Disconnect")]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void Disconnect();

        [OperationContract]
        [ServiceKnownType(typeof(UserRole))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        UserRole GetUserRole(string username);
        /// <summary>
        /// Returns User objects, so the serialized result carries username, email and role.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(User))]
        [ServiceKnownType(typeof(UserRole))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        List<User> GetUsers();
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool IsUserExist(string username);
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        bool ResetPassword(string username, string newPassword);
        [OperationContract]
        [ServiceKnownType(typeof(UserRole))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void SetUserRole(string username, UserRole role);

        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void RemoveUserAccess(string username, string dbName);
        [OperationContract]
        [ServiceKnownType(typeof(AccessLevel))]
        [ServiceKnownType(typeof(DbNameAccess))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        List<DbNameAccess> GetDbNamesAccessForUser(string username);
        /// <summary>
        /// Nullable result, so callers must handle null as well as a level.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(AccessLevel?))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        AccessLevel? GetUserAccess(string username, string dbName);
        [OperationContract]
        [ServiceKnownType(typeof(AccessLevel))]
        [ServiceKnownType(typeof(DbNameAccess))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        List<DbNameUserAccess> GetUsersAccessForDbName(string dbName);
        [OperationContract]
        [ServiceKnownType(typeof(AccessLevel))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void SetUserAccess(string username, AccessLevel accessLevel, string dbName);
        /// <summary>
        /// Batch counterpart of SetUserAccess: each item carries its own username, database name
        /// and level.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(AccessLevel))]
        [ServiceKnownType(typeof(List<DbNameUserAccess>))]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void SetUsersAccess(List<DbNameUserAccess> dbNameUserAccesses);
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        void DeleteAccessToDatabase(string dbName);
        /// <summary>
        /// Has no OperationContract attribute, so it is part of the C# interface only and is not
        /// callable by service clients.
        /// </summary>
        void Dispose();
        [OperationContract]
        [FaultContract(typeof(LordarioUserManagerFault))]
        IEnumerable<string> GetAdmins();
    }
}
