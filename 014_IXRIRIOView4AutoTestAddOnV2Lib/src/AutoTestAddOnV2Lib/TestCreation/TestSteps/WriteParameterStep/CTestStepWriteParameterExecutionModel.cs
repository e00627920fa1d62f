/*
 * Execution model for the write-parameter step; it passes both arguments to the base and adds no
 * state of its own.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.WriteParameterStep;

public class CTestStepWriteParameterExecutionModel : CTestStepBaseExecutionModel
{
    public CTestStepWriteParameterExecutionModel(CTestStepBase a_TestStepBase, CTestStepBaseModel a_Model) : base(
        a_TestStepBase, a_Model)
    {
    }
}
