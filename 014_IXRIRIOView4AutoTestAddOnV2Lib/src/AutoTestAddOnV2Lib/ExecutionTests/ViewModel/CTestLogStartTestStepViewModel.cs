/*
 * Specializes the test-step row to Start parameters: it filters log entries by the Start source,
 * reads the container's start-parameter list and labels the row "Start Parameters". The base
 * constructor reads these overrides, so they can rely only on the container field it assigns
 * first.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
    
    using System.Collections.Generic;

    public class CTestLogStartTestStepViewModel : CTestLogTestStepBaseViewModel, ITestLogTreeListViewModel
    {
        protected override CLogEntryParameter.EParameterSource ParameterSource => CLogEntryParameter.EParameterSource.Start;

        public override string Name => "Start Parameters";

        public override IEnumerable<CExecutionParameterBase> StepParameters => m_ExecutionContainerTest.ExecutionStartParameters;

        public CTestLogStartTestStepViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent) : base(a_ExecutionContainerTest, a_Parent)
        {

        }
    }
}
