using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The customer data of a parameter file.
    /// </summary>
    public interface IProjectData
    {
        DateTime lastModifiedTime { get; }

        /// <summary>Whether the values of the file come from one consistent source.</summary>
        bool consistentDataSet { get; set; }
    }
}
