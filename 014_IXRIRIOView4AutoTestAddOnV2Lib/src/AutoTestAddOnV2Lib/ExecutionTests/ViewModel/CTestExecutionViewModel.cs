/*
 * Runs the test execution panel. It keeps the current list of execution containers and passes it
 * to the execution control unit, the tree view model and the log view model. It exposes the
 * search, start, pause, stop, hot-reload and properties commands. Events from the control unit
 * drive bindable state: the running status sets the command flags, the combined status sets
 * ExecutionStatus, finished containers update Progress, and a new test list replaces Tests. Hot
 * reload walks the container tree, swaps in matching test data from the creation view model, then
 * recomputes execution times for the control unit.
 */
#region Using Directives


using log4net;

using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AvalonDock.Layout;
using System.Windows.Markup;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel;
using System.Windows.Documents;

#endregion

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
	/// <summary>
	/// Change notification comes from the inherited OnPropertyChanged. Disposing releases
	/// control-unit subscriptions and the child view models.
	/// </summary>
	public class CTestExecutionViewModel : NotificationObject, IDisposable
	{
		private CTestTreeListViewModel m_TestTreeListViewModel;
		private CTestLogViewModel m_TestLogViewModel;
		private AutoTestAddOnV2Window m_AutoTestAddOnV2Window;

		/// <summary>
		/// The same control unit instance is also handed to the tree and log view models in the
		/// constructor, so all three see the same execution state.
		/// </summary>
		private CTestExecutionControlUnit m_TestExecutionControlUnit;

		private IBaseDatabase m_Database;
		private bool m_IsPauseRequested;
        private bool m_IsCancelRequested;
		private bool m_TestExecutionAndDesignAreEqual = true;
		private bool m_CanStartCommand = true;
        /// <summary>
        /// -1 marks "no progress yet". The Progress setter maps negative values to a hidden
        /// progress bar.
        /// </summary>
        private float m_Progress = -1;
		private EExecutionStatus m_ExecutionStatus = EExecutionStatus.NotRun;
		private Visibility m_ProgressVisible;
		public EExecutionStatus ExecutionStatus
		{
			get
			{
				return m_ExecutionStatus;
			}
			set
			{
				if (m_ExecutionStatus != value)
				{
					m_ExecutionStatus = value;
					OnPropertyChanged(nameof(ExecutionStatus));
				}
			}
		}
		public float Progress
		{
			get
			{
				return m_Progress;
			}
			set
			{
				if (m_Progress != value)
				{
					m_Progress = value;
					OnPropertyChanged(nameof(Progress));
				}
				// Negative values, such as the -1 set when a new test list arrives, give Hidden; 0
				// and above give Visible.
				m_ProgressVisible = (value < 0) ? Visibility.Hidden : Visibility.Visible;
			}
		}

        public Visibility ProgressVisible
        {
			get
			{
				return m_ProgressVisible;
			}
			set
			{
				if(m_ProgressVisible != value)
				{
					m_ProgressVisible = value;
					OnPropertyChanged(nameof(ProgressVisible));
				}
			}
		}


		/// <summary>
		/// Starts true. The running-status handler clears it while tests run, are paused or have a
		/// pause or cancel pending, and sets it again once they are not running, cancelled or
		/// finished.
		/// </summary>
		public bool CanHotReloadCommand
		{
            get; set;
        } = true;

        public bool CanOpenFilesCommand
        {
            get; set;
        } = true;

        public bool CanSaveCommand
		{
			get; set;
		}
		public bool CanOptionCommand
		{
			get; set;
		}
		public bool CanSearchCommand
		{
			get; set;
		}
		/// <summary>
		/// Raises change notification so bound controls refresh. CanExecuteDoStartCommand also
		/// reads it.
		/// </summary>
		public bool CanStartCommand
		{
			get
			{
				return m_CanStartCommand;
			}
			set
			{
				if (m_CanStartCommand != value)
				{
					m_CanStartCommand = value;
					OnPropertyChanged(nameof(CanStartCommand));
				}
			}
		}
		/// <summary>
		/// Written only by the running-status handler and read by CanExecuteDoPauseCommand.
		/// </summary>
		public bool CanPauseCommand
		{
			get; set;
		}
		public bool CanStopCommand
		{
			get; set;
		}
		public bool IsPauseRequested
		{
			get
			{
				return m_IsPauseRequested;
			}
			set
			{
				if (m_IsPauseRequested != value)
				{
					m_IsPauseRequested = value;
					OnPropertyChanged(nameof(IsPauseRequested));
				}
			}
		}

		public bool IsCancelRequested
		{
			get
			{
                return m_IsCancelRequested;
            }
			set
			{
                if (m_IsCancelRequested != value)
                {
                    m_IsCancelRequested = value;
                    OnPropertyChanged(nameof(IsCancelRequested));
                }
            }
		}

		/// <summary>
		/// SetTests and SetTestsInNewTabs replace the whole list rather than editing it in place.
		/// </summary>
		public List<CExecutionContainerBase> Tests
		{
			get;
			private set;
		}

        public AutoTestAddOnV2Window MainWindow
        {
			get
			{
				return m_AutoTestAddOnV2Window;
			}
			set
			{
				m_AutoTestAddOnV2Window = value;
			}
		}

        /// <summary>
        /// Reads through the window field directly, so a window must have been supplied.
        /// </summary>
        public MainViewModel MainViewModel
        {
			get
			{
				return m_AutoTestAddOnV2Window.TestCreationViewModel;
			}
        }
        public ICommand DoSearchCommand
		{
			get; set;
		}
		public ICommand DoStartCommand
		{
			get; set;
		}
		public ICommand DoPauseCommand
		{
			get; set;
		}
		public ICommand DoStopCommand
		{
			get; set;
		}
		public ICommand DoHotReloadCommand
		{
			get; set;
		}
        public ICommand DoPropertiesCommand
        {
			get; set;
		}
        public bool TestExecutionAndDesignAreEqual
        {
            get
            {
                return m_TestExecutionAndDesignAreEqual;

            }
            set
            {
				m_TestExecutionAndDesignAreEqual = value;
            }
        }
    
        public CTestTreeListViewModel TestTreeListViewModel
        {
			get
			{
				return m_TestTreeListViewModel;
			}
			set
			{
				// The current tree view model is disposed before the new one is stored. This needs
				// an existing instance, which the constructor always creates.
				m_TestTreeListViewModel.Dispose();
				m_TestTreeListViewModel = value;
				OnPropertyChanged(nameof(TestTreeListViewModel));
			}
        }

        public CTestLogViewModel TestLogViewModel
        {
			get
			{
				return m_TestLogViewModel;
			}
			set
			{
				m_TestLogViewModel = value;
				OnPropertyChanged(nameof (TestLogViewModel));
			}
        }


        /// <summary>
        /// Raised at the end of SetTests and SetTestsInNewTabs, after the new list has been stored
        /// and handed on.
        /// </summary>
        public event EventHandler TestsSetEvent;
		public CTestExecutionViewModel(AutoTestAddOnV2Window a_AutoTestAddOnV2Window, IBaseDatabase a_Database, CTestExecutionControlUnit a_TestExecutionControlUnit)
		{
			m_AutoTestAddOnV2Window = a_AutoTestAddOnV2Window;
			m_TestExecutionControlUnit = a_TestExecutionControlUnit;
			m_Database = a_Database;
			// Both child view models get this instance, the database and the shared control unit.
			m_TestTreeListViewModel = new CTestTreeListViewModel(this, a_Database, a_TestExecutionControlUnit);
			m_TestLogViewModel = new CTestLogViewModel(this, a_Database, a_TestExecutionControlUnit);

			// The constructor subscribes four control-unit events. Dispose removes the
			// running-status and tests-changed handlers.
			m_TestExecutionControlUnit.ControlUnitRunningStatusChanged += OnControlUnitRunningStatusChanged;
            m_TestExecutionControlUnit.ControlUnitTestsChanged += OnControlUnitTestsChanged;
            m_TestExecutionControlUnit.FinishedExecution += OnFinishedExecution;
            m_TestExecutionControlUnit.CombinedExecutionStatusChanged += OnCombinedExecutionStatusChanged;

            DoSearchCommand = new RelayCommand(ExecuteDoSearchCommand, CanExecuteDoSearchCommand);
            DoStartCommand = new RelayCommand(ExecuteDoStartCommand, CanExecuteDoStartCommand);
            DoPauseCommand = new RelayCommand(ExecuteDoPauseCommand, CanExecuteDoPauseCommand);
            DoStopCommand = new RelayCommand(ExecuteDoStopCommand, CanExecuteDoStopCommand);
            DoHotReloadCommand = new RelayCommand(ExecuteDoHotReloadCommand, CanExecuteDoHotReloadCommand);
            DoPropertiesCommand = new RelayCommand(ExecuteDoPropertiesCommand, CanExecuteDoPropertiesCommand);

            // The empty list goes through SetTests so that the control unit, tree and log start
            // from the same list.
            Tests = new List<CExecutionContainerBase>();
            SetTests(Tests);

        }

		private void OnCombinedExecutionStatusChanged(object sender, EExecutionStatus e)
        {
			ExecutionStatus = e;
        }

        private void OnFinishedExecution(object sender, CExecutionContainerBase e)
        {
				// After each finished container, the overall progress is copied from the control
				// unit, which also updates the progress visibility.
				Progress = m_TestExecutionControlUnit.Progress;
        }

        /// <summary>
        /// Searches depth first and returns true at the first container whose DataChanged is above
        /// 0, descending into control containers. For example, a control container with DataChanged
        /// 0 holding a child with DataChanged 2 returns true. A null argument means the current
        /// Tests.
        /// </summary>
        public bool AnyTestHasChanges(List<CExecutionContainerBase> tests = null)
        {
			if (tests == null)
				tests = Tests;

			foreach (CExecutionContainerBase l_TestContainer in tests)
			{
                if (l_TestContainer.TestData.DataChanged > 0)
                    return true;

				if (l_TestContainer is CExecutionContainerControl l_ControlContainer)
				{
					if (AnyTestHasChanges(l_ControlContainer.ExecutionContainers))
						return true;
                }

            }

			return false;
        }

		/// <summary>
		/// Only Tests is replaced here; the list is not passed to the control unit, tree or log
		/// view model. Dispatcher.Invoke runs the tab opening on the UI thread and waits for it
		/// before the event is raised.
		/// </summary>
		public void SetTestsInNewTabs(List<CExecutionContainerBase> a_tests)
        {
			Tests = a_tests;
			Application.Current.Dispatcher.Invoke(() =>
			{
				m_AutoTestAddOnV2Window.OpenTestLogsNewTabs(a_tests);
			});

			TestsSetEvent?.Invoke(this, EventArgs.Empty);
		}

        /// <summary>
        /// The order matters: the old log data and every old container are disposed and the list
        /// cleared before the new list is stored. The control unit, tree and log then receive it in
        /// that order.
        /// </summary>
        public void SetTests(List<CExecutionContainerBase> a_tests, bool a_selectTab = false)
        {

			TestLogViewModel.TestLogViewModel.Dispose();
			Tests.ForEach(test => test.Dispose());
			Tests.Clear();

			Tests = a_tests;
            m_TestExecutionControlUnit.SetTests(Tests);
			TestTreeListViewModel.SetTests(Tests);
			TestLogViewModel.SetTests(Tests);
            

			if(a_selectTab)
			{
				// The null-conditional calls make tab selection a no-op when no WPF application or
				// dispatcher exists.
				Application.Current?.Dispatcher?.Invoke(() =>
				{
					if(m_AutoTestAddOnV2Window?.treeTestWindow is LayoutAnchorable l_TreeWindow)
						l_TreeWindow.IsSelected = true;    //Auto-Selection of TestTreeWindow Tab
				});
			}

			TestsSetEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Compares enum values, so expansion depends on the declared order of EExecutionStatus.
		/// Every container view model at or above the given status is expanded; none are collapsed.
		/// </summary>
		public void ExpandTestsWithStatusHigher(EExecutionStatus a_ExecutionStatus)
        {
			// Without root tests the tree has nothing to expand.
			if (TestTreeListViewModel.TreeListModel.RootTests == null)
				return;

            foreach (CExecutionContainerBaseViewModel l_ExecVM in TestTreeListViewModel.TreeListModel.ExecutionContainerViewModels )
            {
				if (l_ExecVM.ExecutionStatus >= a_ExecutionStatus)
					l_ExecVM.IsExpanded = true;
            }
        }

        /// <summary>
        /// The control unit sends the new container list as the sender. Any other sender leaves the
        /// tests untouched.
        /// </summary>
        private void OnControlUnitTestsChanged(object sender, EventArgs e)
		{
			if (sender is List<CExecutionContainerBase> l_ExecutionContainers)
			{
				SetTests(l_ExecutionContainers, false);
                // A freshly set list has not run yet: status goes back to NotRun, and Progress -1
                // hides the progress bar.
                ExecutionStatus = EExecutionStatus.NotRun;
                Progress = -1;
            }
			// Passes the control unit's current running status as the sender, so the command flags
			// match the state after the list change.
			OnControlUnitRunningStatusChanged(m_TestExecutionControlUnit.ControlUnitRunningStatus, e);

		}

		/// <summary>
		/// The running status arrives boxed as the sender. A null or non-status sender is ignored.
		/// </summary>
		private void OnControlUnitRunningStatusChanged(object sender, EventArgs e)
        {
            if (sender == null || !(sender is EControlUnitRunningStatus))
                return;

            switch ((EControlUnitRunningStatus)sender)
            {
                case EControlUnitRunningStatus.NotRunning:
                case EControlUnitRunningStatus.Cancelled:
                case EControlUnitRunningStatus.Finished:
					// Only Finished turns Start back on, and only if the control unit has
					// containers. NotRunning and Cancelled leave CanStartCommand as it was.
					if((EControlUnitRunningStatus)sender == EControlUnitRunningStatus.Finished)
					{
                        if (m_TestExecutionControlUnit.ExecutionContainers?.Count > 0)
                            CanStartCommand = true;
                    }

                    CanPauseCommand = false;
                    CanStopCommand = false;
                    CanOpenFilesCommand = true;
                    IsPauseRequested = false;
                    IsCancelRequested = false;
                    CanHotReloadCommand = true;
                    break;
                case EControlUnitRunningStatus.Running:
                    CanStartCommand = false;
                    CanPauseCommand = true;
                    CanStopCommand = true;
                    CanOpenFilesCommand = false;
                    IsPauseRequested = false;
                    IsCancelRequested = false;
                    CanHotReloadCommand = false;
                    break;
                // While paused, Start is enabled so the run can resume. CanPauseCommand is not
                // touched in this case.
                case EControlUnitRunningStatus.Paused:
                case EControlUnitRunningStatus.PausedOnError:
                    CanStartCommand = true;
                    CanStopCommand = true;
                    CanOpenFilesCommand = false;
                    IsPauseRequested = false;
                    IsCancelRequested = false;
                    CanHotReloadCommand = false;
                    break;
                // While a pause is pending, start, pause and stop are all off until the control
                // unit reports its next status.
                case EControlUnitRunningStatus.PauseRequested:
                    CanStartCommand = false;
                    CanPauseCommand = false;
                    CanStopCommand = false;
                    CanOpenFilesCommand = false;
                    IsPauseRequested = true;
                    IsCancelRequested = false;
                    CanHotReloadCommand = false;
                    break;
                // Same as a pending pause, except that IsCancelRequested is set instead of
                // IsPauseRequested.
                case EControlUnitRunningStatus.CancelRequested:
                    CanStartCommand = false;
                    CanPauseCommand = false;
                    CanStopCommand = false;
                    CanOpenFilesCommand = false;
                    IsPauseRequested = false;
                    IsCancelRequested = true;
                    CanHotReloadCommand = false;
                    break;
            }
        }


        /// <summary>
        /// Always returns false, so the search command is never enabled.
        /// </summary>
        public bool CanExecuteDoSearchCommand(object parameter)
		{
			return false;
		}

		private void ExecuteDoSearchCommand(object parameter)
		{
		}

        /// <summary>
        /// Enabled as soon as at least one test is loaded.
        /// </summary>
        public bool CanExecuteDoPropertiesCommand(object parameter)
        {
            return Tests != null && Tests.Count > 0;
        }

        private void ExecuteDoPropertiesCommand(object parameter)
        {

        }
        /// <summary>
        /// Hot reload needs loaded tests, an idle control unit (CanHotReloadCommand), a creation
        /// view model and KeepTestDataInSync off.
        /// </summary>
        public bool CanExecuteDoHotReloadCommand(object parameter)
        {
            return Tests != null && Tests.Count > 0 && CanHotReloadCommand == true && m_AutoTestAddOnV2Window.TestCreationViewModel != null && TestTreeListViewModel.KeepTestDataInSync == false;
        }

        private void ExecuteDoHotReloadCommand(object parameter)
        {
            // The start time is kept to trace the reload's duration in milliseconds.
            DateTime l_timeStart = DateTime.Now;

            Trace.WriteLine("ExecuteDoHotReloadCommand - Start: " + l_timeStart.ToString("HH.mm.ss.fff"));

            if (m_TestExecutionControlUnit.ExecutionContainers == null)
                return;

            // The record of changed test data is emptied before the data is replaced.
            TestTreeListViewModel.TreeListModel.TestDataChangedMap.Clear();


            _ReplaceTestDataRecursive(m_TestExecutionControlUnit.ExecutionContainers);

            // Execution times are recomputed from the replaced test data. The result replaces the
            // calculator the control unit uses.
            CCalcExecutionTimeV2 l_CalcExecutionTime = CCalcExecutionTimeV2.Create(m_TestExecutionControlUnit.ExecutionContainers);

            l_CalcExecutionTime.CalcExcecutionTimes();

            m_TestExecutionControlUnit.InstCalcExecutionTime = l_CalcExecutionTime;
            Trace.WriteLine("ExecuteDoHotReloadCommand - End: " + (DateTime.Now - l_timeStart).TotalMilliseconds.ToString("F3") + " [ms]");

        }

        public bool CanExecuteDoStartCommand(object parameter)
        {
            return Tests != null && Tests.Count > 0 && CanStartCommand == true;
        }

        /// <summary>
        /// Being async void, any exception from StartTests reaches the dispatcher rather than a
        /// caller. Without root tests there is nothing to start.
        /// </summary>
        private async void ExecuteDoStartCommand(object parameter)
        {
            if (TestTreeListViewModel.TreeListModel.RootTests == null)
                return;

            await m_TestExecutionControlUnit.StartTests(TestTreeListViewModel.TreeListModel.RootTests);
        }

        private bool CanExecuteDoPauseCommand(object parameter)
        {
            return CanPauseCommand == true;
        }
        private async void ExecuteDoPauseCommand(object parameter)
        {
			// PauseTests runs on a thread-pool thread so the UI thread stays responsive while the
			// pause completes.
			await Task.Run(m_TestExecutionControlUnit.PauseTests);
        }

        private bool CanExecuteDoStopCommand(object parameter)
        {
            return CanStopCommand == true;
        }

        private void ExecuteDoStopCommand(object parameter)
        {
            // Cancellation is requested synchronously on the calling thread. The command flags
            // change only when the control unit reports its new running status.
            m_TestExecutionControlUnit.CancelTests();
        }

        public void Dispose()
		{
			m_TestExecutionControlUnit.ControlUnitRunningStatusChanged -= OnControlUnitRunningStatusChanged;
			m_TestExecutionControlUnit.ControlUnitTestsChanged -= OnControlUnitTestsChanged;
			m_TestTreeListViewModel.Dispose();
			// The log view model is reached through its property, while the tree view model is
			// disposed through its field.
			TestLogViewModel.Dispose();
        }

        /// <summary>
        /// Looks up each container's test by its Identification in the creation view model. Each
        /// container then gets either that instance (when KeepTestDataInSync is on) or a clone, and
        /// its status is reset to NoState.
        /// </summary>
        void _ReplaceTestDataRecursive(List<CExecutionContainerBase> containers)
        {
            if (containers == null)
                return;

            foreach (CExecutionContainerBase l_Container in containers)
            {
                CTestBase l_ExactTestData = MainViewModel?.FindTestByGuid(l_Container.TestData.Identification);

                // A container whose test is not found ends this call, so its later siblings at
                // this level keep their old data.
                if (l_ExactTestData == null)
                    return;
                if (m_TestTreeListViewModel.KeepTestDataInSync)
                    l_Container.TestData = l_ExactTestData;
                else
                    l_Container.TestData = (CTestBase)l_ExactTestData.Clone();

                l_Container.ExecutionStatus = EExecutionStatus.NoState;

                //Container required here, since recursion runs down to non control containers
                //hence check TestData!
                if (l_Container is CExecutionContainerControl l_SubContainerControl && l_ExactTestData is CTestControl l_ExactTestControl)
                {
                    List<CExecutionContainerBase> l_SubContainers = l_SubContainerControl.ExecutionContainers;


                    _ReplaceTestDataRecursive(l_SubContainers);
                }
            }
        }
    }
}
