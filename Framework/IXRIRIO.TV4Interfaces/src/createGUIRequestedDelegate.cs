using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Raised by a screen module's data core that needs its GUI before the user opened it (a
    /// command for the GUI arrived); the program creates the GUI.
    /// </summary>
    public delegate void createGUIRequestedDelegate(EventArgs a_args, object a_sender);
}
