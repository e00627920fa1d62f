using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A node of the module tree: a directory, a parameter, a separator or a function.
    /// </summary>
    public interface IBaseTreeNode
    {
        int id { get; }
        TTreeItemTypes treeItemType { get; }
        string help { get; }

        /// <summary>The parameter of a parameter node, else null.</summary>
        IBaseParameter treeItemParameter { get; }

        /// <summary>
        /// The parameters the node shows: the elements of an array parameter (the parameter alone
        /// when it is no array); none for other nodes.
        /// </summary>
        IEnumerable<IBaseParameter> treeItemParameters { get; }

        /// <summary>The directory of a directory node, else null.</summary>
        IBaseDirectory treeItemDirectory { get; }

        /// <summary>The separator of a separator node, else null.</summary>
        IBaseSeparator treeItemSeparator { get; }

        IBaseTreeNode parentTreeNode { get; }
        IBaseDirectoryTreeNode parentDirectoryTreeNode { get; }
        IList<IBaseTreeNode> childNodes { get; }

        bool isItemVisible { get; }
        bool isItemReadable { get; }
        /// <summary>False takes the node out of device reads; true by default.</summary>
        bool readFlag { get; set; }
        bool isItemWriteable { get; }
        bool isItemLocked { get; }
        bool isInvalid { get; }
        bool hasErrorMessage { get; }

        /// <summary>Whether the item of the node may be written (its item_writeable flag).</summary>
        bool writeFlag { get; set; }

        event TTreeFlagsChangedDelegate treeFlagsChangedEvent;
    }
}
