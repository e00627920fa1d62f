/*
 * Does for Pre-source entries what the Expected parameter view does for Expected ones: it keeps a
 * lazily built, filtered copy of one watch parameter's log entries. The copy stays in step by
 * replaying the source list's add and remove notifications. Dispose removes the handler attached
 * in the constructor before the base class cleans up.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
    using System.Collections.Specialized;
    using System.Linq;

    public class CTestLogPreParameterViewModel : CTestLogBaseParameterViewModel
    {
        private FullyObservableCollection<CLogEntryParameter>? m_LogEntriesFiltered;

        public override FullyObservableCollection<CLogEntryParameter> LogEntries
        {
            get
            {
                // The list is built on the first read only; later changes arrive through the
                // handler.
                if (m_LogEntriesFiltered == null)
                {
                    m_LogEntriesFiltered = new FullyObservableCollection<CLogEntryParameter>
                        (m_ExecutionParameterBase.LogEntries.Where
                            (l => l.ParameterSource == CLogEntryParameter.EParameterSource.Pre));
                }

                return m_LogEntriesFiltered;
            }
        }
        
        public CTestLogPreParameterViewModel(CExecutionWatchParameter a_ExecutionParameterBase, View.TreeNode a_Parent) : base(a_ExecutionParameterBase, a_Parent)
        {
            m_ExecutionParameterBase.LogEntries.CollectionChanged += PreLogEntries_CollectionChanged;
        }

        protected void PreLogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals go through LogEntries, so a removal that arrives before the first read
            // builds the filtered list first.
            if (e.OldItems is { Count: > 0 })
            {
                foreach (var item in e.OldItems)
                {
                    if (item is CLogEntryParameter LogEntry && LogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Pre)
                    {
                        LogEntries.Remove(LogEntry);
                    }
                }
            }
            if (e.NewItems is { Count: > 0 })
            {
                foreach (var item in e.NewItems)
                {
                    // Additions use the field directly and are skipped while the list is unbuilt,
                    // because the first read of LogEntries filters the current source anyway.
                    if (item is CLogEntryParameter LogEntry && LogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Pre)
                    {
                        m_LogEntriesFiltered?.Add(LogEntry);
                    }
                }
            }
        }

        public override void Dispose()
        {
            m_ExecutionParameterBase.LogEntries.CollectionChanged -= PreLogEntries_CollectionChanged;
            TreeNode = null;
            ParentNode = null;
            base.Dispose();
        }
    }
}
