/*
 * View models wrap an execution container so a WPF test tree can bind to its name, status,
 * breakpoints, durations and timing statistics. The base class subscribes to the container's
 * PropertyChanged, the current test data's OnDataChanged and the shared DurationUpdateTimer's Tick
 * in its constructor, and Dispose removes those handlers, so each instance must be disposed when
 * its tree node goes away. Container property changes are re-raised under the same name, with a
 * few mapped to dependent view-model properties, while running-state changes refresh the duration
 * string and add or remove the timer handler. Reloading fetches fresh test data by GUID from the
 * main view model and recurses into child tree nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    public class CExecutionContainerBaseViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// Displayed until the first duration update; updateTimeStamp also writes this text while
        /// running if no start time has been recorded.
        /// </summary>
        private string m_TestDuration = "--";
        private CTestTreeListViewModel m_TestTreeViewModel;
        /// <summary>
        /// Assigned from outside; every use below null-checks it, and Dispose clears it.
        /// </summary>
        public TreeNode ViewTreeNode;
        private bool m_IsExpanded;
        /// <summary>
        /// Subclasses cast this field in their ExecutionContainer overrides, so it must hold the
        /// matching container type.
        /// </summary>
        public CExecutionContainerBase m_ExecutionContainer;
        /// <summary>
        /// Remembers which test data object holds the OnDataChanged handler, so the handler can be
        /// moved when TestData is replaced and removed on Dispose.
        /// </summary>
        private CTestBase m_SubscribedTestData;

        public virtual string ExecuteTestText => m_TestTreeViewModel.ExecuteTestText;
        public virtual string OpenTestsText => m_TestTreeViewModel.OpenTestsText;
        public virtual string ExcludeTestText => m_TestTreeViewModel.ExcludeTestText;

        public bool TestDataChanged
        {
            // Changes are hidden in sync mode, because there the container is given the found test
            // object itself rather than a clone.
            get =>
                ExecutionContainer.TestDataChanged && m_TestTreeViewModel.KeepTestDataInSync == false;
            set
            {
                // The model flag is written even in sync mode; only the getter filters it.
                ExecutionContainer.TestDataChanged = value;
                OnPropertyChanged(nameof(TestDataChanged));
                // Name is raised too because it prefixes an asterisk while data is changed.
                OnPropertyChanged(nameof(Name));

            }
        }

        /// <summary>
        /// Requires a non-null container with non-null TestData; the initial changed flag is copied
        /// from the tree model's TestDataChangedMap when it holds an entry for this test's
        /// Identification.
        /// </summary>
        public CExecutionContainerBaseViewModel(CTestTreeListViewModel a_TestTreeViewModel, CExecutionContainerBase tag, CExecutionContainerControlViewModel a_parentViewModel)
        {
            m_TestTreeViewModel = a_TestTreeViewModel;
            m_ExecutionContainer = tag;
            ParentViewModel = a_parentViewModel;
            m_ExecutionContainer.PropertyChanged += Model_PropertyChanged;
            SetBreakpointCommand = new RelayCommand(ToggleSetPoint);
            ReloadTestCommand = new RelayCommand(ReloadTest, CanReloadTest);

            m_SubscribedTestData = ExecutionContainer.TestData;
            m_SubscribedTestData.OnDataChanged += TestData_OnDataChanged;

            m_TestTreeViewModel.DurationUpdateTimer.Tick += DurationUpdateTimer_Tick;
            if (m_TestTreeViewModel.TreeListModel.TestDataChangedMap.ContainsKey(ExecutionContainer.TestData.Identification))
            {
                TestDataChanged = m_TestTreeViewModel.TreeListModel.TestDataChangedMap[ExecutionContainer.TestData.Identification];
            }
        }

        /// <summary>
        /// Skipped unless execution and design views are equal; otherwise a DataChanged count of 3
        /// marks the data as changed and 0 clears the mark.
        /// </summary>
        private void TestData_OnDataChanged(CTestBase.DataChangedArgs obj)
        {
            if (m_TestTreeViewModel.TestExecutionViewModel.TestExecutionAndDesignAreEqual == false)
            {
                return;
            }

            TestDataChanged = obj.Data.DataChanged > 0;
        }

        public void UpdateTestDurationEstimate()
        {
            OnPropertyChanged(nameof(TestDurationEstimate));
        }

        public virtual bool CanReloadTest(object treeNode)
        {
            return TestDataChanged && m_TestTreeViewModel.KeepTestDataInSync == false;
        }
        
        /// <summary>
        /// Searches for the current design version of this test by Identification; if none is
        /// found, nothing changes, not even in child nodes.
        /// </summary>
        public void ReloadTest(object treeNode)
        {
            var updatedTestData = m_TestTreeViewModel.GetMainViewModel?.FindTestByGuid(ExecutionContainer.TestData.Identification);
            if (updatedTestData == null)
            {
                return;
            }
            if (TestDataChanged)
            {
                if (m_TestTreeViewModel.KeepTestDataInSync)
                {
                    // Sync mode shares the found object, so later edits to it reach this container
                    // directly.
                    ExecutionContainer.TestData = updatedTestData;
                }
                else
                {
                    // Outside sync mode a clone is stored, so edits in the design stay invisible
                    // until the next reload.
                    ExecutionContainer.TestData = (CTestBase)updatedTestData.Clone();
                }
                // Reset so results from the old data are not shown against the new data.
                ExecutionContainer.ExecutionStatus = EExecutionStatus.NoState;
                ViewTreeNode?.RefreshChildrenViewModels();
            }
            if (ViewTreeNode == null)
            {
                return;
            }
            for (int i = 0; i < ViewTreeNode.Children.Count; i++)
            {
                // Checked inside the loop on each pass; the child view model is reloaded
                // recursively and non-matching tags are skipped.
                if (ViewTreeNode.HasChildren)
                {
                    var tn = ViewTreeNode.Children[i];
                    var testViewModel = tn.Tag as CExecutionContainerBaseViewModel;
                    testViewModel?.ReloadTest(tn);
                }
            }

            // Cleared after the children, which also raises Name so the asterisk disappears.
            TestDataChanged = false;
        }

        /// <summary>
        /// Uses the same sync-or-clone choice as ReloadTest; the result reports whether the stored
        /// data still carries the given Identification.
        /// </summary>
        public bool UpdateTestData(CTestBase testData)
        {
            if (m_TestTreeViewModel.KeepTestDataInSync)
            {
                ExecutionContainer.TestData = testData;
            }
            else
            {
                ExecutionContainer.TestData = (CTestBase)testData.Clone();
            }
            return ExecutionContainer.TestData.Identification==testData.Identification;
        }



        public virtual CExecutionContainerControlViewModel ParentViewModel { get; protected set; }

        /// <summary>
        /// Toggles the command parameter, not this instance; null does nothing, and a parameter of
        /// another type throws InvalidCastException.
        /// </summary>
        private void ToggleSetPoint(object sender)
        {
            if (sender == null) { return; }

            ((CExecutionContainerBaseViewModel)sender).BreakPointSet = !((CExecutionContainerBaseViewModel)sender).BreakPointSet;
        }

        /// <summary>
        /// Ancestors are expanded first, top down; the tree node's flag is set later through
        /// BeginInvoke on the UI dispatcher.
        /// </summary>
        protected void ExpandThisAndParents()
        {
            if (ParentViewModel != null)
            {
                ParentViewModel.ExpandThisAndParents();
            }

            IsExpanded = true;
            if (this.ViewTreeNode != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Func<bool>(() => this.ViewTreeNode.IsExpanded = true));
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A null property name is dropped before any re-raising.
            if (e.PropertyName == null)
            {
                return;
            }

            // The view-model name is used because IsRunning forwards the container property of the
            // same name.
            if (e.PropertyName == nameof(IsRunning))
            {
                updateTimeStamp();
                if (ExecutionContainer.IsRunning)
                {
                    m_TestTreeViewModel.DurationUpdateTimer.Tick += DurationUpdateTimer_Tick;
                }
                else
                {
                    // On stop the handler is removed after updateTimeStamp has written the final
                    // duration, and statistics are re-raised because the run may have updated
                    // them.
                    m_TestTreeViewModel.DurationUpdateTimer.Tick -= DurationUpdateTimer_Tick;
                    OnPropertyChanged(nameof(TestDurationStatistics));
                    OnPropertyChanged(nameof(TestDurationStatisticsToolTip));
                }
            }

            if (ExpandRunningTests && e.PropertyName == nameof(IsRunning) && IsRunning)
            {
                ExpandThisAndParents();
            }

            // Successfully finished tests collapse again; failed ones stay expanded.
            if (e.PropertyName == nameof(IsRunning) && !IsRunning && ExecutionStatus == EExecutionStatus.Success)
            {
                IsExpanded = false;
            }

            // Moves the OnDataChanged handler from the old test data to the new one, so only the
            // current object can mark this node as changed.
            if (e.PropertyName == nameof(CExecutionContainerBase.TestData))
            {
                if (m_SubscribedTestData != null)
                {
                    m_SubscribedTestData.OnDataChanged -= TestData_OnDataChanged;
                }
                m_SubscribedTestData = ExecutionContainer.TestData;
                if (m_SubscribedTestData != null)
                {
                    m_SubscribedTestData.OnDataChanged += TestData_OnDataChanged;
                }
                TestDataChanged = false;
                // Invoke runs synchronously on the UI thread, so child view models are rebuilt
                // before Description is raised.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ViewTreeNode?.RefreshChildrenViewModels();
                });
                OnPropertyChanged(nameof(Description));
            }

            // Maps a container property to extra view-model names that depend on it;
            // GetValueOrDefault yields null for unmapped names. For example, an ExecutionStatus
            // change raises ExecutionStatusString and then ExecutionStatus.
            var namesOrNull = new Dictionary<string, List<string>>()
            {
                { nameof(CExecutionContainerBase.SkipTest), new List<string>(){nameof(ExcludeTestText)} },
                { nameof(CExecutionContainerBase.ExecutionStatus), new List<string>(){nameof(ExecutionStatusString)} },
                { nameof(IsPaused), new List<string>(){nameof(IsPausedOnError)} },
            }.GetValueOrDefault(e.PropertyName);
            namesOrNull?.ForEach(name => OnPropertyChanged(name));

            // Works because view-model properties reuse the container's property names.
            OnPropertyChanged(e.PropertyName);

        }

        public bool IsRunning => ExecutionContainer.IsRunning;
        public bool IsCurrentExecutionContainer => ExecutionContainer.IsCurrentExecutionContainer;
        /// <summary>
        /// Both pause flags need the container paused; the control unit's running status tells a
        /// normal pause from a pause on error.
        /// </summary>
        public bool IsPaused => ExecutionContainer.IsPaused && ExecutionContainer.TestExecutionControlUnit.ControlUnitRunningStatus == Logging.EControlUnitRunningStatus.Paused;
        public bool IsPausedOnError => ExecutionContainer.IsPaused && ExecutionContainer.TestExecutionControlUnit.ControlUnitRunningStatus == Logging.EControlUnitRunningStatus.PausedOnError;
        public bool ExpandRunningTests => m_TestTreeViewModel.ExpandRunningTests;

        public virtual EExecutionStatus ExecutionStatus => ExecutionContainer.ExecutionStatus;

        public bool BreakPointSet
        {
            get => ExecutionContainer.BreakPointSet;
            set => ExecutionContainer.BreakPointSet = value;
        }

        public bool BreakPointActive
        {
            get => ExecutionContainer.BreakPointActive;
            set => ExecutionContainer.BreakPointActive = value;
        }

        public bool IsExpanded
        {
            get => this.m_IsExpanded;
            set
            {
                // Notifies only on a real change, so re-setting the same value raises nothing.
                if (value != this.m_IsExpanded)
                {
                    this.m_IsExpanded = value;
                    this.OnPropertyValueChanged(this.m_IsExpanded, nameof(IsExpanded));
                }
            }
        }

        public ICommand SetBreakpointCommand { get; set; }

        public string ExecutionStatusString => this.ExecutionStatus.ToString();

        public string Name
        {
            get
            {
                // With a changed test named Test1 and sync mode off, this yields *Test1; in sync
                // mode the plain name is shown.
                return m_TestTreeViewModel.KeepTestDataInSync
                    ? ExecutionContainer.Name
                    : (TestDataChanged ? "*" : "") + ExecutionContainer.Name;
            }
        }

        public string FilePath => ExecutionContainer.FilePath;

        /// <summary>
        /// Line breaks become spaces for single-line display, so a\r\nb becomes a, two spaces, b.
        /// </summary>
        public string Description => ExecutionContainer.Description.Replace("\n", " ").Replace("\r", " ");
        public string DescriptionOriginal => ExecutionContainer.Description;

        public bool SkipTest
        {
            get => ExecutionContainer.SkipTest;
            set => ExecutionContainer.SkipTest = value;
        }

        

        public string TestDuration
        {
            get => this.m_TestDuration;
            set
            {
                if (m_TestDuration != value)
                {
                    m_TestDuration = value;
                    OnPropertyChanged(nameof(TestDuration));
                }
            }
        }

        public string TestDurationEstimate => ExecutionContainer.TestDurationEstimate;

        public string TestDurationStatistics
        {
            get
            {
                // A missing average means no statistics are shown at all, even if other values
                // exist.
                if (ExecutionContainer.TestData.ExecutionTimeStatistics.AverageExectionTime == null)
                {
                    return "No stats yet";
                }
                string avg = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.AverageExectionTime);
                string q1 = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.Q1ExectionTime);
                string q3 = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.Q3ExectionTime);
                // Produces average (Q1..Q3), for example 1:2.500 (0.900..1:5.000).
                return $"{avg} ({q1}..{q3})";
            }
        }

        public string TestDurationStatisticsToolTip
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Same guard as TestDurationStatistics, so both texts agree on when statistics
                // exist.
                if (ExecutionContainer.TestData.ExecutionTimeStatistics.AverageExectionTime == null)
                {
                    return "No stats yet";
                }

                string avg = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.AverageExectionTime);
                sb.Append("Average: " + avg);
                string stdDev = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.StdDeviationExectionTime);
                sb.Append("\nStd. Deviation: " + stdDev);

                string min = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.MinExectionTime);
                sb.Append("\nMin: " + min);
                string max = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.MaxExectionTime);
                sb.Append("\nMax: " + max);
                string median = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.MedianExectionTime);
                sb.Append("\nMedian: " + median);

                string q1 = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.Q1ExectionTime);
                sb.Append("\nQ1: " + q1);
                string q3 = trimZerosFromDateTime(ExecutionContainer.TestData.ExecutionTimeStatistics.Q3ExectionTime);
                sb.Append("\nQ3: " + q3);
                return sb.ToString();
            }
        }

        public ICommand ReloadTestCommand { get; set; }
        public virtual CExecutionContainerBase ExecutionContainer => m_ExecutionContainer;

        private void updateTimeStamp()
        {
            // A finished or stopped test shows the container's stored duration with days and
            // milliseconds, such as 0.00:01:05.250.
            if (ExecutionContainer.HasFinished || !ExecutionContainer.IsRunning)
            {
                TestDuration = ExecutionContainer.TestDuration.ToString(@"d\.hh\:mm\:ss\.fff");
            }
            else
            {
                // While running, elapsed wall-clock time since the start is shown without
                // milliseconds; DateTime.MinValue means no start time, shown as --.
                TestDuration = ExecutionContainer.TestStartDateTime == DateTime.MinValue
                    ? "--"
                    : (DateTime.Now - ExecutionContainer.TestStartDateTime).ToString(@"d\.hh\:mm\:ss");
            }
        }



        /// <summary>
        /// Called on each tick of the shared timer while the handler is attached, refreshing the
        /// running duration.
        /// </summary>
        private void DurationUpdateTimer_Tick(object sender, EventArgs e)
        {
            updateTimeStamp();
           
        }

        /// <summary>
        /// Selects a format by the largest non-zero unit and leaves units unpadded: 1 h 2 min 5.3 s
        /// gives 1:2:5.300, 2 min 5.3 s gives 2:5.300, and a null value gives an empty string.
        /// </summary>
        private string trimZerosFromDateTime(TimeSpan? timeSpan)
        {
            if (timeSpan == null)
            {
                return "";
            }

            string avg;
            if (timeSpan.Value.Days > 0)
            {
                avg = timeSpan.Value.ToString(@"d\.h\:m\:s\.fff");
            }
            else if (timeSpan.Value.Hours > 0)
            {
                avg = timeSpan.Value.ToString(@"h\:m\:s\.fff");
            }
            else if (timeSpan.Value.Minutes > 0)
            {
                avg = timeSpan.Value.ToString(@"m\:s\.fff");
            }
            else if (timeSpan.Value.Seconds > 0)
            {
                avg = timeSpan.Value.ToString(@"s\.fff");
            }
            else
            {
                // Below one second the escaped zero prints a literal 0, so 0.75 s becomes 0.750.
                avg = timeSpan.Value.ToString(@"\0\.fff");
            }

            return avg;
        }

        /// <summary>
        /// Detaches every handler added in the constructor or later, so the container, test data
        /// and timer no longer reach this instance.
        /// </summary>
        public void Dispose()
        {
            m_ExecutionContainer.PropertyChanged -= Model_PropertyChanged;
            m_TestTreeViewModel.DurationUpdateTimer.Tick -= DurationUpdateTimer_Tick;
            if (m_SubscribedTestData != null)
            {
                m_SubscribedTestData.OnDataChanged -= TestData_OnDataChanged;
            }
            ViewTreeNode = null;
        }
    }

    /// <summary>
    /// View model for container nodes that hold child tests or containers.
    /// </summary>
    public class CExecutionContainerControlViewModel : CExecutionContainerBaseViewModel
    {
        /// <summary>
        /// Covariant override; the cast holds because the constructor accepts only a
        /// CExecutionContainerControl.
        /// </summary>
        public override CExecutionContainerControl ExecutionContainer
        {
            get { return (CExecutionContainerControl)m_ExecutionContainer; }
        }

        public CExecutionContainerControlViewModel(CTestTreeListViewModel a_TestTreeViewModel, CExecutionContainerControl a_tag, CExecutionContainerControlViewModel a_parentViewModel) : base(a_TestTreeViewModel, a_tag, a_parentViewModel)
        {
        }

        /// <summary>
        /// Reloadable when this container's own data changed or when any child can reload; child
        /// overrides search further down, and the loop stops at the first such child.
        /// </summary>
        public override bool CanReloadTest(object treeNode)
        {

            bool differentTestDetected = false;
            if (ViewTreeNode != null)
            {
                for (int i = 0; i < ViewTreeNode.Children.Count; i++)
                {
                    if (ViewTreeNode.HasChildren)
                    {
                        var tn = ViewTreeNode.Children[i];
                        var testViewModel = tn.Tag as CExecutionContainerBaseViewModel;
                        if (testViewModel != null)
                        {
                            differentTestDetected = testViewModel.CanReloadTest(tn);
                            if (differentTestDetected)
                            {
                                break;
                            }
                        }
                    }
                }
            }


            return (TestDataChanged || differentTestDetected);
        }
    }

    /// <summary>
    /// View model for leaf test containers; it uses the base behaviour with a typed container.
    /// </summary>
    public class CExecutionContainerTestViewModel : CExecutionContainerBaseViewModel
    {
        public override CExecutionContainerTest ExecutionContainer
        {
            get { return (CExecutionContainerTest)m_ExecutionContainer; }
        }

        public CExecutionContainerTestViewModel(CTestTreeListViewModel a_TestTreeViewModel, CExecutionContainerTest a_tag, CExecutionContainerControlViewModel a_parentViewModel) : base(a_TestTreeViewModel, a_tag, a_parentViewModel)
        {
        }
    }
}
