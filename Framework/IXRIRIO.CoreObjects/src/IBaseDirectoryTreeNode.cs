using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A tree node that holds a directory and its child nodes.
    /// </summary>
    public interface IBaseDirectoryTreeNode : IBaseTreeNode
    {
        /// <summary>
        /// The nodes of this directory; with a_bRecursive also those of its sub-directories.
        /// </summary>
        IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRecursive);

        /// <summary>The id of the directory the node shows.</summary>
        int directoryID { get; }
    }
}
