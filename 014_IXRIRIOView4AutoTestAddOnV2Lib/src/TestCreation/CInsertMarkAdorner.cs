/*
 * Draws a drag-and-drop insertion marker on top of an adorned WPF element. During a drag, the
 * caller forwards each mouse position to DoDragOver, which picks the upper or lower half of the
 * element and requests a redraw. OnRender then draws a small circle near the left edge, with a
 * line running to the top or bottom edge and ending in an arrow along that edge. StatusMarker
 * reports the half that was last chosen.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation
{
    public class CInsertMarkAdorner : Adorner, IMyMarker
    {
        public enum EnumMarkset
        {
            UNDEF,
            TOP,
            DOWN
        }
        /// <summary>
        /// Starts as UNDEF, the enum's default value, and in that state OnRender draws nothing, so
        /// no marker appears until DoDragOver has run once.
        /// </summary>
        protected EnumMarkset m_statusMarker;

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rectangle is built from DesiredSize at origin (0,0), so every coordinate below
            // is in the adorned element's local space.
            Rect adornedElementRect = new Rect(base.AdornedElement.DesiredSize);

            Pen renderPen = new Pen(new SolidColorBrush(m_colMarker), 1.5);
            double renderRadius = 3.0;

            // TOP draws a circle of radius 3 centred 4 units from the left at half height, a
            // vertical line up to y=0, a top-edge line to x=54, and two strokes back to x=50 at
            // y=-3 and y=3 that form the arrowhead.
            if (m_statusMarker == EnumMarkset.TOP)
            {
                drawingContext.DrawEllipse(null, renderPen, new Point(adornedElementRect.TopLeft.X + 4, adornedElementRect.TopLeft.Y + adornedElementRect.Height / 2),renderRadius, renderRadius);
                // The line starts 3 units above the centre, which is the circle's radius, so it
                // meets the top of the circle instead of crossing it.
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.TopLeft.X + 4, adornedElementRect.TopLeft.Y + adornedElementRect.Height / 2 - 3), new Point(adornedElementRect.TopLeft.X + 4, 0));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.TopLeft.X + 3, 0), new Point(adornedElementRect.X + 54, 0));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.X + 54, 0), new Point(adornedElementRect.X + 50, -3));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.X + 54, 0), new Point(adornedElementRect.X + 50, 3));
            }
            else if (m_statusMarker == EnumMarkset.DOWN)
            {
                // DOWN mirrors TOP: the vertical line leaves the bottom of the circle (centre + 3)
                // and runs to y = Height, and the arrow lies along the lower edge.
                drawingContext.DrawEllipse(null, renderPen, new Point(adornedElementRect.TopLeft.X + 4, adornedElementRect.TopLeft.Y + adornedElementRect.Height / 2),renderRadius, renderRadius);
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.TopLeft.X + 4, adornedElementRect.TopLeft.Y + adornedElementRect.Height / 2 + 3), new Point(adornedElementRect.TopLeft.X + 4, adornedElementRect.TopLeft.Y + adornedElementRect.Height));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.TopLeft.X + 3, adornedElementRect.TopLeft.Y + adornedElementRect.Height), new Point(adornedElementRect.X + 54, adornedElementRect.TopLeft.Y + adornedElementRect.Height));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.X + 54, adornedElementRect.TopLeft.Y + adornedElementRect.Height), new Point(adornedElementRect.X + 50, adornedElementRect.TopLeft.Y + adornedElementRect.Height - 3));
                drawingContext.DrawLine(renderPen, new Point(adornedElementRect.X + 54, adornedElementRect.TopLeft.Y + adornedElementRect.Height), new Point(adornedElementRect.X + 50, adornedElementRect.TopLeft.Y + adornedElementRect.Height + 3));
            }
        }

        /// <summary>
        /// Stroke colour for every shape; the constructor always overwrites the Black default.
        /// </summary>
        protected Color m_colMarker = Colors.Black;

        public CInsertMarkAdorner(UIElement a_adornedElement, Color a_colMarker) : base(a_adornedElement)
        {
            m_colMarker = a_colMarker;
        }

        /// <summary>
        /// The point must be in the adorned element's coordinates. With a desired height of 20,
        /// Y=9.9 gives TOP and Y=10 gives DOWN. InvalidateVisual causes OnRender to run again, so
        /// the marker follows the mouse.
        /// </summary>
        public void DoDragOver( Point a_ptMouse )
        {
            Rect adornedElementRect = new Rect(base.AdornedElement.DesiredSize);
            if (a_ptMouse.Y < adornedElementRect.Height / 2)
                m_statusMarker = EnumMarkset.TOP;
            else m_statusMarker = EnumMarkset.DOWN;
            InvalidateVisual();
        }

        public EnumMarkset StatusMarker => m_statusMarker;
    }



}
