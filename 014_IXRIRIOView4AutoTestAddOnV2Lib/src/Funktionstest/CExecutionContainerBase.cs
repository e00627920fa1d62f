/*
 * Provides the shared base for nodes in a test execution tree, where each container wraps one test
 * (CTestBase) and may point to a parent control container. It tracks run state such as start and
 * end times, status, pause and breakpoint flags, and raises change notifications for the
 * visualization. Status changes propagate upward through the parent's updateStatus, and the
 * ReportPortal launch id and the log save manager are both taken from the root of the chain. Run
 * logs are saved to a CTurboDataSet with a header table and a status table, and are read back
 * through the two nested records and ApplyContainerBaseData. A run is expected to end through
 * EndExecution, which sets the state flags before FinishContainer records the timing statistics.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Security.Principal;
using log4net;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    public class CExecutionContainerBase : NotificationObject, IDisposable
    {
        public const string HEADER_TABLE = "ContainerDataHeader";
        /// <summary>
        /// Treats two containers as equal when their test data compare equal, their repetition
        /// indices match and their parent chains match level by level up to the root. So the same
        /// test at the same repetition under different parents is not equal.
        /// </summary>
        public class CExecutionContainerBaseComparer : IEqualityComparer<CExecutionContainerBase>
        {
            /// <summary>
            /// Parent comparison recurses through this same comparer, so each step up compares the
            /// parents' test data and repetition indices until both chains reach a null parent
            /// together. A chain that ends on one side only makes the pair unequal.
            /// </summary>
            public bool Equals(CExecutionContainerBase? x, CExecutionContainerBase? y)
            {
                if (x == null && y == null)
                {
                    return false;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                CTestBase.CTestBaseComparer comparer = new CTestBase.CTestBaseComparer();
                var areEqualSequences = false;
                if (x.Parent != null && y.Parent != null)
                {
                    var comparer2 = new CExecutionContainerBaseComparer();
                    areEqualSequences = comparer2.Equals(x.Parent, y.Parent);
                }
                else if (x.Parent != null || y.Parent != null)
                {
                    areEqualSequences = false;
                }
                else if (x.Parent == null && y.Parent == null)
                {
                    areEqualSequences = true;
                }

                // All three conditions must hold, and areEqualSequences already covers the whole
                // ancestor chain.
                return comparer.Equals(x.TestData, y.TestData) && x.RepetitionIndex == y.RepetitionIndex &&
                       areEqualSequences;
            }


            /// <summary>
            /// Combines the test-data hash with the repetition index by XOR, for example a test
            /// hash of 12 and repetition 3 gives 12 ^ 3 = 15. It leaves out the parent, which stays
            /// consistent with Equals because equal containers always share test data and
            /// repetition index.
            /// </summary>
            public int GetHashCode(CExecutionContainerBase test)
            {
                var comparer = new CTestBase.CTestBaseComparer();
                return comparer.GetHashCode(test.TestData) ^ test.RepetitionIndex;
            }
        }

        /// <summary>
        /// Maps to the header table written by makeExecutionContainerSaveFileBase. Each Description
        /// names the column a property is read from, and the column names match the ones added
        /// there.
        /// </summary>
        [Description("Tab=" + HEADER_TABLE)]
        public record CExecutionContainerHeader
        {
            [Description("Col=ContainerType")] public string? ContainerType { get; set; }
            [Description("Col=AutoTestFolder")] public string? AutoTestFolder { get; set; }
            [Description("Col=AutoTestFile")] public string? AutoTestFile { get; set; }
            [Description("Col=IncludedTestData")] public bool? IncludedTestData { get; set; }

            /// <summary>
            /// Returns null when the table is missing, has no rows or cannot be read. Otherwise it
            /// fills a header from row 0, because the save writes exactly one header row.
            /// </summary>
            public static CExecutionContainerHeader? Load(CTurboDataSet ds)
            {
                var table = ds.getTable(HEADER_TABLE);
                if (table is not null && table.rowCount > 0)
                {
                    var header = new CExecutionContainerHeader();
                    if (CTurboDataSetHelper.ReadLineFromTurboDataTable(0, header, table))
                    {
                        return header;
                    }
                }

                return null;
            }
        };

        /// <summary>
        /// Maps to the "ContainerLogs" table that holds one container's run state. Every property
        /// is nullable so that a column which is absent or unreadable can be told apart from a real
        /// false or zero.
        /// </summary>
        [Description("Tab=ContainerLogs")]
        public record CExecutionContainerDataBase
        {
            [Description("Col=HasFinished")] public bool? HasFinished { get; set; }
            [Description("Col=TestStartDateTime")] public string? TestStartDateTime { get; set; }
            [Description("Col=TestEndDateTime")] public string? TestEndDateTime { get; set; }
            [Description("Col=ExecutionStatus")] public string? ExecutionStatus { get; set; }
            [Description("Col=BreakPointActive")] public bool? BreakPointActive { get; set; }
            [Description("Col=IsPaused")] public bool? IsPaused { get; set; }
            [Description("Col=IsRunning")] public bool? IsRunning { get; set; }
            [Description("Col=SkipTest")] public bool? SkipTest { get; set; }
            [Description("Col=TestNumber")] public int? TestNumber { get; set; }
            [Description("Col=RepetitionIndex")] public int? RepetitionIndex { get; set; }

            /// <summary>
            /// Like the header Load, it reads only row 0 and returns null if the table is missing,
            /// empty or unreadable. The result is meant for ApplyContainerBaseData.
            /// </summary>
            public static CExecutionContainerDataBase? Load(CTurboDataSet ds)
            {
                var table = ds.getTable("ContainerLogs");
                if (table is not null && table.rowCount > 0)
                {
                    var dataBase = new CExecutionContainerDataBase();
                    if (CTurboDataSetHelper.ReadLineFromTurboDataTable(0, dataBase, table))
                    {
                        return dataBase;
                    }
                }

                return null;
            }
        }

        protected bool m_BreakPointSet = false;
        protected bool m_BreakPointActive = false;

        protected bool m_SkipTest = false;

        protected string m_Name = null;
        protected string m_Description = null;

        /* File name and path */
        protected string m_FilePath = null;

        /* The IdentTest Guid of the TestHeader */
        protected Guid           m_IdentTest     = Guid.Empty;
        protected string         m_IdentTestExt  = "";
        /// <summary>
        /// The raw status. The ExecutionStatus getter may report a different value from this field
        /// while the container is running.
        /// </summary>
        protected EExecutionStatus m_status      = EExecutionStatus.NoState;

        private bool m_TestDataChanged = false;

        /// <summary>
        /// Filled by FinishContainer with the timing of the latest run and added to the test's
        /// execution time statistics.
        /// </summary>
        protected CExecutionTime m_ExecutionTime = null;
        protected CTestBase      m_Test          = null;

        protected CTestExecutionControlUnit      m_TestExecutionControlUnit = null;
        protected CExecutionContainerControl     m_Parent                   = null;

        protected int m_nTestNumber                               = 0;
        protected int m_nRepetitionIndex                          = 0;

        /// <summary>
        /// DateTime.MinValue stands for "not set" here. TestDuration and the TestStartDateTime
        /// setter both rely on that marker.
        /// </summary>
        protected DateTime m_TestStartDateTime = DateTime.MinValue;
        protected DateTime m_TestEndDateTime = DateTime.MinValue;

        protected bool m_HasFinished = false;
        protected bool m_IsRunning = false;
        protected bool m_IsPaused = false;

        protected System.Guid                    m_ConnectionGuid     = Guid.NewGuid();
        
        protected AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionLogSaveManager? m_ExecutionLogSaveManager = null;
        public ILog Logger => m_TestExecutionControlUnit.Logger;
        /// <summary>
        /// Only the root container owns a save manager. Every child forwards to its parent, so the
        /// whole tree shares the one instance, which is created lazily the first time the root is
        /// asked for it.
        /// </summary>
        public AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionLogSaveManager ExecutionLogSaveManager
        {
            get
            {
                if (this.Parent != null)
                    return Parent.ExecutionLogSaveManager;
                if (m_ExecutionLogSaveManager == null)
                {
                    m_ExecutionLogSaveManager = new AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionLogSaveManager();
                }

                return m_ExecutionLogSaveManager;
            }
        }

        public bool ReportportalUuidIsLaunch { get; set; }  //this execution container is the root one, i.e. the launch of the execution
        public bool IsReportPortalRunning { get; set; }
        public int Retries { get; set; }
        public string CurrentReportportalUuid { get; set; } = "";
        public string ConfigStepReportportalUuid { get; set; } = "";
        public string StartStepReportportalUuid { get; set; } = "";
        public string MonitoringPreStepReportportalUuid { get; set; } = "";
        public string MonitoringActiveStepReportportalUuid { get; set; } = "";
        public string MonitoringExpectedStepReportportalUuid { get; set; } = "";
        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// Raises a notification only when the value actually changes, as the other setters in this
        /// class do.
        /// </summary>
        public bool TestDataChanged
        {
            get
            {
                return m_TestDataChanged;
            }
            set
            {
                if (m_TestDataChanged != value)
                {
                    m_TestDataChanged = value;

                    OnPropertyChanged("TestDataChanged");
                }
            }
        }


        /// <summary>
        /// m_Test has to be assigned before setModelData runs, because setModelData reads the name,
        /// path, description and ident values from it. The event subscriptions made here are
        /// removed again in Dispose.
        /// </summary>
        public CExecutionContainerBase(CTestExecutionControlUnit a_TestExecutionControlUnit,
            CTestBase a_test,
            int a_nTestNumber,
            int a_RepetitionCount, 
            CExecutionContainerControl a_parent)
        {
            UniqueID = Guid.NewGuid().ToString();
            m_TestExecutionControlUnit = a_TestExecutionControlUnit;

            m_Test = a_test;

            m_Parent = a_parent;

            m_nTestNumber = a_nTestNumber;

            m_nRepetitionIndex = a_RepetitionCount;

            // Lets IsCurrentExecutionContainer be re-evaluated whenever the control unit switches
            // to another running test.
            m_TestExecutionControlUnit.ControlUnitRunningTestChanged += onRunningTestChanged;

            this.m_Test.OnDataChanged +=M_Test_OnDataChanged;
            m_Name = "";
            m_FilePath = "";
            m_Description = "";
            m_IdentTest = Guid.Empty;
            m_IdentTestExt = "";



            setModelData();
        }
        /// <summary>
        /// Forwards a property change of the wrapped test as a change notification of this
        /// container, using the same property name.
        /// </summary>
        protected void M_Test_OnDataChanged(CTestBase.DataChangedArgs obj)
        {
            OnPropertyChanged(obj.PropertyName);

        }
        /// <summary>
        /// Copies display values from the test data into fields, so Name, FilePath, Description,
        /// IdentTest and IdentTestExt stay fixed until setModelData runs again after the TestData
        /// setter.
        /// </summary>
        void setModelData()
        {
            m_Name = this.TestData.UsedTestName;
            m_FilePath = this.TestData.FileName;
            m_Description = this.TestData.HeaderInterface.Description;
            m_IdentTest = this.TestData.HeaderInterface.IdentTest;
            m_IdentTestExt = m_Test.IdentTestExt;




        }

        /// <summary>
        /// Climbs the parent chain until it reaches a container flagged as the launch, then returns
        /// that container's current uuid. It throws when the root is reached without finding a
        /// launch.
        /// </summary>
        public string GetReportportalLaunchUuid()
        {
            if (ReportportalUuidIsLaunch)
            {
                return CurrentReportportalUuid;
            }
            else if (Parent != null)
            {
                return  Parent.GetReportportalLaunchUuid();
            }
            else
            {
                throw new ArgumentException("No parent launch, but tried to get a launch uuid for test "+Name);
            }

        }
        /// <summary>
        /// Name of the Automatic test, i.e. the xml file name
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
        }
        /// <summary>
        /// Test description, i.e. Header Description in xml file
        /// </summary>
        public string Description
        {
            get
            {
                return m_Description;
            }
        }
        /// <summary>
        /// Guid of test, i.e. from xml file HeaderInterface
        /// </summary>
        public Guid IdentTest
        {
            get
            {
                return m_IdentTest;
            }
        }

        /// <summary>
        /// Reference to the parent execution container
        /// </summary>
        public CExecutionContainerControl Parent
        {
            get
            {
                return m_Parent;
            }
        }

        /// <summary>
        /// Skip this Control, or test, during test execution
        /// </summary>
        public virtual bool SkipTest
        {
            get
            {
                return m_SkipTest;
            }
            set
            {
                if (value != m_SkipTest)
                {
                    m_SkipTest = value;

                    OnPropertyChanged("SkipTest");
                }
            }
        }

        /// <summary>
        /// External order of the Tests
        /// </summary>
        public virtual int TestNumber
        {
            get
            {
                return m_nTestNumber;
            }
            set
            {
                if (m_nTestNumber != value)
                {
                    m_nTestNumber = value;

                    OnPropertyChanged("TestNumber");
                }
            }
        }


        /// <summary>
        /// Index of Repetition <number>t</number>, refers to this setup CExecutionContainerBase
        /// </summary>
        public int RepetitionIndex
        {
            get
            {
                return m_nRepetitionIndex;
            }
        }

        /// <summary>
        /// While a container is still running, a status of Success is reported as SomeSuccess,
        /// since further results can still arrive. Other statuses pass through unchanged.
        /// </summary>
        public EExecutionStatus ExecutionStatus
        {
            get
            {
                if (m_status == EExecutionStatus.Success && IsRunning)
                    return EExecutionStatus.SomeSuccess;
                else
                    return m_status;
            }
            set
            {
                if (m_status != value)
                {
                    m_status = value;

                    // Each status change asks the parent to recompute its own status, so a change
                    // at a leaf travels up through the tree one level at a time.
                    if(m_Parent != null)
                        m_Parent.updateStatus();
                    
                    OnPropertyChanged("ExecutionStatus");
                }
            }
        }

        public virtual AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionParameterBase CurrentExecutionParameter { get; set; }

        public CancellationToken TestCancellationToken
        {
            get
            {
                return TestExecutionControlUnit.TestCancellationToken;
            }
        }
        public CancellationToken TestPauseToken
        {
            get
            {
                return TestExecutionControlUnit.TestCancellationToken;
            }
        }


        protected IBaseDatabase Database
        {
            get
            {
                return m_TestExecutionControlUnit.Database;
            }
        }

        protected IApplicationRemoteControl AppRemoteControl
        {
            get
            {
                return m_TestExecutionControlUnit.AppRemoteControl;
            }


        }

        /// <summary>
        /// Test duration of the test, i.e. End time - start time
        /// </summary>
        public TimeSpan TestDuration
        {
            get
            {
                // Uses MinValue as the "unset" marker. With no start time the duration is zero.
                // With a start and no end it is the time elapsed so far, so a test started at
                // 10:00:00 and read at 10:00:30 shows 30 seconds. With both set it is end minus
                // start.
                if (TestStartDateTime == DateTime.MinValue)
                    return new TimeSpan(0);
                else if (TestStartDateTime != DateTime.MinValue && TestEndDateTime == DateTime.MinValue)
                    return DateTime.Now - TestStartDateTime;
                else if (TestStartDateTime != DateTime.MinValue && TestEndDateTime != DateTime.MinValue)
                    return TestEndDateTime-TestStartDateTime;
                else
                    return new TimeSpan(0);
            }
        }

        /// <summary>
        /// Date and time of the execution start of this test
        /// </summary>
        public DateTime TestStartDateTime
        {
            get
            {
                return m_TestStartDateTime;
            }
            set
            {
                if (value != m_TestStartDateTime)
                {
                    m_TestStartDateTime = value;

                    OnPropertyChanged("TestStartDateTime");
                    OnPropertyChanged("TestDuration");

                    // A real start time marks the container as running, which in turn clears
                    // HasFinished. Resetting the start to MinValue leaves IsRunning unchanged.
                    if (value != DateTime.MinValue)
                        this.IsRunning = true;
                }
            }
        }
        
        /// <summary>
        /// Date and time of the execution end of this test
        /// </summary>
        public DateTime TestEndDateTime
        {
            get
            {
                return m_TestEndDateTime;
            }
            set
            {
                if (value != m_TestEndDateTime)
                {
                    m_TestEndDateTime = value;

                    OnPropertyChanged("TestEndDateTime");
                    OnPropertyChanged("TestDuration");

                    // Any change to the end time clears IsRunning, including a reset to MinValue
                    // as done in ClearResults.
                    this.IsRunning = false;
                }
            }
        }

        /// <summary>
        /// The estimate is looked up by UniqueID, so it depends on that id being the one the
        /// calculator was given for this container.
        /// </summary>
        public string TestDurationEstimate
        {
            get
            {
                if (TestExecutionControlUnit.InstCalcExecutionTime == null)
                {
                    return "(null)";
                }
                else
                {
                    return TestExecutionControlUnit.InstCalcExecutionTime.GetFormattedStringEstimateExcecutionTimeFrom(this.UniqueID);                    
                }
            }
        }

        /// <summary>
        /// Indication of the test state, i.e. test has finished or not
        /// </summary>
        public bool HasFinished
        {
            get
            {
                return m_HasFinished;
            }
            set
            {
                if (m_HasFinished != value)
                {
                    m_HasFinished = value;

                    OnPropertyChanged("HasFinished");
                }
            }
        }

        public bool IsCurrentExecutionContainer
        {
            get
            {
                // Compares object references, so only this exact instance counts as current, not
                // an equal container.
                return (object)m_TestExecutionControlUnit.CurrentExecutionContainer == this;
            }
        }

        /// <summary>
        /// Indication of test running state, i.e. test is running or not
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                if (m_IsRunning != value)
                {
                    m_IsRunning = value;
                    // Starting a run clears the finished flag. Stopping a run leaves HasFinished
                    // alone, which lets EndExecution set it afterwards.
                    if (m_IsRunning == true)
                        HasFinished = false;

                    OnPropertyChanged("IsRunning");
                    OnPropertyChanged("IsCurrentExecutionContainer");
                }
            }
        }

        public bool IsPaused
        {
            get
            {
                return m_IsPaused;
            }
            set
            {
                if (m_IsPaused != value)
                {
                    m_IsPaused = value;

                    OnPropertyChanged("IsPaused");
                }
            }
        }

        public bool BreakPointSet
        {
            get
            {
                return m_BreakPointSet;
            }
            set
            {
                if (m_BreakPointSet != value)
                {
                    m_BreakPointSet = value;
                    OnPropertyChanged("BreakPointSet");
                }
            }
        }

        public bool BreakPointActive
        {
            get
            {
                return m_BreakPointActive;
            }
            set
            {
                if (m_BreakPointActive != value)
                {
                    m_BreakPointActive = value;
                    OnPropertyChanged("BreakPointActive");
                }
            }
        }

       
        /// <summary>
        /// Extended test name, reflects board type names by default. It can be also changed e.g. for test visualization purposes
        /// </summary>
        public string IdentTestExt
        {
            get
            {
                return m_IdentTestExt;
            }
        }

        public CTestBase TestData
        {
            get
            {
                return m_Test;
            }
            // Passes the new and the current test data to UpdateTestData before refreshing the
            // cached values. The base UpdateTestData throws NotImplementedException, so this
            // setter only works on a class that overrides it. setModelData reads m_Test, so the
            // cached values only change if the override has replaced m_Test.
            set
            {
                this.UpdateTestData(value, m_Test);
                setModelData();
                OnPropertyChanged("TestData");
            }
        }
        /// <summary>
        /// Main control, which handles test execution of all (sub) levels down the execution tree
        /// </summary>
        public CTestExecutionControlUnit TestExecutionControlUnit
        {
            get
            {
                return m_TestExecutionControlUnit;
            }
        }
        /// <summary>
        /// Flag to check if the test execution has been cancelled
        /// </summary>
        public bool TestIsCancelled
        {
            get
            {
                return m_TestExecutionControlUnit.TestIsCancelled;
            }
        }
        /// <summary>
        /// Return the number of tests in Test execution tree,which is below this instance of container
        /// </summary>
        public virtual int TestCount
        {
            get
            {
                // A single container counts as one test. A class that holds child containers can
                // override this to report the size of its subtree.
                return 1;
            }
        }

       

        /// <summary>
        /// A string id created in the constructor and separate from the Guid property.
        /// TestDurationEstimate uses it as the lookup key.
        /// </summary>
        public string UniqueID { get; internal set; }

        /// <summary>
        /// Save this whole execution container to an xml file.
        /// </summary>
        /// <param name="a_SaveManager"></param>
        /// <param name="a_filename"></param>
        /// <param name="a_includeTestData"></param>
        /// <param name="a_CountdownEvent"></param>
        /// <returns>a turbo dataset containing all logs of this execution container</returns>
        public virtual CTurboDataSet? SaveLogs(AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionLogSaveManager a_SaveManager, string a_filename, 
            bool a_includeTestData, CountdownEvent? a_CountdownEvent = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Applies only the values that are present in the loaded record. HasFinished,
        /// BreakPointActive, IsPaused, IsRunning and SkipTest go through their setters and raise
        /// notifications. IsRunning set to true also clears HasFinished, so the order of these
        /// steps matters.
        /// </summary>
        protected void ApplyContainerBaseData(CExecutionContainerDataBase dataBase)
        {
            if (dataBase.HasFinished != null)
            {
                HasFinished = dataBase.HasFinished.GetValueOrDefault();
            }
            if(dataBase.TestStartDateTime != null)
            {
                // Both times are parsed straight into the fields, which bypasses the setters, so
                // no notification is raised and IsRunning is not touched. If parsing fails,
                // TryParse leaves the field at DateTime.MinValue, which means "unset".
                DateTime.TryParse(dataBase.TestStartDateTime, out m_TestStartDateTime);
            }
            if (dataBase.TestEndDateTime != null)
            {
                DateTime.TryParse(dataBase.TestEndDateTime, out m_TestEndDateTime);
            }
            if (dataBase.ExecutionStatus != null)
            {
                // Writes the field directly, without calling the parent's updateStatus or raising
                // a notification. If parsing fails, the field is left at the enum's default value.
                Enum.TryParse(dataBase.ExecutionStatus, out m_status);
            }
            if (dataBase.BreakPointActive != null)
            {
                BreakPointActive = dataBase.BreakPointActive.GetValueOrDefault();
            }
            if (dataBase.IsPaused != null)
            {
                IsPaused = dataBase.IsPaused.GetValueOrDefault();
            }
            if (dataBase.IsRunning != null)
            {
                IsRunning = dataBase.IsRunning.GetValueOrDefault();
            }
            if (dataBase.SkipTest != null)
            {
                SkipTest = dataBase.SkipTest.GetValueOrDefault();
            }
            if(dataBase.TestNumber != null)
            {
                m_nTestNumber = dataBase.TestNumber.GetValueOrDefault(-1);
            }
            if (dataBase.RepetitionIndex != null)
            {
                m_nRepetitionIndex = dataBase.RepetitionIndex.GetValueOrDefault();
            }


        }
        public static CExecutionContainerBase LoadLogs(string a_filename,
            CTurboDataSet ds,
            CExecutionContainerHeader header,
            bool a_includeTestData,
            CTestExecutionControlUnit a_TestExecutionControlUnit,
            CExecutionContainerControl a_parent)
        {
            // The base version always throws. Loading goes through the LoadLogs of a derived type.
            throw new NotImplementedException("Use the inherited LoadLogs");
        }


        /// <summary>
        /// Builds the part of a log dataset that every container type shares: one header row and
        /// one status row, plus the test's own tables if requested. The column order matches the
        /// Description attributes on the two records, so their Load methods can read the dataset
        /// back.
        /// </summary>
        protected CTurboDataSet makeExecutionContainerSaveFileBase(bool a_includeTestData)
        {
            var ds = new CTurboDataSet();
            var tableHeader = new CTurboDataTable(CExecutionContainerBase.HEADER_TABLE);
            tableHeader.addColumn("ContainerType");
            tableHeader.addColumn("AutoTestFolder");
            tableHeader.addColumn("AutoTestFile");
            tableHeader.addColumn("IncludedTestData");

            ds.addTable(tableHeader);

            // Writes the runtime type name so that a loader can tell which container type produced
            // the file. The folder falls back to an empty string when GetDirectoryName returns
            // null.
            tableHeader.addRow(new string[] {
            this.GetType().Name,
             Path.GetDirectoryName(FilePath)??"",
            Path.GetFileName(FilePath),
            a_includeTestData.ToString()});


            var tableStatus = new CTurboDataTable("ContainerLogs");
            tableStatus.addColumn("HasFinished");
            tableStatus.addColumn("TestStartDateTime");
            tableStatus.addColumn("TestEndDateTime");
            tableStatus.addColumn("ExecutionStatus");
            tableStatus.addColumn("BreakPointActive");
            tableStatus.addColumn("IsPaused");
            tableStatus.addColumn("IsRunning");
            tableStatus.addColumn("SkipTest");
            tableStatus.addColumn("TestNumber");
            tableStatus.addColumn("RepetitionIndex");

            ds.addTable(tableStatus);

            // Dates use the round-trip "o" format, which DateTime.TryParse in
            // ApplyContainerBaseData can read back. Status goes through the ExecutionStatus
            // getter, so a running Success is saved as SomeSuccess.
            tableStatus.addRow(new string[]
            {
                this.HasFinished.ToString(),
                this.TestStartDateTime.ToString("o"),
                this.TestEndDateTime.ToString("o"),
                this.ExecutionStatus.ToString(),
                this.BreakPointActive.ToString(),
                this.IsPaused.ToString(),
                this.IsRunning.ToString(),
                this.SkipTest.ToString(),
                this.m_nTestNumber.ToString(),
                this.m_nRepetitionIndex.ToString()
            }
            );

            // IncludedTestData in the header records this same flag, which tells a reader whether
            // the test's tables are in the dataset.
            if (a_includeTestData)
            {
                this.TestData.SaveDataTable(ds);
            }


            return ds;
        }
       

        /// <summary>
        /// Wait till test pause has been resumed by gui
        /// </summary>
        public void WaitIfPaused(AutoTestAddOnV2Lib.ExecutionTests.Logging.EControlUnitRunningStatus a_DesiredPauseState = AutoTestAddOnV2Lib.ExecutionTests.Logging.EControlUnitRunningStatus.Paused)
        {
            // Turns a pending pause request into the requested pause state before checking whether
            // the control unit is paused.
            if (this.TestExecutionControlUnit.ControlUnitRunningStatus == AutoTestAddOnV2Lib.ExecutionTests.Logging.EControlUnitRunningStatus.PauseRequested)
            {
                this.TestExecutionControlUnit.ControlUnitRunningStatus = a_DesiredPauseState;
            }
            // Returns at once when no pause is active, so calling this at every step costs only
            // this check.
            if (!m_TestExecutionControlUnit.IsPaused)
                return;

            this.IsRunning = false;
            this.IsPaused = true;

            // Blocks here until the control unit's pause is released.
            m_TestExecutionControlUnit.WaitIfPaused();

            // After resuming, connects to the device again with a fresh ConnectionId, but only
            // when there is no device connection and no communication is active. The result of the
            // connect call is not checked.
            if (!m_TestExecutionControlUnit.IsConnectedToDevice && m_TestExecutionControlUnit.ActiveCommunications.Count == 0)
            {
                m_TestExecutionControlUnit.ConnectionId = Guid.NewGuid();
                
                var ret = new AutoTestAddOnV2Lib.ExecutionTests.CCommunicationHelper(m_TestExecutionControlUnit, false).ConnectToDevice(m_TestExecutionControlUnit.ConnectionId, null, false);
            }


            // The flags are restored in the reverse order from the pause. Setting IsRunning true
            // here also clears HasFinished.
            this.IsPaused = false;
            this.IsRunning = true;
        }



        /// <summary>
        /// Resets the results of the test container
        /// </summary>
        public virtual void ClearResults(bool a_ClearChildren = true, bool a_DoInitTest = true)
        {
            // Clears the flags first and then the times. Resetting the start time to MinValue does
            // not restart the run. The status is set last, so the parent recomputes its status
            // from the already cleared state.
            this.IsRunning = false;
            this.HasFinished = false;
            this.TestStartDateTime = DateTime.MinValue;
            this.TestEndDateTime = DateTime.MinValue;
            this.ExecutionStatus=EExecutionStatus.NotRun;
        }

        public void ReportPortalStartLaunch()
        {
            if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
            {
                // Reruns the existing launch only when this is a retry, reruns are enabled and a
                // uuid is left from an earlier attempt. Otherwise it starts a new launch. Nothing
                // is sent when upload is off or no uploader exists.
                if (Retries > 0 && TestExecutionControlUnit.UploadRetriesAsReruns && CurrentReportportalUuid != "")
                {
                    TestExecutionControlUnit.ReportPortalUploader.RerunLaunch(this);
                }
                else
                {
                    TestExecutionControlUnit.ReportPortalUploader.StartLaunch(this);
                }
            }
    
        }
        public void ReportPortalFinishLaunch()
        {
            if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
            {
                TestExecutionControlUnit.ReportPortalUploader.FinishLaunch(this);
            }

        }

        public void ReportPortalStartTestItem()
        {
                        
            if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
            {
                TestExecutionControlUnit.ReportPortalUploader.StartTestItem(this,TestExecutionControlUnit.UploadRetriesAsReruns);
            }
        }

        public void ReportPortalFinishTestItem()
        {
            if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
            {
                TestExecutionControlUnit.ReportPortalUploader.FinishTestItem(this);
            }
        }


        /// <summary>
        /// The base container runs nothing and returns the status it already has. Derived
        /// containers override this to do the actual execution.
        /// </summary>
        public virtual EExecutionStatus Execute(bool a_IsRoot = false)
        {
            return m_status;
        }


        /// <summary>
        /// Ends a run of this container: its end time, state and status, then FinishContainer.
        /// </summary>
        protected EExecutionStatus EndExecution(EExecutionStatus status)
        {
            // Setting the end time also clears IsRunning, so HasFinished can be set without being
            // undone. The status is set before FinishContainer because FinishContainer reads
            // m_status. The status is also set after IsRunning turns false, so a Success is not
            // reported as SomeSuccess.
            TestEndDateTime = DateTime.Now;
            IsRunning = false;
            HasFinished = true;
            ExecutionStatus = status;
            FinishContainer();
            return status;
        }

        /// <summary>
        /// Records the execution time statistics of this container and saves them if requested
        /// </summary>
        public virtual void FinishContainer()
        {
            // A test container always counts as fully run. A control container counts as fully run
            // only when every direct child has finished. Any other container type counts as not
            // fully run.
            bool a_all_run = false;
            if (this is CExecutionContainerTest)
                a_all_run = true;
            else if (this is CExecutionContainerControl)
                a_all_run = (this as CExecutionContainerControl).ExecutionContainers.All(container => container.HasFinished);


            // Reads the raw fields, so this should run after the end time and the status have been
            // set, as EndExecution does.
            m_ExecutionTime = new CExecutionTime ()
            {
                StartedAt = m_TestStartDateTime,
                FinishedAt = m_TestEndDateTime,
                Result = m_status,
                StartedBy = WindowsIdentity.GetCurrent().Name,
                TestRevision = this.TestData.Header.Revision,
                AllTestsExecuted = a_all_run
            };

            // The execution time is added to the statistics on every call, whether or not it is
            // saved to disk afterwards.
            this.TestData.ExecutionTimeStatistics.AddExecutionTime( m_ExecutionTime );

            // Saves only when the test data has no pending changes and the control unit asks for
            // execution times to be saved, so unsaved edits are not written out along with the
            // statistics.
            if (this.TestData.DataChanged == 0)
                if (m_TestExecutionControlUnit.SaveExecutionTime)
                {
                    // Only these result statuses trigger a save. Any status not listed, for
                    // example NotRun, leaves the statistics in memory only.
                    if (ExecutionStatus == EExecutionStatus.SomeSuccess || ExecutionStatus == EExecutionStatus.Success || ExecutionStatus == EExecutionStatus.SomeSuccessWithErrors || ExecutionStatus == EExecutionStatus.SuccessWithErrors ||
                        ExecutionStatus == EExecutionStatus.SomeWarning || ExecutionStatus == EExecutionStatus.Warning || ExecutionStatus == EExecutionStatus.SomeError || ExecutionStatus == EExecutionStatus.Error)
                    {
                        // Saves on a background worker so the caller is not blocked. Nothing waits
                        // for the save to complete.
                        var worker = new BackgroundWorker() { WorkerReportsProgress = false };
                        worker.DoWork += WorkerSaveFile;
                        worker.RunWorkerAsync();
                    }
                }
        }

        void WorkerSaveFile(object? sender, DoWorkEventArgs e)
        {
            // Passes a_RaiseDataChanged false, so the save does not fire a data-changed event back
            // into this container.
            this.TestData.SaveDataInstance(a_RaiseDataChanged: false);
        }

        protected void saveBlocking(string a_filename, CTurboDataSet a_ds)
        {
            Path.Exists(a_filename);
            a_ds.saveXml(a_filename);
        }
        

        protected void beginSaveFileBackground(string a_filename, CTurboDataSet a_ds, CountdownEvent? a_CountdownEvent)
        {
            Path.Exists(a_filename);
            // Queues the write on the thread pool and returns at once. A caller that needs the
            // files on disk can wait on the CountdownEvent.
            ThreadPool.QueueUserWorkItem(state =>
            {
                saveFileBackground(a_filename, a_ds, a_CountdownEvent);
            });
        }

        /// <summary>
        /// The countdown is signalled in finally, so a waiter is released whether or not writing
        /// the file succeeds. Each call signals at most once, so the event's initial count should
        /// match the number of queued saves.
        /// </summary>
        protected static void saveFileBackground(string a_filename, CTurboDataSet a_ds, CountdownEvent? a_CountdownEvent)
        {
            try
            {
                a_ds.saveXml(a_filename);
            }
            catch (Exception)
            {
            }
            finally
            {
                a_CountdownEvent?.Signal();
            }
        }

        #region private and protected methods

        /// <summary>
        /// Notifies the visualization that the currently executed container may have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void onRunningTestChanged(object? sender, EventArgs e)
        {
            OnPropertyChanged("IsCurrentExecutionContainer");
        }

        protected virtual void disconnectEnd(AsyncCommResult a_result, bool a_bVersionConverted, object? a_tag)
        {

        }


        protected virtual void connectEnd(AsyncCommResult a_result, bool a_bVersionConverted, object? a_tag)
        {

        }

        #endregion

        /// <summary>
        /// The base version always throws NotImplementedException, so the TestData setter depends
        /// on an override of this method.
        /// </summary>
        public virtual bool UpdateTestData(CTestBase newTestData, CTestBase oldTestData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unsubscribes from the events of the control unit and the test data
        /// </summary>
        public virtual void Dispose()
        {
            // Removes the same two handlers the constructor added. Without this, the control unit
            // and the test would keep a reference to this container and keep calling into it.
            m_TestExecutionControlUnit.ControlUnitRunningTestChanged -= onRunningTestChanged;
            this.m_Test.OnDataChanged -= M_Test_OnDataChanged;
        }
    }
}
