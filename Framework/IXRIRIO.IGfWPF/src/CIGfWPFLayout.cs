using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The shape of the graph area: graphAspectRatio (width to height; NaN: as the control is laid
    /// out) keeps the area in that ratio, centred in the room it has; isIsotrope shows a unit of
    /// the first y axis as long as a unit of the first x axis (the y range follows the x range).
    /// </summary>
    public partial class CIGfWPF
    {
        private double m_fGraphAspectRatio = double.NaN;
        private bool m_bIsIsotrope;

        public double graphAspectRatio
        {
            get { return m_fGraphAspectRatio; }
            set { m_fGraphAspectRatio = value; layoutGraphArea(); }
        }

        public bool isIsotrope
        {
            get { return m_bIsIsotrope; }
            set { m_bIsIsotrope = value; layoutGraphArea(); }
        }

        public bool isLegendAreaVisible
        {
            get { return legendAreaStackPanel.Visibility == Visibility.Visible; }
            set { legendAreaStackPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Whether the user may change the width of the legend area; this control gives it the
        /// fixed width legendAreaWidth, so the user never resizes it.
        /// </summary>
        public bool isLegendAreaResizeable { get; set; }

        /// <summary>
        /// Whether the user may open a dialog to set an axis' range; this control has no such
        /// dialog, its ranges are set with the tool bar.
        /// </summary>
        public bool allowEditAxeDialog { get; set; }

        /// <summary>
        /// Shows the absolute range on the y axes that are not locked, and on the x axes too when
        /// a_bWithXAxes (and they are not locked).
        /// </summary>
        public void zoomMax(bool a_bWithXAxes)
        {
            if (a_bWithXAxes && !toolbar.isXLocked)
            {
                foreach (CXAxe xAxe in XAxes)
                {
                    xAxe.zoomAll();
                }
            }
            if (!toolbar.isYLocked)
            {
                foreach (CYAxe yAxe in YAxes)
                {
                    yAxe.zoomAll();
                }
            }
            layoutGraphArea();
        }

        private void toolbar_zoomDefaultEvent(object sender, EventArgs e)
        {
            if (!toolbar.isXLocked)
            {
                foreach (CXAxe xAxe in XAxes)
                {
                    zoomDefault(xAxe);
                }
            }
            if (!toolbar.isYLocked)
            {
                foreach (CYAxe yAxe in YAxes)
                {
                    zoomDefault(yAxe);
                }
            }
            layoutGraphArea();
        }

        private static void zoomDefault(CAxe a_axe)
        {
            a_axe.currentMin = a_axe.defaultMin;
            a_axe.currentRange = a_axe.defaultRange;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo a_sizeInfo)
        {
            base.OnRenderSizeChanged(a_sizeInfo);
            Dispatcher.BeginInvoke(new Action(layoutGraphArea), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void layoutGraphArea()
        {
            FrameworkElement room = m_graphArea.Parent as FrameworkElement;
            if (room == null || room.ActualWidth <= 2.0 || room.ActualHeight <= 2.0)
            {
                return;
            }
            double fWidth = room.ActualWidth - 2.0;
            double fHeight = room.ActualHeight - 2.0;
            if (!double.IsNaN(m_fGraphAspectRatio) && m_fGraphAspectRatio > 0.0)
            {
                fWidth = Math.Min(fWidth, fHeight * m_fGraphAspectRatio);
                fHeight = fWidth / m_fGraphAspectRatio;
                m_graphArea.Width = fWidth;
                m_graphArea.Height = fHeight;
            }
            else
            {
                m_graphArea.Width = double.NaN;
                m_graphArea.Height = double.NaN;
            }
            if (m_bIsIsotrope && XAxes.Count > 0 && YAxes.Count > 0 && fWidth > 0.0)
            {
                double fYRange = XAxes[0].currentRange * fHeight / fWidth;
                if (Math.Abs(YAxes[0].currentRange - fYRange) > 1e-9 * Math.Max(1.0, fYRange))
                {
                    YAxes[0].currentRange = fYRange;
                }
            }
        }
    }
}
