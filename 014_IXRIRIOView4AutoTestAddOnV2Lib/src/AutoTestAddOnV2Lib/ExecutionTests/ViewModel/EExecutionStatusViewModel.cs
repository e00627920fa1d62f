/*
 * View-side status values; unlike EExecutionStatus, this enum has no Some* partial states.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel;

public enum EExecutionStatusViewModel
{
    Unknown,
    NoState,
    LoadingError,
    NotRun,
    Skipped,
    Success,
    SuccessWithErrors,
    Cancelled,
    Warning,
    Error,
}
