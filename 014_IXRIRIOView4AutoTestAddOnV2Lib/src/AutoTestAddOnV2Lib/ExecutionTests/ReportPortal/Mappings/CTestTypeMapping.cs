using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using ReportPortal.Client.Abstractions.Models;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal.Mappings;

/// <summary>
/// The kind of ReportPortal item a part of a run is: a test control is a suite, a test instruction
/// a test, and a parameter in one of its steps a step.
/// </summary>
public static class CTestTypeMapping
{
    public static TestItemType GetTestType(CExecutionContainerBase a_Container, ETestStep a_TestStep)
    {
        return a_Container is CExecutionContainerControl ? TestItemType.Suite : TestItemType.Test;
    }

    public static TestItemType GetTestType(CExecutionParameterBase a_Parameter, ETestStep a_TestStep)
    {
        return TestItemType.Step;
    }
}
