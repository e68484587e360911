using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Lordario.UserManagement
{
    /// <summary>
    /// Zero is None, so an unset or default role means no rights.
    /// </summary>
    [DataContract]
    public enum UserRole
    {
        [EnumMember]
        None           = 0,
        [EnumMember]
        ReaderOnly     = 1,
        [EnumMember]
        InstanceCreator= 5,
        [EnumMember]
        Master         = 10,
        // The user management service names its roles so; User and LordarioUser are one role.
        [EnumMember]
        LordarioUser   = 3,
        User           = LordarioUser,
        [EnumMember]
        LordarioAdministrator = 20,
        // The client (028) names the same roles so.
        none = None,
        guest = ReaderOnly,
        ontouser = LordarioUser,
        DbAdmin = Master,
        Admin = LordarioAdministrator,
        Administrator = LordarioAdministrator,
        sysadmin = LordarioAdministrator
    }
}
