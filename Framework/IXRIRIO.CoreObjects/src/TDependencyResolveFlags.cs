using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// How far dependencies between parameters are followed.
    /// </summary>
    [Flags]
    public enum TDependencyResolveFlags
    {
        NONE = 0,
        RESOLVE_H_PATCH_ONLY = 1,
        FULL = 2
    }
}
