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
        FlagReadOnly = 64,
        /// <summary>Marks of the level meter modules (5006): the parameter is offered, may be
        /// edited, is marked as out of its limits by the module; the tree reads the Flag bits.</summary>
        VISIBLE = 128,
        MODIFIABLE = 256,
        SYSTEM_MARKED = 512,
        /// <summary>The parameter was taken over from the device browser.</summary>
        DEVICE_BROWSE = 1024,
        /// <summary>Marks of the KT modules' hooks: the parameter may be written, may be shown,
        /// its edit is hidden; and the parameter was changed since it was loaded.</summary>
        IsWritable = 32768,
        IsVisualizable = 65536,
        HIDE_PARAMETER_EDIT = 131072,
        IS_MODIFIED = 262144,
        /// <summary>No mark.</summary>
        NORMAL = 0
    }
}
