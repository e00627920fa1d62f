/*
 * Contract for the report GUI: visibility, an invoke object that runs delegates, and updates for
 * language, overview list, report view and diagram view.
 */
using System.Collections.ObjectModel;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public interface IReportSIF_GUI
    {

        bool isVisible { get;}

        IInvokeObject invokeObject {get;}

        void updateLanguage(string a_strLanguage);

        void updateOverview(ObservableCollection<CReportData> a_reports);

        void updateReportView();

        void updateDiagramView(int[] a_tableOfCurrentReportIndex);

        void resetDiagramView();
    }
}
