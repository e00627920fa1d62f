using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// State bits of a parameter that hooks set and clear. A hidden or invisible parameter is not
    /// shown in the tree, a read-only or disabled one can't be edited, a write-protected one is not
    /// written to the device.
    /// </summary>
    [Flags]
    public enum TParameterFlags
    {
        None = 0,
        FlagHide = 1,
        FlagWriteProtect = 2,
        FlagDisabled = 8,
        FlagInvisible = 16,
        FlagReadOnly = 64
    }
}
