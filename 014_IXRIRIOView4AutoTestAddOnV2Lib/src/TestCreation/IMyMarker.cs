using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation;

/// <summary>
/// Interface from which insert markers for the representation of the execution sequence are derived.
/// </summary>
public interface IMyMarker
{
    /// <summary>
    /// Moves the insert marker to follow the mouse during a drag.
    /// </summary>
    void DoDragOver(Point ptMouse);

    /// <summary>
    /// State of marker.
    /// </summary>
    CInsertMarkAdorner.EnumMarkset StatusMarker { get; }
}
