using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief A directory node in a virtual folder that stands for a directory node of the module
     * tree: it shows the same directory; linkedTreeNode is the node it stands for.
     **/
    public class CVirtualLinkedDirectoryTreeNode : CTV4DirectoryTreeNode
    {
        public CVirtualLinkedDirectoryTreeNode(CBaseDatabase a_database, int a_nId, CTV4DirectoryTreeNode a_linkedTreeNode)
            : base(a_database, a_nId, a_linkedTreeNode.directory)
        {
            linkedTreeNode = a_linkedTreeNode;
        }

        public ITV4DirectoryTreeNode linkedTreeNode { get; }
    }
}
