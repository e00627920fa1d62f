/*
 * Code-behind for the write-parameter step's main view. The constructor passes the step and view
 * model to the base view and then loads the XAML content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    /// <summary>
    /// Interaction logic for CTestStepWriteParameterMainView.xaml
    /// </summary>
    public partial class CTestStepWriteParameterMainView : CTestStepViewMain
    {
        public CTestStepWriteParameterMainView(Core.CTestStep a_TestStepBase, Core.ViewModel.CTestStepViewModelMain a_ViewModel) : 
            base(a_TestStepBase, a_ViewModel)
        {
            this.InitializeComponent();
        }
    }
}
