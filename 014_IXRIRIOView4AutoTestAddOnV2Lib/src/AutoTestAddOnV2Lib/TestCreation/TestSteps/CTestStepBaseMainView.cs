/*
 * Base for a step's editing control: it keeps the step definition and sets the main view model as
 * DataContext, so XAML bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public class CTestStepBaseMainView : UserControl
{
    public CTestStepBase TestStepBase { get; init; }

    public CTestStepBaseMainView(CTestStepBase a_TestStepBase, CTestStepBaseMainViewModel a_ViewModel)
    {
        TestStepBase = a_TestStepBase;
        
        DataContext = a_ViewModel;
    }
}
