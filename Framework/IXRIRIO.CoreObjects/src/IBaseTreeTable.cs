using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The tree of the current module version.
    /// </summary>
    public interface IBaseTreeTable
    {
        IBaseDirectoryTreeNode rootNode { get; }
        IDictionary<int, IBaseTreeNode> nodeDictionary { get; }

        /// <summary>All nodes in tree order.</summary>
        IList<IBaseTreeNode> nodeList { get; }
        IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter);
        IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, int a_nTreeNodeId, TDependencyResolveFlags a_flags);

        /// <summary>The id of the node that follows the node in the tree; -1 for the last one.</summary>
        int getNextIDOfNode(IBaseTreeNode a_node);
    }
}
