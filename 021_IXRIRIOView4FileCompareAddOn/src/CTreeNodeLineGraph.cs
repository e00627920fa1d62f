using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.View4.FileCompareAddOn
{
    /// <summary>
    /// Line graph of the values of a parameter over time, shown as tool tip of the compare
    /// column. Numbers are drawn by their value; texts (combo entries) as steps in the order
    /// in which they first appear.
    /// </summary>
    public class CTreeNodeLineGraph : FrameworkElement
    {
        /// <summary>
        /// The control is always this size, whatever space is offered; the plot is what the margins
        /// leave: 320 - 70 - 10 = 240 wide, 160 - 22 - 20 = 118 high.
        /// </summary>
        private const double GRAPH_WIDTH = 320;
        private const double GRAPH_HEIGHT = 160;
        private const double MARGIN_LEFT = 70;
        private const double MARGIN_RIGHT = 10;
        private const double MARGIN_TOP = 22;
        private const double MARGIN_BOTTOM = 20;

        /// <summary>
        /// AffectsRender redraws when a new node or list is set; changing the items of the same
        /// list in place doesn't trigger a redraw.
        /// </summary>
        public static readonly DependencyProperty parameterTreeNodeProperty = DependencyProperty.Register(
            nameof(parameterTreeNode), typeof(ITV4TreeNode), typeof(CTreeNodeLineGraph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty valuesProperty = DependencyProperty.Register(
            nameof(values), typeof(IList<KeyValuePair<DateTime, TConvertInResult>>), typeof(CTreeNodeLineGraph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public ITV4TreeNode parameterTreeNode
        {
            get { return (ITV4TreeNode)GetValue(parameterTreeNodeProperty); }
            set { SetValue(parameterTreeNodeProperty, value); }
        }

        public IList<KeyValuePair<DateTime, TConvertInResult>> values
        {
            get { return (IList<KeyValuePair<DateTime, TConvertInResult>>)GetValue(valuesProperty); }
            set { SetValue(valuesProperty, value); }
        }

        protected override Size MeasureOverride(Size a_availableSize)
        {
            return new Size(GRAPH_WIDTH, GRAPH_HEIGHT);
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            IList<KeyValuePair<DateTime, TConvertInResult>> points = values;
            // Nothing is drawn without values; this also keeps Min and Max below from running on
            // an empty sequence, which throws.
            if (points == null || points.Count == 0)
            {
                return;
            }

            // Numbers where every value has one, else the texts as steps.
            bool bNumeric = points.All(p => p.Value.Value != null && !double.IsNaN(p.Value.convertedValue));
            // A null text counts as the empty string. Each distinct text's index is its height,
            // e.g. "A", "B", "A" gives 0, 1, 0.
            List<string> texts = points.Select(p => p.Value.Value ?? "").Distinct().ToList();
            double[] ys = points.Select(p => bNumeric ? p.Value.convertedValue : texts.IndexOf(p.Value.Value ?? "")).ToArray();

            double yMin = ys.Min();
            double yMax = ys.Max();
            // A constant value would divide by zero in toPoint, so the range is widened by 1 each
            // way and the line sits at mid height; e.g. all 5 gives 4..6.
            if (yMax - yMin < double.Epsilon)
            {
                yMin -= 1;
                yMax += 1;
            }
            long tMin = points.Min(p => p.Key.Ticks);
            long tMax = points.Max(p => p.Key.Ticks);

            Rect plot = new Rect(MARGIN_LEFT, MARGIN_TOP, GRAPH_WIDTH - MARGIN_LEFT - MARGIN_RIGHT, GRAPH_HEIGHT - MARGIN_TOP - MARGIN_BOTTOM);
            // If all time stamps are equal, the points are spread evenly by index; Math.Max keeps
            // a single point from dividing by zero and puts it at the left edge. Otherwise x = 70
            // + 240 * (t - tMin) / (tMax - tMin).
            Func<int, Point> toPoint = i => new Point(
                tMax == tMin ? plot.Left + plot.Width * i / Math.Max(1, points.Count - 1) : plot.Left + plot.Width * (points[i].Key.Ticks - tMin) / (double)(tMax - tMin),
                plot.Bottom - plot.Height * (ys[i] - yMin) / (yMax - yMin));

            Pen axisPen = new Pen(Brushes.Gray, 1);
            Pen linePen = new Pen(Brushes.RoyalBlue, 2);
            a_drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, GRAPH_WIDTH, GRAPH_HEIGHT));
            a_drawingContext.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            a_drawingContext.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);

            IBaseParameter parameter = parameterTreeNode?.treeItemParameter;
            if (parameter != null)
            {
                string strTitle = string.IsNullOrEmpty(parameter.unit) ? parameter.name : parameter.name + " [" + parameter.unit + "]";
                a_drawingContext.DrawText(createText(strTitle, 12, Brushes.Black), new Point(4, 2));
            }

            // Value labels at the top and bottom of the axis.
            string strTop = bNumeric ? yMax.ToString("G6", CultureInfo.CurrentCulture) : texts[(int)Math.Round(ys.Max())];
            string strBottom = bNumeric ? yMin.ToString("G6", CultureInfo.CurrentCulture) : texts[(int)Math.Round(ys.Min())];
            FormattedText topText = createText(strTop, 10, Brushes.Gray);
            FormattedText bottomText = createText(strBottom, 10, Brushes.Gray);
            a_drawingContext.DrawText(topText, new Point(plot.Left - topText.Width - 4, plot.Top - topText.Height / 2));
            a_drawingContext.DrawText(bottomText, new Point(plot.Left - bottomText.Width - 4, plot.Bottom - bottomText.Height / 2));

            // Date labels of the first and last value.
            FormattedText firstDate = createText(points[0].Key.ToString("g", CultureInfo.CurrentCulture), 10, Brushes.Gray);
            FormattedText lastDate = createText(points[points.Count - 1].Key.ToString("g", CultureInfo.CurrentCulture), 10, Brushes.Gray);
            a_drawingContext.DrawText(firstDate, new Point(plot.Left, plot.Bottom + 2));
            // With one value the first and last date are the same, so it is drawn once.
            if (points.Count > 1)
            {
                a_drawingContext.DrawText(lastDate, new Point(plot.Right - lastDate.Width, plot.Bottom + 2));
            }

            // Points are joined in list order, not sorted by time.
            for (int i = 1; i < points.Count; i++)
            {
                Point from = toPoint(i - 1);
                Point to = toPoint(i);
                if (bNumeric)
                {
                    a_drawingContext.DrawLine(linePen, from, to);
                }
                else
                {
                    // A text holds until the next one.
                    a_drawingContext.DrawLine(linePen, from, new Point(to.X, from.Y));
                    a_drawingContext.DrawLine(linePen, new Point(to.X, from.Y), to);
                }
            }
            // The dots are drawn after the lines so they lie on top of them.
            for (int i = 0; i < points.Count; i++)
            {
                a_drawingContext.DrawEllipse(Brushes.RoyalBlue, null, toPoint(i), 3, 3);
            }
        }

        /// <summary>
        /// PixelsPerDip comes from this control's DPI so the text keeps its size on high-DPI
        /// screens; a null text is drawn as empty.
        /// </summary>
        private FormattedText createText(string a_strText, double a_dSize, Brush a_brush)
        {
            return new FormattedText(a_strText ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), a_dSize, a_brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
