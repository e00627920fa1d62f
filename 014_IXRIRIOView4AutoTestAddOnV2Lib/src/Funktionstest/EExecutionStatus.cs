/*
 * Execution outcomes in which each Some* member sits just before its full form, for example
 * SomeError before Error.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

public enum EExecutionStatus
{
    Unknown,
    NoState,
    LoadingError,
    NotRun,
    Skipped,
    SomeSuccess,
    Success,
    SomeCancelled,
    Cancelled,
    SomeSuccessWithErrors,
    SuccessWithErrors,
    SomeWarning,
    Warning,
    SomeError,
    Error,
}
