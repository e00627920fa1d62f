using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// One node of the add-on's trees (the test design tree and the tags tree): its data object, its
/// children and the selection and expansion state that the tree view binds to.
/// </summary>
public class TreeItem : NotificationObject
{
    private object m_data;
    private string m_strToolTip;
    private bool m_bIsSelected;
    private bool m_bIsExpanded;

    public TreeItem()
    {
        Items = new TreeItemList(this);
    }

    /// <summary>
    /// Raised when IsSelected changes.
    /// </summary>
    public event EventHandler IsSelectedChanged;

    public TreeItemList Items { get; }

    public TreeItem Parent { get; set; }

    public object Data
    {
        get { return m_data; }
        set { m_data = value; OnPropertyChanged(); }
    }

    public string ToolTip
    {
        get { return m_strToolTip; }
        set { m_strToolTip = value; OnPropertyChanged(); }
    }

    public bool IsSelected
    {
        get { return m_bIsSelected; }
        set
        {
            if (m_bIsSelected != value)
            {
                m_bIsSelected = value;
                OnPropertyChanged();
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public bool IsExpanded
    {
        get { return m_bIsExpanded; }
        set
        {
            if (m_bIsExpanded != value)
            {
                m_bIsExpanded = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Sets the expansion of every ancestor of this item.
    /// </summary>
    public void ExpandAncestors(bool a_bExpand)
    {
        for (TreeItem item = Parent; item != null; item = item.Parent)
        {
            item.IsExpanded = a_bExpand;
        }
    }

    /// <summary>
    /// Adds the ancestors of this item to the list, nearest first.
    /// </summary>
    public void BuildListAncestors(List<TreeItem> a_list)
    {
        for (TreeItem item = Parent; item != null; item = item.Parent)
        {
            a_list.Add(item);
        }
    }

    /// <summary>
    /// Every item below this one whose data is of the given type, depth first.
    /// </summary>
    public List<TreeItem> FindAllTreeItemTypOf(Type a_type)
    {
        List<TreeItem> result = new List<TreeItem>();
        foreach (TreeItem child in Items)
        {
            if (a_type.IsInstanceOfType(child.Data))
            {
                result.Add(child);
            }
            result.AddRange(child.FindAllTreeItemTypOf(a_type));
        }
        return result;
    }

    /// <summary>
    /// True when the given item is this one or lies below it.
    /// </summary>
    public bool IsAncestorOfOrEqualTo(object a_item)
    {
        for (TreeItem item = a_item as TreeItem; item != null; item = item.Parent)
        {
            if (item == this)
            {
                return true;
            }
        }
        return false;
    }

    public override string ToString()
    {
        return m_data?.ToString() ?? base.ToString();
    }
}
