using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A directory node of the module tree (Type DIR).
    /// </summary>
    public class CDirectoryTreeNode : CBaseTreeNode, IBaseDirectoryTreeNode
    {
        public CDirectoryTreeNode(CBaseDatabase a_database, int a_nId, CBaseDirectory a_directory)
            : base(a_database, a_nId)
        {
            directory = a_directory;
        }

        public CBaseDirectory directory { get; }

        public int directoryID
        {
            get { return directory.id; }
        }

        /// <summary>
        /// Adds a node that the module database does not hold (a virtual node of the program) as
        /// the last child.
        /// </summary>
        public void addChildNode(CBaseTreeNode a_node)
        {
            a_node.parentNode = this;
            childNodes.Add(a_node);
        }

        public void removeChildNode(CBaseTreeNode a_node)
        {
            childNodes.Remove(a_node);
            a_node.parentNode = null;
        }

        protected override bool isItemHidden
        {
            get { return (directory.treeItemFlags & TTreeItemFlags.item_visible) == 0; }
        }

        public override TTreeItemTypes treeItemType
        {
            get { return TTreeItemTypes.cDirectory; }
        }

        public override IBaseDirectory treeItemDirectory
        {
            get { return directory; }
        }

        /// <summary>
        /// The nodes below this directory, with those of the sub-directories if asked for.
        /// </summary>
        public IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRecursive)
        {
            List<IBaseTreeNode> nodes = new List<IBaseTreeNode>();
            foreach (IBaseTreeNode node in childNodes)
            {
                nodes.Add(node);
                if (a_bRecursive && node is CDirectoryTreeNode directoryNode)
                {
                    nodes.AddRange(directoryNode.getAllTreeNodesInDirectory(true));
                }
            }
            return nodes;
        }
    }
}
