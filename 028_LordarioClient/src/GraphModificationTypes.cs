/*
 * Two serializable enums describe a graph change: whether it inserts or deletes, and whether it
 * touches a relation, an is-a link or an attribute.
 */
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public enum GraphModificationType
    {
        [EnumMember]
        Insert=0,

        [EnumMember]
        Delete=1
    }

    [DataContract]
    public enum GraphModificationKind
    {
        [EnumMember]
        Relation=0,

        [EnumMember]
        IsA=1,

        [EnumMember]
        Attribute=2
    }
}
