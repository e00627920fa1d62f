using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A screen module's export interface (see its exportInterfaces) for one histogram: its name,
    /// its axes' names and its values by interval name.
    /// </summary>
    public interface IExportSingleHistogramData
    {
        string histogramName { get; }
        string xAxeName { get; }
        string yAxeName { get; }
        KeyValuePair<string, IBaseValueParameter>[] values { get; }
    }
}
