using System;
using System.ComponentModel;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A dockable window of an add-on.
    /// </summary>
    public interface IAddOnWindow : INotifyPropertyChanged
    {
        Guid guid { get; }
        string windowTitle { get; }
        int order { get; }
        TDockSituations defaultDock { get; }
        TDockSituations allowedDocking { get; }

        /// <summary>The window to share a group with, Guid.Empty for none.</summary>
        Guid mergeWithWindow { get; }
        TSize requestedSize { get; }

        /// <summary>The window content (a GUI element).</summary>
        object frameworkElement { get; }

        event EventHandler visiblityRequestedEvent;
    }
}
