/*
 * Wraps one test, held as a CWrapperTestBase with a working and an original CTestBase copy, as a
 * bindable tree node whose IsChanged flag tracks whether the two copies differ. Tree-facing
 * properties such as caption, icon, repetitions and start/stop raise property-change
 * notifications, and many updates are forwarded to the IMainViewModel. After AddToChangeHandler,
 * change events on the working copy reach DoDataChanged through OnWorkingDataChanged;
 * DoDataChanged re-evaluates the flag and refreshes the main view model. ConfirmData commits the
 * working data into the original. m_refTest must be assigned before most members run, because they
 * dereference it directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestTree.Utilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
    public abstract class DataObjectBase : NotificationObject, IExtendedTreeView
    {
        /// <summary>
        /// Several members reach this through ?. and so tolerate null, but AddToContextMenu and
        /// CheckChangedExt(true) dereference it directly.
        /// </summary>
        protected IMainViewModel m_instMainViewModel = null;

        public DataObjectBase(IMainViewModel a_instMainViewModel)
        {
            m_instMainViewModel = a_instMainViewModel;
        }
        
        /// <summary>
        /// Stays null here and is assigned elsewhere; every data-related member reads through it.
        /// </summary>
        protected CWrapperTestBase m_refTest = null;
        /// <summary>
        /// Assigns the fields directly, so no change notifications fire on the target, and the
        /// target ends up sharing the same CWrapperTestBase reference as this instance.
        /// </summary>
        protected void CopyTo(DataObjectBase a_inst)
        {
            a_inst.m_IsRoot = m_IsRoot;
            a_inst.m_bIsInvalid = m_bIsInvalid;
            a_inst.m_IsChanged = m_IsChanged;
            a_inst.m_uiStartStop = m_uiStartStop;
            a_inst.m_bIsDummy = m_bIsDummy;
            a_inst.m_refTest = m_refTest;
        }

        /// <summary>
        /// Each working-data change recomputes IsChanged first, then refreshes the properties that
        /// depend on the changed field, and finally asks the main view model for a full update; any
        /// exception in this chain is caught and dropped.
        /// </summary>
        protected virtual void DoDataChanged(CTestBase.DataChangedArgs a_args)
        {
            DateTime tmStart = DateTime.Now;
            try
            {                
                // Goes through the setter, so the global test-data event fires even when the value
                // does not change.
                IsChanged = !IsWorkingAndOriginalEqual();
                switch (a_args.PropertyName)
                {
                    case "repetitions":
                        // The parent control is told which test changed; the new value is then
                        // read back through the Repetitions getter.
                        m_instMainViewModel?.UpdateRepetitionInParent4Compatibility(IdentTestExt);
                        OnPropertyChanged("Repetitions");
                        break;
                    case "testName":
                    case "testNameFix":
                        OnPropertyChanged("Caption");
                        break;
                }
                m_instMainViewModel?.Update(MainViewModel.UpdateFlags.All);
            }
            catch
            {
            }
            TimeSpan ts = (DateTime.Now - tmStart);
        }

        /// <summary>
        /// Clears the flag without comparing the copies, but still runs the setter's global event.
        /// </summary>
        public void Reset_FlagIsChanged()
        {
            IsChanged = false;
        }

        public bool CheckChanged()
        {
            IsChanged = !IsWorkingAndOriginalEqual();
            return IsChanged;
        }
        /// <summary>
        /// Returns true as soon as this node's own data differs; sub-tests are consulted only when
        /// a_CheckSubObjects is true, otherwise the result is false.
        /// </summary>
        public bool CheckChangedExt(bool a_CheckSubObjects = false)
        {
            if (CheckChanged()) return true;
            return a_CheckSubObjects ? m_instMainViewModel.CheckChangedSubTestsFrom(this) : false;
        }
        /// <summary>
        /// The base returns null; any real cloning must come from an override.
        /// </summary>
        public virtual DataObjectBase Clone()
        {
            return null;
        }

        //entry point to check if WorkingData or OriginalData have changed
        public bool IsWorkingAndOriginalEqual()
        {
            return m_refTest.IsWorkingAndOriginalEqual();
        }
        public virtual bool ApplyChanges()
        {
            return m_refTest.ApplyChanges();
        }

        public virtual ContextMenu CreateContextMenu()
        {
            return null;
        }
        /// <summary>
        /// Appends a separator and a "show in folder" item to the given menu and returns how many
        /// controls were added, which is 2.
        /// </summary>
        public int AddToContextMenu(ContextMenu m_cm)
        {
            List<Control> allControls = new List<Control>();

            allControls.Add(new Separator());

            MenuItem mi_openInExplorer = new MenuItem { Header = m_instMainViewModel.GetString("strTestShowInFolder") };
            mi_openInExplorer.Click += Mi_openTestFolder_Click;
            allControls.Add(mi_openInExplorer);

            foreach (Control c in allControls) { m_cm.Items.Add(c); }
            return allControls.Count;
        }

        /// <summary>
        /// Does nothing unless IsChanged. The commit is accepted only when the copies differed
        /// beforehand (a false), ApplyChanges reports success (b true) and the copies compare equal
        /// afterwards (d true). For example, if ApplyChanges returns true but the copies still
        /// differ, d is false, the method throws and IsChanged stays true.
        /// </summary>
        public virtual void ConfirmData()
        {
            if (IsChanged)
            {
                bool a = IsWorkingAndOriginalEqual();
                bool b = ApplyChanges();
                // The original's conversion log is cleared between the apply step and the second
                // comparison.
                m_refTest.RefOriginalBase.ConversionLog.Clear();
                bool d = IsWorkingAndOriginalEqual();
                if (!(!a && b && d))
                    throw new Exception("confirm Data [" + Caption + "] fails");
                IsChanged = false;
                DataRoot.Header.IsOutdated = false;
                DataRoot.Header.IsIdentTestChanged = false;
            }
        }

        /// <summary>
        /// Calls must be paired with RemoveFromChangeHandler; calling this twice subscribes the
        /// handler twice.
        /// </summary>
        public virtual void AddToChangeHandler()
        {
            m_refTest.RefWorkingBase.OnDataChanged += new Action<CTestBase.DataChangedArgs>(OnWorkingDataChanged);
        }
        public virtual void RemoveFromChangeHandler() 
        {
            // Removal works because delegates created from the same method and target compare
            // equal.
            m_refTest.RefWorkingBase.OnDataChanged -= new Action<CTestBase.DataChangedArgs>(OnWorkingDataChanged);
        }
        /// <summary>
        /// Shows the DataRoot file name without its extension, and falls back to the type name when
        /// DataRoot is null.
        /// </summary>
        public override string ToString()
        {
            var inst = DataRoot;
            if (inst != null)
                return System.IO.Path.GetFileNameWithoutExtension(inst.FileName);
            return base.ToString();
        }
        /// <summary>
        /// A node counts as root when no parent test control is found for IdentTestExt; a null main
        /// view model also yields true.
        /// </summary>
        public virtual bool IsRootV2
        {
            get
            {
                var insttc = m_instMainViewModel?.GetParentTestControlDataObject(IdentTestExt);
                return insttc == null;
            }
        }

        public Guid Identification { get { return m_refTest.Identification; } }
        public string IdentTestExt { get { return m_refTest.IdentTestExt; } }

        public CWrapperTestBase DataBase { get { return m_refTest; } }

        private bool m_IsRoot = false;
        public bool IsRoot
        {
            get
            {
                return m_IsRoot;
            }
            set
            {
                if (m_IsRoot != value)
                {
                    m_IsRoot = value;
                    OnPropertyChanged("IsRoot");
                }
            }
        }

        public string Caption
        {
            get
            {
                // When NameFix is set, the caption comes from the file name rather than the header
                // name.
                if ((m_refTest.RefWorkingBase.Header.NameFix))
                    return m_refTest.RefWorkingBase == null ? "???" : System.IO.Path.GetFileNameWithoutExtension(m_refTest.RefWorkingBase.FileName);
                return m_refTest.RefWorkingBase == null ? "???" : m_refTest.RefWorkingBase.Header.Name;
            }
            set
            {
                // With NameFix set, assignments are ignored, and a notification is raised only
                // when the name actually changes.
                if (!m_refTest.RefWorkingBase.Header.NameFix)
                {
                    var working = m_refTest.RefWorkingBase != null && m_refTest.RefWorkingBase.Header != null ? m_refTest.RefWorkingBase.Header : null;
                    if (working.Name != value)
                    {
                        working.Name = value;
                        OnPropertyChanged("Caption");
                    }
                }
            }
        }

        private bool m_IsChanged = false;
        /// <summary>
        /// PropertyChanged for IsChanged fires only on a real change. The global event always fires
        /// with the working copy, and the description is refreshed only when the flag is true.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return m_IsChanged;
            }
            set
            {
                if (m_IsChanged != value)
                {
                    m_IsChanged = value;
                    OnPropertyChanged("IsChanged");
                }
                CGlobalEventsProvider.Instance.InvokeTestDataChanged(WorkingCopy, value);
                if (m_IsChanged)
                    OnPropertyChanged("IsChangedDescription");
            }
        }
        public string IsChangedDescription
        {
            get
            {
                // The text comes from the original copy, not the working one.
                return m_refTest.RefOriginalBase == null ? "???" : m_refTest.RefOriginalBase.DifferenceDescription;
            }
        }

        private bool m_bIsInvalid = false;
        public bool IsInvalid
        {
            get
            {
                return m_bIsInvalid;
            }
            set
            {
                if (m_bIsInvalid != value)
                {
                    m_bIsInvalid = value;
                    OnPropertyChanged("IsInvalid");
                    OnPropertyChanged("UsedTreeIcon");
                }
            }
        }

        private bool m_bIsDummy = false;
        public bool IsDummy
        {
            get
            {
                return m_bIsDummy;
            }
            set
            {
                if (m_bIsDummy != value)
                {
                    m_bIsDummy = value;
                    OnPropertyChanged("UsedTreeIcon");
                }
            }
        }
        /// <summary>
        /// Icon index: 3 for dummy, which takes precedence, then 2 for invalid and 1 otherwise; for
        /// example, a dummy that is also invalid gives 3.
        /// </summary>
        public int UsedTreeIcon
        {
            get
            {
                if (IsDummy == true) return 3;
                return IsInvalid ? 2 : 1;
            }
        }

        /// <summary>
        /// The value comes from the parent test control's list entry for this test and falls back
        /// to 1 when there is no parent or no stored value; the setter discards assignments.
        /// </summary>
        public uint Repetitions
        {
            get
            {
                var tc = m_instMainViewModel?.GetParentTestControlDataObject(IdentTestExt);
                if(tc != null)
                {
                    var rep =tc.GetRepetitionInTestList(IdentTestExt);
                    if(rep != null)
                        if(rep.HasValue)
                            return rep.Value;
                }
                return 1;
            }
            set
            {
            }
        }

        public CTestBase DataRoot
        {
            // Prefers the working copy and uses the original only when no working copy exists.
            get { return m_refTest.RefWorkingBase == null ? m_refTest.RefOriginalBase : m_refTest.RefWorkingBase; }
        }
        public CTestBase WorkingCopy
        {
            get { return m_refTest.RefWorkingBase; }
        }

        protected void OnWorkingDataChanged(CTestBase.DataChangedArgs a_args)
        {
            DoDataChanged(a_args);
        }

        public void DoPropertyChanged(string a_Property)
        {
            OnPropertyChanged(a_Property);
        }

        private void Mi_openTestFolder_Click(object sender, RoutedEventArgs e)
        {
            string strFileNamePath = DataRoot.FileName;
            // /select opens Explorer with the file highlighted, and the path is quoted so spaces
            // survive.
            System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", strFileNamePath));
        }

        public enum StateStartStop
        {
            None = 0,
            Start = 1,
            Stop = 2,
        }
        /// <summary>
        /// Also carried over by CopyTo.
        /// </summary>
        private StateStartStop m_uiStartStop = StateStartStop.None;
        public StateStartStop DefStartStop
        {
            get { return m_uiStartStop; }
            set
            {
                if (m_uiStartStop != value)
                {
                    m_uiStartStop = value;
                    OnPropertyChanged("DefStartStop");
                    OnPropertyChanged("IsDefStartStop");
                }
            }
        }
        /// <summary>
        /// return true, if start or stop is defined
        /// </summary>
        public bool IsDefStartStop
        {
            get
            {
                // True only for Start or Stop; None, or any value cast outside 1..2, gives false.
                return (m_uiStartStop > StateStartStop.None) && (m_uiStartStop <= StateStartStop.Stop);
            }
        }
    }
}
