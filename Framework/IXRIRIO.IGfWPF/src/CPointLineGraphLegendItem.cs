using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A legend item with a check box that shows or hides its graph.
    /// </summary>
    public class CPointLineGraphLegendItem : CPointLineGraphSimpleLegendItem
    {
        public CPointLineGraphLegendItem(CPointLineGraph a_graph)
            : base(a_graph)
        {
            CheckBox visible = new CheckBox() { IsChecked = a_graph.Visibility == Visibility.Visible, VerticalAlignment = VerticalAlignment.Center };
            visible.Checked += (s, e) => a_graph.Visibility = Visibility.Visible;
            visible.Unchecked += (s, e) => a_graph.Visibility = Visibility.Collapsed;
            Children.Insert(0, visible);
        }
    }
}
