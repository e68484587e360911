using System;

namespace Lordario.Graph
{
    /// <summary>
    /// Flags values: All is Role | DataRole (1 | 2 = 3), so a caller can test each bit separately.
    /// ObjectProperties/Related, DataProperties/Attribute and Both are the names other callers use
    /// for the same bits.
    /// </summary>
    [Flags]
    public enum InstancePropertyKind
    {
        Role = 1,
        DataRole = 2,
        All = 3,
        ObjectProperties = Role,
        DataProperties = DataRole,
        Both = All,
        Related = Role,
        Attribute = DataRole,
    }
}
