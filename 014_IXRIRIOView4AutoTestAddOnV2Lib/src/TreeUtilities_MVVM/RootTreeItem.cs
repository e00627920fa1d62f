namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The invisible root of the test design tree: its items are the tree's top level.
/// </summary>
public class RootTreeItem : TreeItem
{
}
