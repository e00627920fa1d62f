/*
 * Code-behind for the write-parameter preview view. It forwards the step and preview view model to
 * the base view and then loads its XAML content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    /// <summary>
    /// Interaction logic for CTestStepWriteParameterPreviewView.xaml
    /// </summary>
    public partial class CTestStepWriteParameterPreviewView : CTestStepViewPreview
    {
        public CTestStepWriteParameterPreviewView(Core.CTestStep a_TestStepBase, Core.ViewModel.CTestStepViewModelPreview a_ViewModel) : 
            base(a_TestStepBase, a_ViewModel)
        {
            this.InitializeComponent();
        }

    }
}
