using System;
using System.Linq;
using System.ComponentModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    /// <summary>
    /// View model for an Function test item in the function test log.
    /// </summary>
    public class CTestLogTestViewModel : CTestLogItemBaseViewModel, ITestLogTreeListViewModel, IDisposable
    {
        /// <summary>
        /// log container for the test 
        /// </summary>
        public CExecutionContainerTest m_ExecutionContainerTest = null;

        /// <summary>
        /// Starts as a parameterless instance; each constructor call with a container replaces it,
        /// so Instance always returns the most recently built test view model.
        /// </summary>
        private static CTestLogTestViewModel instance = new CTestLogTestViewModel();

        /// <summary>
        /// Log Level that resulted from the execution of the test.
        /// </summary>
        private ELogLevel               m_LogLevel;

        private string                  m_Expected = "";
        private string                  m_Actual = "";
        private string                  m_Title = "";
        private string                  m_Message = "";

        /// <summary>
        /// Log entry which is the most serve within the entire function test branch
        /// </summary>
        protected CLogEntryParameter    m_MostSevereLogEntry = null;

        private string                  m_connectionProblemMessageStr="";

        public CLogEntryBase            LogEntry
        {
            get { return m_MostSevereLogEntry; }
        }

        /// <summary>
        /// Return type of log entry.
        /// </summary>
        public ITestLogTreeListViewModel.ETestLogEntryType TestLogEntryType
        {
            get { return ITestLogTreeListViewModel.ETestLogEntryType.Test; }
        }

        /// <summary>
        /// Log entry which is the most severe within the entire function test branch
        /// </summary>
        public CLogEntryParameter       MostSevereLogEntry
        {
            get
            {
                return m_MostSevereLogEntry;
            }
            set
            {
                // unregister from the 'old' parameter
                if (this.m_MostSevereLogEntry != null && value != m_MostSevereLogEntry)
                {
                    m_MostSevereLogEntry.PropertyChanged -= FirstWarningOrHigherLogEntry_PropertyChanged;
                }

                // A null value or the same entry leaves the field unchanged; null only removes the
                // handler above, the same entry keeps it.
                if ((value != null) && (value != m_MostSevereLogEntry))
                {
                    m_MostSevereLogEntry = value;

                    // register for changes of the 'new' parameter
                    m_MostSevereLogEntry.PropertyChanged += FirstWarningOrHigherLogEntry_PropertyChanged;

                    // Copying the level here can expand the node through the LogLevel setter
                    // before recomputeFields runs.
                    LogLevel = m_MostSevereLogEntry.Level;
                }
            }
        }

        /// <summary>
        /// log container for the test 
        /// </summary>
        public CExecutionContainerTest  ExecutionContainerTest
        {
            get { return m_ExecutionContainerTest; }
        }

        public string Name
        {
            get
            {
                return m_ExecutionContainerTest.Name;
            }
        }

        public string Expected
        {
            get
            {
                return m_Expected;
            }
            set
            {
                if (m_Expected != value)
                {
                    m_Expected = value;
                    OnPropertyChanged("Expected");
                }
            }
        }

        public string Actual
        {
            get
            {
                return m_Actual;
            }
            set
            {
                if (m_Actual != value)
                {
                    m_Actual = value;
                    OnPropertyChanged("Actual");
                }
            }
        }

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                if (m_Title != value)
                {
                    m_Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                if (m_Message != value)
                {
                    m_Message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
        public string ConnectionProblemMessageStr
        {
            get
            {
                return m_connectionProblemMessageStr;
            }
            set
            {
                if (m_connectionProblemMessageStr != value)
                {
                    m_connectionProblemMessageStr = value;
                    // Raises "Message" rather than its own name, so bindings refresh the message
                    // display when the connection text changes.
                    OnPropertyChanged("Message");
                }
            }
        }

        public ELogLevel LogLevel
        {
            get
            {
                return m_LogLevel;
            }
            set
            {
                if (m_LogLevel != value)
                {
                    m_LogLevel = value;
                    // Any level above INFO expands the node so warnings and errors are visible
                    // without user action; it never collapses again.
                    if (m_LogLevel > ELogLevel.INFO)
                        IsExpanded = true;

                    OnPropertyChanged("LogLevel");
                }
            }
        }

        public string Timestamp
        {
            get
            {
                // DateTime.MinValue marks a test that has not started, shown as an empty string.
                if( m_ExecutionContainerTest.TestStartDateTime != DateTime.MinValue )
                    return m_ExecutionContainerTest.TestStartDateTime.ToString();
                else
                    return "";
            }
        }
        public TreeNode ParentNode { get; private set; }

        public TreeNode TreeNode { get; set; }

        public CTestLogTestViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent)
        {
            m_ExecutionContainerTest = a_ExecutionContainerTest;
            ParentNode = a_Parent;

            // Must run before subscribing below: it picks the most severe entry among all
            // parameters' log entries and fills the display fields.
            recomputeFields();

            foreach (CExecutionParameterBase entry in m_ExecutionContainerTest.AllExecutionParameters)
            {
                // Each parameter reports later changes of its own most severe entry; Dispose
                // removes these handlers again.
                entry.PropertyChanged += ExecutionParameter_PropertyChanged;
            }

            instance = this;
        }

        public CTestLogTestViewModel()
        {
            // Only this constructor leaves m_ExecutionContainerTest null, so Name, Timestamp and
            // recomputeFields would throw on this instance.
            initTestLog();
        }

        /// <summary>
        /// Called by the test log view if the detail should be displayed.
        /// Default is to go to the tree node in the Tree view.
        /// </summary>
        public override void DoDisplayParameter(object testLogItem)
        {
            // Only forwards when the node's Tag yields a parameter log entry; the base method
            // repeats the same lookup.
            if (getLogEntryParameter(((ExecutionTests.View.TreeNode)testLogItem).Tag as ITestLogTreeListViewModel) != null)
                base.DoDisplayParameter(testLogItem);
        }

        /// <summary>
        /// Called by the test log view if the default edit behaviour should be performed.
        /// Default is to go to the tree node in the Tree view, switch to the Editor Window and 
        /// display the parameter editor.
        /// </summary>
        public override void DoEditParameter(object testLogItem)
        {
            if (getLogEntryParameter(((ExecutionTests.View.TreeNode)testLogItem).Tag as ITestLogTreeListViewModel) != null)
                base.DoEditParameter(testLogItem);
        }

        private void ExecutionParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == null)
                return;

            if (e.PropertyName == nameof(MostSevereLogEntry))
            {
                var current = ((CExecutionParameterBase)sender).MostSevereLogEntry;
                // Only a strictly higher level replaces the current entry, so among equal levels
                // the first one found stays.
                if ((current != null) &&
                    ((MostSevereLogEntry == null) || (current.Level > MostSevereLogEntry?.Level)))
                {
                    this.MostSevereLogEntry = current;
                    recomputeFields();
                }
            }//end if PropertyName == "MostSevereLogEntry"
        }

        private void FirstWarningOrHigherLogEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            recomputeFields();
        }

        public static CTestLogTestViewModel Instance
        {
            get
            {
                return instance;
            }
        }

        public void logConnectionProblemMessage()
        {
            // The cast throws if the most severe entry is not a CLogEntryParameter; without any log
            // entry there is none, and the connection text becomes empty.
            this.MostSevereLogEntry = (CLogEntryParameter)CLogEntryBase.MostSevereLogEntry(ExecutionContainerTest.AllExecutionParameters.SelectMany(s => s.LogEntries));
            this.ConnectionProblemMessageStr = MostSevereLogEntry?.ConnectionProblemMessage ?? "";
        }
        public void initTestLog()
        {
        }

        private void recomputeFields()
        {
            // Lazily searches for the most severe entry when none is set yet; with no log entries
            // the fields keep their empty defaults.
            if (MostSevereLogEntry == null)
            {
                this.MostSevereLogEntry = (CLogEntryParameter)CLogEntryBase.MostSevereLogEntry(ExecutionContainerTest.AllExecutionParameters.SelectMany(s => s.LogEntries));
                if (MostSevereLogEntry == null)
                    return;
            }

            // Each setter raises PropertyChanged only when the value actually differs.
            Expected = MostSevereLogEntry.Expected;
            Actual = MostSevereLogEntry.Actual;
            Title = MostSevereLogEntry.Title;
            Message = MostSevereLogEntry.Message;
            LogLevel = MostSevereLogEntry.Level;

        }

        public void Dispose()
        {
            foreach (CExecutionParameterBase entry in m_ExecutionContainerTest.AllExecutionParameters)
            {
                entry.PropertyChanged -= ExecutionParameter_PropertyChanged;
            }

            // Null is ignored by the setter, so this only unregisters the handler on the current
            // entry while the field keeps its reference.
            this.MostSevereLogEntry = null;

            this.TreeNode = null;

            this.ParentNode = null;
        }
    }
}
