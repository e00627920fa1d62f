using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The customer data of a parameter file.
    /// </summary>
    public interface IProjectData
    {
        DateTime lastModifiedTime { get; }
    }
}
