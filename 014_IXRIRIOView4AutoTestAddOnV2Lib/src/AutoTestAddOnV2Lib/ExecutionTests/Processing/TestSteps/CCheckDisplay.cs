using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.TestSteps;

/// <summary>
/// The display check of a test run: the control unit it reads the device display for.
/// </summary>
public class CCheckDisplay
{
    public CCheckDisplay(CTestExecutionControlUnit a_ControlUnit)
    {
        ControlUnit = a_ControlUnit;
    }

    public CTestExecutionControlUnit ControlUnit { get; }
}
