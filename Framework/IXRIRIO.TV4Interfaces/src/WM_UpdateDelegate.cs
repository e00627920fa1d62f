using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Raised by a screen module's data core when its data changed, so that the program shows it
    /// again and marks the file modified.
    /// </summary>
    public delegate void WM_UpdateDelegate(EventArgs a_args, object a_sender);
}
