using System.Globalization;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A text at a point in axis values: above the point (anchorBottom) or below it, turned by
    /// rotationAngle degrees; with avoidClipping it is moved inside the graph area.
    /// </summary>
    public class CAxeBoundText : CAxeBoundGraphPanelContent
    {
        private string m_strText = "";
        private Point m_point;

        public Brush foreground { get; set; } = Brushes.Black;
        public FontFamily fontFamily { get; set; } = new FontFamily("Segoe UI");
        public double fontSize { get; set; } = 11.0;
        public FontStyle fontStyle { get; set; } = FontStyles.Normal;
        public bool anchorBottom { get; set; }
        public double rotationAngle { get; set; }
        public bool avoidClipping { get; set; }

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

        /// <summary>The text, its place and tool tip as data; setting it takes them over.</summary>
        public CAxeBoundTextData axeBoundTextData
        {
            set
            {
                m_strText = value.text ?? "";
                m_point = new Point(value.point.x, value.point.y);
                anchorBottom = value.anchorBottom;
                rotationAngle = value.rotationAngle;
                avoidClipping = value.avoidClipping;
                ToolTip = string.IsNullOrEmpty(value.toolTip) ? null : value.toolTip;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (!canDraw || m_strText.Length == 0)
            {
                return;
            }
            FormattedText formattedText = new FormattedText(m_strText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(fontFamily, fontStyle, FontWeights.Normal, FontStretches.Normal), fontSize, foreground, 1.0);
            Point screenPoint = toScreen(m_point.X, m_point.Y);
            double fTop = anchorBottom ? -formattedText.Height : 0.0;
            if (avoidClipping)
            {
                screenPoint.X = System.Math.Min(System.Math.Max(screenPoint.X, 0.0), System.Math.Max(0.0, ActualWidth - formattedText.Width));
                screenPoint.Y = System.Math.Min(System.Math.Max(screenPoint.Y, -fTop), System.Math.Max(-fTop, ActualHeight - formattedText.Height - fTop));
            }
            a_drawingContext.PushTransform(new RotateTransform(rotationAngle, screenPoint.X, screenPoint.Y));
            a_drawingContext.DrawText(formattedText, new Point(screenPoint.X, screenPoint.Y + fTop));
            a_drawingContext.Pop();
        }
    }
}
