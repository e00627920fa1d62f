using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View
{
    /// <summary>
    /// The Usercontrol for the preview of the check parameter test step
    /// </summary>
    public partial class CTestStepCheckParameterPreviewView : CTestStepBasePreviewView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepCheckParameterPreviewView"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The a_ test step base.</param>
        /// <param name="a_ViewModel">The a_ view model.</param>
        public CTestStepCheckParameterPreviewView(CTestStepBase a_TestStepBase, CTestStepBasePreviewViewModel a_ViewModel) : base(a_TestStepBase, a_ViewModel)
        {
            // The base constructor receives the step and preview view model first.
            // InitializeComponent then loads this view's XAML, with base setup already done.
            InitializeComponent();
        }
        #endregion

    }
}
