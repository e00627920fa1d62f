/*
 * Specializes the test-step row to Pre parameters: log entries are filtered by the Pre source,
 * parameters come from the container's pre-value list, and the row is labelled "Expected Pre
 * Parameters". The base constructor already reads both overrides, so they may use only the
 * container field assigned there.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
    using System.Collections;
    using System.Collections.Generic;

    public class CTestLogPreTestStepViewModel : CTestLogTestStepBaseViewModel, ITestLogTreeListViewModel
    {
        protected override CLogEntryParameter.EParameterSource ParameterSource => CLogEntryParameter.EParameterSource.Pre;

        public override string Name => "Expected Pre Parameters";

        public override IEnumerable<CExecutionParameterBase> StepParameters => m_ExecutionContainerTest.PreValuesExecutionParameters;

        public CTestLogPreTestStepViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent) : base(a_ExecutionContainerTest, a_Parent)
        {

        }
    }
}
