using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A legend entry of a graph: a piece of line in the graph's colour and the graph's name.
    /// </summary>
    public class CPointLineGraphSimpleLegendItem : StackPanel
    {
        public CPointLineGraphSimpleLegendItem(CPointLineGraph a_graph)
        {
            graph = a_graph;
            Orientation = Orientation.Horizontal;
            Line line = new Line() { X1 = 0.0, Y1 = 0.0, X2 = 20.0, Y2 = 0.0, StrokeThickness = 2.0, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            line.SetBinding(Shape.StrokeProperty, new Binding() { Source = a_graph, Path = new PropertyPath(CGraph.foregroundProperty) });
            TextBlock name = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            name.SetBinding(TextBlock.TextProperty, new Binding() { Source = a_graph, Path = new PropertyPath(CGraph.graphNameProperty) });
            Children.Add(line);
            Children.Add(name);
        }

        public CPointLineGraph graph { get; private set; }
    }
}
