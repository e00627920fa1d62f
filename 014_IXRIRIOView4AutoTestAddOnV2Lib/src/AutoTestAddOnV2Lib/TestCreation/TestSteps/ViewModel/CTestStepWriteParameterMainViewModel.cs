using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.WriteParameterStep;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel
{
    /// <summary>
    /// Represents the main ViewModel for a write parameter test step.
    /// </summary>
    public class CTestStepWriteParameterMainViewModel : CTestStepBaseMainViewModel
    {
        #region Properties

        /// <summary>
        /// Gets the write-parameter test step model.
        /// </summary>
        public CTestStepWriteParameterModel Model { get; init; }
        /// <summary>
        /// Gets the execution model for the write-parameter step.
        /// </summary>
        public CTestStepWriteParameterExecutionModel ExecutionModel { get; init; }
        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text { get => this.Model.Text; }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepWriteParameterMainViewModel"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The a_ test step base.</param>
        /// <param name="a_ExecutionModel">The a_ execution model base.</param>
        public CTestStepWriteParameterMainViewModel(CTestStepBase a_TestStepBase, CTestStepWriteParameterExecutionModel a_ExecutionModel) : base(a_TestStepBase, a_ExecutionModel)
        {
            // The parameter already has the write-parameter type, and the base property holds the
            // same object. The cast only restores the typed reference.
            this.ExecutionModel = (CTestStepWriteParameterExecutionModel)base.ExecutionModelBase;
            // This throws InvalidCastException when the execution model's TestStepModelBase is not
            // a write-parameter model.
            this.Model = (CTestStepWriteParameterModel)this.ExecutionModel.TestStepModelBase;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        protected override CTestStepBaseMainView createView()
        {
            // The base View property calls this only once per view model and caches the result.
            return new CTestStepWriteParameterMainView(this.TestStepBase, this);
        }

        #endregion PrivateMethods
    }
}
