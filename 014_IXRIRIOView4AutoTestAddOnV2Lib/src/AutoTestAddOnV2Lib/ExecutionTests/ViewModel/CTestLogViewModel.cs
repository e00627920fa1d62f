/*
 * Backs a test-log panel. When exactly one execution container is selected in the test tree, it
 * shows that container as a filtered log tree, and it shows the detail view of the first selected
 * log entry. Save, upload and load of logs run on background tasks and are gated by in-progress
 * flags. The nested tree model creates a view model and a tree node only when the TreeList asks
 * for children, and records each one in flat lists used for filtering, expand/collapse and
 * disposal. The filter levels live in that model: toggle buttons edit them, and SetTests rebuilds
 * the model while carrying the current levels over. The constructor attaches handlers to the test
 * tree and the control unit, and Dispose detaches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using TreeNode = IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View.TreeNode;
using UserControl = System.Windows.Controls.UserControl;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
	public class CTestLogViewModel : NotificationObject, IDisposable
	{
		/// <summary>
		/// Starting width of the detail pane. Selecting a log entry replaces it with that entry's
		/// MinWidth.
		/// </summary>
		private int m_CurrentDetailViewWidth = 320;
		/// <summary>
		/// SetTests replaces this whole instance, so bindings pick up a rebuilt tree through the
		/// TestLogViewModel setter rather than through in-place changes.
		/// </summary>
		private CTestLogTreeListModel m_TestLogViewModel;
		/// <summary>
		/// Nodes selected in the log tree. Its CollectionChanged handler decides which detail view
		/// is shown.
		/// </summary>
		private ObservableCollection<TreeNode> m_selectedItems = new ObservableCollection<TreeNode>();
		private CTestExecutionViewModel m_TestExecutionViewModel;
		private CTestExecutionControlUnit m_TestExecutionControlUnit;
		public ICommand ToggleFilterErrorCommand { get; set; }
		public ICommand ToggleFilterWarningCommand { get; set; }
		public ICommand ToggleFilterInfoCommand { get; set; }
		public ICommand SaveLogsCommand { get; set; }
		public ICommand UploadLogsCommand { get; set; }
		public ICommand LoadLogsCommand { get; set; }
		public ICommand LoadLogsNewTabCommand { get; set; }
		public ICommand ExpandAllCommand { get; set; }
		public ICommand CollapseAllCommand { get; set; }
		public CTestLogReportPortalViewModel TestLogReportPortalViewModel { get; }
		private IBaseDatabase m_Database;
		/// <summary>
		/// Derived from CurrentDetailView, whose setter raises the change notification for this
		/// property as well.
		/// </summary>
		public bool HasCurrentDetailView
		{
			get
			{
				return m_CurrentDetailView != null;
			}
		}
		/// <summary>
		/// These four toggle states start with error and warning on. That matches the tree model's
		/// initial levels of CRITICAL, ERROR and WARNING, so the buttons and the filter agree
		/// before the user changes anything.
		/// </summary>
		private bool m_ShowErrorLogs = true;
		private bool m_ShowWarningLogs = true;
		private bool m_ShowInfoLogs = false;
		private bool m_ShowAllLogs = false;
		private UserControl m_CurrentDetailView;
		private ITestLogTreeListViewModel m_FirstSelectedLogEntry;
		private bool m_SavingInProgress = false;
		public ITestLogTreeListViewModel FirstSelectedLogEntry
		{
			get
			{
				return m_FirstSelectedLogEntry;
			}
			set
			{
				if (value != m_FirstSelectedLogEntry)
				{
					m_FirstSelectedLogEntry = value;
					OnPropertyChanged(nameof(FirstSelectedLogEntry));
				}
			}
		}
		public UserControl CurrentDetailView
		{
			get
			{
				return m_CurrentDetailView;
			}
			set
			{
				if (value != m_CurrentDetailView)
				{
					m_CurrentDetailView = value;
					OnPropertyChanged(nameof(CurrentDetailView));
					OnPropertyChanged(nameof(HasCurrentDetailView));
				}
			}
		}
		public int CurrentDetailViewWidth
		{
			get
			{
				return m_CurrentDetailViewWidth;
			}
			set
			{
				if (value != m_CurrentDetailViewWidth)
				{
					m_CurrentDetailViewWidth = value;
					OnPropertyChanged(nameof(CurrentDetailViewWidth));
				}
			}
		}
		/// <summary>
		/// These flags feed CanSaveLogs and CanLoadLogs. Each background task sets its flag on
		/// entry and clears it in finally.
		/// </summary>
		private bool m_LoadingInProgress = false;
		private bool m_UploadingInProgress = false;
		public bool SavingInProgress
		{
			get
			{
				return m_SavingInProgress;
			}
			set
			{
				if (value != m_SavingInProgress)
				{
					m_SavingInProgress = value;
					OnPropertyChanged(nameof(SavingInProgress));
				}
			}
		}
		public bool LoadingInProgress
		{
			get
			{
				return m_LoadingInProgress;
			}
			set
			{
				if (value != m_LoadingInProgress)
				{
					m_LoadingInProgress = value;
					OnPropertyChanged(nameof(LoadingInProgress));
				}
			}
		}
		/// <summary>
		/// Also raises AlreadyUploaded, because that property reads this flag.
		/// </summary>
		public bool UploadingInProgress
		{
			get
			{
				return m_UploadingInProgress;
			}
			set
			{
				if (value != m_UploadingInProgress)
				{
					m_UploadingInProgress = value;
					OnPropertyChanged(nameof(UploadingInProgress));
					OnPropertyChanged(nameof(AlreadyUploaded));
				}
			}
		}
		/// <summary>
		/// True when the control unit reports AlreadyUploaded as false, or while an upload is
		/// running. Not uploaded and idle gives true; uploaded and idle gives false. CanUploadLogs
		/// returns this value unchanged.
		/// </summary>
		public bool AlreadyUploaded
		{
			get
			{
				return !m_TestExecutionControlUnit.AlreadyUploaded || UploadingInProgress;
			}
		}
		public bool ShowErrorLogs
		{
			get
			{
				return m_ShowErrorLogs;
			}
			set
			{
				if (value != m_ShowErrorLogs)
				{
					m_ShowErrorLogs = value;
					OnPropertyChanged(nameof(ShowErrorLogs));
				}
			}
		}
		public bool ShowWarningLogs
		{
			get
			{
				return m_ShowWarningLogs;
			}
			set
			{
				if (value != m_ShowWarningLogs)
				{
					m_ShowWarningLogs = value;
					OnPropertyChanged(nameof(ShowWarningLogs));
				}
			}
		}
		public bool ShowInfoLogs
		{
			get
			{
				return m_ShowInfoLogs;
			}
			set
			{
				if (value != m_ShowInfoLogs)
				{
					m_ShowInfoLogs = value;
					OnPropertyChanged(nameof(ShowInfoLogs));
				}
			}
		}
		public bool ShowAllLogs
		{
			get
			{
				return m_ShowAllLogs;
			}
			set
			{
				if (value != m_ShowAllLogs)
				{
					m_ShowAllLogs = value;
					OnPropertyChanged(nameof(ShowAllLogs));
				}
			}
		}
		/// <summary>
		/// Raises the change notification on every assignment, even when the same instance is
		/// assigned again.
		/// </summary>
		public CTestLogTreeListModel TestLogViewModel
		{
			get
			{
				return m_TestLogViewModel;
			}
			set
			{
				m_TestLogViewModel = value;
				OnPropertyChanged(nameof(TestLogViewModel));
			}
		}
		public ObservableCollection<TreeNode> SelectedItems
		{
			get
			{
				return m_selectedItems;
			}
		}
		/// <summary>
		/// m_TestExecutionControlUnit is assigned before anything that reads AlreadyUploaded, and
		/// the tree model is built before its FilterLevels are touched. The handlers attached at
		/// the end stay attached until Dispose.
		/// </summary>
		public CTestLogViewModel(CTestExecutionViewModel a_TestExecutionViewModel, IBaseDatabase a_Database, CTestExecutionControlUnit a_TestExecutionControlUnit)
		{
			m_TestExecutionViewModel = a_TestExecutionViewModel;
			m_TestExecutionControlUnit = a_TestExecutionControlUnit;
			m_Database = a_Database;
			m_TestLogViewModel = new CTestLogTreeListModel(this);
			TestLogReportPortalViewModel = new CTestLogReportPortalViewModel(this, a_TestExecutionControlUnit);
			TestLogViewModel.FilterLevels.AllowDuplicates = false;
			m_TestExecutionViewModel.TestTreeListViewModel.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
			SelectedItems.CollectionChanged += TestLogEntries_CollectionChanged;
			// All three filter toggles share ToggleFilter. The button passed as the parameter
			// carries, in its Tag, the name of the level it controls.
			ToggleFilterErrorCommand = new RelayCommand(ToggleFilter, (p) => { return true; });
			ToggleFilterWarningCommand = new RelayCommand(ToggleFilter, (p) => { return true; });
			ToggleFilterInfoCommand = new RelayCommand(ToggleFilter, (p) => { return true; });
			SaveLogsCommand = new RelayCommand(SaveLogs, CanSaveLogs);
			UploadLogsCommand = new RelayCommand(UploadLogs, CanUploadLogs);
			LoadLogsCommand = new RelayCommand(LoadLogs, CanLoadLogs);
			ExpandAllCommand = new RelayCommand(ExpandAll, CanCollapeOrExpand);
			CollapseAllCommand = new RelayCommand(CollapseAll, CanCollapeOrExpand);
			LoadLogsNewTabCommand = new RelayCommand(LoadLogsNewTab, CanLoadLogs);
			m_TestExecutionControlUnit.ControlUnitRunningStatusChanged += M_TestExecutionControlUnit_ControlUnitRunningStatusChanged;
			m_TestExecutionControlUnit.ControlUnitTestsChanged += M_TestExecutionControlUnit_ControlUnitTestsChanged;
		}
		/// <summary>
		/// Clears the detail pane first, so a selection that is empty or whose first node is not a
		/// log view model leaves the pane empty. Only the first selected node is used, and its
		/// MinWidth sets both the control's size and the bound pane width.
		/// </summary>
		private void TestLogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CurrentDetailView = null;
			if ((sender as ObservableCollection<TreeNode>)?.FirstOrDefault()?.Tag is not ITestLogTreeListViewModel viewModel)
				return;
			FirstSelectedLogEntry = viewModel;
			CurrentDetailView = viewModel.DetailView;
			if(CurrentDetailView != null &&  viewModel.DetailView != null)
			{
				(CurrentDetailView as UserControl).MinWidth = viewModel.MinWidth;
				(CurrentDetailView as UserControl).Width = viewModel.MinWidth;
				CurrentDetailViewWidth = viewModel.MinWidth;
			} 
		}
		/// <summary>
		/// Only re-evaluates AlreadyUploaded, which also decides whether the upload command is
		/// enabled.
		/// </summary>
		private void M_TestExecutionControlUnit_ControlUnitTestsChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(nameof(AlreadyUploaded));
		}
		/// <summary>
		/// Rebuilds the log tree from the same root tests, so nodes are recreated after a run
		/// starts or stops. SetTests keeps the current filter levels.
		/// </summary>
		private void M_TestExecutionControlUnit_ControlUnitRunningStatusChanged(object sender, EventArgs e)
		{
			if (TestLogViewModel.RootTests != null)
			{
				SetTests(TestLogViewModel.RootTests);
			}
			OnPropertyChanged(nameof(AlreadyUploaded));
		}
		/// <summary>
		/// A multi-selection, or an empty one (FirstOrDefault gives null), leaves the log tree as
		/// it is. A single selected container becomes the one root of a new log tree.
		/// </summary>
		private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ObservableCollection<TreeNode> items = (ObservableCollection<TreeNode>)sender;
			if (items == null || items.Count() > 1) 
				return;
			var container = (CExecutionContainerBaseViewModel)items.FirstOrDefault()?.Tag;
			if (container == null) 
				return;
			SetTests(new List<CExecutionContainerBase>() { container.ExecutionContainer });
		}
		/// <summary>
		/// Reads the level name from the button's Tag and toggles a group of levels: ERROR covers
		/// ERROR and CRITICAL, INFO covers INFO and DEBUG. NOTSET adds nothing; when checked, it
		/// clears all levels and unchecks the other toggles. Example: with levels {CRITICAL, ERROR,
		/// WARNING}, unchecking WARNING leaves {CRITICAL, ERROR}, and then unchecking ERROR leaves
		/// none, which sets ShowAllLogs.
		/// </summary>
		private void ToggleFilter(object toggleButton)
		{
			ToggleButton button = (ToggleButton)toggleButton;
			if (button == null || button.IsChecked == null)
				return;
			bool toggleButtonIsChecked = (bool)button.IsChecked;
			// A Tag that is not an ELogLevel name makes Enum.Parse throw.
			ELogLevel? filter = (ELogLevel?)Enum.Parse(typeof(ELogLevel), (string)button.Tag);
			if (filter == null)
				return;
			var levelsForFilter = new List<ELogLevel>();
			switch (filter)
			{
				case ELogLevel.ERROR:
					levelsForFilter = new List<ELogLevel>() { ELogLevel.ERROR, ELogLevel.CRITICAL };
					break;
				case ELogLevel.WARNING:
					levelsForFilter = new List<ELogLevel>() { ELogLevel.WARNING };
					break;
				case ELogLevel.INFO:
					levelsForFilter = new List<ELogLevel>() { ELogLevel.INFO, ELogLevel.DEBUG };
					break;
			}
			if (toggleButtonIsChecked)
			{
				TestLogViewModel.FilterLevels.AddRange(levelsForFilter);
			}
			else
			{
				TestLogViewModel.FilterLevels.RemoveRange(levelsForFilter);
			}
			// Checking NOTSET means show everything, so the list is emptied. Checking any specific
			// level turns the show-all toggle off instead.
			if (filter == ELogLevel.NOTSET)
			{
				if (toggleButtonIsChecked)
				{
					TestLogViewModel.FilterLevels.Clear();
					ShowErrorLogs = false;
					ShowWarningLogs = false;
					ShowInfoLogs = false;
				}
			}
			else
			{
				if (toggleButtonIsChecked)
				{
					ShowAllLogs = false;
				}
			}
			// An empty level list lets every entry through Filter, so the show-all toggle is
			// turned back on to match.
			if (TestLogViewModel.FilterLevels.Count == 0)
			{
				ShowAllLogs = true;
			}
		}
		/// <summary>
		/// Saving needs no save in progress, a control unit that is not running, and a container
		/// list to write.
		/// </summary>
		public bool CanSaveLogs(object o)
		{
			return !SavingInProgress 
				&& m_TestExecutionControlUnit.ControlUnitRunningStatus != EControlUnitRunningStatus.Running 
				&& m_TestExecutionControlUnit.ExecutionContainers != null;
		}
		public bool CanUploadLogs(object o)
		{
			return AlreadyUploaded;
		}
		/// <summary>
		/// OnUpload runs on a thread-pool task. The finally block clears UploadingInProgress
		/// whether OnUpload returns or throws, which also re-raises AlreadyUploaded.
		/// </summary>
		public void UploadLogs(object a_includeTestData)
		{
			List<CExecutionContainerBase> tests = m_TestExecutionControlUnit.ExecutionContainers;
			if (tests == null)
				return;
			System.Threading.Tasks.Task.Run(new Action(() =>
			{
				UploadingInProgress = true;
				try
				{
					m_TestExecutionControlUnit.OnUpload(tests);
				}
				catch (Exception e)
				{
				}
				finally
				{
					UploadingInProgress = false;
				}

			}));
		}
		/// <summary>
		/// The file dialog runs on the calling thread; only the writing happens in the background.
		/// The suggested name comes from the first container, so a container named Smoke suggests
		/// _Smoke_main.log.xml. A cancelled dialog or a blank name leaves saveFilePath null, and
		/// nothing is saved.
		/// </summary>
		public void SaveLogs(object a_includeTestData)
		{
			List<CExecutionContainerBase> tests = m_TestExecutionControlUnit.ExecutionContainers;
			if (tests == null)
				return;
			string saveFilePath = null;
			using (SaveFileDialog SFileDialog = new SaveFileDialog())
			{
				SFileDialog.FileName = "_" + tests[0].Name + "_main.log.xml";
				SFileDialog.Title = "Choose a Folder to save the log Files to";
				SFileDialog.Filter = "Log Files (*.log.xml)" + "|*.log.xml" + "|All files (*.*)|*.*";
				if (SFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(SFileDialog.FileName))
				{
					saveFilePath = SFileDialog.FileName;
				}
			}
			string tempFolder = m_TestExecutionControlUnit.currentTestRunTempFolder;
			if (saveFilePath != null)
			{
				System.Threading.Tasks.Task.Run(new Action(() =>
				{
					SavingInProgress = true;
					CExecutionLogSaveManager saveManager = m_TestExecutionControlUnit.ExecutionLogSaveManager;
					try
					{
						// When the control unit did not save logs itself and its log root differs
						// from the default root, the files are moved out of the log root. A fresh
						// main log is then written with a new save manager. Otherwise the unit's
						// own save manager writes everything to the chosen path.
						bool needsToBeCopied = !m_TestExecutionControlUnit.SaveLogs && m_TestExecutionControlUnit.LogRootFolder != m_TestExecutionControlUnit.DefaultRootFolder;
						if (needsToBeCopied)
						{
							string sourceFolder = m_TestExecutionControlUnit.LogRootFolder;
							// GetDirectoryName returns null for a root path, so the current
							// directory is used as the fallback.
							string destinationFolder = Path.GetDirectoryName(saveFilePath) ?? Environment.CurrentDirectory;
							if (!Directory.Exists(destinationFolder))
							{
								Directory.CreateDirectory(destinationFolder);
							}
							// Only files directly in the log root are moved; subfolders are not
							// walked. Each file is copied with overwrite and then deleted from the
							// source.
							foreach (string currentFile in Directory.GetFiles(sourceFolder))
							{
								string fileName = Path.GetFileName(currentFile);
								string destFile = Path.Combine(destinationFolder, fileName);
								File.Copy(currentFile, destFile, true);
								File.Delete(currentFile);
							}
							var temporaryManager = new CExecutionLogSaveManager();
							CExecutionLogSaveManager.CMainLog.SaveMainLogFile(saveFilePath, tests, temporaryManager);
						}
						else
						{
							saveManager.Save(tests, saveFilePath, true, true);
						}
					}
					catch (Exception e)
					{
						// A failure in any step is reported to the user, and the finally block
						// still clears the saving flag.
						MessageBox.Show("Saving the log files failed: " + e.Message, "Save Logs", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						SavingInProgress = false;
					}
				}));
			}

		}
		/// <summary>
		/// Loading is blocked while a save or another load is running.
		/// </summary>
		public bool CanLoadLogs(object o)
		{
			return !SavingInProgress && !LoadingInProgress;
		}
		public void LoadLogs(object o)
		{
			loadLogs(false);
		}
		public void LoadLogsNewTab(object o)
		{
			loadLogs(true);
		}
		/// <summary>
		/// Several files can be picked at once, and they go to the save manager's Load in a single
		/// call. The loaded containers either replace the current tests or open in new tabs. After
		/// that the test tree's ExpandWithStatusHigherOrEqual is set to SomeSuccessWithErrors.
		/// </summary>
		private void loadLogs(bool a_newTab = false)
		{
			string[] selectedFiles = null;
			using (OpenFileDialog fileDialog = new OpenFileDialog())
			{
				fileDialog.Multiselect = true;
				fileDialog.Filter = "Main Logs (*.log.xml)|*.log.xml|Log Container (*.tc_logs.xml;*.ts_logs.xml)|*.tc_logs.xml;*.ts_logs.xml|All files (*.*)|*.*";
				fileDialog.Title = "Select Test Logs";
				if (fileDialog.ShowDialog() == DialogResult.OK)
				{
					selectedFiles = fileDialog.FileNames;
				}
			}
			List<CExecutionContainerBase> loadedContainers = null;
			if (selectedFiles != null)
			{
				System.Threading.Tasks.Task.Run(new Action(() =>
				{
					LoadingInProgress = true;
					CExecutionLogSaveManager saveManager = m_TestExecutionControlUnit.ExecutionLogSaveManager;
					try
					{
						loadedContainers = saveManager.Load(selectedFiles.ToList(), m_TestExecutionControlUnit);
						if (loadedContainers != null)
						{
							if (a_newTab)
							{
								m_TestExecutionViewModel.SetTestsInNewTabs(loadedContainers);
							}
							else
							{
								m_TestExecutionViewModel.SetTests(loadedContainers, false);
							}
							m_TestExecutionViewModel.TestTreeListViewModel.TreeListModel.ExpandWithStatusHigherOrEqual = EExecutionStatus.SomeSuccessWithErrors;
						}
					}
					catch (Exception e)
					{
					}
					finally
					{
						LoadingInProgress = false;
					}
				}));
			}
		}
		/// <summary>
		/// Works on a snapshot from FilteredListItems, so nodes created by expanding during the
		/// pass do not disturb the loop. The condition reduces to: the node has a parent that is
		/// expanded, and none of its children are expanded. Top-level nodes are therefore left as
		/// they are, and deeper levels created during the pass may need another call.
		/// </summary>
		public void ExpandAll(object o)
		{
			TestLogViewModel?.FilteredListItems.ForEach((i) =>
			{
				if (i.ParentNode == null || i.ChildrenViewModels.All(c => !c.IsExpanded))
					if (i.ParentNode != null && i.ParentNode.IsExpanded)
						i.IsExpanded = true;
			});
		}
		/// <summary>
		/// Walks the live list in creation order, so parents come before their children. A is
		/// expanded, B under A is expanded, C under B: the first call skips A, because B is still
		/// open, and collapses B and C. The second call then collapses A.
		/// </summary>
		public void CollapseAll(object o)
		{
			TestLogViewModel?.ListItems.ForEach((i) =>
			{
				if (i.ChildrenViewModels.All(c => !c.IsExpanded))
					i.IsExpanded = false;
			});
		}
		/// <summary>
		/// With no tree model or no root tests, the null-propagated comparison yields false, which
		/// disables both commands.
		/// </summary>
		public bool CanCollapeOrExpand(object o)
		{
			return TestLogViewModel?.RootTests?.Count() > 0;
		}
		/// <summary>
		/// The filter levels are copied before the model is replaced, so the new tree opens with
		/// the same levels the toggles show.
		/// </summary>
		public void SetTests(List<CExecutionContainerBase> a_tests)
		{
			var filterItems = TestLogViewModel.FilterLevels.ToArray();
			this.TestLogViewModel = new CTestLogTreeListModel(this, a_tests, filterItems);
		}
		/// <summary>
		/// Detaches the four handlers attached in the constructor.
		/// </summary>
		public void Dispose()
		{
			m_TestExecutionViewModel.TestTreeListViewModel.SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
			m_TestExecutionControlUnit.ControlUnitRunningStatusChanged -= M_TestExecutionControlUnit_ControlUnitRunningStatusChanged;
			m_TestExecutionControlUnit.ControlUnitTestsChanged -= M_TestExecutionControlUnit_ControlUnitTestsChanged;
			SelectedItems.CollectionChanged -= TestLogEntries_CollectionChanged;
		}
		/// <summary>
		/// Supplies TreeList nodes on demand. Containers hold tests, tests hold step groups, groups
		/// hold parameters, and parameters hold log entries.
		/// </summary>
		public class CTestLogTreeListModel : ITreeModel, INotifyPropertyChanged, IDisposable
		{
			/// <summary>
			/// Set by GetChildren just before it asks for a watch-parameter group node, and cleared
			/// afterwards. The pre, active and expected groups are all
			/// IEnumerable&lt;CExecutionWatchParameter&gt;, so this field is what tells them apart
			/// in createTreeNodeViewModel.
			/// </summary>
			private Type m_nextViewModelClass;
			private CTestLogViewModel m_ViewModel;
			private List<CExecutionContainerBase> m_RootTests;
			public List<CExecutionContainerBase> RootTests
			{
				get
				{
					return m_RootTests;
				}
				internal set
				{
					m_RootTests = value;
					OnPropertyChanged(nameof(RootTests));
				}
			}
			public List<ITestLogTreeListViewModel> ListItems
			{
				get
				{
					return m_ListItems;
				}
			}
			/// <summary>
			/// Recomputed on every read, so it reflects the current filter levels and every node
			/// created so far.
			/// </summary>
			public List<ITestLogTreeListViewModel> FilteredListItems
			{
				get
				{
					return m_ListItems.Where((vm) =>
					{
						return Filter(vm);
					}).ToList();
				}
			}
			public bool Filter(object treeNode)
			{
				var viewModel = (ITestLogTreeListViewModel)((TreeNode)treeNode).Tag;
				return Filter(viewModel);
			}
			/// <summary>
			/// Passes everything when no levels are set, and passes an entry whose own level is
			/// listed. Otherwise it passes the entry when any child already in ChildrenViewModels
			/// passes, checked recursively. With levels {ERROR}, an INFO-level test passes if one
			/// of its created parameters holds an ERROR log entry.
			/// </summary>
			public bool Filter(ITestLogTreeListViewModel viewModel)
			{
				if (viewModel == null)
				{
					return false;
				}
				return m_FilterLevels.Count == 0
					|| m_FilterLevels.Contains(viewModel.LogLevel)
					|| HasChildren(viewModel.TreeNode) && viewModel.ChildrenViewModels.Any((c) =>
					{
						return Filter(c);
					});
			}
			/// <summary>
			/// Raised with a null sender whenever the filter levels actually change.
			/// </summary>
			public event EventHandler FilterChanged;
			/// <summary>
			/// Default levels, used when no initial filters are passed to the constructor.
			/// </summary>
			private RangeObservableCollection<ELogLevel> m_FilterLevels = new RangeObservableCollection<ELogLevel>() {
						ELogLevel.CRITICAL,
						ELogLevel.ERROR,
						ELogLevel.WARNING,
					};
			public RangeObservableCollection<ELogLevel> FilterLevels
			{
				get
				{
					return m_FilterLevels;
				}
			}
			/// <summary>
			/// Every created view model is added both here and to m_TestLogItemViewModels. This
			/// list feeds filtering and expand/collapse; the other feeds Dispose.
			/// </summary>
			private List<ITestLogTreeListViewModel> m_ListItems = new List<ITestLogTreeListViewModel>();

			private List<ITestLogTreeListViewModel> m_TestLogItemViewModels = new List<ITestLogTreeListViewModel>();

			/// <summary>
			/// Given initial filters replace the defaults, and an empty set means show all. The
			/// handler is attached only after the list is filled, so this initial setup raises no
			/// FilterChanged.
			/// </summary>
			public CTestLogTreeListModel(CTestLogViewModel a_ViewModel, List<CExecutionContainerBase> a_tests = null, IEnumerable<ELogLevel> a_InitialFilters = null)
			{
				m_ViewModel = a_ViewModel;
				m_RootTests = a_tests;
				FilterLevels.AllowDuplicates = false;
				if (a_InitialFilters != null)
				{
					FilterLevels.Clear();
					FilterLevels.AddRange(a_InitialFilters);
				}
				FilterLevels.CollectionChanged += FilterLevels_CollectionChanged;
			}
			/// <summary>
			/// A change event that neither adds nor removes items, and is not a reset, is ignored.
			/// </summary>
			private void FilterLevels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if ((e.OldItems != null && e.OldItems.Count > 0) || (e.NewItems != null && e.NewItems.Count > 0) || e.Action == NotifyCollectionChangedAction.Reset)
				{
					this.FilterChanged?.Invoke(null, EventArgs.Empty);
				}
			}
			#region ITreeModel
			/// <summary>
			/// Maps the tag's type to a log view model. The group branches call First(), which
			/// relies on GetChildren yielding a group only when it is non-empty. An unrecognised
			/// tag ends in InvalidCastException.
			/// </summary>
			public TreeNode createTreeNodeViewModel(TreeList tree, object tag, TreeNode parent)
			{
				ITestLogTreeListViewModel result;
				var controlContainer = tag as CExecutionContainerControl;
				if (controlContainer != null)
				{
					result = new CTestLogControlViewModel(controlContainer, parent);
				}
				else if (tag is CExecutionContainerTest testContainer)
				{
					result = new CTestLogTestViewModel(testContainer, parent);
				}
				else if (tag is IEnumerable<CExecutionConfigureParameter> configTestStep)
				{
					result = new CTestLogConfigTestStepViewModel(configTestStep.First().ExecutionContainerTest, parent);
				}
				else if (tag is IEnumerable<CExecutionStartParameter> startTestStep)
				{
					result = new CTestLogStartTestStepViewModel(startTestStep.First().ExecutionContainerTest, parent);
				}
				else if (tag is IEnumerable<CExecutionWatchParameter> watchTestStep)
				{
					// Start groups also set m_nextViewModelClass, but they take the start branch
					// above. Only watch groups read the field, and any value other than the three
					// listed types throws.
					if (m_nextViewModelClass == typeof(CTestLogPreTestStepViewModel))
					{
						result = new CTestLogPreTestStepViewModel(watchTestStep.First().ExecutionContainerTest, parent);
					}
					else if (m_nextViewModelClass == typeof(CTestLogActiveTestStepViewModel))
					{
						result = new CTestLogActiveTestStepViewModel(watchTestStep.First().ExecutionContainerTest, parent);
					}
					else if (m_nextViewModelClass == typeof(CTestLogExpectedTestStepViewModel))
					{
						result = new CTestLogExpectedTestStepViewModel(watchTestStep.First().ExecutionContainerTest, parent);
					}
					else
					{
						throw new Exception("Unknown watch test step type");
					}
				}
				else if (tag is CExecutionConfigureParameter configurationParameter)
				{
					result = new CTestLogConfigParameterViewModel(configurationParameter, parent);
				}
				else if (tag is CExecutionStartParameter startParameter)
				{
					result = new CTestLogStartParameterViewModel(startParameter, parent);
				}
				else if (tag is CExecutionWatchParameter watchParameter)
				{
					// A watch parameter's view model follows its parent group. Any parent that is
					// neither a pre group nor an active group, including a null parent, yields the
					// expected variant.
					if (parent?.Tag is CTestLogPreTestStepViewModel)
					{
						result = new CTestLogPreParameterViewModel(watchParameter, parent);
					}
					else if (parent?.Tag is CTestLogActiveTestStepViewModel)
					{
						result = new CTestLogActiveParameterViewModel(watchParameter, parent);
					}
					else
					{
						result = new CTestLogExpectedParameterViewModel(watchParameter, parent);
					}
				}
				else if (tag is CLogEntryDisplayCheck logEntryDisplayCheck)
				{
					result = new CTestLogEntryDisplayCheckViewModel(logEntryDisplayCheck, parent);
				}
				else if (tag is CLogEntryParameter logEntry)
				{
					result = new CTestLogEntryViewModel(logEntry, parent);
				}
				else
				{
					result = null;
				}
				// Registers the new view model in both flat lists and in the parent's
				// ChildrenViewModels, which the recursive Filter relies on. It then links the
				// model to its tree node and starts it collapsed.
				if (result != null)
				{
					this.m_TestLogItemViewModels.Add(result);
					TreeNode treeNodeViewModel = new TreeNode(tree, (INotifyPropertyChanged)result);
					this.m_ListItems.Add(result);
					if (parent?.Tag is ITestLogTreeListViewModel)
					{
						((ITestLogTreeListViewModel)(parent.Tag)).ChildrenViewModels.Add(result);
					}
					result.TreeNode = treeNodeViewModel;
					result.IsExpanded = false;
					return treeNodeViewModel;
				}
				else
				{
					throw new InvalidCastException();
				}
			}
			/// <summary>
			/// Root level: when the parent is the tree's root and has no tag, one node is yielded
			/// per root test, with no parent. A test yields up to five groups in this order:
			/// config, pre, start, active, expected. Each group appears only when it is non-empty,
			/// and m_nextViewModelClass is set only while its node is created.
			/// </summary>
			public System.Collections.IEnumerable GetChildren(TreeList tree, object parent)
			{
				var tag = (parent as TreeNode)?.Tag;
				if (tag == null && tree.Root == parent)
				{
					if (m_RootTests != null)
					{
						foreach (var testControl in m_RootTests)
						{
							yield return createTreeNodeViewModel(tree, testControl, null);
						}
					}
				}
				switch (tag)
				{
					case CTestLogControlViewModel controlViewModel:
						{
							foreach (CExecutionContainerBase controlContainer in controlViewModel.ExecutionContainerControl.ExecutionContainers)
							{
								yield return createTreeNodeViewModel(tree, controlContainer, (TreeNode)parent);
							}
							break;
						}
					case CTestLogTestViewModel testViewModel:
						{
							if (testViewModel.ExecutionContainerTest.ExecutionConfigParameters.Count() > 0)
							{
								yield return createTreeNodeViewModel(tree, testViewModel.ExecutionContainerTest.ExecutionConfigParameters, (TreeNode)parent);
							}
							if (testViewModel.ExecutionContainerTest.PreValuesExecutionParameters.Count() > 0)
							{
								m_nextViewModelClass = typeof(CTestLogPreTestStepViewModel);
								yield return createTreeNodeViewModel(tree, testViewModel.ExecutionContainerTest.PreValuesExecutionParameters, (TreeNode)parent);
								m_nextViewModelClass = null;
							}
							if (testViewModel.ExecutionContainerTest.ExecutionStartParameters.Count() > 0)
							{
								m_nextViewModelClass = typeof(CTestLogStartTestStepViewModel);
								yield return createTreeNodeViewModel(tree, testViewModel.ExecutionContainerTest.ExecutionStartParameters, (TreeNode)parent);
								m_nextViewModelClass = null;
							}
							if (testViewModel.ExecutionContainerTest.ActiveValuesExecutionParameters.Count() > 0)
							{
								m_nextViewModelClass = typeof(CTestLogActiveTestStepViewModel);
								yield return createTreeNodeViewModel(tree, testViewModel.ExecutionContainerTest.ActiveValuesExecutionParameters, (TreeNode)parent);
								m_nextViewModelClass = null;
							}
							if (testViewModel.ExecutionContainerTest.ExpectedValuesExecutionParameters.Count() > 0)
							{
								m_nextViewModelClass = typeof(CTestLogExpectedTestStepViewModel);
								yield return createTreeNodeViewModel(tree, testViewModel.ExecutionContainerTest.ExpectedValuesExecutionParameters, (TreeNode)parent);
								m_nextViewModelClass = null;
							}
							break;
						}
					case CTestLogConfigTestStepViewModel configViewModel:
						{
							if (configViewModel.ExecutionContainerTest.ExecutionConfigParameters.Count() == 0)
							{
								yield break;
							}
							foreach (CExecutionConfigureParameter configParameter in configViewModel.ExecutionContainerTest.ExecutionConfigParameters)
							{
								yield return createTreeNodeViewModel(tree, configParameter, (TreeNode)parent);
							}
							break;
						}
					case CTestLogPreTestStepViewModel preViewodel:
						{
							if (preViewodel.ExecutionContainerTest.PreValuesExecutionParameters.Count() == 0)
							{
								yield break;
							}
							foreach (CExecutionWatchParameter preParameter in preViewodel.ExecutionContainerTest.PreValuesExecutionParameters)
							{
								yield return createTreeNodeViewModel(tree, preParameter, (TreeNode)parent);
							}
							break;
						}
					case CTestLogStartTestStepViewModel startViewModel:
						{
							if (startViewModel.ExecutionContainerTest.ExecutionStartParameters.Count() == 0)
							{
								yield break;
							}
							foreach (CExecutionStartParameter startParameter in startViewModel.ExecutionContainerTest.ExecutionStartParameters)
							{
								yield return createTreeNodeViewModel(tree, startParameter, (TreeNode)parent);
							}
							break;
						}
					case CTestLogActiveTestStepViewModel activeViewModel:
						{
							if (activeViewModel.ExecutionContainerTest.ActiveValuesExecutionParameters.Count() == 0)
							{
								yield break;
							}
							foreach (CExecutionWatchParameter activeParameter in activeViewModel.ExecutionContainerTest.ActiveValuesExecutionParameters)
							{
								yield return createTreeNodeViewModel(tree, activeParameter, (TreeNode)parent);
							}
							break;
						}
					case CTestLogExpectedTestStepViewModel expectedViewModel:
						{
							if (expectedViewModel.ExecutionContainerTest.ExpectedValuesExecutionParameters.Count() == 0)
							{
								yield break;
							}
							foreach (CExecutionWatchParameter expectedParameter in expectedViewModel.ExecutionContainerTest.ExpectedValuesExecutionParameters)
							{
								yield return createTreeNodeViewModel(tree, expectedParameter, (TreeNode)parent);
							}
							break;
						}
					// The emptiness check reads the parameter's ExecutionParameter.LogEntries,
					// while the loop enumerates the view model's own LogEntries.
					case CTestLogBaseParameterViewModel parameterViewModel:
						{
							if (parameterViewModel.ExecutionParameter.LogEntries.Count == 0)
							{
								yield break;
							}
							foreach (var logEntry in parameterViewModel.LogEntries)
							{
								yield return createTreeNodeViewModel(tree, logEntry, (TreeNode)parent);
							}
							break;
						}
				}
			}
			/// <summary>
			/// A test reports children when it has any config, start or watch parameters. Step
			/// groups return true unconditionally. A parameter has children only when its log
			/// entries are non-empty, and every other node, including log entries, returns false.
			/// </summary>
			public bool HasChildren(object parent)
			{
				var viewModel = (parent as TreeNode)?.Tag;
				if (viewModel != null)
					switch (viewModel)
					{
						case CTestLogControlViewModel controlViewModel:
							{
								return controlViewModel.ExecutionContainerControl.ExecutionContainers.Count() > 0;
							}
						case CTestLogTestViewModel testViewModel:
							{
								if (testViewModel.ExecutionContainerTest.ExecutionConfigParameters.Count() > 0 || testViewModel.ExecutionContainerTest.ExecutionStartParameters.Count() > 0 || testViewModel.ExecutionContainerTest.ExecutionWatchParameters.Count() > 0)
								{
									return true;
								}
								break;
							}
						case CTestLogConfigTestStepViewModel _:
						case CTestLogPreTestStepViewModel _:
						case CTestLogStartTestStepViewModel _:
						case CTestLogActiveTestStepViewModel _:
						case CTestLogExpectedTestStepViewModel _:
							{
								return true;
							}
						case CTestLogBaseParameterViewModel parameterViewModel:
							{
								return parameterViewModel.ExecutionParameter.LogEntries.Count > 0;
							}
					}
				return false;
			}
			#endregion
			#region INotifyPropertychanged
			public event PropertyChangedEventHandler PropertyChanged;
			private void OnPropertyChanged(string name)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
			#endregion
			#region IDisposable Support
			/// <summary>
			/// Disposes resources of this object
			/// </summary>
			public void Dispose()
			{
				// Recurses into control containers so that children are disposed before the
				// container that holds them.
				void disposeTests(CExecutionContainerBase test)
				{
					if (test is CExecutionContainerControl)
					{
						foreach (CExecutionContainerBase childTest in ((CExecutionContainerControl)test).ExecutionContainers)
						{
							disposeTests(childTest);
						}
					}
					test.Dispose();
				}
				if (RootTests != null)
					foreach (CExecutionContainerBase test in RootTests)
						disposeTests(test);
				// Disposes every view model this model created, including ones no longer in the
				// visible tree.
				if (m_TestLogItemViewModels != null)
					foreach (ITestLogTreeListViewModel itemViewModel in m_TestLogItemViewModels)
					{
						itemViewModel.Dispose();
					}
			}
			#endregion
		}
	}
}
