using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A node of the module tree (a row of table "_Tree").
    /// </summary>
    public abstract class CBaseTreeNode : IBaseTreeNode
    {
        private string m_strHelpId = "";

        protected CBaseTreeNode(CBaseDatabase a_database, int a_nId)
        {
            database = a_database;
            id = a_nId;
        }

        public event TTreeFlagsChangedDelegate treeFlagsChangedEvent;

        public CBaseDatabase database { get; }

        public int id { get; }

        public int visibleLevel { get; set; }

        /// <summary>
        /// Only this assembly links nodes to their parent.
        /// </summary>
        public CDirectoryTreeNode parentNode { get; internal set; }

        public IBaseTreeNode parentTreeNode
        {
            get { return parentNode; }
        }

        public IBaseDirectoryTreeNode parentDirectoryTreeNode
        {
            get { return parentNode; }
        }

        public IList<IBaseTreeNode> childNodes { get; } = new List<IBaseTreeNode>();

        public abstract TTreeItemTypes treeItemType { get; }

        public virtual IBaseParameter treeItemParameter
        {
            get { return null; }
        }

        public virtual IEnumerable<IBaseParameter> treeItemParameters
        {
            get { return Enumerable.Empty<IBaseParameter>(); }
        }

        public virtual IBaseDirectory treeItemDirectory
        {
            get { return null; }
        }

        public virtual IBaseSeparator treeItemSeparator
        {
            get { return null; }
        }

        public string helpId
        {
            // Null is stored as "".
            set { m_strHelpId = value ?? ""; }
        }

        public virtual string help
        {
            get { return database.translate(m_strHelpId); }
        }

        public virtual bool isItemVisible
        {
            // The user level has to reach visibleLevel, the item must not be hidden, and every
            // ancestor up to the root has to be visible too.
            get { return database.userLevel >= visibleLevel && !isItemHidden && (parentNode == null || parentNode.isItemVisible); }
        }

        /// <summary>
        /// Hidden by the flags of its item, whatever the user level.
        /// </summary>
        protected virtual bool isItemHidden
        {
            get { return false; }
        }

        public virtual bool isItemReadable
        {
            // A node is readable when any child is, so a node without children is never readable
            // here.
            get { return childNodes.Any(n => n.isItemReadable); }
        }

        /// <summary>
        /// False takes the node out of device reads (isItemReadable); true by default.
        /// </summary>
        public bool readFlag { get; set; } = true;

        public virtual bool isItemWriteable
        {
            // Same rule as isItemReadable: a node without children is not writeable here.
            get { return childNodes.Any(n => n.isItemWriteable); }
        }

        public virtual bool isItemLocked
        {
            get { return false; }
        }

        /// <summary>
        /// The item_writeable flag of the node's parameter or directory; a separator has none.
        /// </summary>
        public bool writeFlag
        {
            get
            {
                // A parameter comes before a directory. The cast gives both sides of ?? the common
                // type ITreeItem.
                ITreeItem item = (ITreeItem)treeItemParameter ?? treeItemDirectory;
                return item != null && (item.treeItemFlags & TTreeItemFlags.item_writeable) != 0;
            }
            set
            {
                ITreeItem item = (ITreeItem)treeItemParameter ?? treeItemDirectory;
                // Setting the flag on a separator does nothing.
                if (item != null)
                {
                    item.treeItemFlags = value ? item.treeItemFlags | TTreeItemFlags.item_writeable : item.treeItemFlags & ~TTreeItemFlags.item_writeable;
                }
            }
        }

        public virtual bool hasErrorMessage
        {
            get { return false; }
        }

        public virtual bool isInvalid
        {
            get { return false; }
        }

        /// <summary>
        /// Tells the listeners that visibility, readability or writeability may have changed.
        /// </summary>
        public void fireTreeFlagsChanged()
        {
            // With no listeners, nothing is raised.
            treeFlagsChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
