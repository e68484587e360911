using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Lordario.UserManagement
{
    /// <summary>
    /// Values are spaced, not sequential, so code should compare named members, not assume
    /// consecutive numbers.
    /// </summary>
    [DataContract]
    public enum AccessLevel
    {
        [EnumMember]
        ReadOnly = 1, // Read
        [EnumMember]
        ReadWrite = 7, // Read  & Save
        [EnumMember]
        Master = 10,
        // The client (028) names the same levels so.
        Read = ReadOnly,
        READ = ReadOnly,
        QUERY = ReadOnly,
        WRITEADD = ReadWrite,
        OWNER = Master
    }
}
