/*
 * View models for the two parameter test steps; each passes its model to the shared base and adds
 * nothing of its own.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel
{
	public class CTestStepCheckParameterViewModel : CTestStepBaseViewModel
	{
		/// <summary>
		/// The typed parameter admits only check-parameter models, matching the type test the
		/// factory makes before calling this constructor.
		/// </summary>
		public CTestStepCheckParameterViewModel(CTestStepCheckParameterModel a_Model) : base(a_Model)
		{
        }
	}

    public class CTestStepWriteParameterViewModel : CTestStepBaseViewModel
    {
        public CTestStepWriteParameterViewModel(CTestStepWriteParameterModel a_Model) : base(a_Model)
        {
        }
    }

}
