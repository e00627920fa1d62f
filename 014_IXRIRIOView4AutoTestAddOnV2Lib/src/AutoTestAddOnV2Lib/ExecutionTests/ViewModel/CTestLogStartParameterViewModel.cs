/*
 * Parameter row for a start parameter; it adds nothing to the shared parameter view model except
 * that it accepts only a CExecutionStartParameter.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

    public class CTestLogStartParameterViewModel : CTestLogBaseParameterViewModel
    {
        public CTestLogStartParameterViewModel(CExecutionStartParameter a_ExecutionParameterBase, View.TreeNode a_Parent) : base(a_ExecutionParameterBase, a_Parent)
        {
        }
    }
        
}
