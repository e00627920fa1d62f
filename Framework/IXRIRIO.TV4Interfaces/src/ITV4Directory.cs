using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A directory of the program's tree.
    /// </summary>
    public interface ITV4Directory : IBaseDirectory
    {
    }
}
