/*
 * Carries one log line for the report portal: level, message, source object and an optional link
 * that defaults to empty.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal
{
    public record RReportPortalLogEntry
    {
        public ELogLevel LogLevel;
        public string Message;
        public object Source;
        public DateTime Timestamp;
        public string Link;
        public RReportPortalLogEntry(ELogLevel level, string message, object source, string link = "")
        {
            LogLevel = level;
            Message = message;
            Source = source;
            // Local time of creation, not of upload; callers cannot supply their own.
            Timestamp = DateTime.Now;
            Link = link;
        }
    }
}
