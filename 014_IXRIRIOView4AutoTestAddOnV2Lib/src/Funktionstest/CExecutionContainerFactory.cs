using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// Makes the execution container of a test: a control for a test control, else a test.
    /// </summary>
    public static class CExecutionContainerFactory
    {
        public static CExecutionContainerBase CreateInstance(CTestExecutionControlUnit a_ControlUnit, CTestBase a_Test, int a_nTestNumber,
            int a_nRepetitionIndex, CExecutionContainerControl a_Parent)
        {
            if (a_Test is CTestControl)
            {
                return new CExecutionContainerControl(a_ControlUnit, a_Test, a_nTestNumber, a_nRepetitionIndex, a_Parent);
            }
            return new CExecutionContainerTest(a_ControlUnit, a_Test, a_nTestNumber, a_nRepetitionIndex, a_Parent);
        }
    }
}
