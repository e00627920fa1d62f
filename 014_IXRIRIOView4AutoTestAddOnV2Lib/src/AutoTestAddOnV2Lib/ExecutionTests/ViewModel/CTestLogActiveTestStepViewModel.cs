/*
 * Test-step node that supplies its base with the container's active-value parameters, the Active
 * source kind and a fixed display label.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    public class CTestLogActiveTestStepViewModel : CTestLogTestStepBaseViewModel, ITestLogTreeListViewModel, IDisposable
    {
        /// <summary>
        /// Tells the base which log entry source this step belongs to; the config step returns
        /// Config here instead.
        /// </summary>
        protected override CLogEntryParameter.EParameterSource ParameterSource
        {
            get { return CLogEntryParameter.EParameterSource.Active; }
        }

        public override string Name
        {
            get { return "Expected Active Parameters"; }
        }

        public override IEnumerable<CExecutionParameterBase> StepParameters
        {
            get { return m_ExecutionContainerTest.ActiveValuesExecutionParameters; }
        }

        /// <summary>
        /// All setup is left to the base constructor, which receives the test container and parent
        /// tree node unchanged.
        /// </summary>
        public CTestLogActiveTestStepViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent) : base(a_ExecutionContainerTest, a_Parent)
        {
        }
    }
}
