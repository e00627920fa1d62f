using System;
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Parameter node of the program's tree.
     **/
    public class CTV4ParameterTreeNode : CParameterTreeNode, ITV4TreeNode, INotifyPropertyChanged
    {
        public CTV4ParameterTreeNode(CBaseDatabase a_database, int a_nId, CBaseParameter a_parameter)
            : base(a_database, a_nId, a_parameter)
        {
        }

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
        /// Names of the directories from the root down to this parameter and the parameter's name,
        /// separated by '\'.
        /// </summary>
        public string fullName
        {
            get
            {
                ITV4TreeNode parent = parentTreeNode as ITV4TreeNode;
                return parent == null ? parameter.name : parent.fullName + "\\" + parameter.name;
            }
        }
    }
}
