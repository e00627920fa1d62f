using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

/// <summary>
/// The log of a run as a tree (tests, steps, parameters, log entries) with level filters and the
/// detail view of the selected entry (its DataContext is the CTestLogViewModel).
/// </summary>
public partial class TestLogView : UserControl
{
    public TestLogView()
    {
        InitializeComponent();
    }
}
