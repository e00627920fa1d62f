/*
 * Backs one parameter row in the test log tree. It picks the most severe entry from the
 * parameter's log collection and copies that entry's expected, actual, title, message and level
 * into bindable properties. Updates come from two places: collection changes, which may promote a
 * more severe entry, and property changes on the chosen entry, which refresh the copied values.
 * LogEntries is virtual, so a subclass can swap in a filtered collection, and every scan,
 * subscription and unsubscription follows it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    public class CTestLogBaseParameterViewModel : CTestLogItemBaseViewModel, ITestLogTreeListViewModel, IDisposable
    {
        protected CExecutionParameterBase m_ExecutionParameterBase;

        private string m_Expected = "";
        private string m_Actual = "";
        private string m_Title = "";
        private string m_Message = "";
        /// <summary>
        /// Starts at the enum's default value; an incoming entry replaces the shown one only when
        /// its level is strictly higher than this.
        /// </summary>
        private ELogLevel m_LogLevel;

        protected CLogEntryParameter m_MostSevereLogEntry;

        #region ITestLogTreeListViewModel

        public CLogEntryBase LogEntry
        {
            get { return m_MostSevereLogEntry; }
        }

        public ITestLogTreeListViewModel.ETestLogEntryType TestLogEntryType
        {
            get { return ITestLogTreeListViewModel.ETestLogEntryType.Parameter; }
        }

        #endregion

        #region MostSevereLogEntry

        public CLogEntryParameter MostSevereLogEntry
        {
            get { return m_MostSevereLogEntry; }
            set
            {
                // Detaches from the previous entry first, so its later property changes no longer
                // rewrite this row; a null value only detaches and leaves the stored reference in
                // place.
                if (m_MostSevereLogEntry != null)
                {
                    m_MostSevereLogEntry.PropertyChanged -= FirstWarningOrHigherLogEntry_PropertyChanged;
                }

                if (value != null && value != m_MostSevereLogEntry)
                {
                    m_MostSevereLogEntry = value;
                    m_MostSevereLogEntry.PropertyChanged += FirstWarningOrHigherLogEntry_PropertyChanged;
                }
            }
        }

        #endregion

        #region view model work

        public string Name
        {
            get
            {
                // Prefers the name of the matching node in the database's current tree table,
                // looked up by the item's treeId; GetValueOrDefault yields null when no node has
                // that id.
                IBaseTreeNode treeNode = m_ExecutionParameterBase.ExecutionContainerTest.TestExecutionControlUnit.Database.currentTreeTable.nodeDictionary.GetValueOrDefault(m_ExecutionParameterBase.ParameterItem.treeId);
                if (treeNode != null)
                {
                    return treeNode.treeItemParameter.name;
                }
                else // fallback: name of ParameterItem, this should not occur
                {
                    return m_ExecutionParameterBase.ParameterItem.name;
                }
            }
        }

        public string Expected
        {            
            get { return m_Expected; }
            set
            {
                if (m_Expected != value)
                {
                    m_Expected = value;
                    OnPropertyChanged("Expected");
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
                    OnPropertyChanged("Actual");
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
                    OnPropertyChanged("Title");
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
                    OnPropertyChanged("Message");
                }
            }
        }

        public string Timestamp
        {
            get
            {
                // DateTime.MinValue marks a parameter that has not started, which is shown as "Not
                // Run".
                return (m_ExecutionParameterBase.ParameterStartDateTime != DateTime.MinValue) ? m_ExecutionParameterBase.ParameterStartDateTime.ToString() : "Not Run";
            }
        }

        public ELogLevel LogLevel
        {
            get { return m_LogLevel; }
            set
            {
                if (m_LogLevel != value)
                {
                    m_LogLevel = value;
                    // Any level above INFO expands the node so the entry is visible; nothing here
                    // collapses it again when the level drops.
                    if (m_LogLevel > ELogLevel.INFO)
                    {
                        IsExpanded = true;
                    }

                    OnPropertyChanged("LogLevel");
                }
            }
        }

        public TreeNode ParentNode { get; protected set; }

        public CExecutionParameterBase ExecutionParameter
        {
            get { return m_ExecutionParameterBase; }
        }

        /// <summary>
        /// Virtual. The base constructor, the collection handler and Dispose all go through this
        /// property, so an override must already work while the base constructor runs.
        /// </summary>
        public virtual FullyObservableCollection<CLogEntryParameter> LogEntries
        {
            get { return m_ExecutionParameterBase.LogEntries; }
        }

        public TreeNode TreeNode { get; set; }

        #endregion

        #region constructor

        public CTestLogBaseParameterViewModel(CExecutionParameterBase a_ExecutionParameterBase, TreeNode a_Parent)
        {
            m_ExecutionParameterBase = a_ExecutionParameterBase;
            ParentNode = a_Parent;

            // The first scan runs before subscribing, so the row shows existing entries at once
            // and the handler only deals with later changes.
            recomputeFields();

            LogEntries.CollectionChanged += LogEntries_CollectionChanged;
        }

        #endregion

        #region listeners
        protected void LogEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // After a removal, the whole remaining collection is rescanned, but the result is
            // taken only if it is more severe than the level already shown.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                // find out if most severe changed
                CLogEntryBase mostSevereLogEntry = CLogEntryBase.MostSevereLogEntry(LogEntries);
                if (mostSevereLogEntry != null && mostSevereLogEntry.Level > m_LogLevel)
                {
                    MostSevereLogEntry = (CLogEntryParameter)mostSevereLogEntry;
                    recomputeFields();
                }
            }
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // For additions, only the new items are scanned. Example: the row shows level W
                // and a batch adds one entry below W and one above it; only the one above becomes
                // MostSevereLogEntry, and the fields are recopied.
                CLogEntryBase mostSevereLogEntry = CLogEntryBase.MostSevereLogEntry(e.NewItems.Cast<CLogEntryBase>());
                if (mostSevereLogEntry != null && mostSevereLogEntry.Level > m_LogLevel)
                {
                    MostSevereLogEntry = (CLogEntryParameter)mostSevereLogEntry;
                    recomputeFields();
                }
            }

        }

        /// <summary>
        /// Any property change on the chosen entry recopies all five fields, so edits to an entry
        /// already on screen reach the view.
        /// </summary>
        private void FirstWarningOrHigherLogEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            recomputeFields();
        }
        #endregion


        #region helper functions

        protected void recomputeFields()
        {
            // Scans the collection only when no entry has been chosen yet; an empty collection
            // gives null, and the fields keep their empty defaults.
            if (MostSevereLogEntry == null)
            {
                MostSevereLogEntry = (CLogEntryParameter) CLogEntryBase.MostSevereLogEntry(LogEntries);
                if (MostSevereLogEntry == null) return;
            }

            Expected = MostSevereLogEntry.Expected;
            Actual = MostSevereLogEntry.Actual;
            Title = MostSevereLogEntry.Title;
            Message = MostSevereLogEntry.Message;
            // Level is copied last, so IsExpanded and the LogLevel notification follow the text
            // fields.
            LogLevel = MostSevereLogEntry.Level;
        }

        public virtual void Dispose()
        {
            // Detaches through the same virtual LogEntries used in the constructor, so a
            // subclass's filtered collection is the one released.
            LogEntries.CollectionChanged -= LogEntries_CollectionChanged;

            TreeNode = null;
            ParentNode = null;
            MostSevereLogEntry = null;
        }
        #endregion

    }
}
