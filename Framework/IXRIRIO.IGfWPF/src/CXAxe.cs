using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A horizontal scale below the graph area, its name and unit at the right end.
    /// </summary>
    public class CXAxe : CAxe
    {
        private const double ARROW_SIZE = 4.0;

        private bool m_bIsArrowVisible;

        /// <summary>
        /// An arrow at the right end of the scale line.
        /// </summary>
        public bool isArrowVisible
        {
            get { return m_bIsArrowVisible; }
            set { m_bIsArrowVisible = value; InvalidateVisual(); }
        }

        protected override Size MeasureOverride(Size a_availableSize)
        {
            return new Size(0.0, MARK_LENGTH + 2.0 * createText("0").Height + 4.0);
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            Pen pen = new Pen(Foreground, 1.0);
            double fWidth = ActualWidth;
            a_drawingContext.DrawLine(pen, new Point(0.0, 0.0), new Point(fWidth, 0.0));
            if (m_bIsArrowVisible)
            {
                a_drawingContext.DrawLine(pen, new Point(fWidth, 0.0), new Point(fWidth - ARROW_SIZE * 2.0, ARROW_SIZE));
            }
            if (currentRange > 0.0)
            {
                foreach (double fValue in axeCore.getScaleValues(getMarkCount(fWidth)))
                {
                    double fX = (fValue - currentMin) / currentRange * fWidth;
                    a_drawingContext.DrawLine(pen, new Point(fX, 0.0), new Point(fX, MARK_LENGTH));
                    FormattedText label = createText(getScaleString(fValue));
                    a_drawingContext.DrawText(label, new Point(fX - label.Width / 2.0, MARK_LENGTH + 1.0));
                }
            }
            FormattedText titleText = createText(title);
            a_drawingContext.DrawText(titleText, new Point(fWidth - titleText.Width, MARK_LENGTH + 2.0 + titleText.Height));
        }
    }
}
