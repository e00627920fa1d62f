using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    /// <summary>
    /// View model of the execution tree: the tests handed to the execution as a tree of container
    /// view models, the selected nodes (which the log follows), and the timer that refreshes the
    /// running tests' durations.
    /// </summary>
    public class CTestTreeListViewModel : NotificationObject, IDisposable
    {
        private readonly CTestExecutionControlUnit m_TestExecutionControlUnit;
        private CTestTreeListModel m_TreeListModel;
        private bool m_ExpandRunningTests = true;

        public CTestTreeListViewModel(CTestExecutionViewModel a_TestExecutionViewModel, IBaseDatabase a_Database, CTestExecutionControlUnit a_TestExecutionControlUnit)
        {
            TestExecutionViewModel = a_TestExecutionViewModel;
            m_TestExecutionControlUnit = a_TestExecutionControlUnit;
            // Starts with an empty model, so no tests are shown until SetTests.
            m_TreeListModel = new CTestTreeListModel(this, null);
            // Created and started on the constructing thread's dispatcher and runs until Dispose.
            DurationUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            DurationUpdateTimer.Start();
        }

        public CTestExecutionViewModel TestExecutionViewModel { get; }

        public MainViewModel GetMainViewModel => TestExecutionViewModel.MainViewModel;

        /// <summary>
        /// Ticks once a second; the view models of running tests refresh their duration on it.
        /// </summary>
        public DispatcherTimer DurationUpdateTimer { get; }

        public ObservableCollection<TreeNode> SelectedItems { get; } = new ObservableCollection<TreeNode>();

        public bool KeepTestDataInSync => m_TestExecutionControlUnit.KeepTestDataInSync;

        /// <summary>
        /// When set, a test that starts running is expanded with its parents.
        /// </summary>
        public bool ExpandRunningTests
        {
            get { return m_ExpandRunningTests; }
            set { m_ExpandRunningTests = value; OnPropertyChanged(); }
        }

        public string ExecuteTestText => getString("strExecuteTest");
        public string OpenTestsText => getString("strOpenTests");
        public string ExcludeTestText => getString("strExcludeTest");

        public CTestTreeListModel TreeListModel
        {
            get { return m_TreeListModel; }
            private set { m_TreeListModel = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Shows the given tests; the changed marks of the tests shown so far are kept for them.
        /// </summary>
        public void SetTests(List<CExecutionContainerBase> a_tests)
        {
            CTestTreeListModel oldModel = m_TreeListModel;
            CTestTreeListModel newModel = new CTestTreeListModel(this, a_tests);
            // The marks kept so far are copied first, so tests no longer shown keep their marks.
            foreach (KeyValuePair<Guid, bool> entry in oldModel.TestDataChangedMap)
            {
                newModel.TestDataChangedMap[entry.Key] = entry.Value;
            }
            // Then the current marks of the shown view models override the copied ones.
            foreach (CExecutionContainerBaseViewModel viewModel in oldModel.ExecutionContainerViewModels)
            {
                newModel.TestDataChangedMap[viewModel.ExecutionContainer.TestData.Identification] = viewModel.ExecutionContainer.TestDataChanged;
            }
            // The expansion threshold carries over to the new tests.
            newModel.ExpandWithStatusHigherOrEqual = oldModel.ExpandWithStatusHigherOrEqual;
            // Cleared before the swap because the selected nodes belong to the old model.
            SelectedItems.Clear();
            // Raises the change notification so bound views pick up the new model.
            TreeListModel = newModel;
            // Disposed only after the swap, which disposes every view model the old model created.
            oldModel.Dispose();
        }

        private string getString(string a_strId)
        {
            // With no language manager, or a null string from it, the id itself is shown.
            return CSingletonData.Instance.LanguageManager?.getString(a_strId) ?? a_strId;
        }

        public void Dispose()
        {
            DurationUpdateTimer.Stop();
            // Stops the timer first so no duration refresh runs on disposed view models.
            m_TreeListModel.Dispose();
        }

        /// <summary>
        /// Tree model of the execution tree: a view model and tree node for each control and test
        /// container, control containers holding their sub containers.
        /// </summary>
        public class CTestTreeListModel : ITreeModel, IDisposable
        {
            private readonly CTestTreeListViewModel m_ViewModel;

            public CTestTreeListModel(CTestTreeListViewModel a_ViewModel, List<CExecutionContainerBase> a_tests)
            {
                m_ViewModel = a_ViewModel;
                RootTests = a_tests;
            }

            public event EventHandler FilterChanged;

            public List<CExecutionContainerBase> RootTests { get; }

            /// <summary>
            /// The changed marks of the tests by identification, kept across a new set of tests.
            /// </summary>
            public Dictionary<Guid, bool> TestDataChangedMap { get; } = new Dictionary<Guid, bool>();

            public List<CExecutionContainerBaseViewModel> ExecutionContainerViewModels { get; } = new List<CExecutionContainerBaseViewModel>();

            /// <summary>
            /// Nodes whose status is at least this one are expanded when they are created.
            /// </summary>
            public EExecutionStatus? ExpandWithStatusHigherOrEqual { get; set; }

            public System.Collections.IEnumerable GetChildren(TreeList tree, object parent)
            {
                TreeNode parentNode = parent as TreeNode;
                IEnumerable<CExecutionContainerBase> containers;
                // Only control containers have children; test containers never have any.
                if (parentNode?.Tag is CExecutionContainerControlViewModel controlViewModel)
                {
                    containers = controlViewModel.ExecutionContainer.ExecutionContainers;
                }
                else if (parentNode == null || parentNode == tree.Root)
                {
                    // Null or the root means the first level; with no tests set it is empty.
                    containers = RootTests ?? Enumerable.Empty<CExecutionContainerBase>();
                }
                else
                {
                    containers = Enumerable.Empty<CExecutionContainerBase>();
                }
                // A snapshot of the containers. The view models are created lazily on enumeration,
                // and every enumeration creates new ones and adds them to
                // ExecutionContainerViewModels.
                foreach (CExecutionContainerBase container in containers.ToList())
                {
                    // First-level nodes get a null parent, so their view models have no parent
                    // view model.
                    yield return createTreeNodeViewModel(tree, container, parentNode == tree.Root ? null : parentNode);
                }
            }

            public bool HasChildren(object parent)
            {
                // True only for a control container with at least one sub container.
                return (parent as TreeNode)?.Tag is CExecutionContainerControlViewModel controlViewModel && controlViewModel.ExecutionContainer.ExecutionContainers.Count() > 0;
            }

            public TreeNode createTreeNodeViewModel(TreeList tree, object tag, TreeNode parent)
            {
                CExecutionContainerControlViewModel parentViewModel = parent?.Tag as CExecutionContainerControlViewModel;
                CExecutionContainerBaseViewModel viewModel = tag switch
                {
                    CExecutionContainerControl control => new CExecutionContainerControlViewModel(m_ViewModel, control, parentViewModel),
                    CExecutionContainerTest test => new CExecutionContainerTestViewModel(m_ViewModel, test, parentViewModel),
                    _ => throw new InvalidCastException()
                };
                TreeNode node = new TreeNode(tree, viewModel);
                viewModel.ViewTreeNode = node;
                // One way only: the view model's expansion is pushed to the node, not the other
                // way round.
                viewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(CExecutionContainerBaseViewModel.IsExpanded) && viewModel.ViewTreeNode != null)
                    {
                        viewModel.ViewTreeNode.IsExpanded = viewModel.IsExpanded;
                    }
                };
                // Kept so that Dispose and SetTests reach every view model this model created.
                ExecutionContainerViewModels.Add(viewModel);
                // With a threshold set, nodes at or above that status start expanded; a null
                // threshold expands none.
                if (ExpandWithStatusHigherOrEqual != null && viewModel.ExecutionStatus >= ExpandWithStatusHigherOrEqual)
                {
                    viewModel.IsExpanded = true;
                }
                return node;
            }

            public bool Filter(object treeNode)
            {
                // Every row is shown.
                return true;
            }

            public void Dispose()
            {
                // Disposes every view model this model created, including those of nodes no longer
                // shown.
                ExecutionContainerViewModels.ForEach(viewModel => viewModel.Dispose());
                ExecutionContainerViewModels.Clear();
            }
        }
    }
}
