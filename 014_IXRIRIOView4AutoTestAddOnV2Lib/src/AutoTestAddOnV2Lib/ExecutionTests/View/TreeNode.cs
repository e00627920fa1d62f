using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

/// <summary>
/// One row of a TreeList: its view model (Tag), its children, which its tree's model creates when
/// the node is first expanded, and its place in the tree's flat list of visible rows.
/// </summary>
public class TreeNode : INotifyPropertyChanged
{
    private readonly ObservableCollection<TreeNode> m_children = new ObservableCollection<TreeNode>();
    private bool m_bIsExpanded;
    private bool m_bChildrenLoaded;

    public TreeNode(TreeList a_tree, INotifyPropertyChanged a_tag)
    {
        Tree = a_tree;
        Tag = a_tag;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public TreeList Tree { get; }

    public INotifyPropertyChanged Tag { get; }

    public TreeNode Parent { get; private set; }

    public ReadOnlyObservableCollection<TreeNode> Children => new ReadOnlyObservableCollection<TreeNode>(m_children);

    public bool HasChildren => m_children.Count > 0;

    /// <summary>
    /// True when the node has children or its model says it will have some.
    /// </summary>
    public bool IsExpandable => HasChildren || (!m_bChildrenLoaded && Tree?.Model != null && Tree.Model.HasChildren(this));

    /// <summary>
    /// Depth below the root (the root's children have level 0).
    /// </summary>
    public int Level => Parent == null || Parent == Tree?.Root ? 0 : Parent.Level + 1;

    /// <summary>
    /// The indentation of the row in the tree list.
    /// </summary>
    public System.Windows.Thickness Indent => new System.Windows.Thickness(Level * 16, 0, 0, 0);

    public bool IsExpanded
    {
        get { return m_bIsExpanded; }
        set
        {
            if (m_bIsExpanded == value)
            {
                return;
            }
            m_bIsExpanded = value;
            if (value)
            {
                loadChildren();
                Tree?.showChildren(this);
            }
            else
            {
                Tree?.hideChildren(this);
            }
            OnPropertyChanged(nameof(IsExpanded));
        }
    }

    /// <summary>
    /// The rows of the node's subtree that are visible while it is expanded, in display order.
    /// </summary>
    internal System.Collections.Generic.IEnumerable<TreeNode> visibleDescendants()
    {
        if (!m_bIsExpanded)
        {
            yield break;
        }
        foreach (TreeNode child in m_children)
        {
            yield return child;
            foreach (TreeNode descendant in child.visibleDescendants())
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// Asks the model anew for the node's children (after its view model's data changed).
    /// </summary>
    public void RefreshChildrenViewModels()
    {
        bool bExpanded = m_bIsExpanded;
        if (bExpanded)
        {
            Tree?.hideChildren(this);
        }
        foreach (TreeNode child in m_children.ToList())
        {
            (child.Tag as System.IDisposable)?.Dispose();
        }
        m_children.Clear();
        m_bChildrenLoaded = false;
        if (bExpanded)
        {
            loadChildren();
            Tree?.showChildren(this);
        }
        OnPropertyChanged(nameof(IsExpandable));
        OnPropertyChanged(nameof(HasChildren));
    }

    internal void loadChildren()
    {
        if (m_bChildrenLoaded || Tree?.Model == null)
        {
            return;
        }
        m_bChildrenLoaded = true;
        foreach (object item in Tree.Model.GetChildren(Tree, this))
        {
            if (item is TreeNode node)
            {
                node.Parent = this;
                m_children.Add(node);
            }
        }
    }

    protected void OnPropertyChanged(string a_strName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
    }
}
