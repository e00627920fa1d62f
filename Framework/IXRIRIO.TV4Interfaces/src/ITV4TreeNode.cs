using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A tree node of the program.
    /// </summary>
    public interface ITV4TreeNode : IBaseTreeNode
    {
        /// <summary>The path of names from the root to this node.</summary>
        string fullName { get; }

        /// <summary>
        /// Raised when the node's visibility is asked: a handler may change the result (it starts as
        /// the node's own visibility).
        /// </summary>
        event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent;

        /// <summary>The same for whether the node is read (isItemReadable).</summary>
        event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent;

        /// <summary>The same for whether the node is written (isItemWriteable).</summary>
        event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent;

        /// <summary>The same for whether the node is locked against edits (isItemLocked).</summary>
        event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent;

        /// <summary>
        /// Tells the views to show the node anew (its name and state may have changed).
        /// </summary>
        void updateDataBinding();
    }
}
