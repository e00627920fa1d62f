/*
 * Contract for a report overview: the observable report list, active and current report indices,
 * busy flags, and requests to read or write-protect a report.
 */
using System.Collections.ObjectModel;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public interface IReportOverview
    {
        ObservableCollection<CReportData> reports {get;}
        
        int[] activeReports {get;}
        
        int currentReportIndex {get;}

        bool writingWriteProtection {get;}
        
        bool readingReportData {get;}
        
        void setLastActiveReport(int a_nReportIndex);
        
        void requestReadReport(int a_nIndex);
        
        void requestWriteProtection(int a_nIndex);
    }
}
