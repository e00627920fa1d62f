/*
 * Wraps one report portal log entry for a view, exposing its level, message, time and link as
 * read-only strings.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels
{
    public class CReportPortalLogEntryViewModel : NotificationObject
    {
        private RReportPortalLogEntry m_ReportPortalLogEntry;

        public string LogLevel => m_ReportPortalLogEntry.LogLevel.ToString();

        public string Message => m_ReportPortalLogEntry.Message;

        /// <summary>
        /// Formatted on each read with the current culture's default date and time pattern.
        /// </summary>
        public string Timestamp => m_ReportPortalLogEntry.Timestamp.ToString();

        public string Link => m_ReportPortalLogEntry.Link;
        /// <summary>
        /// Keeps the given reference, so later changes to the entry's public fields show on the
        /// next read.
        /// </summary>
        public CReportPortalLogEntryViewModel(RReportPortalLogEntry a_ReportPortalLogEntry)
        {
            m_ReportPortalLogEntry = a_ReportPortalLogEntry;
        }
    }
}
