
/*
 * View model of the write-parameter main view. It exposes the concrete execution model and model,
 * and reads the step's Text through to the model on every access. createView builds the matching
 * main view bound to this instance.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    public class CTestStepWriteParameterMainViewModel : 
        Core.ViewModel.CTestStepViewModelMain
    {
        public CTestStepWriteParameterModel Model { get; init; }
        public CTestStepWriteParameterExecutionModel ExecutionModel { get; init; }

        public string Text => Model.Text;

        public CTestStepWriteParameterMainViewModel(
            Core.CTestStep a_TestStepBase,
            CTestStepWriteParameterExecutionModel a_ExecutionModel) : base(a_TestStepBase, a_ExecutionModel)
        {
            // The casts throw InvalidCastException when the execution model or its
            // TestStepModelBase is not of the write-parameter types.
            this.ExecutionModel = (CTestStepWriteParameterExecutionModel)ExecutionModelBase;
            this.Model = (CTestStepWriteParameterModel)ExecutionModel.TestStepModelBase;
        }

        protected override Core.View.CTestStepViewMain createView()
        {
            return new CTestStepWriteParameterMainView(TestStepBase, this);
        }
    }
}
