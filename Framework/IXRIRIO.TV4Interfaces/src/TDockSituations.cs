using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Where an add-on window may be or is docked.
    /// </summary>
    [Flags]
    public enum TDockSituations
    {
        none = 0,
        dockLeft = 1,
        dockTop = 2,
        dockRight = 4,
        dockBottom = 8,
        floating = 16,
        multiDock = 32,
        dockMaximized = 64
    }
}
