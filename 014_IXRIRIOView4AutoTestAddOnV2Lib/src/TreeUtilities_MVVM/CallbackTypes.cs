using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// Callback type that used to get flag for drag source query.
/// </summary>
/// <param name="dragSource">Drag source <seealso cref="TreeItem"/>.</param>
/// <returns>Drgging posibility.</returns>
public delegate bool CanDragHandler(TreeItem dragSource);

/// <summary>
/// Callback that used to get effect from drag state query.
/// </summary>
/// <param name="e">Drag event arguments.</param>
/// <param name="dropTarged">Drop target <seealso cref="TreeItem"/>.</param>
/// <param name="yPosition">Y-coordinate position.</param>
/// <returns>Drag-n-Drop effect.</returns>
public delegate DragDropEffects CanDropHandler(DragEventArgs e, TreeItem dropTarged, double yPosition);

/// <summary>
/// Callback that used to get drop done state.
/// </summary>
/// <param name="e">Drag event arguments.</param>
/// <param name="dropTarget">Drop target <seealso cref="TreeItem"/>.</param>
/// <param name="yPosition">Y-coordinate position.</param>
/// <returns>Drag-n-Drop completed state.</returns>
public delegate bool DropHandler(DragEventArgs e, TreeItem dropTarget, double yPosition);
