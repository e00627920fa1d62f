using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A screen module's export interface (see its exportInterfaces) for several histograms.
    /// </summary>
    public interface IMultiHistogramExportData
    {
        IList<IExportSingleHistogramData> histograms { get; }
    }
}
