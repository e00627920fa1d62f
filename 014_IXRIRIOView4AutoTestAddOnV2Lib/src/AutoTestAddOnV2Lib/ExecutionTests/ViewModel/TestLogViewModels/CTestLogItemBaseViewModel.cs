/*
 * Base view model for rows of the test log tree: it holds expansion and detail-visibility state,
 * builds a detail view on demand and exposes two commands that act on the parameter behind a
 * clicked row. The constructor creates the commands, which call the virtual DoDisplayParameter and
 * DoEditParameter so derived rows can override them. Both methods take the row's tree node,
 * inspect its Tag and do nothing unless that yields a CLogEntryParameter.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels
{
    public class CTestLogItemBaseViewModel : NotificationObject
    {
        public ICommand DisplayParameter { get; set; }
        public ICommand EditParameter { get; set; }

        /// <summary>
        /// Both flags start false; their setters raise OnPropertyChanged and OnPropertyValueChanged
        /// only when the value actually changes.
        /// </summary>
        protected bool m_IsExpanded = false;
        protected bool m_ShowDetail = false;
        protected UserControl m_CachedDetailView = null;

        public bool IsExpanded
        {
            get { return m_IsExpanded; }

            set
            {
                if (value != m_IsExpanded)
                {
                    m_IsExpanded = value;
                    OnPropertyChanged("IsExpanded");

                    OnPropertyValueChanged(m_IsExpanded, "IsExpanded");

                }
            }
        }

        /// <summary>
        /// Derived rows override these defaults; the display-check row, for example, sets true and
        /// 600.
        /// </summary>
        public virtual bool HasDetail
        {
            get;
            set;
        } = false;

        public virtual int MinWidth
        {
            get;
            set;
        } = 320;

        public List<ITestLogTreeListViewModel> ChildrenViewModels { get; } = new List<ITestLogTreeListViewModel>();

        public UserControl DetailView
        {
            get
            {
                // A null from createDetailView leaves the cache empty, so the factory is called
                // again on the next read; the change notification is raised only when a view was
                // created.
                if (m_CachedDetailView == null)
                {
                    UserControl view = createDetailView();
                    m_CachedDetailView = view;
                    if (view != null)
                    {
                        OnPropertyChanged("DetailView");
                    }
                }
                return m_CachedDetailView;
            }
        }

        /// <summary>
        /// Both properties read from the singleton on each access instead of keeping a copy, so
        /// they follow whatever the singleton currently holds.
        /// </summary>
        TV4Interfaces.IApplicationRemoteControl AppRemoteControl
        {
            get
            {
                return CSingletonData.Instance.AppRemoteControl;
            }
        }

        IXRIRIO.CoreObjects.IBaseDatabase Database
        {
            get
            {
                return CSingletonData.Instance.Database;
            }
        }

        public bool ShowDetail
        {
            get { return m_ShowDetail; }
            set
            {
                if (value != m_ShowDetail)
                {
                    m_ShowDetail = value;
                    OnPropertyChanged("ShowDetail");
                    OnPropertyValueChanged(m_ShowDetail, "ShowDetail");
                }
            }
        }

        public CTestLogItemBaseViewModel()
        {
            // CanExecute always returns true; the filtering happens inside the Do methods, which
            // return early for rows without a parameter log entry.
            DisplayParameter = new RelayCommand(new System.Action<object>(DoDisplayParameter), (p) => true);
            EditParameter = new RelayCommand(new System.Action<object>(DoEditParameter), (p) => true);
        }

        public virtual UserControl createDetailView()
        {
            return null;
        }

        /// <summary>
        /// Returns null for a null view model or for any log entry that is not a
        /// CLogEntryParameter, so callers need only a null check.
        /// </summary>
        protected CLogEntryParameter getLogEntryParameter(ITestLogTreeListViewModel a_TestLogTreeListViewModel)
        {
            if( (a_TestLogTreeListViewModel == null) || 
                !(a_TestLogTreeListViewModel.LogEntry is CLogEntryParameter) )
                return null;

            return (CLogEntryParameter)a_TestLogTreeListViewModel.LogEntry;
        }

        /// <summary>
        /// Called by the test log view if the detail should be displayed.
        /// Default is to go to the tree node in the Tree view.
        /// </summary>
        public virtual void DoDisplayParameter(object testLogItem)
        {
            // testLogItem is cast directly to TreeNode, so any other argument type throws
            // InvalidCastException; a Tag that is not an ITestLogTreeListViewModel becomes null
            // and ends the call.
            CLogEntryParameter logEntry = getLogEntryParameter(((ExecutionTests.View.TreeNode)testLogItem).Tag as ITestLogTreeListViewModel);
            if (logEntry == null)
                return;

            // The parameter's treeId is looked up in the current tree table; if the id is missing,
            // the method returns without focusing anything.
            CoreObjects.IBaseTreeNode node =
                Database.currentTreeTable.nodeDictionary.GetValueOrDefault(logEntry.ParameterItem.treeId);
            if( node == null )
                return;
            AppRemoteControl.focusTreeNode(node);
        }

        /// <summary>
        /// Called by the test log view if the default edit behaviour should be performed.
        /// Default is to go to the tree node in the Tree view, switch to the Editor Window and 
        /// display the parameter editor.
        /// </summary>
        public virtual void DoEditParameter(object testLogItem)
        {
            CLogEntryParameter parameter = getLogEntryParameter(((ExecutionTests.View.TreeNode)testLogItem).Tag as ITestLogTreeListViewModel);
            if (parameter == null)
                return;

            CExecutionParameterBase execParameter = parameter.ExecutionParameter;

            // Editing selects the whole test that owns the parameter, not the parameter itself,
            // through the global event provider.
            CGlobalEventsProvider.Instance.InvokeSelectEditTest( execParameter.ExecutionContainerTest.Test );
        }
    }
}
