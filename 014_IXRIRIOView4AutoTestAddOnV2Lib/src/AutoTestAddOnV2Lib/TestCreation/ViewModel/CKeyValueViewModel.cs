/*
 * Wraps a CKeyValueData so a view can bind to its key and value, raising a change notification
 * whenever a property is set. Tooltip text and a count are display state kept only in this view
 * model, while Key and Value read and write straight through to the wrapped data object.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public class CKeyValueViewModel : IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM.NotificationObject
    {

        /// <summary>
        /// Key and Value go through this object, so replacing it via KeyValueData raises only
        /// "KeyValueData" and not "Key" or "Value".
        /// </summary>
        private CKeyValueData m_keyValueData;

        private string m_ToolTipText = "";

        private uint m_Count = 0;

        /// <summary>
        /// Key
        /// </summary>
        public string Key
        {
            get { return m_keyValueData.Key; }
            set
            {
                m_keyValueData.Key = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        public string Value
        {
            get { return m_keyValueData.Value; }
            set
            {
                m_keyValueData.Value = value;
                OnPropertyChanged("Value");
            }
        }

        public string ToolTipText
        {
            get { return m_ToolTipText; }
            set
            {
                m_ToolTipText = value;
                OnPropertyChanged("ToolTipText");
            }
        }

        public uint Count
        {
            get { return m_Count; }
            set
            {
                m_Count = value;
                OnPropertyChanged("Count");
                // CountText is computed from Count, so it is notified here as well, or its
                // bindings would show a stale value.
                OnPropertyChanged("CountText");
            }
        }

        /// <summary>
        /// Shows one more than Count: Count 0 gives "x1", and Count 2 gives "x3".
        /// </summary>
        public string CountText { get { return $"x{Count+1}"; } }

        public CTestBase? Child { get; private set; }
        /// <summary>
        /// Child can only be set by the constructor, so this stays fixed for the object's lifetime.
        /// </summary>
        public bool FromChild { get { return Child != null; } }

        public CKeyValueData KeyValueData
        {
            get { return m_keyValueData; }
            set
            {
                m_keyValueData = value;
                OnPropertyChanged("KeyValueData");
            }
        }

        public CKeyValueViewModel(CKeyValueData keyValueData, CTestBase? a_Child = null)
        {
            m_keyValueData = keyValueData;
            Child = a_Child;
        }


    }
}
