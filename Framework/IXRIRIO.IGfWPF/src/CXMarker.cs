using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A vertical line at an x value of the graph panel.
    /// </summary>
    public class CXMarker : CAxeBoundGraphPanelContent
    {
        private double m_fX;

        public double x
        {
            get { return m_fX; }
            set { m_fX = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (!canDraw)
            {
                return;
            }
            double fScreenX = toScreen(m_fX, yAxeCore.currentMin).X;
            a_drawingContext.DrawLine(new Pen(Brushes.Red, 1.0), new Point(fScreenX, 0.0), new Point(fScreenX, ActualHeight));
        }
    }
}
