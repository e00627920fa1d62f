using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.CheckParameterStep;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel
{
    /// <summary>
    /// Represents the main ViewModel for a check parameter test step.
    /// </summary>
    public class CTestStepCheckParameterMainViewModel : CTestStepBaseMainViewModel
    {
        /// <summary>
        /// Gets the check-parameter test step model.
        /// </summary>
        public CTestStepCheckParameterModel Model { get; init; }

        /// <summary>
        /// Gets the execution model for the check-parameter step.
        /// </summary>
        public CTestStepCheckParameterExecutionModel ExecutionModel { get; init; }

        /// <summary>
        /// Gets the text output of the check-parameter step.
        /// </summary>
        public string Text { get => this.Model.Text; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepCheckParameterMainViewModel"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The base check-parameter test step.</param>
        /// <param name="a_ExecutionModelBase">The base execution model.</param>
        public CTestStepCheckParameterMainViewModel(CTestStepBase a_TestStepBase, CTestStepBaseExecutionModel a_ExecutionModelBase) : base(a_TestStepBase, a_ExecutionModelBase)
        {
            // The constructor accepts the base execution model type; this cast throws
            // InvalidCastException unless a check-parameter execution model is passed.
            this.ExecutionModel = (CTestStepCheckParameterExecutionModel)base.ExecutionModelBase;
            // The model comes from the execution model's TestStepModelBase, not from
            // a_TestStepBase. A model of another type makes the cast throw.
            this.Model = (CTestStepCheckParameterModel)this.ExecutionModel.TestStepModelBase;
        }
        /// <summary>
        /// Creates the main UI view for the check-parameter step.
        /// </summary>
        /// <returns>The <see cref="CTestStepCheckParameterMainView"/>.</returns>
        protected override CTestStepBaseMainView createView()
        {
            // The base View property calls this only once per view model and caches the result.
            return new CTestStepCheckParameterMainView(this.TestStepBase, this);
        }

    }
}
