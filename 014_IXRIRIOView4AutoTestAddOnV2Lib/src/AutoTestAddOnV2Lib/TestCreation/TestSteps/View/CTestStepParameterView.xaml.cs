/*
 * Code-behind for the check-parameter and write-parameter user controls; each constructor only
 * calls InitializeComponent to build the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View
{
	public partial class CTestStepCheckParameterView : UserControl
    {
        public CTestStepCheckParameterView()
        {
            InitializeComponent();
        }
    }

    public partial class CTestStepWriteParameterView : UserControl
    {
        public CTestStepWriteParameterView()
        {
            InitializeComponent();
        }
    }
}
