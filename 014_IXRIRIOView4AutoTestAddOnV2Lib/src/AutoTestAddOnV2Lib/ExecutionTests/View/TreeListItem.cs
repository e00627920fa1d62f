/*
 * A list-view row that makes a flat ListView behave like a tree. Each row carries a TreeNode.
 * Mouse double-clicks, the arrow keys and the keypad plus and minus keys expand or collapse that
 * node or move to a neighbouring node. After each change, ChangeFocus looks up the row generated
 * for the target node in the owning tree list and focuses it. When no row exists yet, it records
 * the node as the tree's PendingFocusNode instead.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

public class TreeListItem : ListViewItem, INotifyPropertyChanged
{
    
    #region Construction Destruction

    public TreeListItem()
    {
    }

    #endregion Construction Destruction
    
    #region Properties

    private TreeNode m_node;

    public TreeNode Node
    {
        get => m_node;
        // Only code in this assembly can set the node, and raising PropertyChanged lets bindings
        // on the row pick up the new node.
        internal set 
        { 
            m_node = value;
            OnPropertyChanged("Node");
        }
    }

    #endregion Properties

    #region Event Handling

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        // The event is marked handled before the expandability check, so base double-click
        // handling never runs, even for leaf nodes.
        e.Handled = true;
        if (!Node.IsExpandable)
        {
            return;
        }

        if (!Node.IsExpanded)
        {
            Node.IsExpanded = true;
            ChangeFocus(Node);
        }
        else
        {
            Node.IsExpanded = false;
            ChangeFocus(Node);
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (Node != null)
        {
            switch (e.Key)
            {
                // Right expands a collapsed node; on an expanded node it moves focus to the first
                // child, and does nothing when there are no children.
                case Key.Right:
                    e.Handled = true;
                    if (!Node.IsExpanded)
                    {
                        //open
                        Node.IsExpanded = true;
                        ChangeFocus(Node);
                    }
                    else
                    {
                        if (Node.Children.Count > 0)
                        {
                            ChangeFocus(Node.Children[0]);
                        }
                    }

                    break;
                // Left collapses an expanded, expandable node; in every other case it moves focus
                // to the parent.
                case Key.Left:
                    e.Handled = true;
                    if (Node.IsExpanded && Node.IsExpandable)
                    {
                        //close
                        Node.IsExpanded = false;
                        ChangeFocus(Node);
                    }
                    else
                    {
                        ChangeFocus(Node.Parent);
                    }

                    break;

                // The keypad minus and plus keys collapse or expand the node without checking
                // IsExpandable.
                case Key.Subtract:
                    e.Handled = true;
                    Node.IsExpanded = false;
                    ChangeFocus(Node);
                    break;

                case Key.Add:
                    e.Handled = true;
                    Node.IsExpanded = true;
                    ChangeFocus(Node);
                    break;
            }
        }

        // Keys not handled above, and any key when no node is attached, fall through to normal
        // ListViewItem handling.
        if (!e.Handled)
        {
            base.OnKeyDown(e);
        }
    }

    
    #endregion Event Handling

    #region Methods

    private void ChangeFocus(TreeNode node)
    {
        var treeList = node.Tree;
        if (treeList != null)
        {
            if (treeList.ItemContainerGenerator.ContainerFromItem(node) is TreeListItem cont)
            {
                cont.Focus();
            }
            else
            {
                // No container was found for the node, for example because its row has not been
                // generated yet, so the node is stored on the tree list instead.
                treeList.PendingFocusNode = node;
            }
        }
    }

    #endregion Methods
    
    #region <<< NotifyPropertyChanged >>>

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string name)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    #endregion <<< NotifyPropertyChanged >>>
}
