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
    }
}
