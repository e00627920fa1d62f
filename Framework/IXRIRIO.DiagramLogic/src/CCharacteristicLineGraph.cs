using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using IXRIRIO.IGfWPF;

namespace IXRIRIO.DiagramLogic
{
    /// <summary>
    /// A characteristic line the user edits with the mouse: a point is dragged with the left
    /// button (a point with a locked x only up and down), a double click adds a point between its
    /// neighbours (up to maxPoints), the right button removes one (two stay). A dragged point
    /// keeps minXDist from its neighbours in x and, in a monotone mode, does not pass them in y
    /// (keeping minYDist); it stays within the absolute ranges of the axes.
    /// </summary>
    public class CCharacteristicLineGraph : CGraph
    {
        public enum TMonotoneMode
        {
            none,
            increasing,
            decreasing
        }

        private const double POINT_RADIUS = 4.0;

        /// <summary>
        /// Index of the point being dragged; -1 when no point is being dragged.
        /// </summary>
        private int m_nDraggedPoint = -1;

        public CCharacteristicLineGraph()
        {
            points.CollectionChanged += (s, e) => InvalidateVisual();
            foreground = Brushes.Blue;
        }

        public ObservableCollection<CCharacteristicGraphPoint> points { get; } = new ObservableCollection<CCharacteristicGraphPoint>();

        public int pointCount
        {
            get { return points.Count; }
        }

        /// <summary>
        /// Without a set limit, points can be added without bound.
        /// </summary>
        public int maxPoints { get; set; } = int.MaxValue;

        public double minXDist { get; set; }

        public double minYDist { get; set; }

        public TMonotoneMode monotoneMode { get; set; }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // the transparent area takes the mouse everywhere in the graph
            a_drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (!canDraw || points.Count == 0)
            {
                return;
            }
            Pen pen = new Pen(foreground, 1.5);
            StreamGeometry line = new StreamGeometry();
            using (StreamGeometryContext context = line.Open())
            {
                context.BeginFigure(toScreen(points[0].x, points[0].y), false, false);
                for (int i = 1; i < points.Count; i++)
                {
                    context.LineTo(toScreen(points[i].x, points[i].y), true, false);
                }
            }
            a_drawingContext.DrawGeometry(null, pen, line);
            foreach (CCharacteristicGraphPoint point in points)
            {
                // A filled circle marks a point whose x is locked.
                a_drawingContext.DrawEllipse(point.isXLocked ? foreground : Brushes.White, pen, toScreen(point.x, point.y), POINT_RADIUS, POINT_RADIUS);
            }
        }

        /// <summary>
        /// The index of the point under the screen position; -1 for none.
        /// </summary>
        private int pointAt(Point a_position)
        {
            for (int i = 0; i < points.Count && canDraw; i++)
            {
                // A hit counts up to 2 pixels beyond the drawn radius, so up to 6 pixels from the
                // centre.
                if ((toScreen(points[i].x, points[i].y) - a_position).Length <= POINT_RADIUS + 2)
                {
                    return i;
                }
            }
            return -1;
        }

        private Point toValues(Point a_position)
        {
            // Screen y grows downward, so it is flipped. With a width of 200, a current minimum of
            // 0 and a range of 10, X=50 gives 2.5.
            return new Point(
                xAxeCore.currentMin + a_position.X / ActualWidth * xAxeCore.currentRange,
                yAxeCore.currentMin + (ActualHeight - a_position.Y) / ActualHeight * yAxeCore.currentRange);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!canDraw)
            {
                return;
            }
            Point position = e.GetPosition(this);
            if (e.ClickCount == 2)
            {
                addPoint(toValues(position));
                e.Handled = true;
                return;
            }
            m_nDraggedPoint = pointAt(position);
            if (m_nDraggedPoint >= 0)
            {
                // The capture keeps moves and the release coming while the pointer is outside the
                // control.
                CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_nDraggedPoint < 0 || !canDraw)
            {
                return;
            }
            Point values = toValues(e.GetPosition(this));
            movePoint(m_nDraggedPoint, values.X, values.Y);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (m_nDraggedPoint >= 0)
            {
                m_nDraggedPoint = -1;
                ReleaseMouseCapture();
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            int nPoint = pointAt(e.GetPosition(this));
            // At least two points always stay, and a point with a locked x is never removed.
            if (nPoint >= 0 && points.Count > 2 && !points[nPoint].isXLocked)
            {
                points.RemoveAt(nPoint);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the point to the nearest place its neighbours, the mode and the axes allow.
        /// </summary>
        private void movePoint(int a_nPoint, double a_fX, double a_fY)
        {
            CCharacteristicGraphPoint point = points[a_nPoint];
            // The limits start from the absolute ranges of the axes, not the visible ones.
            double fMinX = xAxeCore.absoluteMin;
            double fMaxX = xAxeCore.absoluteMin + xAxeCore.absoluteRange;
            double fMinY = yAxeCore.absoluteMin;
            double fMaxY = yAxeCore.absoluteMin + yAxeCore.absoluteRange;
            if (a_nPoint > 0)
            {
                // With a left neighbour at x=2, a right one at x=5 and minXDist 1, x stays within
                // [3, 4].
                fMinX = Math.Max(fMinX, points[a_nPoint - 1].x + minXDist);
                limitByMode(points[a_nPoint - 1].y, true, ref fMinY, ref fMaxY);
            }
            if (a_nPoint < points.Count - 1)
            {
                fMaxX = Math.Min(fMaxX, points[a_nPoint + 1].x - minXDist);
                limitByMode(points[a_nPoint + 1].y, false, ref fMinY, ref fMaxY);
            }
            // When the neighbours leave no room, the range is empty and that coordinate is not
            // moved.
            if (!point.isXLocked && fMinX <= fMaxX)
            {
                point.x = Math.Max(fMinX, Math.Min(fMaxX, a_fX));
            }
            if (fMinY <= fMaxY)
            {
                point.y = Math.Max(fMinY, Math.Min(fMaxY, a_fY));
            }
            InvalidateVisual();
        }

        private void limitByMode(double a_fNeighbourY, bool a_bLeftNeighbour, ref double a_fMinY, ref double a_fMaxY)
        {
            // Increasing: the left neighbour bounds y from below and the right one from above.
            // Decreasing is the reverse.
            bool bAbove = (monotoneMode == TMonotoneMode.increasing) == a_bLeftNeighbour;
            if (monotoneMode == TMonotoneMode.none)
            {
                return;
            }
            if (bAbove)
            {
                a_fMinY = Math.Max(a_fMinY, a_fNeighbourY + minYDist);
            }
            else
            {
                a_fMaxY = Math.Min(a_fMaxY, a_fNeighbourY - minYDist);
            }
        }

        /// <summary>
        /// Adds a point at the clicked x on the line between the two points around it.
        /// </summary>
        private void addPoint(Point a_values)
        {
            if (points.Count >= maxPoints)
            {
                return;
            }
            for (int i = 1; i < points.Count; i++)
            {
                CCharacteristicGraphPoint left = points[i - 1];
                CCharacteristicGraphPoint right = points[i];
                // The new x must lie strictly between two neighbours and at least minXDist from
                // both. Otherwise, or with fewer than two points, nothing is added.
                if (a_values.X - left.x >= minXDist && right.x - a_values.X >= minXDist && a_values.X > left.x && a_values.X < right.x)
                {
                    // Linear interpolation keeps the line's shape: with (0,0) and (4,8), x=1 gives
                    // y=2.
                    double fY = left.y + (right.y - left.y) * (a_values.X - left.x) / (right.x - left.x);
                    // Inserting at i keeps the points ordered by x.
                    points.Insert(i, new CCharacteristicGraphPoint(a_values.X, fY, this));
                    return;
                }
            }
        }
    }
}
