/*
 * Test-step node for the container's configuration parameters, tagged with the Config source and
 * the label "Configure Parameters".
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
    public class CTestLogConfigTestStepViewModel : CTestLogTestStepBaseViewModel, ITestLogTreeListViewModel, IDisposable
    {
        /// <summary>
        /// Tells the base which log entry source this step belongs to; the active step returns
        /// Active here instead.
        /// </summary>
        protected override CLogEntryParameter.EParameterSource ParameterSource
        {
            get { return CLogEntryParameter.EParameterSource.Config; }
        }

        public override string Name
        {
            get { return "Configure Parameters"; }
        }

        public override IEnumerable<CExecutionParameterBase> StepParameters
        {
            get { return m_ExecutionContainerTest.ExecutionConfigParameters; }
        }

        /// <summary>
        /// All setup is left to the base constructor, which receives the test container and parent
        /// node unchanged.
        /// </summary>
        public CTestLogConfigTestStepViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent) : base(a_ExecutionContainerTest, a_Parent)
        {

        }
    }
}
