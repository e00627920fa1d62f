using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using System.Collections.ObjectModel;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels
{
    /// <summary>
    /// Mirrors the current uploader's log entries into LogViewModels, and empties the list whenever
    /// the control unit switches uploader.
    /// </summary>
    public class CTestLogReportPortalViewModel
    {
        private CTestLogViewModel m_TestLogViewModel;

        public ObservableCollection<CReportPortalLogEntryViewModel> LogViewModels => m_LogViewModels;

        private ObservableCollection<CReportPortalLogEntryViewModel> m_LogViewModels = new();

        /// <summary>
        /// Hold a reference for the test execution control unit to register on changes
        /// of the report portal uploader. When a new test is run form the ui, a new report
        /// portal uploader will be created. In this case, the report portal logs should also
        /// be cleared here.
        /// </summary>
        private CTestExecutionControlUnit m_TestExecutionControlUnit;

        /// <summary>
        /// Hold a reference for the current report portal logs.
        /// The ref is mainly used to register a report portal log changed
        /// event. This is requred since every time a log entry is added to
        /// the current reportportal uploader, the data grid needs an update
        /// </summary>
        CReportPortalUploader m_ReportPortalUploader;
        public CTestLogReportPortalViewModel(CTestLogViewModel a_TestLogViewModel,
            CTestExecutionControlUnit a_TestExecutionControlUnit)
        {
            m_TestLogViewModel = a_TestLogViewModel;
            m_TestExecutionControlUnit = a_TestExecutionControlUnit;
            m_TestExecutionControlUnit.ReportPortalUploaderChanged += ReportPortalUploaderChanged;

            // Picks up an uploader that already exists when this view model is built. If it is
            // null, the changed event attaches one later.
            m_ReportPortalUploader = m_TestExecutionControlUnit.ReportPortalUploader;

            if (m_ReportPortalUploader != null)
            {
                m_ReportPortalUploader.Logs.CollectionChanged += Logs_CollectionChanged;
            }
        }

        private void Logs_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only added entries are copied. Removals or resets of the uploader's log never reach
            // this list.
            if (e.NewItems != null)
            {
                foreach (RReportPortalLogEntry newItem in e.NewItems)
                {
                    // The add is queued on the UI dispatcher because the bound collection must
                    // only change on that thread. Queued calls run in order.
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        LogViewModels.Add(new CReportPortalLogEntryViewModel(newItem));
                    });
                }
            }
        }

        private void ReportPortalUploaderChanged(object? sender, CReportPortalUploader? uploader)
        {
            m_ReportPortalUploader = uploader;

            if (m_ReportPortalUploader != null)
                m_ReportPortalUploader.Logs.CollectionChanged += Logs_CollectionChanged;

            // A null uploader still clears the list, so the grid empties when the uploader is
            // removed.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                LogViewModels.Clear();
            });
        }

    }
}
