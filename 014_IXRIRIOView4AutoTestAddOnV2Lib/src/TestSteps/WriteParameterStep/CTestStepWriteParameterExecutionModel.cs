/*
 * Execution-time model of the write-parameter step. It adds nothing to the base beyond an empty
 * AfterInitialize and its own Clone.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    public class CTestStepWriteParameterExecutionModel(
        Core.CTestStep a_TestStepBase,
        CTestStepModel a_Model) : CTestStepExecutionModel(a_TestStepBase, a_Model)
    {
        public override void AfterInitialize() { }

        public override object Clone()
        {
            // Builds a fresh instance around the same step and model references. It then hands
            // this and the new instance to ITurboDataSetTableProvider.Clone and returns that
            // call's result.
            var newInstance = new CTestStepWriteParameterExecutionModel(TestStepBase, TestStepModelBase);
            return ITurboDataSetTableProvider.Clone(this, newInstance);
        }
    }
}
