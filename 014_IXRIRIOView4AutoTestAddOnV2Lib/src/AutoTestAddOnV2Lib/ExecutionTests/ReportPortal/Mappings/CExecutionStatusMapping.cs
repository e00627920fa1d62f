using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using ReportPortal.Client.Abstractions.Models;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal.Mappings;

/// <summary>
/// The ReportPortal status of a result: errors fail, warnings warn, cancelled runs are
/// interrupted, tests that did not run are skipped.
/// </summary>
public static class CExecutionStatusMapping
{
    public static Status ToReportPortalStatus(EExecutionStatus a_Status)
    {
        switch (a_Status)
        {
            case EExecutionStatus.Success:
            case EExecutionStatus.SomeSuccess:
                return Status.Passed;
            case EExecutionStatus.Warning:
            case EExecutionStatus.SomeWarning:
                return Status.Warn;
            case EExecutionStatus.Cancelled:
            case EExecutionStatus.SomeCancelled:
                return Status.Interrupted;
            case EExecutionStatus.NotRun:
            case EExecutionStatus.Skipped:
            case EExecutionStatus.NoState:
            case EExecutionStatus.Unknown:
                return Status.Skipped;
            default:
                return Status.Failed;
        }
    }
}
