using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Grid lines at the scale marks of its axes (the marks the axes of the same length show).
    /// </summary>
    public partial class CGrid : CAxeBoundGraphPanelContent
    {
        private Brush m_foreground = Brushes.LightGray;
        private bool m_bShowXGrid = true;
        private bool m_bShowYGrid = true;

        public Brush foreground
        {
            get { return m_foreground; }
            set { m_foreground = value; InvalidateVisual(); }
        }

        public bool showXGrid
        {
            get { return m_bShowXGrid; }
            set { m_bShowXGrid = value; InvalidateVisual(); }
        }

        public bool showYGrid
        {
            get { return m_bShowYGrid; }
            set { m_bShowYGrid = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // A null brush draws no grid at all.
            if (!canDraw || m_foreground == null)
            {
                return;
            }
            Pen pen = new Pen(m_foreground, 1.0);
            if (m_bShowXGrid)
            {
                foreach (double fX in xAxeCore.getScaleValues(CAxe.getMarkCount(ActualWidth)))
                {
                    // For a vertical line only the screen x matters; currentMin just gives
                    // toScreen a y.
                    double fScreenX = toScreen(fX, yAxeCore.currentMin).X;
                    a_drawingContext.DrawLine(pen, new Point(fScreenX, 0.0), new Point(fScreenX, ActualHeight));
                }
            }
            if (m_bShowYGrid)
            {
                foreach (double fY in yAxeCore.getScaleValues(CAxe.getMarkCount(ActualHeight)))
                {
                    // For a horizontal line only the screen y matters; currentMin just gives
                    // toScreen an x.
                    double fScreenY = toScreen(xAxeCore.currentMin, fY).Y;
                    a_drawingContext.DrawLine(pen, new Point(0.0, fScreenY), new Point(ActualWidth, fScreenY));
                }
            }
        }
    }
}
