/*
 * Runs a list of test containers against a connected device and tracks the run: it connects to the
 * device, executes each selected container in order, and keeps progress, merged status, pause and
 * cancellation up to date. It writes logs and device data files and can send results and
 * attachments to a Report Portal instance. Each setting combines command-line options from a
 * shared singleton with GUI overrides held in OverwrittenCommandLineOptions. StartTests or
 * StartTestsByGuids check preconditions and run the work on a thread-pool task, while pause and
 * cancel calls from other threads act through a one-slot semaphore and a cancellation token
 * source. OnUpload later re-sends containers whose retry count has changed since SetTests.
 */
using log4net;
using log4net.Core;
using Newtonsoft.Json;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{


    /// <summary>
    /// This class defines, generates and executes the individual AutoTestcases
    /// return CTestExecutionControlUnit - This class controles the whole program execution and the user interface
    /// Version 2
    /// </summary>
    /// 
    public class CTestExecutionControlUnit : INotifyPropertyChanged, ITestEnvironmentProvider, IDisposable
    {
        /// <summary>
        /// One logger for the whole class; the Logger property exposes it, and internStartTests
        /// shuts down its repository at the end of every run.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Makes sure the display-configuration error box appears only once per instance, however
        /// many runs fail to build CCheckDisplay.
        /// </summary>
        bool m_noDisplayConfigMessageBoxShown = false;
        /// <summary>
        /// Rebuilt at the start of every run; it keeps the previous value when construction throws
        /// a config exception.
        /// </summary>
        private CCheckDisplay m_CheckDisplay;

        public CCheckDisplay CheckDisplay
        {
            get { return m_CheckDisplay; }
        }

        #region (public events)

        /// <summary>
        /// Occours everytime when flag Running is changed
        /// </summary>
        public event EventHandler FlagRunningStatusChanged;

        /// <summary>
        /// Occours everytime when ControlUnitRunningStatus is changed
        /// </summary>
        public event EventHandler ControlUnitRunningStatusChanged;
        
        /// <summary>
        /// Occours everytime when the report portal uploader object is set
        /// </summary>
        public event EventHandler<CReportPortalUploader> ReportPortalUploaderChanged;

        /// <summary>
        /// Is raised whenever all created execution containers are cleared or something gets added, or when 
        /// the order is shuffled
        /// </summary>
        public event EventHandler ControlUnitTestsChanged;

        /// <summary>
        /// Is raised when running current test changes
        /// </summary>
        public event EventHandler ControlUnitRunningTestChanged;

        /// <summary>
        /// Occours when execution of a test is fnished
        /// CExecutionContainerBase a_ExecutionContainer - Container that gets executed
        /// </summary>
        public event EventHandler<CExecutionContainerBase> FinishedExecution;

        /// <summary>
        /// Occours when combined execution status changed
        /// </summary>
        public event EventHandler<EExecutionStatus> CombinedExecutionStatusChanged; 

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises FinishedExecution even for a null container, which internStartTests uses at run
        /// start, but merges a status only for a real container.
        /// </summary>
        public void SignalFinishedExecution(CExecutionContainerBase a_ExecutionContainer)
        {
            FinishedExecution?.Invoke(this, a_ExecutionContainer);
            if (a_ExecutionContainer != null)
            {
                UpdateCombinedExecutionStatus(a_ExecutionContainer.ExecutionStatus);
            }
        }

        /// <summary>
        /// Merges the new status into the running combined status, so the combined value reflects
        /// every finished container since the last reset to NotRun.
        /// </summary>
        public void UpdateCombinedExecutionStatus(EExecutionStatus a_NewStatus)
        {
            CombinedExecutionStatus = CombinedExecutionStatus.Merge(a_NewStatus);
        }

        /// <summary>
        /// The setter raises CombinedExecutionStatusChanged only when the merged value actually
        /// differs, so repeated merges of the same status stay silent.
        /// </summary>
        public EExecutionStatus CombinedExecutionStatus
        {
            get => m_CombinedExecutionStatus;
            protected set
            {
                if (m_CombinedExecutionStatus != value)
                {
                    m_CombinedExecutionStatus = value;
                    CombinedExecutionStatusChanged?.Invoke(this, m_CombinedExecutionStatus);
                }
            }
        }
        #endregion


        #region (private member variables)


        /// <summary>
        /// Object is needed that a command line can overwrite program options
        /// </summary>
        private CCommandLineOptions m_OverwrittenCommandLineOptions = new CCommandLineOptions();

        /// <summary>
        /// Capsules all functions to save logs
        /// </summary>
        private CExecutionLogSaveManager m_ExecutionLogSaveManager = new CExecutionLogSaveManager();

        /// <summary>
        /// List of reports to e-mail
        /// Saves information for sending reports via e-mail
        /// </summary>
        private List<CEmailReports> m_listOfEmailsToSend = new List<CEmailReports>();


        /// <summary>
        /// One-slot semaphore that acts as the pause gate: PauseTests takes the slot, WaitIfPaused
        /// blocks while it is taken, and ResumeTests or CancelTests give it back.
        /// </summary>
        private SemaphoreSlim m_ExecutionPausedSemaphore = new SemaphoreSlim(1, 1); // controls paused
        /// <summary>
        /// Stays -1 until the first run and is then set from GetTestCount before any container
        /// executes.
        /// </summary>
        private int m_LoadedTestCount = -1;
        #endregion

        #region (public member variables)
        /// <summary>
        /// Is a the app is online - will be given to the execution containers to check if the app went online during the test execution
        /// </summary>
        public bool IsOnline => AppRemoteControl.isOnlineMode;

        /// <summary>
        /// Holds the boolean expression cache for all boolean expressions in the test control
        /// </summary>
        public CBoolExpressionCache BoolExpressionCache = new CBoolExpressionCache();

        /// <summary>
        /// Is the app connected to a device via serial connection
        /// </summary>
        public bool IsConnectedToDevice => AppRemoteControl.isDeviceConnectionOpen;

        /// <summary>
        /// Holds the calculated executionTimes
        /// </summary>
        public CCalcExecutionTimeV2 InstCalcExecutionTime { get; set; }

        /// <summary>
        /// Fixed at run start so that progress keeps a stable denominator while test counts change
        /// during execution.
        /// </summary>
        public int LoadedTestCount
        {
            get => m_LoadedTestCount;
            private set
            {
                m_LoadedTestCount = value;
            }
        }

        public Guid ConnectionId
        {
            get => m_ConnectionId;
            set => m_ConnectionId = value;
        }

        public List<CCommunicationHelper> ActiveCommunications { get; } = new List<CCommunicationHelper>();

        /// <summary>
        /// Holds one retry count per container, filled with zeros by SetTests and compared by
        /// position in OnUpload to find containers that were re-run.
        /// </summary>
        private List<int> Retries { get; set; } = new List<int>();


        /// <summary>
        /// Overwrites the setting in options later to exclude the saving while running in command line mode
        /// </summary>
        /// 
        public bool SaveExecutionTime
        {
            // A command-line request to save execution times turns saving off here; otherwise the
            // GUI override decides.
            get
            {
                if (CSingletonData.Instance.CommandLineOptions.SaveExecutionTime)
                {
                    return false;
                }

                return OverwrittenCommandLineOptions.SaveExecutionTime;
            }

            set { OverwrittenCommandLineOptions.SaveExecutionTime = value; }
        }

        /// <summary>
        /// Overwrites the setting in options later to exclude the saving while running in command line mode
        /// </summary>
        /// 
        public bool SaveDataLoggerAsXml
        {
            get
            {
                // Either source can switch this on: the command-line option or the GUI override.
                return CSingletonData.Instance.CommandLineOptions.SaveDataLoggerAsXml || OverwrittenCommandLineOptions.SaveDataLoggerAsXml;
            }

            set
            {
                OverwrittenCommandLineOptions.SaveDataLoggerAsXml = value;
            }
        }

        public bool SaveDataLoggerAsImage
        {
            get
            {
                return CSingletonData.Instance.CommandLineOptions.SaveDataLoggerAsImage || OverwrittenCommandLineOptions.SaveDataLoggerAsImage;
            }
            set
            {
                OverwrittenCommandLineOptions.SaveDataLoggerAsImage = value;
            }
        }

        public bool SaveTroFile
        {
            get
            {
                return CSingletonData.Instance.CommandLineOptions.SaveTroFile || OverwrittenCommandLineOptions.SaveTroFile;
            }
            set
            {
                OverwrittenCommandLineOptions.SaveTroFile = value;
            }
        }

        public bool SaveTroFileIfFailed
        {
            get
            {
                return CSingletonData.Instance.CommandLineOptions.SaveTroFileIfFailed || OverwrittenCommandLineOptions.SaveTroFileIfFailed;
            }
            set
            {
                OverwrittenCommandLineOptions.SaveTroFileIfFailed = value;
            }
        }

        /// <summary>
        /// Whether or not to include data logger information in the produced log file.
        /// </summary>
        /// 
        public bool LogIncludeTestData
        {
            // Either the command-line option or the GUI override switches this on; the setter
            // writes only to the override.
            get => CSingletonData.Instance.CommandLineOptions.LogIncludeTestData || OverwrittenCommandLineOptions.LogIncludeTestData;
            set => OverwrittenCommandLineOptions.LogIncludeTestData = value;
        }

        public string LogDirectory
        {
            // A GUI directory other than the empty string wins; otherwise the command-line
            // directory is used.
            get => OverwrittenCommandLineOptions.LogDirectory != string.Empty ? OverwrittenCommandLineOptions.LogDirectory : CSingletonData.Instance.CommandLineOptions.LogDirectory;
            set => OverwrittenCommandLineOptions.LogDirectory = value;
        }

        public bool PauseOnError { get; set; }

        /// <summary>
        /// These command-line flags are read from the shared singleton each time they are accessed,
        /// so changes there take effect at once.
        /// </summary>
        internal bool StartedByCommandLine => CSingletonData.Instance.CommandLineOptions.StartedByCommandLine;

        internal bool StartedTestsByCommandLine
        {
            get
            {
                // True only when the command line named at least one test to start; a null list
                // counts as none.
                var startAutoTests = CSingletonData.Instance.CommandLineOptions.StartAutoTests;
                return (startAutoTests == null) ? false : startAutoTests.Count() > 0;
            }
        }

        internal bool CloseAfterTests => CSingletonData.Instance.CommandLineOptions.CloseAfterTests;

        /// <summary>
        /// -1 marks the idle state; CancelTests sets it back to -1, and a run counts up from 0.
        /// </summary>
        private float m_Progress = -1;

        /// <summary>
        /// The setter only assigns on change and raises no event, so observers have to poll this
        /// value.
        /// </summary>
        public float Progress
        {
            get => m_Progress;
            set
            {
                if (m_Progress != value)
                {
                    m_Progress = value;
                }
            }
        }
        public int ErrorCount { get; set; }

        public int CommunicationErrorCount { get; set; }

        public IApplicationRemoteControl AppRemoteControl { get; private set; }
        public IBaseDatabase Database { get; private set; }

        /// <summary>
        /// Read-only public view of the internal status, which only this class and its assembly can
        /// set.
        /// </summary>
        public EControlUnitRunningStatus GetControlUnitRunningStatus => ControlUnitRunningStatus;

        /// <summary>
        /// On change, the setter raises both status events with the new enum value as sender, not
        /// this instance; handlers have to cast the sender to read the status.
        /// </summary>
        internal EControlUnitRunningStatus ControlUnitRunningStatus
        {
            get
            {
                return m_ControlUnitRunningStatus;
            }
            set
            {
                if (m_ControlUnitRunningStatus != value)
                {
                    m_ControlUnitRunningStatus = value;
                    
                    if(ControlUnitRunningStatusChanged != null)
                    {
                        ControlUnitRunningStatusChanged(m_ControlUnitRunningStatus, EventArgs.Empty);
                    }

                    if(FlagRunningStatusChanged != null)
                    {
                        FlagRunningStatusChanged(m_ControlUnitRunningStatus, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Method that returns if parameters and tests are still the same - used for generating tests to execute based on selection in GUIs
        /// </summary>
        public bool KeepTestDataInSync { get; set; } = false;

        /// <summary>
        /// These flags are read at several points during a run, and OnUpload forces
        /// UploadDataToReportPortal on for its own duration before restoring it.
        /// </summary>
        public bool UploadDataToReportPortal
        {
            get => m_UploadDataToReportPortal;
            set
            {
                m_UploadDataToReportPortal = value;
            }
        }

        public bool UploadRetriesAsReruns
        {
            get => m_UploadRetriesAsReruns;
            set => m_UploadRetriesAsReruns = value;
        }

        public bool UploadLogFiles
        {
            get => m_UploadLogFiles;
            set => m_UploadLogFiles = value;
        }

        public bool UploadFullDataSet
        {
            get => m_UploadFullDataSet;
            set => m_UploadFullDataSet = value;
        }

        /// <summary>
        /// Pfadname für gespeicherten File
        /// </summary>
        private string m_LogfilePath = string.Empty;

        /// <summary>
        /// Read by the e-mail helper to build attachment paths; the private setter is the only way
        /// to change it.
        /// </summary>
        public string DirectoryPath
        {
            get => m_LogfilePath;
            private set => m_LogfilePath = value;
        }

        private List<CFailedDisplayObject> m_FailedDisplayList = new List<CFailedDisplayObject>();

        /// <summary>
        /// Built once per test list and cached until SetTests clears it. With LogDirectory
        /// "C:\Logs" and containers "A" and "B", it gives C:\Logs\&lt;date&gt;\AutoTestLogs_A-B;
        /// with one container it uses just that container's name.
        /// </summary>
        public string DefaultRootFolder
        {
            get
            {
                // The cached value is returned first, so the date and time in the name stay fixed
                // across repeated reads.
                if (m_DefaultRootFolder != null)
                {
                    return m_DefaultRootFolder;
                }
                // With no containers there is no test name to use, so the plain log directory is
                // returned and nothing is cached.
                if (m_Tests == null || m_Tests.Count == 0)
                {
                    return CExecutionLogSaveManager.ReplaceEnvironmentVariables(LogDirectory);
                }
                string rootFolder = Path.Combine(LogDirectory, DateTime.Now.ToString("yyyy-MM-dd").ToString());
                // Environment variables are expanded after the date folder is appended, so
                // LogDirectory may contain them.
                rootFolder = CExecutionLogSaveManager.ReplaceEnvironmentVariables(rootFolder);
                string directoryName;
                if (ExecutionContainers.Count() > 1)
                {
                    directoryName = "AutoTestLogs_" + MakeValidFileName(string.Join("-", ExecutionContainers.Select(e => e.Name)));
                }
                else
                {
                    directoryName = MakeValidFileName(ExecutionContainers.First().Name);
                }
                string rootFolderForTests = Path.Join(rootFolder, directoryName);
                // A folder that exists but is empty is reused; one that already holds files gets
                // an "HH-mm-ss_" prefix.
                if (Path.Exists(rootFolderForTests) && Directory.GetFiles(rootFolderForTests).Length != 0)
                {
                    //This take care, that the folder does not already exist with files inside
                    string time = DateTime.Now.ToString("HH-mm-ss");
                    rootFolderForTests = Path.Join(rootFolder, time + "_" + directoryName);
                    // While the prefixed name is still taken, millisecond suffixes are appended
                    // until a free path is found, for example "10-15-30_A-042".
                    while(Path.Exists(rootFolderForTests))
                    {
                        rootFolderForTests += DateTime.Now.ToString("-fff");
                    }
                }

                m_DefaultRootFolder = rootFolderForTests;
                return rootFolderForTests;
            }
        }

        /// <summary>
        /// Resolves in this order: the folder pinned for the running test, then an explicit
        /// override such as the temp folder, then DefaultRootFolder. Pinning keeps one run's logs
        /// in a single folder even if the override changes mid-run.
        /// </summary>
        public string LogRootFolder
        {
            get
            {
                if (m_LoggingFolderForCurrentTestRun != null)
                {
                    return m_LoggingFolderForCurrentTestRun;
                }
                if (m_LogRootFolderOverwritten != null)
                {
                    return m_LogRootFolderOverwritten;
                }
                return DefaultRootFolder;
            }
            set => m_LogRootFolderOverwritten = value;
        }

        /// <summary>
        /// Option to overwrite command line with the GUI
        /// </summary>
        public CCommandLineOptions OverwrittenCommandLineOptions => m_OverwrittenCommandLineOptions;

        #endregion

        #region (private member variables)

        private bool m_UploadDataToReportPortal = false;

        private bool m_UploadRetriesAsReruns = true;

        private bool m_UploadLogFiles = true;

        private bool m_UploadFullDataSet = true;

        private EExecutionStatus m_CombinedExecutionStatus = EExecutionStatus.NotRun;

        private string m_currentTestControl = string.Empty;

        private CFailedDisplayObject m_FailureScreen;

        private string m_LoggingFolderForCurrentTestRun;

        private EControlUnitRunningStatus m_ControlUnitRunningStatus;

        private List<CExecutionContainerBase> m_Tests;
        private HashSet<Guid> m_TestGuids;
        private CancellationTokenSource m_TokenSource;

        private string m_LogRootFolderOverwritten = null;

        public string currentTestRunTempFolder;

        private string m_DefaultRootFolder;

        private CVariableDict<object> m_VariableDict;

        private CRefResolver m_RefResolver;
        #endregion

        #region (properties)
        /// <summary>
        /// Exposes the list passed in by SetTests or StartTests itself, so callers and this class
        /// share one list.
        /// </summary>
        public List<CExecutionContainerBase> ExecutionContainers => m_Tests;

        #region (public properties)

        /// <summary>
        /// Main CReportPortalService object for communication with Report Portal instance
        /// </summary>
        public CReportPortalService ReportPortalService { get; private set; }


        /// <summary>
        /// Uploader for the test results to the Report Portal instance
        /// </summary>
        private CReportPortalUploader m_ReportPortalUploader;
        /// <summary>
        /// The setter raises ReportPortalUploaderChanged on every assignment, including null and
        /// the same instance.
        /// </summary>
        public CReportPortalUploader ReportPortalUploader
        {
            get => m_ReportPortalUploader;
            private set
            {
                m_ReportPortalUploader = value;
                ReportPortalUploaderChanged?.Invoke(this, m_ReportPortalUploader);
            }
        }

        /// <summary>
        /// CLinksTable Object for resolving aliases
        /// </summary>
        public CLinksTable LinksTable { get; private set; }
        public CVariableDict<object> VariableDict
        {
            get
            {
                return m_VariableDict;
            }
            private set
            {
                m_VariableDict = value;
            }
        }

        public CRefResolver RefResolver
        {
            get
            {
                return m_RefResolver;
            }
            private set
            {
                m_RefResolver = value;
            }
        }

        /// <summary>
        /// falls es ausgeführte Tests gibt wird hier der entsprechende Container gespeichert
        /// Quelle f?r Status-Aktualisierung
        /// </summary>
        private CExecutionContainerBase m_CurrentExecutionContainer;
        /// <summary>
        /// Raises ControlUnitRunningTestChanged with the container as sender, and only on change.
        /// OnUpload and uploadExecutionContainer write the backing field directly, so uploads raise
        /// no event.
        /// </summary>
        public CExecutionContainerBase CurrentExecutionContainer
        {
            get => m_CurrentExecutionContainer;
            set
            {
                if (m_CurrentExecutionContainer != value)
                {
                    m_CurrentExecutionContainer = value;
                    ControlUnitRunningTestChanged?.Invoke(CurrentExecutionContainer, EventArgs.Empty);
                }
            }
        }

        private Guid m_ConnectionId = Guid.NewGuid();

        private int m_TestCounter;
        #endregion

        #region (internal properties)
        public ILog Logger => _Logger;

        public CExecutionLogSaveManager ExecutionLogSaveManager => m_ExecutionLogSaveManager;

        public CExecutionLogSaveManager ExecutionUploadManager => m_ExecutionLogSaveManager;

        public bool SaveLogs { get; set; }

        /// <summary>
        /// Requires both a cancelled token and a cancel status. PauseTests also cancels the token
        /// but sets PauseRequested, so a pause does not count as cancellation here.
        /// </summary>
        public bool TestIsCancelled => TestCancellationToken.IsCancellationRequested && (ControlUnitRunningStatus == EControlUnitRunningStatus.Cancelled ||
               ControlUnitRunningStatus == EControlUnitRunningStatus.CancelRequested);

        /// <summary>
        /// Replaced with a fresh token at each run start and by ResetToken; callers should read it
        /// again instead of keeping an old copy.
        /// </summary>
        public CancellationToken TestCancellationToken { get; private set; } = new CancellationToken();

        /// <summary>   
        /// Whether the results of the current tests have already been uploaded
        /// </summary>
        public bool AlreadyUploaded = true;

        #endregion

        #endregion
        /// <summary>
        /// Creates an empty alias table with ID and Link columns for the reference resolver, and
        /// registers this instance in the shared singleton so the app can start tests itself.
        /// </summary>
        public CTestExecutionControlUnit(IApplicationRemoteControl a_AppRemoteControl, IBaseDatabase a_Database)
        {
            AppRemoteControl = a_AppRemoteControl;
            Database = a_Database;

            
            var dataTable = new CTurboDataTable("_Links");
            dataTable.addColumn("ID");
            dataTable.addColumn("Link");
            LinksTable = new CLinksTable(dataTable);

            m_RefResolver = new CRefResolver(a_Database, LinksTable, true);
            m_VariableDict = new CVariableDict<object>(this, null);
            //Adding this reference into the singleton class, so that tests can be executed from the app itself.
            CSingletonData.Instance.TestExecutionControlUnit = this;
        }

        /// <summary>
        /// Reads a parameter's value, raw and processed forms, stores them in the given or the
        /// default variable dictionary, and returns them. For parameters with dimension above 1 the
        /// element index is the requested id minus the base id, so base id 100 and requested id 103
        /// read element 3; otherwise index 0 is used.
        /// </summary>
        public (object value, object raw, object processed) SetParameterValue(IBaseParameter a_BaseParameter, int a_ParameterId, CVariableDict<object> a_VariableDict = null)
        {
            if (a_VariableDict == null)
                a_VariableDict = VariableDict;

            int? dimension = (a_BaseParameter as CBaseParameter)?.dimension;
            // A null dimension, from a parameter that is not a CBaseParameter, compares as false
            // here and so reads element 0.
            bool isParameter = dimension > 1;
            int otherId = isParameter ? a_ParameterId - a_BaseParameter.id : 0;
            switch (a_BaseParameter)
            {
                case CTV4ComboParameter s_ComboParameter:
                    {
                        int intValue = s_ComboParameter.getIntValue(otherId);
                        string rawValue = s_ComboParameter.getRawValue(otherId);
                        string processed = s_ComboParameter.getProcessed(otherId);
                        a_VariableDict.SetParameterValue(intValue, rawValue, processed);
                        return (intValue, rawValue, processed);
                    }
                case CTV4StringParameter s_StringParameter:
                    {
                        // For string parameters the value and the raw form come from the same raw
                        // read.
                        string value = s_StringParameter.getRawValue(otherId);
                        string raw = s_StringParameter.getRawValue(otherId);
                        string processed = s_StringParameter.getProcessed(otherId);
                        a_VariableDict.SetParameterValue(value, raw, processed);
                        return (value, raw, processed);
                    }
                case CTV4ValueParameter s_ValueParameter:
                    {
                        string raw = s_ValueParameter.getRawValue(otherId);
                        string processed = s_ValueParameter.getProcessed(otherId);
                        double valueDouble = s_ValueParameter.getProcessedFromRaw(raw).convertedValue;
                        // When the raw text does not convert to a number, the converted value is
                        // NaN, and the textual Value is stored instead of the double.
                        if (double.IsNaN(valueDouble))
                        {
                            string value = s_ValueParameter.getProcessedFromRaw(raw).Value;
                            a_VariableDict.SetParameterValue(value, raw, processed);
                            return (value, raw, processed);
                        }
                        a_VariableDict.SetParameterValue(valueDouble, raw, processed);
                        return (valueDouble, raw, processed);
                    }
                // Only combo, string and value parameters are supported; any other type throws.
                default:
                    throw new ArgumentException($"Unknown parameter instance {a_BaseParameter.GetType().Name}");
            }
        }

        /// <summary>
        /// Sets the tests to be executed next
        /// </summary>
        /// <param name="a_Tests"></param>
        public void SetTests(List<CExecutionContainerBase> a_Tests)
        {
            // Removes every subscriber of the running-test event, so listeners have to subscribe
            // again after each new test list.
            ControlUnitRunningTestChanged = null;
            // Clears the previous list only when a different list comes in; that list object is
            // emptied wherever else it is still referenced.
            if (m_Tests != a_Tests) m_Tests?.Clear();
            m_Tests = a_Tests;
            // Forces DefaultRootFolder to build a new name from the new containers.
            m_DefaultRootFolder = null;
            //Add Retry Counter to each execution container
            Retries = Enumerable.Repeat(0, a_Tests.Count).ToList(); // Setting retries to zero again (This is done in the Uploader Funktion)
            // When logs are not saved and there are tests, logging is sent to a temp folder
            // through the override used by LogRootFolder.
            if (!SaveLogs && a_Tests.Count > 0)
            {
                // The logging is set up in a temporary folder if there are no logs saved.
                // The check if there are any logs saved is done in the first step of the uploader function
                SetupTempFolder();
            }
            ControlUnitTestsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This creates the Temporary
        /// </summary>
        public void SetupTempFolder()
        {
            // Does nothing without containers; otherwise the first container's name becomes the
            // temp folder prefix, with "TestControl" as fallback when that name is null.
            if (ExecutionContainers == null || ExecutionContainers.Count == 0)
                return;
            var firstExecutionContainer = ExecutionContainers.FirstOrDefault();
            string prefix = firstExecutionContainer?.Name ?? "TestControl";
            string TempDir = ExecutionLogSaveManager.CreateTempLogFolder(prefix);
            // Setting the override makes LogRootFolder return the temp folder until
            // ResetLogRootFolderToDefault clears it.
            m_LogRootFolderOverwritten = TempDir;
            Logger.Info($"Passive logging enabled. Logs will be saved to temp folder: {TempDir}");
        }

        public void RegisterNewCommunication(CCommunicationHelper a_CommunicationHelper)
        {
            // Active communications are cancelled and cleared together by CancelTests.
            ActiveCommunications.Add(a_CommunicationHelper);
        }

        public void RemoveCommunication(CCommunicationHelper a_CommunicationHelper)
        {
            ActiveCommunications.Remove(a_CommunicationHelper);
        }
        public void OnAppClosingEvent(object sender, CAppClosingEventArgs e)
        {
        }


        /// <summary>
        /// Runs only the containers whose Guid is in the set; unlike StartTests it keeps existing
        /// results and leaves AlreadyUploaded unchanged.
        /// </summary>
        public async Task StartTestsByGuids(List<CExecutionContainerBase> a_tests,
            HashSet<Guid> a_guids)
        {
            // Returns at once when preconditions fail, including the case where the call resumed a
            // paused run instead of starting a new one.
            if (!startTestPreCondition()) return;
            m_Tests = a_tests;
            m_TestGuids = a_guids;
            // The run happens on a thread-pool thread; the returned task completes when
            // internStartTests returns.
            await Task.Run(internStartTests);
        }

        /// <summary>
        /// Start the tests
        /// </summary>
        /// <param name="a_tests"></param>
        /// <returns></returns>
        public async Task StartTests(List<CExecutionContainerBase> a_tests)
        {
            // A null Guid set selects every container; results are cleared first and the run is
            // marked as not yet uploaded.
            if (!startTestPreCondition()) return;
            m_Tests = a_tests;
            m_TestGuids = null;
            m_Tests.ForEach(t => t.ClearResults(true, true));
            AlreadyUploaded = false;
            await Task.Run(internStartTests);
        }

        /// <summary>
        /// With no Guid filter every container runs; otherwise only those whose Guid is in the set.
        /// </summary>
        public bool TestShouldBeExecuted(CExecutionContainerBase test)
        {
            if (m_TestGuids == null) return true;
            return m_TestGuids.Contains(test.Guid);
        }


        /// <summary>
        /// True when the app itself is online or when any trend viewer window reports it is online;
        /// these windows are found by type name and read through AddOnHelper.
        /// </summary>
        private bool IsSomeoneOnline
        {
            get
            {
                if (IsOnline) return true;
                var trendViewerAddOn = AddOnHelper.GetInstanceAddOn(Database as CTV4BaseDatabase,
                    "IXRIRIO.View4.TrendViewerAddOn.CTrendViewerAddOn",
                    "applicationControlManager");
                if (trendViewerAddOn != null)
                {
                    foreach (var window in trendViewerAddOn.addOnWindows)
                    {
                        if ((AddOnHelper.GetValueProperty(window, "isTrendViewerOnline") as bool?) == true) return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Asks the user for confirmation when something is online and blocks on "No". A paused run
        /// is resumed and no new run starts; a run that is active or has a cancel or pause request
        /// pending blocks starting.
        /// </summary>
        private bool startTestPreCondition()
        {
            if (IsSomeoneOnline)
            {
                string dlgCaption = CSingletonData.Instance.LanguageManager?.getString("captionDlgWarningInfoAllowTestInOnlineMode");
                string dlgMessageWarning = CSingletonData.Instance.LanguageManager?.getString("txtDlgWarningInfoAllowTestInOnlineMode");
                string dlgMessageQuestion = CSingletonData.Instance.LanguageManager?.getString("txtDlgQuestionInfoAllowTestInOnlineMode");
                if (CMessageBox.Show(dlgMessageWarning + "\n\n" + dlgMessageQuestion, dlgCaption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == MessageBoxResultEx.No)
                {
                    return false;
                }
            }


            if (ControlUnitRunningStatus == EControlUnitRunningStatus.Paused ||
                ControlUnitRunningStatus == EControlUnitRunningStatus.PausedOnError)
            {
                ResumeTests();
                return false;
            }

            if (ControlUnitRunningStatus == EControlUnitRunningStatus.Running ||
                ControlUnitRunningStatus == EControlUnitRunningStatus.CancelRequested ||
                ControlUnitRunningStatus == EControlUnitRunningStatus.PauseRequested)
                return false;
            return true;
        }

        /// <summary>
        /// Sums TestCount over all containers, so nested containers count through their own
        /// TestCount; an empty or null list gives 0.
        /// </summary>
        public int GetTestCount()
        {
            if (m_Tests == null || m_Tests.Count == 0) return 0;
            return m_Tests.Aggregate(0, (count, container) => count + container.TestCount);
        }

        #region Internal Tasks, Functions, and Events

        /// <summary>
        /// Runs the whole test sequence on a worker thread: resets counters, sets up logging,
        /// optional Report Portal and device connection, then executes each selected container. The
        /// finally block always updates progress, disconnects, sets Finished and may exit the
        /// process.
        /// </summary>
        private void internStartTests()
        {
            try
            {
                // Counted before the empty check so that LoadedTestCount is 0 for an empty list
                // instead of keeping an old value.
                LoadedTestCount = GetTestCount(); // This has to be done before the tests are started, because the test count can change during the test execution (e.g. if parameters are changed or if the arg expressions work on parameters)
                if (m_Tests == null || m_Tests.Count == 0)
                    return;
                m_TestCounter = 0;
                Progress = 0;
                ErrorCount = 0;
                CommunicationErrorCount = 0;
                AppRemoteControl.fatalCommunicationErrorEvent += FatalCommunicationErrorEvent;
                // Raises FinishedExecution with null so listeners can reset; a null container
                // skips the status merge, and the next line then resets the combined status.
                SignalFinishedExecution(null);
                CombinedExecutionStatus = EExecutionStatus.NotRun;
                
                // Logs are saved when tests were started from the command line, saving is enabled,
                // or log files will be uploaded to Report Portal.
                bool saveLogs = StartedTestsByCommandLine || SaveLogs ||
                    (UploadDataToReportPortal && UploadLogFiles);

                // Pins the current root folder for this run so that changes to the override during
                // the run do not split its logs.
                m_LoggingFolderForCurrentTestRun = LogRootFolder;
                // The main log goes to main.log in the run folder, with forward slashes turned
                // into backslashes.
                var LogFolderMain = Path.Combine(LogRootFolder, "main.log").Replace("/", "\\");
                CLog4NetLogger.Setup(LogFolderMain);

                try
                {
                    // Only a config exception is caught here; after one the display check keeps
                    // its previous value and the run continues.
                    m_CheckDisplay = new CCheckDisplay(this);
                }
                catch (CAddonConfig.CConfigException ex)
                {
                    if (!m_noDisplayConfigMessageBoxShown)
                    {
                        MessageBox.Show(ex.Message, "Config Error");
                        m_noDisplayConfigMessageBoxShown = true;
                    }
                }
                
                Logger.Info($"Starting {m_Tests.Count()} tests");

                // Each run uses a new connection id for its connect and disconnect calls.
                m_ConnectionId = Guid.NewGuid();
                ControlUnitRunningStatus = EControlUnitRunningStatus.Running;

                // Any previous token source is cancelled and disposed before a new one replaces it
                // and TestCancellationToken is updated.
                if (m_TokenSource != null)
                {
                    m_TokenSource.Cancel();
                    m_TokenSource.Dispose();
                }

                m_TokenSource = new CancellationTokenSource();
                TestCancellationToken = m_TokenSource.Token;

                if (UploadDataToReportPortal)
                {
                    Config config = AppHelper.SETTINGS.DATA.Option;

                    // A missing URL or API key turns Report Portal off for this run by clearing
                    // both the service and the uploader.
                    if (config.Url == null || config.Url == "" || config.ApiKey == null || config.ApiKey == "")
                    {
                        ReportPortalService = null;
                        ReportPortalUploader = null;
                    }
                    else
                    {
                        string project = config.DefaultProject;

                        // The first container's project name wins over the default project when it
                        // is not empty.
                        if (m_Tests.FirstOrDefault() != null && m_Tests.First().TestData.Header.ReportPortalProjectName != "")
                            project = m_Tests.First().TestData.Header.ReportPortalProjectName;

                        ReportPortalService = new CReportPortalService(config.Url, project, config.ApiKey);
                        ReportPortalUploader = new CReportPortalUploader(ReportPortalService, false);

                        // Waits up to five seconds for the user check, and runs the project check
                        // only when the user check returned true.
                        var userConnectionTask = Task.Run(async () => await ReportPortalUploader.TestUserConnection());
                        userConnectionTask.Wait(5000);

                        if (userConnectionTask.Result)
                        {
                            var projectConnectionTask = Task.Run(async () => await ReportPortalUploader.TestProjectConnection(project));
                            projectConnectionTask.Wait(5000);
                        }
                    }
                }


                var communicationHelper = new CCommunicationHelper(this);
                // Blocks until the device connection finishes; on failure the status is set to
                // Cancelled and the method returns, but the finally block still runs and ends with
                // Finished.
                var connectionResult = communicationHelper.ConnectToDevice(m_ConnectionId).Result;

                if (connectionResult == AsyncCommResult.OK)
                {
                    Logger.Debug("Connection with device successfully established");
                }
                else
                {
                    Logger.Error("A Connection to the device was not possible");
                    ControlUnitRunningStatus = EControlUnitRunningStatus.Cancelled;
                    return;
                }


                // LoopMutable walks the shared list with a container comparer, so the list can
                // change while the loop is still running.
                foreach (var testContainer in m_Tests.LoopMutable(new CExecutionContainerBase.CExecutionContainerBaseComparer()))
                {
                    if (!TestShouldBeExecuted(testContainer)) continue;

                    // Switches the uploader's project whenever a container names a different one;
                    // an empty name falls back to the default project.
                    if (ReportPortalUploader != null && ReportPortalUploader.Service.Project != testContainer.TestData.Header.ReportPortalProjectName)
                    {
                        string currentProject = testContainer.TestData.Header.ReportPortalProjectName;
                        if (currentProject == "")
                        {
                            currentProject = AppHelper.SETTINGS.DATA.Option.DefaultProject;
                        }
                        ReportPortalUploader.SwitchProject(currentProject);
                    }

                    // Each container gets its own main XML log in the run folder, named
                    // "__<name>_MainLog.log.xml".
                    var logFile = Path.Join(LogRootFolder, "__" + testContainer.Name + "_MainLog.log.xml");

                    if (saveLogs)
                    {
                        testContainer.ExecutionLogSaveManager.PrepareSavingSingleTests(m_Tests, LogRootFolder);
                    }

                    CurrentExecutionContainer = testContainer;
                    // Executes the container on this thread and merges its result into the
                    // combined status at once.
                    var result = CurrentExecutionContainer.Execute();
                    UpdateCombinedExecutionStatus(result);

                    // Blocks here while a pause is active, so a pause takes effect between
                    // containers rather than during one.
                    WaitIfPaused();

                    // A container whose header asks to stop on error ends the run when its status
                    // is Error or higher.
                    var shouldStopOnError = testContainer.TestData.Header.StopOnError && testContainer.ExecutionStatus >= EExecutionStatus.Error;

                    // Breaking skips OnFinishTest and log saving for the current container; the
                    // finally block still signals it.
                    if (TestIsCancelled || shouldStopOnError)
                    {
                        break;
                    }

                    OnFinishTest(testContainer);
                    // Finishes the container's log files when logs are saved or the full data set
                    // is uploaded, attaches the zipped logs when log upload is on, then may save a
                    // device data file.
                    if (saveLogs || (UploadDataToReportPortal && UploadFullDataSet))
                    {
                        string path = testContainer.ExecutionLogSaveManager.FinishSavingSingleTests(m_Tests, logFile, true);
                        bool saveResult = path != null;
                        if (saveResult && UploadDataToReportPortal && UploadLogFiles && ReportPortalUploader != null)
                        {
                            ReportPortalUploader.LaunchAttachLogFile(testContainer, path, "All test logs", "Zipped folder containing all test logs", "application/zip");
                        }
                        saveInTrovisFile(testContainer, saveResult);
                    }
                }
            }
            catch (Exception e)
            {
                // Any unexpected exception marks the running container as Error and shows the
                // message, stack trace and inner exception to the user.
                if (CurrentExecutionContainer != null)
                {
                    CurrentExecutionContainer.ExecutionStatus = EExecutionStatus.Error;
                }
                MessageBox.Show($"An Error occured during test execution. Please report this error. Error Message:\n{e.Message}, {e.StackTrace}, {e.InnerException}", "Error during Execution", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Counts the end of the run as one more step; the denominator is one above the
                // test count. With 4 loaded tests and 4 finished, the counter reaches 4 in
                // OnFinishTest (0.8) and 5 here (1.0).
                m_TestCounter++;
                var totalTestCount = m_TestGuids != null ? m_TestGuids.Count() + 1 :  LoadedTestCount + 1;
                Progress = m_TestCounter / (float)(totalTestCount);
                // Unsubscribes from communication errors so events from later runs do not add to
                // this count.
                AppRemoteControl.fatalCommunicationErrorEvent -= FatalCommunicationErrorEvent;
                SignalFinishedExecution(CurrentExecutionContainer);
                tryDisconnectFromDevice(false);
                ControlUnitRunningStatus = EControlUnitRunningStatus.Finished;
                // Releases the run's pinned folder so LogRootFolder resolves from the override or
                // default again.
                m_LoggingFolderForCurrentTestRun = null;

                // Shuts down the log repository so that log files are flushed and closed at the
                // end of each run.
                Logger.Logger.Repository?.Shutdown();

                if (StartedTestsByCommandLine && ExecutionContainers != null)
                {
                    if (CloseAfterTests)
                    {
                        // Exits with the merged status as an offset from Success, so an
                        // all-successful run gives exit code 0.
                        Environment.Exit(((int)ExecutionContainersStatus - (int)(EExecutionStatus.Success)));
                    }
                }
            }
        }


        /// <summary>
        /// Counts fatal communication errors raised by the app while a run is subscribed.
        /// </summary>
        private void FatalCommunicationErrorEvent(object sender, EventArgs e)
        {
            CommunicationErrorCount += 1;
        }

        /// <summary>
        /// Occours when a test case is finished
        /// passes evaluated test
        /// </summary>
        public void OnFinishTest(CExecutionContainerBase container)
        {
            // Progress advances only when the run is not cancelled, using the same denominator as
            // the finally block in internStartTests.
            if (!TestIsCancelled)
            {
                m_TestCounter++;
                var totalTestCount = m_TestGuids != null ? m_TestGuids.Count() + 1 : LoadedTestCount + 1;
                Progress = m_TestCounter / (float)(totalTestCount);
            }

            // Signals completion and merges the container's status into the combined status.
            SignalFinishedExecution(container);

            // Starts writing the container's log to the current log root without waiting for it to
            // finish.
            container.ExecutionLogSaveManager.SaveSingleTestAsync(container, LogRootFolder, LogIncludeTestData);

            // Logs are attached to Report Portal only for containers that did not succeed;
            // otherwise, while running with a temp run folder set, the container is saved there.
            if (UploadDataToReportPortal && ReportPortalUploader != null && UploadLogFiles &&
                container.ExecutionStatus != EExecutionStatus.Success)
            {
                ReportPortalUploader.TestItemAttachLog(container, LogRootFolder);
            }
            else if (ControlUnitRunningStatus == EControlUnitRunningStatus.Running && currentTestRunTempFolder != null)
            {
                container.ExecutionLogSaveManager.SaveSingleTest(container, currentTestRunTempFolder, false, true);
            }
        }


        /// <summary>
        /// Re-uploads only containers whose retry count differs from the count recorded after
        /// SetTests or the last upload, comparing by position. Returns at once when nothing
        /// changed, which also covers an empty list.
        /// </summary>
        public void OnUpload(List<CExecutionContainerBase> a_list)
        {
            bool unchanged = true;
            for (int i = 0; i < a_list.Count; i++)
            {
                if (Retries[i] != a_list[i].Retries) unchanged = false;
            }

            if (unchanged) return;

            Config config = AppHelper.SETTINGS.DATA.Option;

            string project = config.DefaultProject;

            if (a_list.FirstOrDefault() != null && a_list.First().TestData.Header.ReportPortalProjectName != "")
                project = a_list.First().TestData.Header.ReportPortalProjectName;

            // A fresh service and uploader are built from settings for every upload pass,
            // replacing whatever the last run left.
            ReportPortalService = new CReportPortalService(config.Url, project, config.ApiKey);
            ReportPortalUploader = new CReportPortalUploader(ReportPortalService, false);

            var userConnectionTask = Task.Run(async () => await ReportPortalUploader.TestUserConnection());
            userConnectionTask.Wait(5000);

            if (userConnectionTask.Result)
            {
                var projectConnectionTask = Task.Run(async () => await ReportPortalUploader.TestProjectConnection(project));
                projectConnectionTask.Wait(5000);
            }

            // Forces Report Portal upload on during this pass so the save helpers attach files,
            // and restores the caller's setting in the finally block.
            bool uploadDataToReportPortal = UploadDataToReportPortal;

            try
            {
                UploadDataToReportPortal = true;
                for (int i = 0; i < a_list.Count; i++)
                {
                    CExecutionContainerBase testContainer = a_list[i];
                    if (Retries[i] != testContainer.Retries)
                    {
                        if (ReportPortalUploader != null && ReportPortalUploader.Service.Project != testContainer.TestData.Header.ReportPortalProjectName)
                        {
                            string currentProject = testContainer.TestData.Header.ReportPortalProjectName;
                            if (currentProject == "")
                            {
                                currentProject = AppHelper.SETTINGS.DATA.Option.DefaultProject;
                            }
                            ReportPortalUploader.SwitchProject(currentProject);
                        }
                        m_CurrentExecutionContainer = testContainer;
                        // Each changed container gets its own launch; the container itself is
                        // uploaded as the root, so no extra test item is opened for it.
                        testContainer.ReportPortalStartLaunch();

                        uploadExecutionContainer(testContainer, true);

                        saveInTrovisFile(testContainer, true);


                        testContainer.ReportPortalFinishLaunch();
                        // Recording the new retry count makes the next OnUpload call skip this
                        // container until it retries again.
                        Retries[i] = testContainer.Retries;
                    }
                }
                AlreadyUploaded = true;
            }
            catch (Exception e)
            {
                MessageBox.Show($"An Error occured during upload to Report Portal. Please report this error. Error Message:\n{e.Message}", "Error during Execution", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                UploadDataToReportPortal = uploadDataToReportPortal;
                m_CurrentExecutionContainer = null;
            }
        }

        /// <summary>
        /// Saves a device data file when .tro saving is on, when the full data set is uploaded, or
        /// when saving on failure is on and the merged status of all containers is not Success. It
        /// attaches the file only when the earlier save succeeded and upload is active.
        /// </summary>
        private void saveInTrovisFile(CExecutionContainerBase test, bool saveResult)
        {
            if (SaveTroFile || (UploadDataToReportPortal && UploadFullDataSet) || (SaveTroFileIfFailed && ExecutionContainersStatus != EExecutionStatus.Success))
            {
                string path = DoSaveTrovisFile("_MainDeviceData_" + test.Name);
                if (path != null && saveResult && UploadDataToReportPortal && UploadFullDataSet && ReportPortalUploader != null)
                {
                    ReportPortalUploader.LaunchAttachLogFile(test, path, "Trovis Data Set", "Full device read-out", "application/tro");
                }
            }

        }

        /// <summary>
        /// Recursively mirrors a container tree into Report Portal: control containers recurse into
        /// their children, and test containers upload five steps in a fixed order: Config,
        /// MonitoringPre, Start, MonitoringActive, MonitoringExpected. The root skips start and
        /// finish of its own test item because the caller opened a launch for it.
        /// </summary>
        private void uploadExecutionContainer(CExecutionContainerBase a_Container, bool a_IsRoot = false)
        {
            if (!a_IsRoot)
            {
                a_Container.ReportPortalStartTestItem();
            }
            if (a_Container is CExecutionContainerControl testControl)
            {
                foreach (CExecutionContainerBase testContainer in testControl.ExecutionContainers)
                {
                    m_CurrentExecutionContainer = testContainer;
                    uploadExecutionContainer(testContainer, false);
                }
            }
            else
            {
                // Any container that is not a control container is cast to a test container, so no
                // other subtype may reach here.
                CExecutionContainerTest test = (CExecutionContainerTest)a_Container;

                m_ReportPortalUploader.StartTestStep(test, ETestStep.Config, true);
                foreach (CExecutionConfigureParameter configParameter in test.ExecutionConfigParameters)
                {
                    uploadParameterToReportPortal(test, ETestStep.Config, configParameter);
                }
                m_ReportPortalUploader.FinishTestStep(test, ETestStep.Config);

                m_ReportPortalUploader.StartTestStep(test, ETestStep.MonitoringPre, true);
                foreach (CExecutionWatchParameter watchParameter in test.PreValuesExecutionParameters)
                {
                    uploadParameterToReportPortal(test, ETestStep.MonitoringPre, watchParameter);
                }
                m_ReportPortalUploader.FinishTestStep(test, ETestStep.MonitoringPre);

                m_ReportPortalUploader.StartTestStep(test, ETestStep.Start, true);
                foreach (CExecutionStartParameter startParameter in test.ExecutionStartParameters)
                {
                    uploadParameterToReportPortal(test, ETestStep.Start, startParameter);
                }
                m_ReportPortalUploader.FinishTestStep(test, ETestStep.Start);

                m_ReportPortalUploader.StartTestStep(test, ETestStep.MonitoringActive, true);
                foreach (CExecutionWatchParameter watchParameter in test.ActiveValuesExecutionParameters)
                {
                    uploadParameterToReportPortal(test, ETestStep.MonitoringActive, watchParameter);
                }
                m_ReportPortalUploader.FinishTestStep(test, ETestStep.MonitoringActive);

                m_ReportPortalUploader.StartTestStep(test, ETestStep.MonitoringExpected, true);
                foreach (CExecutionWatchParameter watchParameter in test.ExpectedValuesExecutionParameters)
                {
                    uploadParameterToReportPortal(test, ETestStep.MonitoringExpected, watchParameter);
                }
                m_ReportPortalUploader.FinishTestStep(test, ETestStep.MonitoringExpected);
            }
            if (!a_IsRoot)
            {
                a_Container.ReportPortalFinishTestItem();
            }
        }

        /// <summary>
        /// Starts an upload item for the parameter and copies each of its log entries to it in
        /// order.
        /// </summary>
        private void uploadParameterToReportPortal(CExecutionContainerTest a_Container, ETestStep a_TestStep, CExecutionParameterBase a_StartParameter)
        {
            m_ReportPortalUploader.StartExecutionParameter(a_Container, a_StartParameter, a_TestStep, true);
            foreach (CLogEntryParameter logEntry in a_StartParameter.LogEntries)
            {
                m_ReportPortalUploader.CreateLogEntry(a_StartParameter, logEntry);
            }
        }
        /// <summary>
        /// Clears both the pinned run folder and the override, so LogRootFolder falls back to
        /// DefaultRootFolder.
        /// </summary>
        public void ResetLogRootFolderToDefault()
        {
            // The case that this has to be done, is when a test container has finished executing and not sure what the next to be defined. We want the folder created in the destination folder again
            m_LoggingFolderForCurrentTestRun = null;
            m_LogRootFolderOverwritten = null;
        }

        /// <summary>
        /// Starts from Unknown and merges every container's status; a null list gives Unknown.
        /// </summary>
        public EExecutionStatus ExecutionContainersStatus
        {
            get
            {
                EExecutionStatus status = EExecutionStatus.Unknown;
                ExecutionContainers?.ForEach(e => status = status.Merge(e.ExecutionStatus));
                return status;
            }
        }

        /// <summary>
        /// Replaces each run of invalid file-name characters with "_", and also a trailing run of
        /// dots together with any invalid characters before it. For example, "a:b." becomes "a_b_".
        /// </summary>
        private static string MakeValidFileName(string name)
        {
            string invalidPathChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidPathChars);
            return Regex.Replace(name, invalidRegStr, "_");
        }


        /// <summary>
        /// Waits here if pause is requested
        /// </summary>
        public void WaitIfPaused()
        {
            // Does nothing when the gate is free; otherwise it waits for the slot and hands it
            // back at once so the count returns to 1.
            if (!IsPaused) return;

            m_ExecutionPausedSemaphore.Wait();
            m_ExecutionPausedSemaphore.Release();
        }

        /// <summary>
        /// Paused means the single slot is taken, which PauseTests does and ResumeTests or
        /// CancelTests undo.
        /// </summary>
        public bool IsPaused => m_ExecutionPausedSemaphore.CurrentCount == 0;

        /// <summary>
        /// method for canceling execution
        /// </summary>
        public void CancelTests()
        {
            // Only acts when a run has created a token source; without one, it just clears the
            // current container and progress.
            if (m_TokenSource != null)
            {
                ControlUnitRunningStatus = EControlUnitRunningStatus.CancelRequested;

                // Records the cancellation request in the current parameter's log, if there is
                // one, before the token is cancelled.
                CurrentExecutionContainer?.CurrentExecutionParameter?.LogEntries.Add(new CLogEntryParameter(ELogLevel.INFO, DateTime.Now, CurrentExecutionContainer.CurrentExecutionParameter, ELogLanguageKeys.LogExpectedCancellationRequested.ToString(), ELogLanguageKeys.LogActualCancellationRequested.ToString(), ELogLanguageKeys.LogTitle_Info_CancellingRequested.ToString(), ELogLanguageKeys.LogMessage_Info_CancellingRequested.ToString()));

                m_TokenSource.Cancel();

                // Releases the pause gate so that a thread blocked in WaitIfPaused wakes up and
                // sees the cancellation.
                if (m_ExecutionPausedSemaphore.CurrentCount == 0)
                {
                    m_ExecutionPausedSemaphore.Release();
                }

                if (ActiveCommunications.Count > 0)
                {
                    // Cancels every open communication and empties the list so none stays
                    // registered after cancellation.
                    ActiveCommunications.ForEach(openCommunication => { openCommunication.CancelOpenCommunication(); });
                    ActiveCommunications.Clear();
                }
            }

            CurrentExecutionContainer = null;
            Progress = -1;
        }

        public void PauseTests()
        {
            // Marks the pause request, logs it in the current parameter, disconnects from the
            // device with progress shown and cancels the token, then takes the gate slot. If the
            // slot is already taken, this call blocks until it is released.
            ControlUnitRunningStatus = EControlUnitRunningStatus.PauseRequested;

            CurrentExecutionContainer?.CurrentExecutionParameter?.LogEntries.Add(new CLogEntryParameter(ELogLevel.INFO, DateTime.Now, CurrentExecutionContainer.CurrentExecutionParameter, ELogLanguageKeys.LogExpectedPausingRequested.ToString(), ELogLanguageKeys.LogActualPausingRequested.ToString(), ELogLanguageKeys.LogTitle_Info_PauseRequested.ToString(), ELogLanguageKeys.LogMessage_Info_PauseRequested.ToString()));

            tryDisconnectFromDevice(true);

            m_TokenSource?.Cancel();

            m_ExecutionPausedSemaphore.Wait();

        }

        public void ResumeTests()
        {
            // Releases the gate only when the status is paused or the slot is taken, then sets
            // Running in every case.
            bool release = false;
            if (ControlUnitRunningStatus == EControlUnitRunningStatus.Paused ||
                ControlUnitRunningStatus == EControlUnitRunningStatus.PausedOnError ||
                m_ExecutionPausedSemaphore.CurrentCount == 0)
            {
                release = true;
            }
            ControlUnitRunningStatus = EControlUnitRunningStatus.Running;
            if (release)
                m_ExecutionPausedSemaphore.Release();

        }
        #endregion

        public void ResetToken()
        {
            // Gives later work a fresh, uncancelled token; this does not start a run.
            m_TokenSource = new CancellationTokenSource();
            TestCancellationToken = m_TokenSource.Token;
        }

        /// <summary>
        /// Builds one container per test through the factory, passing its position as index, then
        /// computes execution times over all of them and keeps the calculator in
        /// InstCalcExecutionTime.
        /// </summary>
        public List<CExecutionContainerBase> createExecutionContainersFromTests(List<CTestBase> a_tests)
        {
            List<CExecutionContainerBase> executionContainers = new List<CExecutionContainerBase>();
            int temp = 0;

            foreach (CTestBase test in a_tests)
            {
                CExecutionContainerBase container = CExecutionContainerFactory.CreateInstance(this, test, temp, 0, null);

                executionContainers.Add(container);
                temp++;
            }

            var executionTimeCalculator = CCalcExecutionTimeV2.Create(executionContainers);

            executionTimeCalculator.CalcExcecutionTimes();
            InstCalcExecutionTime = executionTimeCalculator;

            return executionContainers;
        }

        /// <summary>
        /// Reads the full device, then saves it as a .tro file named "HH-mm-ss_&lt;name&gt;" in the
        /// log root, adding millisecond suffixes while the name is taken. Returns null when the
        /// read fails, otherwise the final path.
        /// </summary>
        public string DoSaveTrovisFile(string desiredFilename)
        {
            var communicationHelper = new CCommunicationHelper(this);
            var result = communicationHelper.ReadCompleteDevice().Result;
            if (result != AsyncCommResult.OK)
            {
                return null;
            }
            string filesaveName = Path.Join(LogRootFolder, DateTime.Now.ToString("HH-mm-ss") + "_" + desiredFilename);
            while (Path.Exists(filesaveName + ".tro"))
            {
                filesaveName += DateTime.Now.ToString("-fff");
            }

            // Environment variables are expanded after the uniqueness check, so that check ran on
            // the unexpanded name.
            filesaveName = CExecutionLogSaveManager.ReplaceEnvironmentVariables(filesaveName + ".tro");


            // Creates the target folder if needed, because the log root may not exist yet when no
            // logs have been written.
            if (Path.GetDirectoryName(filesaveName) != null)
            
                Directory.CreateDirectory(Path.GetDirectoryName(filesaveName));
            

            AppRemoteControl.fileName = filesaveName;

            // The consistent-data-set flag is set only around the save call and cleared right
            // after.
            AppRemoteControl.projectData.consistentDataSet = true;


            AppRemoteControl.saveFile(Database.currentTreeTable.rootNode);

            AppRemoteControl.projectData.consistentDataSet = false;

            return filesaveName;
        }

        /// <summary>
        /// Disconnects only when a device connection is open, waits up to 5000 ms, and logs the
        /// result instead of throwing.
        /// </summary>
        private void tryDisconnectFromDevice(bool a_ShowProgress = true)
        {
            if (IsConnectedToDevice)
            {
                var disconnectResult = new CCommunicationHelper(this).DisconnectFromDevice(m_ConnectionId, null, 5000, a_ShowProgress);
                if (disconnectResult.Result == AsyncCommResult.OK)
                {
                    _Logger.Debug("Successfully disconnected from device");
                }
                else
                {
                    _Logger.Error($"Could not disconnect from device, reason: {disconnectResult.Result}");
                }
            }
        }


        /// <summary>
        /// Method for adding a new email if addy exists already counters is set higher
        /// Methode für hinzufügen einer neuen Email - wenn addy bereits existiert Counter höher setzen
        /// </summary>
        /// <param name="a_EmailAddy"></param>
        internal void addEmailtoListOfEmailsToSend(string a_EmailAddy)
        {
            bool check = false;

            // Addresses match regardless of case; a match increases its error count and adds
            // missing attachments, and a new address gets a new entry.
            if (m_listOfEmailsToSend.Count > 0)
            {
                foreach (CEmailReports mail in m_listOfEmailsToSend)
                {
                    if (mail.EmailAdress.ToLower() == a_EmailAddy.ToLower())
                    {
                        check = true;
                        mail.FehlerAnzahl++;
                        //Add logfilePath to list
                        bool checkCond = false;
                        // For the fixed label of directly chosen XML files the attachment is a
                        // fixed text file in DirectoryPath; it is added only if no existing path
                        // contains that file path.
                        if (m_currentTestControl == "Gewählte XML Dateien")
                        {
                            //Add start TestXMLFilesfilepath to end of email
                            foreach (var path in mail.Attachmentpaths)
                            {
                                string validText = Path.Combine(DirectoryPath, "Direkt_aufgerufeneXMLs.txt");
                                if (path.Contains(validText))
                                {
                                    checkCond = true;
                                    break;
                                }
                            }

                            if (!checkCond)
                            {
                                //is not contained in list -> add
                                mail.Attachmentpaths.Add(Path.Combine(DirectoryPath, "Direkt_aufgerufeneXMLs.txt"));
                            }
                        }
                        else
                        {
                            //Add RunTestControlfilepath
                            string[] temp = m_currentTestControl.Split(new String[] { ".", "\\" }, StringSplitOptions.None);
                            foreach (var path in mail.Attachmentpaths)
                            {

                                if (path.Contains(temp[Math.Max(temp.Length - 2, 0)] + ".txt"))
                                {
                                    checkCond = true;
                                    break;
                                }
                            }

                            if (!checkCond)
                            {
                                //is not contained in list -> add
                                string filepath = Path.Combine(DirectoryPath, temp[Math.Max(temp.Length - 2, 0)] + ".txt");
                                mail.Attachmentpaths.Add(filepath);
                            }
                        }

                        //Add failure screen filepath
                        if ((m_FailureScreen == null))
                        {
                            break;
                        }
                        else
                        {
                            mail.Attachmentpaths.Add(m_FailureScreen.FileSaveName_Actual);
                            mail.Attachmentpaths.Add(m_FailureScreen.FileSaveName_Saved);

                            //Save FailedFailureScreenList entry
                            m_FailedDisplayList.Add(m_FailureScreen);

                            //Reset m_FailureScreen
                            m_FailureScreen = null;
                        }
                        break;
                    }
                }
            }
            // A new address gets an entry with the same test-control attachment rule and, if a
            // failure screen is pending, its paths.
            if (check == false)
            {
                //Add Entry
                CEmailReports emailinfo = new CEmailReports(a_EmailAddy, DirectoryPath);

                //Add startTestfilePath
                if (m_currentTestControl == "Gewählte XML Dateien")
                {
                    string filepath = Path.Combine(DirectoryPath, "Direkt_aufgerufeneXMLs.txt");
                    emailinfo.Attachmentpaths.Add(filepath);
                }
                else
                {
                    string[] temp = m_currentTestControl.Split(new String[] { ".", "\\" }, StringSplitOptions.None);
                    var savePath = Path.Combine(DirectoryPath, temp[Math.Max(temp.Length - 2, 0)] + ".txt");
                    emailinfo.Attachmentpaths.Add(savePath);
                }

                //add entry to list
                m_listOfEmailsToSend.Add(emailinfo);


                //Add logfile filepath if FailureScreen exists
                if (m_FailureScreen != null)
                {
                    emailinfo.Attachmentpaths.Add(m_FailureScreen.FileSaveName_Actual);
                    emailinfo.Attachmentpaths.Add(m_FailureScreen.FileSaveName_Saved);

                    //Save FailedFailureScreenList entry
                    m_FailedDisplayList.Add(m_FailureScreen);

                    //Reset m_FailureScreen
                    m_FailureScreen = null;
                }
            }
        }

        internal void addFailureScreen(CFailedDisplayObject a_FailureScreen)
        {
        }

        public void Dispose()
        {
        }
    }
}
