using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

/// <summary>
/// The execution tree of the tests handed to the execution, with the buttons that start, pause
/// and stop the run (its DataContext is the CTestExecutionViewModel).
/// </summary>
public partial class TestExecutionView : UserControl
{
    public TestExecutionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Translates the view whenever the test design changes the language.
    /// </summary>
    public void AddChangeLanguageSupport(MainViewModel a_mainModel)
    {
        a_mainModel.OnChangeLanguage += strLanguage => CSingletonData.Instance.LanguageManager?.translateControl(this);
    }

    /// <summary>
    /// A change of a test in the design asks the commands (reload) anew whether they can run.
    /// </summary>
    public void AddChangeEvent(MainViewModel a_mainModel)
    {
        a_mainModel.OnChangeTestData += (strIdent, strDescription) => CommandManager.InvalidateRequerySuggested();
    }
}
