using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Raised by a screen module's GUI that asks the program to print it.
    /// </summary>
    public delegate void WM_PrintDelegate(EventArgs a_args, object a_sender);
}
