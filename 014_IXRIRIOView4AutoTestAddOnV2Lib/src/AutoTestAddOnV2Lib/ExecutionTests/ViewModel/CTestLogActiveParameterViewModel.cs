/*
 * Builds a filtered copy of the watch parameter's LogEntries when it is first read, then mirrors
 * later additions and removals from the full source collection into that copy. Dispose detaches
 * the source handler here, then lets the base detach its handler from the filtered copy.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    /// <summary>
    /// Parameter node that lists only log entries whose source is Active. The base class watches
    /// this filtered LogEntries collection, so the row shows the most severe Active entry.
    /// </summary>
    public class CTestLogActiveParameterViewModel : CTestLogBaseParameterViewModel
    {
        private FullyObservableCollection<CLogEntryParameter> m_LogEntriesFiltered;

        public override FullyObservableCollection<CLogEntryParameter> LogEntries
        {
            get
            {
                // Built lazily because the base constructor calls this override before the derived
                // constructor body runs; m_ExecutionParameterBase is already assigned by then, so
                // the Active entries present at that moment are copied.
                if (m_LogEntriesFiltered == null)
                {
                    m_LogEntriesFiltered = new FullyObservableCollection<CLogEntryParameter>(m_ExecutionParameterBase.LogEntries.Where(l => l.ParameterSource == CLogEntryParameter.EParameterSource.Active));
                }
                return m_LogEntriesFiltered;
            }
        }

        public CTestLogActiveParameterViewModel(CExecutionWatchParameter a_ExecutionParameterBase, TreeNode a_Parent)
            : base(a_ExecutionParameterBase, a_Parent)
        {
            // Subscribes to the unfiltered source, not the filtered copy, so entries of every
            // source arrive here and are sorted out by ParameterSource.
            m_ExecutionParameterBase.LogEntries.CollectionChanged += ActiveLogEntries_CollectionChanged;
        }

        protected void ActiveLogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are applied before additions, so a replace that swaps one Active entry for
            // another leaves the filtered copy matching the source.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (CLogEntryParameter oldLogEntry in e.OldItems)
                {
                    if (oldLogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Active)
                    {
                        LogEntries.Remove(oldLogEntry);
                    }
                }
            }
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (CLogEntryParameter newLogEntry in e.NewItems)
                {
                    if (newLogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Active)
                    {
                        LogEntries.Add(newLogEntry);
                    }
                }
            }
        }

        public override void Dispose()
        {
            m_ExecutionParameterBase.LogEntries.CollectionChanged -= ActiveLogEntries_CollectionChanged;

            TreeNode = null;
            ParentNode = null;
            base.Dispose();
        }
    }
}
