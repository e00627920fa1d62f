/*
 * Specializes the test-step row to Expected parameters: it filters log entries by the Expected
 * source, reads the container's expected-value parameters and labels the row "Expected
 * Parameters". The base constructor reads both overrides, so they must rely only on the container
 * field the base sets first.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
   
    using System.Collections.Generic;

    public class CTestLogExpectedTestStepViewModel : CTestLogTestStepBaseViewModel, ITestLogTreeListViewModel
    {
        protected override CLogEntryParameter.EParameterSource ParameterSource => CLogEntryParameter.EParameterSource.Expected;

        public override string Name => "Expected Parameters";

        public override IEnumerable<CExecutionParameterBase> StepParameters => m_ExecutionContainerTest.ExpectedValuesExecutionParameters;

        public CTestLogExpectedTestStepViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent) : base(a_ExecutionContainerTest, a_Parent)
        {

        }
    }
}
