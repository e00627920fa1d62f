using System;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The child added to or removed from a graph panel (one of them null).
    /// </summary>
    public class CGraphPanelChildEventArgs : EventArgs
    {
        public CGraphPanelChildEventArgs(UIElement a_added, UIElement a_removed)
        {
            added = a_added;
            removed = a_removed;
        }

        public UIElement added { get; private set; }

        public UIElement removed { get; private set; }
    }
}
