/*
 * Asks an extended tree view to build its WPF ContextMenu.
 */
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestTree.Utilities_MVVM;

public interface IExtendedTreeView
{
    ContextMenu CreateContextMenu();
}
