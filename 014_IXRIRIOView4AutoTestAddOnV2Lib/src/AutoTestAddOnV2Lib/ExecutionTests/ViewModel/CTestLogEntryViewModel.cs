/*
 * Wraps one log entry as a tree-list row. Each display property reads straight through to the
 * entry, and when the entry raises a property change, this view model raises a change under the
 * same name so bound cells refresh. The constructor subscribes to the entry and Dispose detaches
 * again, so Dispose must run when the row leaves the tree, or the entry keeps this object
 * reachable.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class CTestLogEntryViewModel : TestLogViewModels.CTestLogItemBaseViewModel, ITestLogTreeListViewModel
    {
        protected CLogEntryBase m_LogEntry;

        public CLogEntryBase LogEntry => m_LogEntry;

        public ITestLogTreeListViewModel.ETestLogEntryType TestLogEntryType => ITestLogTreeListViewModel.ETestLogEntryType.LogEntry;

        public string Name => m_LogEntry.Title;

        public string Expected => m_LogEntry.Expected;
        public string Actual => m_LogEntry.Actual;
        public string Timestamp => m_LogEntry.Timestamp.ToString();
        public ELogLevel LogLevel => m_LogEntry.Level;

        public TreeNode ParentNode
        {
            get;
            set;
        }

        public TreeNode TreeNode
        {
            get;
            set;
        }        
        public string Title => m_LogEntry.Title;
        /// <summary>
        /// Each carriage return and each line feed becomes its own space, so "a\r\nb" shows as "a
        /// b" with two spaces and the row stays on one line.
        /// </summary>
        public string Message => m_LogEntry.Message.Replace("\n", " ").Replace("\r", " ");

        public CTestLogEntryViewModel(CLogEntryBase a_LogEntry, TreeNode a_Parent)
        {
            m_LogEntry = a_LogEntry;
            ParentNode = a_Parent;

            m_LogEntry.PropertyChanged += Model_PropertyChanged;
        }

        private void Model_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Events that carry no property name are dropped rather than forwarded.
            if (e.PropertyName == null) return;

            var Associations = new Dictionary<string, List<string>>().GetValueOrDefault(e.PropertyName);
            Associations?.ForEach(name => { OnPropertyChanged(name); });
            OnPropertyChanged(e.PropertyName);
        }

        public virtual void Dispose()
        {
            m_LogEntry.PropertyChanged -= Model_PropertyChanged;
            TreeNode = null;
            ParentNode = null;
        }
    }
}
