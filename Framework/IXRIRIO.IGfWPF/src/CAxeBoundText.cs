using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A text placed at a point in axis values: above the point (anchorBottom) or below it, turned
    /// by rotationAngle degrees about the point; with avoidClipping it is moved inside the graph
    /// area. The tool tip shows where the text is.
    /// </summary>
    public partial class CAxeBoundText : CAxeBoundGraphPanelContent
    {
        private string m_strText = "";
        private Point m_point;
        private bool m_bAnchorBottom;
        private double m_fRotationAngle;
        private bool m_bAvoidClipping;
        /// <summary>
        /// Holds the turned and shifted box of the last drawn text in control coordinates. It stays
        /// Empty when nothing was drawn, so hit tests then miss.
        /// </summary>
        private Rect m_textBounds = Rect.Empty;

        public string text
        {
            get { return m_strText; }
            set { m_strText = value ?? ""; InvalidateVisual(); }
        }

        public Point point
        {
            get { return m_point; }
            set { m_point = value; InvalidateVisual(); }
        }

        public bool anchorBottom
        {
            get { return m_bAnchorBottom; }
            set { m_bAnchorBottom = value; InvalidateVisual(); }
        }

        public double rotationAngle
        {
            get { return m_fRotationAngle; }
            set { m_fRotationAngle = value; InvalidateVisual(); }
        }

        public bool avoidClipping
        {
            get { return m_bAvoidClipping; }
            set { m_bAvoidClipping = value; InvalidateVisual(); }
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters a_hitTestParameters)
        {
            // Only the text's box counts as a hit, and other clicks pass through. The box is the
            // bounds of the turned text, so its corners can hit beside the glyphs.
            return m_textBounds.Contains(a_hitTestParameters.HitPoint) ? new PointHitTestResult(this, a_hitTestParameters.HitPoint) : null;
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // Reset first, so a text that no longer draws cannot be hit.
            m_textBounds = Rect.Empty;
            if (!canDraw || m_strText.Length == 0)
            {
                return;
            }
            FormattedText formattedText = new FormattedText(m_strText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fontFamily, fontStyle, FontWeights.Normal, FontStretches.Normal), fontSize, foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            Point anchor = toScreen(m_point.X, m_point.Y);
            // the text's own box before it is turned: left end at the point, above or below it
            Rect box = new Rect(anchor.X, m_bAnchorBottom ? anchor.Y - formattedText.Height : anchor.Y, formattedText.Width, formattedText.Height);
            // Turning about the anchor keeps the point itself in place for every angle.
            RotateTransform rotation = new RotateTransform(m_fRotationAngle, anchor.X, anchor.Y);
            Rect turned = rotation.TransformBounds(box);
            Vector shift = new Vector();
            if (m_bAvoidClipping)
            {
                // The turned box is pushed back inside. For example, a left edge at -5 shifts by
                // +5, and a right edge 8 past ActualWidth shifts by -8. The left edge wins when
                // the box is wider than the control.
                shift.X = turned.Left < 0.0 ? -turned.Left : Math.Min(0.0, ActualWidth - turned.Right);
                shift.Y = turned.Top < 0.0 ? -turned.Top : Math.Min(0.0, ActualHeight - turned.Bottom);
            }
            m_textBounds = Rect.Offset(turned, shift);
            // The translation is pushed first, so it applies after the rotation in screen axes,
            // which matches the shift worked out on the turned box.
            a_drawingContext.PushTransform(new TranslateTransform(shift.X, shift.Y));
            a_drawingContext.PushTransform(rotation);
            // The text is drawn at the unturned box, and the pushed rotation turns it.
            a_drawingContext.DrawText(formattedText, box.TopLeft);
            a_drawingContext.Pop();
            a_drawingContext.Pop();
        }
    }
}
