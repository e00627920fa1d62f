using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

using DashStyle = IXRIRIO.SSGUIF.DashStyle;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A line through the points of a data core, in the current ranges of its axes. An invisible
    /// point breaks the line. The pulse styles draw steps (a value holds until the next point),
    /// the styles "with draw points" mark each point with a cross in drawPointColor. The graph draws
    /// again when its data core reports new data (dataUpdated).
    /// </summary>
    public partial class CPointLineGraph : CGraph, IValueTableGraph
    {
        /// <summary>
        /// This is half the cross size, so each cross spans 6 by 6 pixels.
        /// </summary>
        private const double POINT_MARK_SIZE = 3.0;

        private IDataCore m_dataCore;
        private TDrawPointStyles m_drawPointStyle = TDrawPointStyles.DRAW_STANDARD;
        private Color m_drawPointColor = Colors.Black;
        private DashStyle m_dashStyle = DashStyle.SOLID;

        public IDataCore dataCore
        {
            get { return m_dataCore; }
            set
            {
                // Unhooking the old core stops its updates from redrawing this graph.
                if (m_dataCore != null)
                {
                    m_dataCore.dataUpdatedEvent -= dataCore_dataUpdatedEvent;
                }
                m_dataCore = value;
                if (m_dataCore != null)
                {
                    m_dataCore.dataUpdatedEvent += dataCore_dataUpdatedEvent;
                }
                InvalidateVisual();
            }
        }

        public TDrawPointStyles drawPointStyle
        {
            get { return m_drawPointStyle; }
            set { m_drawPointStyle = value; InvalidateVisual(); }
        }

        public Color drawPointColor
        {
            get { return m_drawPointColor; }
            set { m_drawPointColor = value; InvalidateVisual(); }
        }

        public DashStyle dashStyle
        {
            get { return m_dashStyle; }
            set { m_dashStyle = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Tells everything that shows the data core (this graph among them) that its points changed.
        /// </summary>
        public void dataUpdated()
        {
            if (m_dataCore != null)
            {
                m_dataCore.dataUpdated();
            }
        }

        #region IValueTableGraph

        public int pointCount
        {
            // Without a data core there are 0 points. getPoint needs a data core and an index
            // below pointCount.
            get { return m_dataCore == null ? 0 : m_dataCore.graphPoints.Count; }
        }

        public IValueTablePoint getPoint(int a_nIndex)
        {
            return m_dataCore.graphPoints[a_nIndex];
        }

        #endregion

        /// <summary>
        /// The pattern of a line style.
        /// </summary>
        public static System.Windows.Media.DashStyle toMediaDashStyle(DashStyle a_dashStyle)
        {
            switch (a_dashStyle)
            {
                case DashStyle.DASH:
                    return DashStyles.Dash;
                case DashStyle.DOT:
                    return DashStyles.Dot;
                case DashStyle.DASHDOT:
                    return DashStyles.DashDot;
                case DashStyle.DASHDOTDOT:
                    return DashStyles.DashDotDot;
                default:
                    return DashStyles.Solid;
            }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (m_dataCore == null || !canDraw || foreground == null)
            {
                return;
            }
            IList<TGraphPoint> points = m_dataCore.graphPoints;
            // Every style other than the standard style, draw points and stars only is drawn as
            // pulses.
            bool bPulses = m_drawPointStyle != TDrawPointStyles.DRAW_STANDARD && m_drawPointStyle != TDrawPointStyles.DRAW_WITH_DRAW_POINTS && m_drawPointStyle != TDrawPointStyles.DrawStarsOnly;
            bool bMarks = m_drawPointStyle == TDrawPointStyles.DRAW_WITH_DRAW_POINTS
                || m_drawPointStyle == TDrawPointStyles.DrawStarsOnly
                || m_drawPointStyle == TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_BINARY
                || m_drawPointStyle == TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_COMBO;

            StreamGeometry lines = new StreamGeometry();
            StreamGeometry marks = new StreamGeometry();
            using (StreamGeometryContext lineContext = lines.Open())
            using (StreamGeometryContext markContext = marks.Open())
            {
                Point? lastPoint = null;
                // the points are logged in x order: the line starts with the last point left of the
                // visible range and ends with the first one right of it
                for (int i = Math.Max(0, firstIndexFrom(points, xAxeCore.currentMin) - 1); i < points.Count; i++)
                {
                    TGraphPoint point = points[i];
                    if (!point.isVisible)
                    {
                        // An invisible point ends the figure, and the next visible point begins a
                        // new one.
                        lastPoint = null;
                        continue;
                    }
                    Point screenPoint = toScreen(point.x, point.y);
                    if (lastPoint == null)
                    {
                        // Figures are neither filled nor closed, giving an open polyline.
                        lineContext.BeginFigure(screenPoint, false, false);
                    }
                    else
                    {
                        if (bPulses)
                        {
                            // A pulse runs across at the previous y, then up or down. For example,
                            // (10,50) then (20,30) goes through (20,50) to (20,30).
                            lineContext.LineTo(new Point(screenPoint.X, lastPoint.Value.Y), true, false);
                        }
                        lineContext.LineTo(screenPoint, true, false);
                    }
                    lastPoint = screenPoint;
                    if (bMarks)
                    {
                        markContext.BeginFigure(new Point(screenPoint.X - POINT_MARK_SIZE, screenPoint.Y - POINT_MARK_SIZE), false, false);
                        markContext.LineTo(new Point(screenPoint.X + POINT_MARK_SIZE, screenPoint.Y + POINT_MARK_SIZE), true, false);
                        markContext.BeginFigure(new Point(screenPoint.X - POINT_MARK_SIZE, screenPoint.Y + POINT_MARK_SIZE), false, false);
                        markContext.LineTo(new Point(screenPoint.X + POINT_MARK_SIZE, screenPoint.Y - POINT_MARK_SIZE), true, false);
                    }
                    // The loop stops only after drawing the first point right of currentMax, so
                    // the segment that leaves the right edge is drawn too.
                    if (point.x > xAxeCore.currentMax)
                    {
                        break;
                    }
                }
            }
            Pen linePen = new Pen(foreground, 1.0) { DashStyle = toMediaDashStyle(m_dashStyle) };
            // DrawStarsOnly shows only the crosses.
            if (m_drawPointStyle != TDrawPointStyles.DrawStarsOnly)
            {
                a_drawingContext.DrawGeometry(null, linePen, lines);
            }
            if (bMarks)
            {
                a_drawingContext.DrawGeometry(null, new Pen(new SolidColorBrush(m_drawPointColor), 1.0), marks);
            }
        }

        /// <summary>
        /// The index of the first point at or right of x (points in x order).
        /// </summary>
        private static int firstIndexFrom(IList<TGraphPoint> a_points, double a_fX)
        {
            int nLow = 0;
            int nHigh = a_points.Count;
            while (nLow < nHigh)
            {
                // This is a binary search. For example, x = 1,2,4,4,7 searched for 4 gives 2, and
                // searched for 8 gives 5, which is Count.
                int nMiddle = (nLow + nHigh) / 2;
                if (a_points[nMiddle].x < a_fX)
                {
                    nLow = nMiddle + 1;
                }
                else
                {
                    nHigh = nMiddle;
                }
            }
            return nLow;
        }

        private void dataCore_dataUpdatedEvent(object sender, EventArgs e)
        {
            // This can be raised through any graph sharing the same data core.
            InvalidateVisual();
        }
    }
}
