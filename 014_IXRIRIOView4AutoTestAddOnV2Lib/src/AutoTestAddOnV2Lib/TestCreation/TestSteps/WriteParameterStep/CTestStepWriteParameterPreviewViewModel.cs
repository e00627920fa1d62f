/*
 * Preview view model for the write-parameter step; its two-argument constructor matches what the
 * manager passes, and it adds nothing to the base.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.WriteParameterStep;

public class CTestStepWriteParameterPreviewViewModel : CTestStepBasePreviewViewModel
{
    public CTestStepWriteParameterPreviewViewModel(CTestStepBase a_TestStepBase,
        CTestStepBaseExecutionModel a_ExecutionModel) : base(a_TestStepBase, a_ExecutionModel)
    {
    }
}
