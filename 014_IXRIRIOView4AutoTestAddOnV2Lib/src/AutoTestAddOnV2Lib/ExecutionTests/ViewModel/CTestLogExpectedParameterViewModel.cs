/*
 * Shows only the Expected-source log entries of one watch parameter, as a filtered observable
 * list. The list is built lazily on the first read of LogEntries. After that, the source list's
 * change notifications are replayed onto it, adding or removing only entries whose source is
 * Expected. Dispose removes the subscription made in the constructor before the base class cleans
 * up.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
    using System.Collections.Specialized;
    using System.Linq;

    public class CTestLogExpectedParameterViewModel : CTestLogBaseParameterViewModel
    {
        private FullyObservableCollection<CLogEntryParameter>? m_LogEntriesFiltered;

        public override FullyObservableCollection<CLogEntryParameter> LogEntries
        {
            get
            {
                // The list is built once; later source changes reach it only through the change
                // handler.
                if (m_LogEntriesFiltered == null)
                {
                    m_LogEntriesFiltered = new FullyObservableCollection<CLogEntryParameter>
                        (m_ExecutionParameterBase.LogEntries.Where
                            (l => l.ParameterSource == CLogEntryParameter.EParameterSource.Expected));
                }

                return m_LogEntriesFiltered;
            }
        }

        public CTestLogExpectedParameterViewModel(CExecutionWatchParameter a_ExecutionParameterBase, View.TreeNode a_Parent) : base(a_ExecutionParameterBase, a_Parent)
        {
            m_ExecutionParameterBase.LogEntries.CollectionChanged += ExpectedLogEntries_CollectionChanged;
        }

        protected void ExpectedLogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Not built yet: the first read of LogEntries will filter the current source list.
            if (m_LogEntriesFiltered == null)
            {
                return;
            }
            // Removals run before additions, so a Replace notification carrying both lists swaps
            // the old entry for the new one. A Reset notification carries neither list and changes
            // nothing here.
            if (e.OldItems is { Count: > 0 })
            {
                foreach (var item in e.OldItems)
                {
                    if (item is CLogEntryParameter LogEntry && LogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Expected)
                    {
                        LogEntries.Remove(LogEntry);
                    }
                }
            }
            if (e.NewItems is { Count: > 0 })
            {
                foreach (var item in e.NewItems)
                {
                    // Entries with another source, such as Pre, are skipped.
                    if (item is CLogEntryParameter LogEntry && LogEntry.ParameterSource == CLogEntryParameter.EParameterSource.Expected)
                    {
                        LogEntries.Add(LogEntry);
                    }
                }
            }
        }

        public override void Dispose()
        {
            m_ExecutionParameterBase.LogEntries.CollectionChanged -= ExpectedLogEntries_CollectionChanged;
            TreeNode = null;
            ParentNode = null;
            base.Dispose();
        }
    }
}
