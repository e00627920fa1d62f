/*
 * Adds archives and archive sets to the histogram data-core contract, each with a count, a name
 * per index and a current-index setter.
 */
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CalsaLor.Histogram
{
    public interface IHistogramArchivSIF_DataCore : IHistogramSIF_DataCore
    {
        int archivCount{get;}

        string getArchivName(int a_nIndex);

        void setArchivIndex(int a_nIndex);

        int archivSetCount{get;}

        void setArchivSetIndex(int a_nIndex);

		string getArchivSetName(int a_nIndex);        
    }
}
