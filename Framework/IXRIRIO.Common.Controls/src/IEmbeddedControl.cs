using System;

namespace IXRIRIO.Common.Controls
{
    /// <summary>
    /// An edit control that a hook hands to the program (as the editObject of its edit result) to
    /// edit a value in place: the program shows frameworkElement, reads and sets value (the raw
    /// value of the parameter as text) and is told of each change by valueChangedEvent.
    /// </summary>
    public interface IEmbeddedControl
    {
        object frameworkElement { get; }

        event EventHandler valueChangedEvent;

        object tag { get; set; }

        string value { get; set; }
    }
}
