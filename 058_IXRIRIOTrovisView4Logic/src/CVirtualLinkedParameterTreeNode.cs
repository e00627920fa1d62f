using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief A parameter node in a virtual folder that stands for a parameter node of the module
     * tree: it shows the same parameter; linkedTreeNode is the node it stands for.
     **/
    public class CVirtualLinkedParameterTreeNode : CTV4ParameterTreeNode
    {
        public CVirtualLinkedParameterTreeNode(CBaseDatabase a_database, int a_nId, CTV4ParameterTreeNode a_linkedTreeNode)
            : base(a_database, a_nId, a_linkedTreeNode.parameter)
        {
            linkedTreeNode = a_linkedTreeNode;
        }

        public ITV4TreeNode linkedTreeNode { get; }
    }
}
