using System.Runtime.Serialization;

namespace Lordario.Client
{
    /// <summary>
    /// Explicit numbers stay fixed even if these members are reordered.
    /// </summary>
    [DataContract]
    public enum GraphModificationType
    {
        Insert=0,

        Delete=1
    }

    [DataContract]
    public enum GraphModificationKind
    {
        Relation=0,

        IsA=1,

        Attribute=2
    }
}
