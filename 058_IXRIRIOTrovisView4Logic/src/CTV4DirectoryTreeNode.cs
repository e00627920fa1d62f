using System;
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Directory node of the program's tree; all directories of the module database are of
     * the normal directory type.
     **/
    public class CTV4DirectoryTreeNode : CDirectoryTreeNode, ITV4DirectoryTreeNode, INotifyPropertyChanged
    {
        public CTV4DirectoryTreeNode(CBaseDatabase a_database, int a_nId, CBaseDirectory a_directory)
            : base(a_database, a_nId, a_directory)
        {
            CTV4Directory tv4Directory = a_directory as CTV4Directory;
            // a virtual node linked to the directory leaves it to its own node
            if (tv4Directory != null && tv4Directory.treeNode == null) {
                tv4Directory.treeNode = this;
            }
        }

        /// <summary>
        /// The normal type for the directories of the module database; virtual folders have the
        /// type of the add-on that made them.
        /// </summary>
        public IDirectoryType directoryType { get; set; } = CNormalDirectoryType.singelton;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells the views that every shown property of the node may have changed.
        /// </summary>
        public void updateDataBinding()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent;

        /// <summary>
        /// The node's own visibility, which the handlers of isItemVisibleOverrideEvent may change;
        /// the same for readable, writeable and locked.
        /// </summary>
        public override bool isItemVisible
        {
            get { return CIsItemOverrideEventArgs.resultOf(isItemVisibleOverrideEvent, this, base.isItemVisible); }
        }

        public override bool isItemReadable
        {
            get { return CIsItemOverrideEventArgs.resultOf(isItemReadableOverrideEvent, this, base.isItemReadable); }
        }

        public override bool isItemWriteable
        {
            get { return CIsItemOverrideEventArgs.resultOf(isItemWriteableOverrideEvent, this, base.isItemWriteable); }
        }

        public override bool isItemLocked
        {
            get { return CIsItemOverrideEventArgs.resultOf(isItemLockedOverrideEvent, this, base.isItemLocked); }
        }

        /// <summary>
        /// Names of the directories from the root down to this one, separated by '\'.
        /// </summary>
        public string fullName
        {
            get
            {
                ITV4TreeNode parent = parentTreeNode as ITV4TreeNode;
                return parent == null ? directory.name : parent.fullName + "\\" + directory.name;
            }
        }
    }
}
