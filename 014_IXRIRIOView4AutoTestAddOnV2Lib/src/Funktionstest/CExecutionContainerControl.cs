using System.ComponentModel;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// The run of a test control: its sub-tests in order, each as often as the control repeats it.
    /// Its status is the worst of its sub-tests'.
    /// </summary>
    public class CExecutionContainerControl : CExecutionContainerBase
    {
        public const string CHILDREN_TABLE = "ChildContainers";

        /// <summary>
        /// A sub-test's log file as the control's log names it.
        /// </summary>
        [Description("Tab=" + CHILDREN_TABLE)]
        public record CExecutionContainerControlData
        {
            [Description("Col=ContainerType")] public string? ContainerType { get; set; }
            [Description("Col=Filename")] public string? Filename { get; set; }

            public static List<CExecutionContainerControlData>? Load(CTurboDataSet ds)
            {
                var table = ds.getTable(CHILDREN_TABLE);
                if (table == null)
                {
                    return null;
                }
                var list = new List<CExecutionContainerControlData>();
                for (int i = 0; i < table.rowCount; i++)
                {
                    var data = new CExecutionContainerControlData();
                    if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, data, table))
                    {
                        list.Add(data);
                    }
                }
                return list;
            }
        }

        public CExecutionContainerControl(CTestExecutionControlUnit a_TestExecutionControlUnit, CTestBase a_test, int a_nTestNumber,
            int a_RepetitionCount, CExecutionContainerControl a_parent)
            : base(a_TestExecutionControlUnit, a_test, a_nTestNumber, a_RepetitionCount, a_parent)
        {
            int number = 0;
            foreach (CTestControl.CItemTest item in Test.ListTests.Where(t => t.Child != null))
            {
                for (int repetition = 0; repetition < Math.Max(1, item.TestRepetition); repetition++)
                {
                    ExecutionContainers.Add(CExecutionContainerFactory.CreateInstance(a_TestExecutionControlUnit, item.Child, number++, repetition, this));
                }
            }
        }

        public CTestControl Test => (CTestControl)TestData;

        public List<CExecutionContainerBase> ExecutionContainers { get; } = new List<CExecutionContainerBase>();

        public override int TestCount => ExecutionContainers.Sum(c => c.TestCount);

        public void AddExecutionContainer(CExecutionContainerBase a_Container)
        {
            ExecutionContainers.Add(a_Container);
        }

        /// <summary>
        /// The status of the control from its sub-tests'.
        /// </summary>
        public void updateStatus()
        {
            EExecutionStatus status = EExecutionStatus.NoState;
            foreach (var container in ExecutionContainers)
            {
                status = status.Merge(container.ExecutionStatus);
            }
            ExecutionStatus = status;
        }

        public override EExecutionStatus Execute(bool a_IsRoot = false)
        {
            TestStartDateTime = DateTime.Now;
            IsRunning = true;
            EExecutionStatus status = EExecutionStatus.NoState;
            foreach (var container in ExecutionContainers)
            {
                if (TestIsCancelled)
                {
                    status = status.Merge(EExecutionStatus.Cancelled);
                    break;
                }
                if (container.SkipTest)
                {
                    continue;
                }
                status = status.Merge(container.Execute());
                if (Test.Header.StopOnError && status >= EExecutionStatus.Error)
                {
                    break;
                }
            }
            return EndExecution(status);
        }

        public override void ClearResults(bool a_ClearChildren = true, bool a_DoInitTest = true)
        {
            base.ClearResults(a_ClearChildren, a_DoInitTest);
            if (a_ClearChildren)
            {
                ExecutionContainers.ForEach(c => c.ClearResults(a_ClearChildren, a_DoInitTest));
            }
        }

        /// <summary>
        /// Saves the control's log with the file names of its sub-tests' logs.
        /// </summary>
        public override CTurboDataSet? SaveLogs(AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionLogSaveManager a_SaveManager, string a_filename,
            bool a_includeTestData, CountdownEvent? a_CountdownEvent = null)
        {
            var ds = makeExecutionContainerSaveFileBase(a_includeTestData);
            var children = new CTurboDataTable(CHILDREN_TABLE);
            children.addColumn("ContainerType");
            children.addColumn("Filename");
            foreach (var container in ExecutionContainers)
            {
                children.addRow(new[] { container.GetType().Name, Path.GetFileName(a_SaveManager.GetFilename(container)) });
            }
            ds.addTable(children);
            ds.saveXml(a_filename);
            signal(a_CountdownEvent);
            return ds;
        }

        internal static void signal(CountdownEvent? a_CountdownEvent)
        {
            if (a_CountdownEvent != null && a_CountdownEvent.CurrentCount > 0)
            {
                a_CountdownEvent.Signal();
            }
        }

        public static new CExecutionContainerControl LoadLogs(string a_filename, CTurboDataSet ds, CExecutionContainerHeader header,
            bool a_includeTestData, CTestExecutionControlUnit a_TestExecutionControlUnit, CExecutionContainerControl a_parent)
        {
            var control = new CExecutionContainerControl(a_TestExecutionControlUnit, CExecutionContainerTest.loadTestData(ds, header, a_includeTestData), 0, 0, a_parent);
            control.ExecutionContainers.Clear();
            var data = CExecutionContainerDataBase.Load(ds);
            if (data != null)
            {
                control.ApplyContainerBaseData(data);
            }
            return control;
        }

        public override void Dispose()
        {
            ExecutionContainers.ForEach(c => c.Dispose());
            base.Dispose();
        }
    }
}
