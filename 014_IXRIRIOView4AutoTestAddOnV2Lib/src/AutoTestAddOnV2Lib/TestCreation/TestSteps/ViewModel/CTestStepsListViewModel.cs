using System.Collections.ObjectModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel
{
    /// <summary>
    /// The steps of a test in the order they run, as the step list shows them.
    /// </summary>
    public class CTestStepsListViewModel : NotificationObject
    {
        public CTestStepsListViewModel(ObservableCollection<CTestStepBaseMainViewModel> a_TestStepViewModels)
        {
            TestStepViewModels = a_TestStepViewModels;
        }

        public ObservableCollection<CTestStepBaseMainViewModel> TestStepViewModels { get; }
    }
}
