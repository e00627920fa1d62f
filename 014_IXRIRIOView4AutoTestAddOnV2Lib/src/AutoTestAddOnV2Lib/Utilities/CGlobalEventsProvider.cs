using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Events of the add-on that parts without a reference to each other raise and follow: a test to
/// be shown in the designer, the changed flag of a test's data, message box data recorded for a
/// parameter. The sender is the test or parameter concerned.
/// </summary>
public class CGlobalEventsProvider
{
    public static CGlobalEventsProvider Instance { get; } = new CGlobalEventsProvider();

    public event EventHandler SelectEditTest;
    public event EventHandler<bool> TestDataChanged;
    public event EventHandler<CMessageBoxModelData> MessageBoxDataChanged;

    public void InvokeSelectEditTest(object a_Test)
    {
        SelectEditTest?.Invoke(a_Test, EventArgs.Empty);
    }

    public void InvokeTestDataChanged(object a_Test, bool a_Changed)
    {
        TestDataChanged?.Invoke(a_Test, a_Changed);
    }

    public void InvokeMessageBoxDataChanged(object a_Parameter, CMessageBoxModelData a_Data)
    {
        MessageBoxDataChanged?.Invoke(a_Parameter, a_Data);
    }
}
