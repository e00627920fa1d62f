using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using ReportPortal.Client.Abstractions.Models;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal.Mappings;

/// <summary>
/// The ReportPortal level of a log entry's level.
/// </summary>
public static class CLogLevelMapping
{
    public static LogLevel ToReportPortalLevel(ELogLevel a_Level)
    {
        // The comparisons rely on ELogLevel rising with severity; anything below INFO maps to
        // Debug.
        if (a_Level >= ELogLevel.CRITICAL)
        {
            return LogLevel.Fatal;
        }
        if (a_Level >= ELogLevel.ERROR)
        {
            return LogLevel.Error;
        }
        if (a_Level >= ELogLevel.WARNING)
        {
            return LogLevel.Warning;
        }
        return a_Level >= ELogLevel.INFO ? LogLevel.Info : LogLevel.Debug;
    }
}
