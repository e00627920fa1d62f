using System.Collections.ObjectModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The children of a tree item: an item put in the list gets the owner as its parent (null for the
/// top level of a tree without a root item).
/// </summary>
public class TreeItemList : ObservableCollection<TreeItem>
{
    private readonly TreeItem m_owner;

    public TreeItemList(TreeItem a_owner)
    {
        m_owner = a_owner;
    }

    protected override void InsertItem(int index, TreeItem item)
    {
        item.Parent = m_owner;
        base.InsertItem(index, item);
    }

    protected override void SetItem(int index, TreeItem item)
    {
        item.Parent = m_owner;
        base.SetItem(index, item);
    }
}
