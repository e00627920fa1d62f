using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View
{
    /// <summary>
    /// Main view class for the check parameter test step.
    /// </summary>
    public partial class CTestStepCheckParameterMainView : CTestStepBaseMainView
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepCheckParameterMainView"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The base test-step instance.</param>
        /// <param name="a_ViewModel">The check-parameter main view model.</param>
        public CTestStepCheckParameterMainView(CTestStepBase a_TestStepBase, CTestStepBaseMainViewModel a_ViewModel) : base(a_TestStepBase, a_ViewModel)
        {
            // The base constructor receives the step and view model first. InitializeComponent
            // then loads this view's XAML, with base setup already done.
            InitializeComponent();
        }
        #endregion
    }

}
