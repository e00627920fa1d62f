/*
 * Lets any container report its EExecutionStatus through one read-only property.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;

public interface IExecutionContainer
{
    EExecutionStatus ExecutionStatus { get; }
}
