using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Handler for a change of directory flags; the sender is the directory.
    /// </summary>
    public delegate void TDirectoryFlagsChangedDelegate(IBaseDirectory a_sender, EventArgs a_args);
}
