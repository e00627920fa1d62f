/*
 * Control listing every registered step for binding; reading the list runs the manager's static
 * constructor if it has not run yet.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Controls;

public partial class CAvailableTestSteps : UserControl
{
    public List<CTestStepBase> AvailableTestStepViewModels => CTestStepManager.RegisteredSteps;
    
    public CAvailableTestSteps()
    {
        InitializeComponent();
    }

    private void m_ctrlListView_MouseMove(object sender, MouseEventArgs e)
    {
    }
}
