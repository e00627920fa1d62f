using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The tree of the module for the current version: directories, parameter nodes and
    /// separators, by id and in tree order.
    /// </summary>
    public class CBaseTreeTable : IBaseTreeTable
    {
        public CBaseTreeTable(CDirectoryTreeNode a_rootNode, IList<IBaseTreeNode> a_nodeList)
        {
            root = a_rootNode;
            nodeList = a_nodeList;
            nodeDictionary = a_nodeList.ToDictionary(n => n.id);
        }

        public CDirectoryTreeNode root { get; }

        public IBaseDirectoryTreeNode rootNode
        {
            get { return root; }
        }

        public IList<IBaseTreeNode> nodeList { get; }

        public IDictionary<int, IBaseTreeNode> nodeDictionary { get; }

        /// <summary>
        /// Takes a node that the module database does not hold (a virtual node of the program).
        /// </summary>
        public void addNode(IBaseTreeNode a_node)
        {
            nodeList.Add(a_node);
            nodeDictionary.Add(a_node.id, a_node);
        }

        public void removeNode(IBaseTreeNode a_node)
        {
            nodeList.Remove(a_node);
            nodeDictionary.Remove(a_node.id);
        }

        /// <summary>
        /// The nodes that show that parameter.
        /// </summary>
        public IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter)
        {
            return nodeList.Where(n => n.treeItemParameter == a_parameter).ToList();
        }

        public int getNextIDOfNode(IBaseTreeNode a_node)
        {
            int nIndex = nodeList.IndexOf(a_node);
            return nIndex >= 0 && nIndex + 1 < nodeList.Count ? nodeList[nIndex + 1].id : -1;
        }

        /// <summary>
        /// The parameters below the node that take part in the action ("READ": readable, "WRITE":
        /// writeable), each once. FULL adds the parameters that their hooks name.
        /// </summary>
        public IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, int a_nTreeNodeId, TDependencyResolveFlags a_flags)
        {
            IBaseTreeNode startNode = nodeDictionary[a_nTreeNodeId];
            IEnumerable<IBaseTreeNode> nodes = startNode is IBaseDirectoryTreeNode directoryNode
                ? directoryNode.getAllTreeNodesInDirectory(true)
                : new[] { startNode };
            bool bWrite = String.Equals(a_strAction, "WRITE", StringComparison.OrdinalIgnoreCase);
            List<CBaseParameter> parameters = nodes
                .Select(n => n.treeItemParameter as CBaseParameter)
                .Where(p => p != null && (bWrite ? p.isWriteable : p.isReadable))
                .Distinct()
                .ToList();
            if ((a_flags & TDependencyResolveFlags.FULL) != 0)
            {
                foreach (CBaseParameter dependent in parameters.SelectMany(p => p.hooks.SelectMany(h => h.getParameterArguments(p.database))).ToList())
                {
                    if (!parameters.Contains(dependent))
                    {
                        parameters.Add(dependent);
                    }
                }
            }
            return parameters;
        }
    }
}
