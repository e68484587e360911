using System;

namespace Lordario.Graph
{
    /// <summary>
    /// Flags values: All is Role | DataRole (1 | 2 = 3), so a caller can test each bit separately.
    /// </summary>
    [Flags]
    public enum InstancePropertyKind
    {
        Role = 1,
        DataRole = 2,
        All = 3,
    }
}
