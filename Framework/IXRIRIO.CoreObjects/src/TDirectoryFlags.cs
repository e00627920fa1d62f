using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// State bits of a directory that device hooks set and clear; they share their values with
    /// TParameterFlags, so a hook may hand the same bits to parameters and directories.
    /// FlagVisible: the device's interlocks show the directory.
    /// </summary>
    [Flags]
    public enum TDirectoryFlags
    {
        None = 0,
        FlagVisible = 4096
    }
}
