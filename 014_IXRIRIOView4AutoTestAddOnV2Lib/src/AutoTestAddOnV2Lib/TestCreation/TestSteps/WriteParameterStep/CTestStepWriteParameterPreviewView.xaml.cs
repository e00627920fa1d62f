/*
 * Preview control for the write-parameter step; its constructor matches the two arguments the
 * manager passes when creating preview views.
 */
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.WriteParameterStep;

public partial class CTestStepWriteParameterPreviewView : CTestStepBasePreviewView
{
    public CTestStepWriteParameterPreviewView(CTestStepBase a_TestStepBase, CTestStepBasePreviewViewModel a_ViewModel) :
        base(a_TestStepBase, a_ViewModel)
    {
        InitializeComponent();
    }
}
