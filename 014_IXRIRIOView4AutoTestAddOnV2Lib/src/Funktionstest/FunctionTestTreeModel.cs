/*
 * Models a tree of function tests for data binding and rolls test results and run times up the
 * tree. Each node raises PropertyChanged so bound views refresh, and it re-announces the computed
 * description whenever the error text, the duration or the selection changes. setNewStatus passes
 * Fail and a first Success up to the parent and keeps a per-parent count of failing children, so
 * the parent returns to NoState only when that count reaches zero. setTestStartDateTime and
 * setTestEndDateTime bracket a run, and each one adjusts the parent's duration. A small extension
 * class merges execution statuses by keeping the larger enum value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// Merging keeps whichever EExecutionStatus has the higher underlying enum value, so the enum's
    /// declaration order decides which state wins.
    /// </summary>
    public static class EExecutionStatusExtension
    {
        /// <summary>
        /// Returns newStatus only when it compares greater; on a tie the current value comes back
        /// unchanged.
        /// </summary>
        public static EExecutionStatus Merge(this EExecutionStatus currentStatus, EExecutionStatus newStatus)
        {
            if (newStatus > currentStatus)
            {
                return newStatus;
            }
            return currentStatus;
        }

        public static EExecutionStatus MergeMultipleExecutionStatus(this EExecutionStatus currentStatus, EExecutionStatus newStatus,
            params EExecutionStatus[] newStatusRest)
        {
            // Puts all arguments into one sequence and takes Max, which gives the same result as
            // chaining Merge over them. With an empty rest array it equals Merge(currentStatus,
            // newStatus).
            return (new List<EExecutionStatus>() { currentStatus, newStatus }).Concat(newStatusRest).Max();
        }
    }

    /// <summary>
    /// One node of the test tree. The constructor only stores the parent reference and does not add
    /// the node to the parent's Children, so the caller must do that separately.
    /// </summary>
    public class CFunctionTestXML : INotifyPropertyChanged
    {
        public enum MyTestStatus
        {
            NoState,
            Fail,
            Success,
        }

        /// <summary>
        /// An ObservableCollection, so bound tree views see children being added or removed;
        /// Children has only a getter, so the list instance itself stays the same.
        /// </summary>
        private IList<CFunctionTestXML> m_children = new ObservableCollection<CFunctionTestXML>();

        private bool m_isSelected;
        private string m_strDescription = string.Empty;
        private string m_strErrorText = string.Empty;
        private MyTestStatus m_status;
        private TimeSpan m_testDuration;
        /// <summary>
        /// Must be assigned before mantisEntries or requirements is used, because both read and
        /// write through it and the constructor leaves it null.
        /// </summary>
        public CTestConfiguration TestData;

        public IList<CFunctionTestXML> Children
        {
            get
            {
                return m_children;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so setters of its inputs raise a change for "description" instead
        /// of updating it; m_strDescription only keeps the last result.
        /// </summary>
        public string description
        {
            get
            {
                // Example: 1 hour 2 minutes 3 seconds formats as "Testdauer: 0.01:02:03
                // d.h:min:sec", while a zero duration adds nothing.
                string strOptionalTestDuration = TestDuration == TimeSpan.Zero
                    ? string.Empty
                    : "Testdauer: " + TestDuration.ToString(@"d\.hh\:mm\:ss") + " d.h:min:sec";

                // The newline is added only when there is error text, so a node without an error
                // shows just the duration line, and a fresh node shows an empty string.
                m_strDescription = string.Format("{0}{1}{2}", errorText,
                    string.IsNullOrEmpty(errorText) ? string.Empty : "\n", strOptionalTestDuration);
                return m_strDescription;
            }
        }

        public string errorText
        {
            get
            {
                return m_strErrorText;
            }

            set
            {
                // Equal values raise nothing. The event names "description" because that is the
                // bound text derived from the error.
                if (value != m_strErrorText)
                {
                    m_strErrorText = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("description"));
                    }
                }
            }
        }

        public int FailedChildrenCounter { get; set; }

        public string fullName { get; private set; }

        public int howManyChildrensAreTests { get; set; }

        public string id { get; set; }

        public bool isSelected
        {
            get
            {
                return m_isSelected;
            }

            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("isSelected"));
                        // Only selecting re-announces description, not deselecting, so a detail
                        // view shows the current text of the newly selected node.
                        if (value)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs("description"));
                        }
                    }
                }
            }
        }

        public bool? loadSuccesfull { get; set; }

        public string[] mantisEntries
        {
            get
            {
                return TestData.mantisEntries;
            }

            set
            {
                TestData.mantisEntries = value;
            }
        }

        public string name { get; set; }

        public CFunctionTestXML parent { get; set; }

        public string[] requirements
        {
            get
            {
                return TestData.requirements;
            }

            set
            {
                TestData.requirements = value;
            }
        }

        public MyTestStatus status
        {
            get
            {
                return m_status;
            }

            // Private: status changes only through setNewStatus, which keeps the parent's failure
            // count in step.
            private set
            {
                if (value != m_status)
                {
                    m_status = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("status"));
                    }
                }
            }
        }

        public TimeSpan TestDuration
        {
            get
            {
                return m_testDuration;
            }

            // Raises "description" because the duration text is part of it; only the start/end and
            // add/sub methods change it.
            private set
            {
                if (value != m_testDuration)
                {
                    m_testDuration = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("description"));
                    }
                }
            }
        }

        public DateTime TestEndDateTime { get; private set; }

        public string TestResultOnSuccess { get; set; }

        public DateTime TestStartDateTime { get; private set; }

        /// <summary>
        /// a_name must not be null, because Contains is called on it at once. FailedChildrenCounter
        /// starts at zero.
        /// </summary>
        public CFunctionTestXML(string a_id, string a_name, CFunctionTestXML a_parent)
        {
            fullName = a_name;
            loadSuccesfull = null;
            if (fullName.Contains(".xml"))
            {
                // Splitting on both '.' and '\\' leaves the base name and the extension as the
                // last two pieces. Example: "C:\tests\a.xml" gives "C:", "tests", "a", "xml", so
                // name becomes "a.xml"; "a.b.xml" would give "b.xml".
                string[] helpUnicodeString = fullName.Split(new string[] { ".", "\\" }, StringSplitOptions.None);
                name = helpUnicodeString[helpUnicodeString.Length - 2] + "." + helpUnicodeString[helpUnicodeString.Length - 1];
            }
            else
            {
                name = fullName;
            }
            id = a_id;
            parent = a_parent;
            FailedChildrenCounter = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The parent is updated before status is assigned at the end, because the counter logic
        /// compares this node's old status with the new one.
        /// </summary>
        public void setNewStatus(MyTestStatus a_newStatus)
        {
            if (parent != null)
            {
                if (a_newStatus == MyTestStatus.Fail)
                {
                    parent.setNewStatus(MyTestStatus.Fail);
                    // Counts this child only on its change into Fail, so setting Fail twice adds
                    // one. The parent call above still runs each time, and the recursion reaches
                    // the root.
                    if (status != MyTestStatus.Fail)
                    {
                        parent.FailedChildrenCounter++;
                    }
                }
                else if (a_newStatus == MyTestStatus.Success && parent.status == MyTestStatus.NoState)
                {
                    // Success only lifts a parent that has no result yet; a failed parent stays
                    // Fail even when other children pass.
                    parent.setNewStatus(MyTestStatus.Success);
                }
                else if (a_newStatus == MyTestStatus.NoState)
                {
                    // Resetting a failed child removes it from the count. Example: two failed
                    // children give a count of 2; resetting one leaves 1 and the parent stays
                    // Fail, and resetting the second reaches 0, which resets the parent too and
                    // cascades upward.
                    if (status == MyTestStatus.Fail)
                    {
                        parent.FailedChildrenCounter--;
                    }

                    if (parent.FailedChildrenCounter == 0)
                    {
                        parent.setNewStatus(MyTestStatus.NoState);
                    }
                }
            }
            status = a_newStatus;
        }

        /// <summary>
        /// Needs a non-null parent whenever the node already carries a duration, because that
        /// duration is then passed to the parent.
        /// </summary>
        public void setTestStartDateTime()
        {
            TestStartDateTime = DateTime.Now;
            // A previous run's duration is taken off the parent, so a rerun replaces its share
            // instead of adding to it. Example: after a 30-second run, the parent loses those 30
            // seconds here and gets the new duration back in setTestEndDateTime.
            if (TestDuration.Seconds != 0 || TestDuration.Minutes != 0)
            {
                parent.subTestDuration(TestDuration);
            }
        }

        public void setTestEndDateTime()
        {
            TestEndDateTime = DateTime.Now;
            // A start time that was never set is default(DateTime), whose year is 1, so this check
            // skips the duration when setTestStartDateTime was not called.
            if (TestStartDateTime.Year == DateTime.Now.Year)
            {
                TestDuration = TestEndDateTime - TestStartDateTime;
                // Updates only the direct parent: addTestDuration does not pass the value further
                // up, so grandparents are not changed from here. A non-null parent is needed.
                parent.addTestDuration(TestDuration);
            }
        }

        /// <summary>
        /// Goes through the TestDuration setter, so bound views get a "description" change.
        /// </summary>
        public void addTestDuration(TimeSpan a_duration)
        {
            TestDuration += a_duration;
        }

        public void subTestDuration(TimeSpan a_duration)
        {
            TestDuration -= a_duration;
        }
    }
}
