using System;

namespace IXRIRIO.TV4DatabasePrinter
{
    /// <summary>
    /// TV Printing options.
    /// </summary>
    [Flags]
    public enum TPrintOptions
    {
        /// <summary>
        /// DEFAULT is zero, so it means no flags are set. Test PRINT_DIRECTLY with a bitwise AND.
        /// </summary>
        DEFAULT,

        PRINT_DIRECTLY = 1
    }
}
