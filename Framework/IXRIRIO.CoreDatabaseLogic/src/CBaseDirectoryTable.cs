using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The directories of the tree of the current version by id.
    /// </summary>
    public class CBaseDirectoryTable : IBaseDirectoryTable
    {
        public IDictionary<int, IBaseDirectory> directories { get; } = new Dictionary<int, IBaseDirectory>();
    }
}
