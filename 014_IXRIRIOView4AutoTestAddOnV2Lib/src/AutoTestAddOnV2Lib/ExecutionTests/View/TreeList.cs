using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

/// <summary>
/// A list view that shows a tree: the rows are the visible nodes of the tree its model
/// (ITreeModel) builds, in display order; a node's children are shown below it while it is
/// expanded. The model's filter hides rows. The selected nodes are kept in SelectedNodes.
/// </summary>
public class TreeList : ListView
{
    /// <summary>
    /// Changing the model moves the filter subscription and rebuilds all rows.
    /// </summary>
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(ITreeModel), typeof(TreeList), new PropertyMetadata(null, onModelChanged));
    public static readonly DependencyProperty SelectedNodesProperty = DependencyProperty.Register(nameof(SelectedNodes), typeof(ObservableCollection<TreeNode>), typeof(TreeList), new PropertyMetadata(null));

    /// <summary>
    /// The flat list of visible nodes that the list view shows as its items.
    /// </summary>
    private readonly ObservableCollection<TreeNode> m_rows = new ObservableCollection<TreeNode>();

    public TreeList()
    {
        ItemsSource = m_rows;
        SelectionChanged += onSelectionChanged;
    }

    public ITreeModel Model
    {
        get { return (ITreeModel)GetValue(ModelProperty); }
        set { SetValue(ModelProperty, value); }
    }

    public ObservableCollection<TreeNode> SelectedNodes
    {
        get { return (ObservableCollection<TreeNode>)GetValue(SelectedNodesProperty); }
        set { SetValue(SelectedNodesProperty, value); }
    }

    /// <summary>
    /// The invisible root; its children are the first level of rows.
    /// </summary>
    public TreeNode Root { get; private set; }

    /// <summary>
    /// A node to focus once its row has been generated.
    /// </summary>
    public TreeNode PendingFocusNode { get; set; }

    /// <summary>
    /// A new read-only wrapper on each get, over the same list, so it follows later changes.
    /// </summary>
    public ReadOnlyObservableCollection<TreeNode> Rows => new ReadOnlyObservableCollection<TreeNode>(m_rows);

    private static void onModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        TreeList tree = (TreeList)d;
        // Unsubscribed so that the old model's filter changes no longer reach this list.
        if (e.OldValue is ITreeModel oldModel)
        {
            oldModel.FilterChanged -= tree.onFilterChanged;
        }
        if (e.NewValue is ITreeModel newModel)
        {
            newModel.FilterChanged += tree.onFilterChanged;
        }
        tree.rebuild();
    }

    private void rebuild()
    {
        m_rows.Clear();
        // A new root even without a model; the rows then stay empty.
        Root = new TreeNode(this, null);
        if (Model == null)
        {
            return;
        }
        Root.IsExpanded = true;
        applyFilter();
    }

    internal void showChildren(TreeNode a_node)
    {
        // The root's children go at the top, and another node's children go right after its row. A
        // node not in the rows gives IndexOf -1, so 0, and nothing is inserted.
        int nIndex = a_node == Root ? 0 : m_rows.IndexOf(a_node) + 1;
        if (a_node != Root && nIndex == 0)
        {
            return;
        }
        foreach (TreeNode row in a_node.visibleDescendants())
        {
            // The index is increased after each insert, so the descendants keep their display
            // order.
            m_rows.Insert(nIndex++, row);
        }
    }

    internal void hideChildren(TreeNode a_node)
    {
        // A snapshot taken before removing; each child is removed with its visible descendants,
        // and a row not present is skipped.
        foreach (TreeNode row in a_node.Children.SelectMany(c => new[] { c }.Concat(c.visibleDescendants())).ToList())
        {
            m_rows.Remove(row);
        }
    }

    private void onFilterChanged(object sender, EventArgs e)
    {
        // Queued on the dispatcher, so a filter change raised on any thread is applied on the UI
        // thread, later.
        Dispatcher.BeginInvoke(new Action(applyFilter));
    }

    private void applyFilter()
    {
        ICollectionView view = CollectionViewSource.GetDefaultView(m_rows);
        if (view != null)
        {
            // Without a model the filter is removed and every row is shown.
            view.Filter = Model == null ? null : new Predicate<object>(Model.Filter);
        }
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new TreeListItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        // Only a TreeListItem is its own container; every TreeNode row gets a new TreeListItem.
        return item is TreeListItem;
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is TreeListItem container && item is TreeNode node)
        {
            container.Node = node;
            // Focus waits until the node's container exists and is cleared so it happens only
            // once.
            if (node == PendingFocusNode)
            {
                PendingFocusNode = null;
                container.Focus();
            }
        }
    }

    private void onSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Without a bound SelectedNodes collection, the selection is not mirrored.
        ObservableCollection<TreeNode> selected = SelectedNodes;
        if (selected == null)
        {
            return;
        }
        // Removed before added, so a node that is deselected and reselected in one change ends up
        // present.
        foreach (TreeNode node in e.RemovedItems.OfType<TreeNode>())
        {
            selected.Remove(node);
        }
        foreach (TreeNode node in e.AddedItems.OfType<TreeNode>())
        {
            selected.Add(node);
        }
    }
}
