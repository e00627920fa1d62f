using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// State bits of a parameter that hooks set and clear. A hidden or invisible parameter is not
    /// shown in the tree, a read-only or disabled one can't be edited, a write-protected one is not
    /// written to the device. The other bits are state that device hooks keep: the value lies
    /// below (FlagLowerLimit) or above (FlagUpperLimit) its range or is otherwise out of range
    /// (FlagRangeError), is invalid, modified, was read, written, is a status or an executed
    /// value, or the device's interlocks show it (FlagVisible).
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
        IsWritable = 524288,
        IsVisualizable = 1048576,
        HIDE_PARAMETER_EDIT = 2097152,
        IS_MODIFIED = 4194304,
        /// <summary>No mark.</summary>
        NORMAL = 0,
        FlagLowerLimit = 4,
        FlagInvalid = 32,
        FlagExecute = 2048,
        FlagVisible = 4096,
        FlagRangeError = 8192,
        FlagUpperLimit = 16384,
        FlagModified = 32768,
        FlagRead = 65536,
        FlagWrite = 131072,
        FlagStatus = 262144,
        All = -1
    }
}
