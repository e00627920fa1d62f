using System;
using System.Windows;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Content of a graph panel drawn in the current ranges of an x and a y axis; it draws again
    /// whenever one of its axes changes.
    /// </summary>
    public partial class CAxeBoundGraphPanelContent : FrameworkElement
    {
        private CAxeCore m_xAxeCore;
        private CAxeCore m_yAxeCore;

        public CAxeBoundGraphPanelContent()
        {
            ClipToBounds = true;
        }

        public CAxeCore xAxeCore
        {
            get { return m_xAxeCore; }
            set { rebind(ref m_xAxeCore, value); }
        }

        public CAxeCore yAxeCore
        {
            get { return m_yAxeCore; }
            set { rebind(ref m_yAxeCore, value); }
        }

        /// <summary>
        /// The screen position of a value pair; y grows upwards.
        /// </summary>
        protected Point toScreen(double a_fX, double a_fY)
        {
            return new Point(
                (a_fX - m_xAxeCore.currentMin) / m_xAxeCore.currentRange * ActualWidth,
                ActualHeight - (a_fY - m_yAxeCore.currentMin) / m_yAxeCore.currentRange * ActualHeight);
        }

        /// <summary>
        /// True when both axes are set and show a range, so that toScreen can be used.
        /// </summary>
        protected bool canDraw
        {
            get { return m_xAxeCore != null && m_yAxeCore != null && m_xAxeCore.currentRange > 0.0 && m_yAxeCore.currentRange > 0.0; }
        }

        private void rebind(ref CAxeCore a_axeCore, CAxeCore a_newAxeCore)
        {
            if (a_axeCore != null)
            {
                a_axeCore.axeChangedEvent -= axeCore_axeChangedEvent;
            }
            a_axeCore = a_newAxeCore;
            if (a_axeCore != null)
            {
                a_axeCore.axeChangedEvent += axeCore_axeChangedEvent;
            }
            InvalidateVisual();
        }

        private void axeCore_axeChangedEvent(object sender, EventArgs e)
        {
            InvalidateVisual();
        }
    }
}
