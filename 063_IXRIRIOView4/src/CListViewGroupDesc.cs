/*
 * Wraps a tree node as a bindable list-view group header and raises PropertyChanged for the values
 * the view reads. The header name comes from the node's separator or directory item, depending on
 * the node's item type, and only separators can be renamed. Whether the expander shows depends on
 * a non-blank name and on the flag set by setGroupItemRef and cleared by clearGroupItemRef.
 * isExpanded reports true whenever no expander is shown. Edit mode and text selection are plain
 * notifying values for the rename editor.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.IO.IsolatedStorage;

namespace IXRIRIO.View4
{
    public class CListViewGroupDesc : INotifyPropertyChanged
    {
        /// <summary>
        /// Despite its name this is a plain on/off flag. While it is false, hasExpander is false.
        /// Toggling it raises no PropertyChanged.
        /// </summary>
        private bool m_bRefCount;
        private IXRIRIO.CoreObjects.IBaseTreeNode m_TreeNode;
        private bool m_bIsInEditMode = false;
        private int m_nSelectionStart = 0;
        private int m_nSelectionLength = 0;
        /// <summary>
        /// Stored expand state; the isExpanded getter ignores it whenever hasExpander is false.
        /// </summary>
        private bool m_bIsExpanded = true;

        internal CListViewGroupDesc(IXRIRIO.CoreObjects.IBaseTreeNode a_TreeNode)
        {
            m_TreeNode = a_TreeNode;
            // The field already starts true, so this assignment raises no PropertyChanged.
            this.isExpanded = true;
        }

        internal void setGroupItemRef()
        {
            m_bRefCount = true;
        }

        internal void clearGroupItemRef()
        {
            m_bRefCount = false;
        }

        internal IXRIRIO.CoreObjects.IBaseTreeNode treeNode
        {
            get
            {
                return m_TreeNode;
            }
        }

        public string name
        {
            get
            {
                // Each cast throws InvalidCastException if the node's item is not of the expected
                // type.
                if (m_TreeNode.treeItemType == IXRIRIO.CoreObjects.TTreeItemTypes.Separator)
                    return ((TrovisView4Logic.CTV4Separator)m_TreeNode.treeItemSeparator).currentLanguageName;
                else
                    return ((IXRIRIO.CoreObjects.ITreeItem)m_TreeNode.treeItemDirectory).name;
            }
            set
            {
                if (m_TreeNode.treeItemType == IXRIRIO.CoreObjects.TTreeItemTypes.Separator)
                {
                    ((TrovisView4Logic.CTV4Separator)m_TreeNode.treeItemSeparator).currentLanguageName = value;
                    // Resetting the stored state means that, once a later name brings the expander
                    // back, the group starts out expanded.
                    if (String.IsNullOrEmpty(value))
                    {
                        isExpanded = true;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("name"));
                    // hasExpander is derived from name, so bound views must re-read it whenever
                    // the name changes.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("hasExpander"));
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public bool isNameEditable
        {
            get
            {
                if (m_TreeNode.treeItemType != IXRIRIO.CoreObjects.TTreeItemTypes.Separator)
                    return false;
                return (((TrovisView4Logic.CTV4Separator)m_TreeNode.treeItemSeparator).isNameEditable);
            }
        }

        /// <summary>
        /// For example, the name "  " trims to length 0, so it gives no expander.
        /// </summary>
        public bool hasExpander
        {
            get
            {
                if (this.name == null)
                    return false;
                if (this.m_bRefCount == false)
                    return false;
                return (this.name.Trim().Length > 0);
            }
        }

        public bool isInEditMode
        {
            set
            {
                // Setters notify only on an actual change, so setting the same value twice raises
                // a single event.
                if (m_bIsInEditMode != value)
                {
                    m_bIsInEditMode = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isInEditMode"));
                }
            }
            get
            {
                return (m_bIsInEditMode);
            }
        }

        public int selectionStart
        {
            set
            {
                if (m_nSelectionStart != value)
                {
                    m_nSelectionStart = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("selectionStart"));
                }
            }
            get
            {
                return (m_nSelectionStart);
            }
        }

        public int selectionLength
        {
            set
            {
                if (m_nSelectionLength != value)
                {
                    m_nSelectionLength = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("selectionLength"));
                }
            }
            get
            {
                return (m_nSelectionLength);
            }
        }

        public bool isExpanded
        {
            set
            {
                if (m_bIsExpanded != value)
                {
                    m_bIsExpanded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isExpanded"));
                }
            }
            get
            {
                // Without an expander the group cannot be collapsed from the view, so it is always
                // shown as expanded.
                if (this.hasExpander == false)
                    return (true);
                return (m_bIsExpanded);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
