
/*
 * Preview view model for the write-parameter step. It only passes the step and execution model to
 * the base and adds no members.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    public class CTestStepWriteParameterPreviewViewModel :
        Core.ViewModel.CTestStepViewModelPreview
    {
        public CTestStepWriteParameterPreviewViewModel(
            Core.CTestStep a_TestStepBase,
            Core.Model.CTestStepExecutionModel a_ExecutionModel) : base(a_TestStepBase, a_ExecutionModel)
        {
        }
    }
}
