using IXRIRIO.Common;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// View model of the event log's head control.
    /// </summary>
    public class CEventLoggingControlViewModel : CNotifyPropertyChangedObject
    {
        private bool m_bIsFilterActive;

        /// <summary>True while the list shows only the events that match the filter text.</summary>
        public bool isFilterActive
        {
            get { return m_bIsFilterActive; }
            set { setProperty(ref m_bIsFilterActive, value); }
        }
    }
}
