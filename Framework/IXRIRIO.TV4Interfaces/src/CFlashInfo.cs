using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A tree node to highlight in the views.
    /// </summary>
    public class CFlashInfo
    {
        public CFlashInfo(IBaseTreeNode a_treeNode)
        {
            treeNode = a_treeNode;
        }

        public IBaseTreeNode treeNode { get; }
    }
}
