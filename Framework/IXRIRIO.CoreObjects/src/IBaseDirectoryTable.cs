using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The directories of the current module version by id.
    /// </summary>
    public interface IBaseDirectoryTable
    {
        IDictionary<int, IBaseDirectory> directories { get; }
    }
}
