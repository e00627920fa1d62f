/*
 * Base for a step's preview control, keeping the step definition and using the preview view model
 * as DataContext for bindings.
 */
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public class CTestStepBasePreviewView : UserControl
{
    public CTestStepBase TestStepBase { get; init; }

    public CTestStepBasePreviewView(CTestStepBase a_TestStepBase, CTestStepBasePreviewViewModel a_ViewModel)
    {
        TestStepBase = a_TestStepBase;
        
        DataContext = a_ViewModel;
    }
}
