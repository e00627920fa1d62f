using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A directory node of the program's tree.
    /// </summary>
    public interface ITV4DirectoryTreeNode : ITV4TreeNode, IBaseDirectoryTreeNode
    {
        IDirectoryType directoryType { get; }
    }
}
