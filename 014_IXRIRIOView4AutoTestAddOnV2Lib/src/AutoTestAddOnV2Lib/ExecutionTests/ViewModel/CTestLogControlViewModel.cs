/*
 * Summarises a whole control container in the test log tree by showing the most severe log entry
 * found anywhere beneath it. Construction first walks the nested containers depth-first to pick
 * that entry, then subscribes to PropertyChanged on every parameter of every test underneath. A
 * parameter reporting a new MostSevereLogEntry can replace the shown entry when its level is
 * higher, and property changes on the shown entry recopy the displayed fields. Dispose walks the
 * same tree to detach the parameter handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel
{
    public class CTestLogControlViewModel : CTestLogItemBaseViewModel, ITestLogTreeListViewModel, IDisposable
    {
        /// <summary>
        /// Root of the container tree walked by getTests and the listener helpers; it is set once,
        /// in the constructor.
        /// </summary>
        private CExecutionContainerControl m_ExecutionContainerControl;

        private string m_Expected = "";
        private string m_Actual = "";
        private string m_Title = "";
        private string m_Message = "";
        private ELogLevel m_LogLevel;

        /// <summary>
        /// Declared as a parameter entry because every entry yielded by getTests is a
        /// CLogEntryParameter.
        /// </summary>
        protected CLogEntryParameter m_MostSevereLogEntry;

        #region ITestLogTreeListViewModel

        public CLogEntryBase LogEntry
        {
            get { return m_MostSevereLogEntry; }
        }

        public ITestLogTreeListViewModel.ETestLogEntryType TestLogEntryType
        {
            get { return ITestLogTreeListViewModel.ETestLogEntryType.TestControl; }
        }

        #endregion

        #region MostSevereLogEntry

        public CLogEntryParameter MostSevereLogEntry
        {
            get { return m_MostSevereLogEntry; }
            set
            {
                // Same rule as the parameter row: the old entry is detached first, and a null
                // value only detaches without clearing the field.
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


        public CExecutionContainerControl ExecutionContainerControl
        {
            get { return m_ExecutionContainerControl; }
        }

        #region view model work

        public string Name
        {
            // Unlike the parameter row, the label comes straight from the container, with no tree
            // lookup.
            get { return m_ExecutionContainerControl.Name; }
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

        public ELogLevel LogLevel
        {
            get { return m_LogLevel; }
            set
            {
                if (m_LogLevel != value)
                {
                    m_LogLevel = value;
                    // Levels above INFO expand the node, so a control with a severe entry anywhere
                    // below it opens itself.
                    if (m_LogLevel > ELogLevel.INFO)
                    {
                        IsExpanded = true;
                    }

                    OnPropertyChanged("LogLevel");
                }
            }
        }

        public string Timestamp
        {
            get
            {
                // An unstarted control shows an empty timestamp, where the parameter row shows
                // "Not Run".
                return (m_ExecutionContainerControl.TestStartDateTime != DateTime.MinValue) ? m_ExecutionContainerControl.TestStartDateTime.ToString() : "";
            }
        }

        public TreeNode ParentNode { get; private set; }

        public TreeNode TreeNode { get; set; }

        #endregion

        #region constructor

        public CTestLogControlViewModel(CExecutionContainerControl a_ExecutionContainerControl, TreeNode a_Parent)
        {
            m_ExecutionContainerControl = a_ExecutionContainerControl;
            ParentNode = a_Parent;
            // recomputeFields runs before the listeners are attached, so the initial choice comes
            // from a full scan of the tree rather than from events.
            recomputeFields();
            addPropertyChangedListener(m_ExecutionContainerControl);
        }

        #endregion

        #region listeners

        private void ExecutionParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == null) return;

            // Only MostSevereLogEntry changes matter; the sender is cast to
            // CExecutionParameterBase, matching the objects addPropertyChangedListener subscribes
            // to.
            if (e.PropertyName == "MostSevereLogEntry")
            {
                CLogEntryParameter mostSevereLogEntry = ((CExecutionParameterBase)sender).MostSevereLogEntry;
                // Compares against the stored entry's level, not m_LogLevel. When nothing is
                // stored, the first non-null entry is taken; after that, only a strictly more
                // severe one is, so an equal-level entry from another parameter never replaces the
                // shown one.
                if (mostSevereLogEntry != null && (MostSevereLogEntry == null || mostSevereLogEntry.Level > MostSevereLogEntry?.Level))
                {
                    MostSevereLogEntry = mostSevereLogEntry;
                    recomputeFields();
                }
            }
        }

        /// <summary>
        /// Fires for any property of the shown entry and recopies all fields.
        /// </summary>
        private void FirstWarningOrHigherLogEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            recomputeFields();
        }

        #endregion

        #region helper functions

        /// <summary>
        /// Lazy recursive iterator that yields every log entry of every parameter in every test
        /// below c, depth-first in ExecutionContainers order. Because it is lazy, the
        /// InvalidCastException for a container that is neither a control nor a test is thrown only
        /// while the result is enumerated.
        /// </summary>
        private IEnumerable<CLogEntryParameter> getTests(CExecutionContainerBase c)
        {
            // is instance of program
            if (c is CExecutionContainerControl control)
            {
                foreach (CExecutionContainerBase subExecutionContainer in control.ExecutionContainers)
                {
                    foreach (CLogEntryParameter test in getTests(subExecutionContainer))
                    {
                        yield return test;
                    }
                }
            }
            else // is instance of test
            {
                if (!(c is CExecutionContainerTest executionContainerTest)) throw new InvalidCastException();
                foreach (CExecutionParameterBase testLogViewModelItem in executionContainerTest.AllExecutionParameters)
                {
                    foreach (CLogEntryParameter testLogViewModelItemLogEntry in testLogViewModelItem.LogEntries)
                    {
                        yield return testLogViewModelItemLogEntry;
                    }
                }
            }
        }

        private void recomputeFields()
        {
            // The full scan runs only when nothing has been chosen yet; an empty tree gives null,
            // and the fields stay at their defaults.
            if (MostSevereLogEntry == null)
            {
                IEnumerable<CLogEntryParameter> logEntries = getTests(m_ExecutionContainerControl);
                MostSevereLogEntry = (CLogEntryParameter)CLogEntryBase.MostSevereLogEntry(logEntries);
                if (MostSevereLogEntry == null) return;
            }

            Expected = MostSevereLogEntry.Expected;
            Actual = MostSevereLogEntry.Actual;
            Title = MostSevereLogEntry.Title;
            Message = MostSevereLogEntry.Message;
            // Level goes last, so the IsExpanded check sees the entry whose texts were just
            // copied.
            LogLevel = MostSevereLogEntry.Level;
        }



        /// <summary>
        /// Subscribes to the parameters rather than to their log collections, so this row learns
        /// about new entries only through each parameter's MostSevereLogEntry notification. Nested
        /// controls are handled by recursion, and the cast check throws on any other container
        /// kind.
        /// </summary>
        private void addPropertyChangedListener(CExecutionContainerControl control)
        {
            foreach (CExecutionContainerBase subExecutionContainer in control.ExecutionContainers)
            {
                if (subExecutionContainer is CExecutionContainerControl containerControl)
                {
                    // is instance of program
                    addPropertyChangedListener(containerControl);
                }
                else
                {
                    // is instance of test
                    if (!(subExecutionContainer is CExecutionContainerTest executionContainerTest)) throw new InvalidCastException();
                    foreach (CExecutionParameterBase testLogViewModelItem in executionContainerTest.AllExecutionParameters)
                    {
                        testLogViewModelItem.PropertyChanged += ExecutionParameter_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of addPropertyChangedListener; it must visit the same containers and parameters
        /// so every handler attached in the constructor is removed.
        /// </summary>
        private void removePropertyChangedListener(CExecutionContainerControl control)
        {
            foreach (CExecutionContainerBase subExecutionContainer in control.ExecutionContainers)
            {
                if (subExecutionContainer is CExecutionContainerControl containerControl)
                {
                    // is instance of program
                    removePropertyChangedListener(containerControl);
                }
                else
                {
                    // is instance of test
                    if (!(subExecutionContainer is CExecutionContainerTest executionContainerTest)) throw new InvalidCastException();
                    foreach (CExecutionParameterBase testLogViewModelItem in executionContainerTest.AllExecutionParameters)
                    {
                        testLogViewModelItem.PropertyChanged -= ExecutionParameter_PropertyChanged;
                    }
                }
            }
        }

        public void Dispose()
        {
            // Walks the container tree as it is now to detach the parameter handlers before
            // dropping the node references.
            removePropertyChangedListener(m_ExecutionContainerControl);

            TreeNode = null;
            ParentNode = null;
        }

        #endregion


    }
}
