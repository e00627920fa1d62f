/*
 * Summarizes one test step's parameters as a single tree-list row that shows the most severe log
 * entry of one parameter source. Derived classes pick the source and the parameter list. The
 * constructor finds the most severe matching entry, copies its texts and level into the row's own
 * notifying properties, and then listens to every parameter's log-entry list. A new entry replaces
 * the shown one only when it is strictly more severe, and property changes on the shown entry
 * recopy the fields. Dispose must detach from the same parameters the constructor attached to.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
    using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    public abstract class CTestLogTestStepBaseViewModel : TestLogViewModels.CTestLogItemBaseViewModel, ITestLogTreeListViewModel
    {
        private string m_Expected = "";
        private string m_Actual = "";
        private string m_Title = "";
        private string m_Message = "";
        private string m_Timestamp = "";

        protected CExecutionContainerTest m_ExecutionContainerTest;
        private ELogLevel m_LogLevel;
        /// <summary>
        /// Holds the entry whose values the row shows; it stays null until a matching entry exists.
        /// </summary>
        protected CLogEntryParameter? m_MostSevereLogEntry;

        /// <summary>
        /// Returns the same entry as MostSevereLogEntry, typed as its base class, so it can be
        /// null.
        /// </summary>
        public CLogEntryBase LogEntry => m_MostSevereLogEntry;

        public ITestLogTreeListViewModel.ETestLogEntryType TestLogEntryType => ITestLogTreeListViewModel.ETestLogEntryType.TestStep;

        public CLogEntryParameter? MostSevereLogEntry
        {
            get
            {
                return m_MostSevereLogEntry;
            }
            set
            {
                // Detaches from the current entry first. Only a non-null entry that differs from
                // the current one is then stored and subscribed to, and its level is copied into
                // LogLevel.
                if (m_MostSevereLogEntry != null)
                {
                    m_MostSevereLogEntry.PropertyChanged -= FirstWarningOrHigherLogEntry_PropertyChanged;
                }

                if (value != null && value != m_MostSevereLogEntry)
                {
                    m_MostSevereLogEntry = value;
                    m_MostSevereLogEntry.PropertyChanged += FirstWarningOrHigherLogEntry_PropertyChanged;
                    LogLevel = m_MostSevereLogEntry.Level;
                }
            }
        }

        protected abstract CLogEntryParameter.EParameterSource ParameterSource
        {
            get;
        }

        /// <summary>
        /// This is read in the constructor, in each recompute and again in Dispose, so an override
        /// must keep returning the same parameters, or Dispose detaches from different lists than
        /// the constructor attached to.
        /// </summary>
        public virtual IEnumerable<CExecutionParameterBase> StepParameters =>
            m_ExecutionContainerTest.AllExecutionParameters;

        public virtual string Name => "Test Step";
        public string Expected
        {
            get { return m_Expected; }
            set
            {
                if (m_Expected != value)
                {
                    m_Expected = value;
                    OnPropertyChanged(nameof(Expected));
                }
            }
        }
        public string Actual
        {
            get { return m_Actual; }
            set
            {
                if (m_Actual != value)
                {
                    m_Actual = value;
                    OnPropertyChanged(nameof(Actual));
                }
            }
        }
        public string Title
        {
            get { return m_Title; }
            set
            {
                if (m_Title != value)
                {
                    m_Title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        public string Message
        {
            get { return m_Message; }
            set
            {
                if (m_Message != value)
                {
                    m_Message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }
        public string Timestamp
        {
            get { return m_Timestamp; }
            set
            {
                if (m_Timestamp != value)
                {
                    m_Timestamp = value;
                    OnPropertyChanged(nameof(Timestamp));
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
                    // Relies on the enum order: any level above INFO expands the node, and nothing
                    // here collapses it when the level drops again.
                    if (m_LogLevel > ELogLevel.INFO)
                    {
                        IsExpanded = true;
                    }
                    OnPropertyChanged(nameof(LogLevel));
                }
            }
        }

        public CExecutionContainerTest ExecutionContainerTest => m_ExecutionContainerTest;

        public TreeNode ParentNode
        {
            get;
            protected set;
        }

        public TreeNode TreeNode
        {
            get;
            set;
        }

        public CTestLogTestStepBaseViewModel(CExecutionContainerTest a_ExecutionContainerTest, TreeNode a_Parent)
        {
            // Assigned before recomputeFields because the derived StepParameters overrides read
            // this field, and they run here, ahead of any derived constructor body.
            m_ExecutionContainerTest = a_ExecutionContainerTest;
            ParentNode = a_Parent;
            bool success = false;
            // recomputeFields is retried until it finishes without an InvalidOperationException,
            // which standard .NET collections throw when they are changed while being enumerated;
            // any other exception escapes the constructor.
            while (!success)
            {
                try
                {

                    recomputeFields();
                    success = true;
                }
                catch (System.InvalidOperationException)
                {
                    success = false;
                }
            }

            // Subscribes only after the first computation, so later additions are judged against
            // the level found there.
            foreach (var exec in StepParameters)
            {
                exec.LogEntries.CollectionChanged += LogEntries_CollectionChanged;
            }
        }

        private void LogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A removal rescans all matching entries of every step parameter, but the result is
            // taken only when it is strictly more severe than the current level, so the row's
            // level does not drop here.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                CLogEntryBase MostSevere = CLogEntryBase.MostSevereLogEntry(StepParameters
                                                    .SelectMany(s => s.LogEntries
                                                        .Where(l => l.ParameterSource == this.ParameterSource))
                                                    );
                if (MostSevere != null && MostSevere.Level > m_LogLevel)
                {
                    MostSevereLogEntry = (CLogEntryParameter)MostSevere;
                    recomputeFields();
                }
            }
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Additions look only at new items of the matching source. With the row at level
                // L, a new entry above L replaces the shown entry, while one at or below L is
                // ignored.
                CLogEntryBase MostSevere = CLogEntryBase.MostSevereLogEntry(e.NewItems.Cast<CLogEntryParameter>().Where(l => l.ParameterSource == this.ParameterSource));
                if (MostSevere != null && MostSevere.Level > m_LogLevel)
                {
                    MostSevereLogEntry = (CLogEntryParameter)MostSevere;
                    recomputeFields();
                }
            }
        }

        /// <summary>
        /// Any property change on the shown entry recopies all fields; the handler does not check
        /// which property changed.
        /// </summary>
        private void FirstWarningOrHigherLogEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            recomputeFields();
        }

        private void recomputeFields()
        {
            // Only when no entry is shown yet does this search all matching entries. If none exist
            // it returns, leaving the text fields empty and the level at its default.
            if (MostSevereLogEntry == null)
            {
                MostSevereLogEntry = (CLogEntryParameter?)CLogEntryBase.MostSevereLogEntry(StepParameters
                                                    .SelectMany(s => s.LogEntries
                                                        .Where(l => l.ParameterSource == this.ParameterSource))
                                                    );

                if (MostSevereLogEntry == null)
                {
                    return;
                }
            }

            Expected = MostSevereLogEntry.Expected;
            Actual = MostSevereLogEntry.Actual;
            Title = MostSevereLogEntry.Title;
            Message = MostSevereLogEntry.Message;
            LogLevel = MostSevereLogEntry.Level;
            // The timestamp comes from the first step parameter's start time; no parameters, a
            // null time or DateTime.MinValue all show "Not Run".
            var time = StepParameters.FirstOrDefault()?.ParameterStartDateTime;
            if (time != null && time != System.DateTime.MinValue)
                Timestamp = time.ToString() ?? "Not Run";
            else
                Timestamp = "Not Run";
        }

        public void Dispose()
        {
            // Detaches from the lists of whatever StepParameters yields now, then clears the shown
            // entry so that its change handler is removed too.
            foreach (var execParam in StepParameters)
            {
                execParam.LogEntries.CollectionChanged -= LogEntries_CollectionChanged;
            }

            MostSevereLogEntry = null;
            TreeNode = null;
            ParentNode = null;
        }
    }
}
