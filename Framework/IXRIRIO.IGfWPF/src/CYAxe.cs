using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A vertical scale beside the graph area (left or right of it, see yAxePlacement), its name and
    /// unit at the top; as wide as its widest label.
    /// </summary>
    public partial class CYAxe : CAxe
    {
        private const double ARROW_SIZE = 4.0;

        private TYAxePlacement m_yAxePlacement = TYAxePlacement.Left;
        private bool m_bIsArrowVisible;

        public TYAxePlacement yAxePlacement
        {
            get { return m_yAxePlacement; }
            set { m_yAxePlacement = value; InvalidateVisual(); }
        }

        /// <summary>
        /// An arrow at the top end of the scale line.
        /// </summary>
        public bool isArrowVisible
        {
            get { return m_bIsArrowVisible; }
            set { m_bIsArrowVisible = value; InvalidateVisual(); }
        }

        protected override Size MeasureOverride(Size a_availableSize)
        {
            double fWidth = createText(title).Width;
            foreach (double fValue in axeCore.getScaleValues(getMarkCount(double.IsInfinity(a_availableSize.Height) ? ActualHeight : a_availableSize.Height)))
            {
                fWidth = Math.Max(fWidth, createText(getScaleString(fValue)).Width);
            }
            return new Size(fWidth + MARK_LENGTH + 6.0, 0.0);
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            Pen pen = new Pen(Foreground, 1.0);
            bool bLeft = m_yAxePlacement == TYAxePlacement.Left;
            double fLineX = bLeft ? ActualWidth - 1.0 : 0.0;
            double fDirection = bLeft ? -1.0 : 1.0;
            double fHeight = ActualHeight;
            a_drawingContext.DrawLine(pen, new Point(fLineX, 0.0), new Point(fLineX, fHeight));
            if (m_bIsArrowVisible)
            {
                a_drawingContext.DrawLine(pen, new Point(fLineX, 0.0), new Point(fLineX - ARROW_SIZE, ARROW_SIZE * 2.0));
                a_drawingContext.DrawLine(pen, new Point(fLineX, 0.0), new Point(fLineX + ARROW_SIZE, ARROW_SIZE * 2.0));
            }
            FormattedText titleText = createText(title);
            a_drawingContext.DrawText(titleText, new Point(bLeft ? fLineX - MARK_LENGTH - 2.0 - titleText.Width : MARK_LENGTH + 2.0, 0.0));
            if (!(currentRange > 0.0))
            {
                return;
            }
            foreach (double fValue in axeCore.getScaleValues(getMarkCount(fHeight)))
            {
                double fY = fHeight - (fValue - currentMin) / currentRange * fHeight;
                a_drawingContext.DrawLine(pen, new Point(fLineX, fY), new Point(fLineX + fDirection * MARK_LENGTH, fY));
                FormattedText label = createText(getScaleString(fValue));
                // labels that would cover the title are left out
                if (fY - label.Height / 2.0 < titleText.Height)
                {
                    continue;
                }
                double fX = bLeft ? fLineX - MARK_LENGTH - 2.0 - label.Width : MARK_LENGTH + 2.0;
                a_drawingContext.DrawText(label, new Point(fX, fY - label.Height / 2.0));
            }
        }
    }
}
