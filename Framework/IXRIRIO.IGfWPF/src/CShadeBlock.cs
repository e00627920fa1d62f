using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A rectangle between two points in axis values, filled with a colour gradient from
    /// startColor to endColor in the direction colorAngle (degrees: 0 left to right, 90 bottom to
    /// top); as a line (isLine) the straight line from startPoint to endPoint in startColor.
    /// </summary>
    public partial class CShadeBlock : CAxeBoundGraphPanelContent
    {
        private Point m_startPoint;
        private Point m_endPoint;
        private Color m_startColor = Colors.LightGray;
        private Color m_endColor = Colors.LightGray;
        private double m_fColorAngle;
        private bool m_bIsLine;

        public Point startPoint
        {
            get { return m_startPoint; }
            set { m_startPoint = value; InvalidateVisual(); }
        }

        public Point endPoint
        {
            get { return m_endPoint; }
            set { m_endPoint = value; InvalidateVisual(); }
        }

        public Color startColor
        {
            get { return m_startColor; }
            set { m_startColor = value; InvalidateVisual(); }
        }

        public Color endColor
        {
            get { return m_endColor; }
            set { m_endColor = value; InvalidateVisual(); }
        }

        public double colorAngle
        {
            get { return m_fColorAngle; }
            set { m_fColorAngle = value; InvalidateVisual(); }
        }

        public bool isLine
        {
            get { return m_bIsLine; }
            set { m_bIsLine = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (!canDraw)
            {
                return;
            }
            Point start = toScreen(m_startPoint.X, m_startPoint.Y);
            Point end = toScreen(m_endPoint.X, m_endPoint.Y);
            if (m_bIsLine)
            {
                a_drawingContext.DrawLine(new Pen(new SolidColorBrush(m_startColor), 1.0), start, end);
                return;
            }
            // the angle counts upwards as the axes do; WPF's y grows downwards
            LinearGradientBrush brush = new LinearGradientBrush(m_startColor, m_endColor, -m_fColorAngle);
            a_drawingContext.DrawRectangle(brush, null, new Rect(start, end));
        }
    }
}
