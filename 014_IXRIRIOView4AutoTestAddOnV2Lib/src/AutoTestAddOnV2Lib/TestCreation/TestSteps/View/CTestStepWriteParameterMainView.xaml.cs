using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View
{
    /// <summary>
    /// Main view class for the write parameter test step.
    /// </summary>
    public partial class CTestStepWriteParameterMainView : CTestStepBaseMainView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepWriteParameterMainView"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The a_ test step base.</param>
        /// <param name="a_ViewModel">The a_ view model.</param>
        public CTestStepWriteParameterMainView(CTestStepBase a_TestStepBase, CTestStepBaseMainViewModel a_ViewModel) : base(a_TestStepBase, a_ViewModel)
        {
            // The base constructor receives the step and view model first. InitializeComponent
            // then loads this view's XAML, with base setup already done.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
