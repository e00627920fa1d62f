/*
 * Parameter row for a configure parameter that keeps the base behaviour unchanged, tracking every
 * entry in the parameter's own LogEntries.
 */
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    public class CTestLogConfigParameterViewModel : CTestLogBaseParameterViewModel
    {
        /// <summary>
        /// Narrows the accepted parameter type to CExecutionConfigureParameter; all other work is
        /// done by the base.
        /// </summary>
        public CTestLogConfigParameterViewModel(CExecutionConfigureParameter a_ExecutionParameterBase, TreeNode a_Parent)
            : base(a_ExecutionParameterBase, a_Parent)
        {
        }
    }
}
