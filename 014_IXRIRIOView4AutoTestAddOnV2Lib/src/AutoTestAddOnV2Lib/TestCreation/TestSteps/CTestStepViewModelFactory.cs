/*
 * Turns a test step model into its view model; only check-parameter models get one, and any other
 * model yields null.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps
{
    public class CTestStepViewModelFactory
    {
        public static CTestStepBaseViewModel? Create(CTestStepBaseModel a_Model)
        {
            if (a_Model is CTestStepCheckParameterModel checkParameterModel)
            {
                return new CTestStepCheckParameterViewModel(checkParameterModel);
            }

            // A null argument also ends here, since the type test fails on null, so callers must
            // handle a null result.
            return null;
        }
    }

}
