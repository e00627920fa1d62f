using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// Enum to declare the parity mode to use to the meata data of IXRIRIO HEX files.
    /// </summary>
    public enum Parity
    {
        /// <summary>
        /// The names are matched case-insensitively when COMM_PARITY is read.
        /// </summary>
        None = 0,
        Odd,
        Even,
        Mark,
        Space
    }
}
