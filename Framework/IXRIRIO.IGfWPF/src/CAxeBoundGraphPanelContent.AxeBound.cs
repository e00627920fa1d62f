using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CAxeBoundGraphPanelContent
    {
        private CAxeBound m_axeBound;

        /// <summary>
        /// The axes of a data core to draw against: the content then uses the screen axis cores
        /// that all screens share for them.
        /// </summary>
        public CAxeBound axeBound
        {
            get { return m_axeBound; }
            set
            {
                if (m_axeBound != null)
                {
                    m_axeBound.PropertyChanged -= axeBound_PropertyChanged;
                }
                m_axeBound = value;
                if (m_axeBound != null)
                {
                    m_axeBound.PropertyChanged += axeBound_PropertyChanged;
                }
                axeBound_PropertyChanged(this, null);
            }
        }

        private void axeBound_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            xAxeCore = CAxeCore.getSharedAxeCore(m_axeBound?.xAxeCore);
            yAxeCore = CAxeCore.getSharedAxeCore(m_axeBound?.yAxeCore);
        }
    }
}
