using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CIGfWPF
    {
        private TextBlock m_commentBlock;

        /// <summary>A text shown at the right of the title (a remark on the data).</summary>
        public string comment
        {
            get { return m_commentBlock?.Text ?? ""; }
            set
            {
                // The block is made on the first set and laid over the title row across all four
                // columns. Until then the getter gives "".
                if (m_commentBlock == null)
                {
                    m_commentBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4, 0, 4, 0) };
                    place(m_commentBlock, 0, 0, 4);
                }
                m_commentBlock.Text = value;
            }
        }

        /// <summary>
        /// Shows on the x axes (a_bX) and the y axes (a_bY) the range of the graphs' points; with
        /// a_bOnlyVisible only the graphs that are shown count.
        /// </summary>
        public void zoomAllAxesToContent(bool a_bX, bool a_bY, bool a_bOnlyVisible)
        {
            // Graphs without a data core never count. With a_bOnlyVisible, Hidden and Collapsed
            // graphs are left out.
            CPointLineGraph[] graphs = foregroundMainGraphPanel.Children.OfType<CPointLineGraph>()
                .Where(g => g.dataCore != null && (!a_bOnlyVisible || g.Visibility == Visibility.Visible)).ToArray();
            if (a_bX)
            {
                foreach (CXAxe xAxe in XAxes)
                {
                    // Graphs are matched to an axis by core reference, and only points marked
                    // visible count.
                    zoomToPoints(xAxe.axeCore, graphs.Where(g => g.xAxeCore == xAxe.axeCore).SelectMany(g => g.dataCore.graphPoints).Where(p => p.isVisible).Select(p => p.x));
                }
            }
            if (a_bY)
            {
                foreach (CYAxe yAxe in YAxes)
                {
                    zoomToPoints(yAxe.axeCore, graphs.Where(g => g.yAxeCore == yAxe.axeCore).SelectMany(g => g.dataCore.graphPoints).Where(p => p.isVisible).Select(p => p.y));
                }
            }
        }

        private static void zoomToPoints(CAxeCore a_axeCore, System.Collections.Generic.IEnumerable<double> a_values)
        {
            double[] values = a_values.ToArray();
            // With no points the axis keeps its current range.
            if (values.Length == 0)
            {
                return;
            }
            double fMin = values.Min();
            // The range is at least minimumRange, and a range of zero becomes 1. For example, the
            // values 3 and 3 with minimumRange 0 show 3 to 4.
            double fRange = Math.Max(values.Max() - fMin, a_axeCore.minimumRange);
            a_axeCore.currentMin = fMin;
            a_axeCore.currentRange = fRange > 0.0 ? fRange : 1.0;
        }
    }
}
