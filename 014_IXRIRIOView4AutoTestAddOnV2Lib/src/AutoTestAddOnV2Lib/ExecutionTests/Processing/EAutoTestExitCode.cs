/*
 * Exit codes for an auto-test run; Success is zero and UnknownError is 10.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;

public enum EAutoTestExitCode
{
    Success = 0,
    AutoTestFailed = 1,
    InvalidFilename = 2,
    UnknownError = 10
}
