using System;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The drag and drop rules of a tree, given by its view model: whether an item may be dragged,
/// which effect a drop on an item has, and the drop itself.
/// </summary>
public class DragDropController
{
    public CanDragHandler CanDrag { get; set; }

    public CanDropHandler CanDrop { get; set; }

    public Func<DragEventArgs, TreeItem, double, bool> Drop { get; set; }
}
