using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// The run of a test instruction on the connected device: configure (write the configuration
    /// parameters), check the pre values, start (write the start parameters), wait for the active
    /// and then the expected values, and check the display. Its status is the worst of the steps'.
    /// </summary>
    public class CExecutionContainerTest : CExecutionContainerBase
    {
        private readonly List<CExecutionConfigureParameter> m_ConfigParameters;
        private readonly List<CExecutionStartParameter> m_StartParameters;
        private readonly List<CExecutionWatchParameter> m_WatchParameters;

        public CExecutionContainerTest(CTestExecutionControlUnit a_TestExecutionControlUnit, CTestBase a_test, int a_nTestNumber,
            int a_RepetitionCount, CExecutionContainerControl a_parent)
            : base(a_TestExecutionControlUnit, a_test, a_nTestNumber, a_RepetitionCount, a_parent)
        {
            m_ConfigParameters = Test.OListConfigureParam.OfType<CConfigurationParameterItem>().Select(p => new CExecutionConfigureParameter(this, p)).ToList();
            m_StartParameters = Test.OListStartParam.OfType<CStartParameterItem>().Select(p => new CExecutionStartParameter(this, p)).ToList();
            m_WatchParameters = Test.OListWatchParam.OfType<CWatchParameterItem>().Select(p => new CExecutionWatchParameter(this, p)).ToList();
        }

        public CTestInstruction Test => (CTestInstruction)TestData;

        public override int TestCount => 1;

        public IEnumerable<CExecutionParameterBase> ExecutionConfigParameters => m_ConfigParameters;
        public IEnumerable<CExecutionParameterBase> ExecutionStartParameters => m_StartParameters;
        public IEnumerable<CExecutionWatchParameter> ExecutionWatchParameters => m_WatchParameters;
        public IEnumerable<CExecutionParameterBase> PreValuesExecutionParameters => m_WatchParameters.Where(p => p.WatchParameterItem.PreValuesStr != "");
        public IEnumerable<CExecutionParameterBase> ActiveValuesExecutionParameters => m_WatchParameters.Where(p => p.WatchParameterItem.ActiveValuesStr != "");
        public IEnumerable<CExecutionParameterBase> ExpectedValuesExecutionParameters => m_WatchParameters.Where(p => p.WatchParameterItem.ExpectedValuesStr != "");
        public IEnumerable<CExecutionParameterBase> AllExecutionParameters => m_ConfigParameters.Cast<CExecutionParameterBase>().Concat(m_StartParameters).Concat(m_WatchParameters);

        public override EExecutionStatus Execute(bool a_IsRoot = false)
        {
            TestStartDateTime = DateTime.Now;
            IsRunning = true;
            ExecutionStatus = EExecutionStatus.SomeSuccess;
            EExecutionStatus status = EExecutionStatus.Success;
            // A step is made only for parameters it has: a test step needs at least one.
            var steps = new List<(IEnumerable<CExecutionParameterBase> Parameters, Func<CTestStepBase> Create)>
            {
                (m_ConfigParameters, () => new CConfigureTestStep(this, m_ConfigParameters)),
                (PreValuesExecutionParameters, () => new CWatchTestStep(this, PreValuesExecutionParameters.Cast<CExecutionWatchParameter>(), CWatchTestStep.EWatchTestStep.PreValues)),
                (m_StartParameters, () => new CStartTestStep(this, m_StartParameters)),
                (ActiveValuesExecutionParameters, () => new CWatchTestStep(this, ActiveValuesExecutionParameters.Cast<CExecutionWatchParameter>(), CWatchTestStep.EWatchTestStep.ActiveValues)),
                (ExpectedValuesExecutionParameters, () => new CWatchTestStep(this, ExpectedValuesExecutionParameters.Cast<CExecutionWatchParameter>(), CWatchTestStep.EWatchTestStep.ExpectedValues))
            };
            if (Test.ConfigHeader.DisplayTestsActivated)
            {
                var displayParameters = AllExecutionParameters.Where(p => p.ParameterItem.isDisplayCheckEnabled);
                steps.Add((displayParameters, () => new CCheckDisplayStep(this, displayParameters)));
            }
            foreach (var step in steps.Where(s => s.Parameters.Any()).Select(s => s.Create))
            {
                if (TestIsCancelled)
                {
                    status = status.Merge(EExecutionStatus.Cancelled);
                    break;
                }
                status = status.Merge(step().Run());
                if (status >= EExecutionStatus.Cancelled && status < EExecutionStatus.SomeSuccessWithErrors)
                {
                    break;
                }
            }
            return EndExecution(status);
        }

        public override void ClearResults(bool a_ClearChildren = true, bool a_DoInitTest = true)
        {
            base.ClearResults(a_ClearChildren, a_DoInitTest);
            foreach (var parameter in AllExecutionParameters)
            {
                parameter.LogEntries.Clear();
                parameter.ExecutionStatus = EExecutionStatus.NotRun;
            }
        }

        /// <summary>
        /// Saves the test's log: its status and the rows of its parameters with their log entries.
        /// </summary>
        public override CTurboDataSet? SaveLogs(CExecutionLogSaveManager a_SaveManager, string a_filename, bool a_includeTestData, CountdownEvent? a_CountdownEvent = null)
        {
            var ds = makeExecutionContainerSaveFileBase(a_includeTestData);
            foreach (var parameter in AllExecutionParameters)
            {
                parameter.WriteToDataSet(ds);
            }
            ds.saveXml(a_filename);
            CExecutionContainerControl.signal(a_CountdownEvent);
            return ds;
        }

        /// <summary>
        /// The test of a saved log: the one saved in it, else the test file it names.
        /// </summary>
        internal static CTestBase loadTestData(CTurboDataSet ds, CExecutionContainerHeader header, bool a_includeTestData)
        {
            string file = Path.Combine(header.AutoTestFolder ?? "", header.AutoTestFile ?? "");
            var loaded = a_includeTestData ? CTestBase.CreateFromDataSet(ds, file) : CTestBase.CreateFromFile(file);
            if (loaded.Item1 == null)
            {
                throw new FileLoadException(loaded.Item2.Text);
            }
            return loaded.Item1;
        }

        public static new CExecutionContainerTest LoadLogs(string a_filename, CTurboDataSet ds, CExecutionContainerHeader header,
            bool a_includeTestData, CTestExecutionControlUnit a_TestExecutionControlUnit, CExecutionContainerControl a_parent)
        {
            var container = new CExecutionContainerTest(a_TestExecutionControlUnit, loadTestData(ds, header, a_includeTestData), 0, 0, a_parent);
            var data = CExecutionContainerDataBase.Load(ds);
            if (data != null)
            {
                container.ApplyContainerBaseData(data);
            }
            return container;
        }

        public override void Dispose()
        {
            foreach (var parameter in AllExecutionParameters)
            {
                parameter.Dispose();
            }
            base.Dispose();
        }
    }
}
