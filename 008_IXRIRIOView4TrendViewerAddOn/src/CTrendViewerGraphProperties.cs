/*
 * Takes a snapshot of a point-line graph's look and can write it back later. createFromGraph reads
 * five values from the graph: point style, point color, dash style, foreground brush and
 * visibility. applyToGraph sets those same five values on whatever graph it is given. A snapshot
 * can therefore be taken from one graph and reapplied to that graph or to another.
 */
using System.Windows;

using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.SSGUIF;

using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  internal class CTrendViewerGraphProperties
  {
    public CTrendViewerGraphProperties()
    {

    }


    public TDrawPointStyles drawPointStyle { get; set; }


    public Color drawPointColor { get; set; }


    public DashStyle dashStyle { get; set; }


    public Brush foreground { get; set; }


    public Visibility visiblity { get; set; }


    public static CTrendViewerGraphProperties createFromGraph(CPointLineGraph a_graph)
    {
      return new CTrendViewerGraphProperties()
      {
        drawPointStyle = a_graph.drawPointStyle,
        drawPointColor = a_graph.drawPointColor,
        dashStyle = a_graph.dashStyle,
        foreground = a_graph.foreground,
        visiblity = a_graph.Visibility
      };
    }


    public void applyToGraph(CPointLineGraph a_graph)
    {
      a_graph.foreground = foreground;
      a_graph.dashStyle = dashStyle;
      a_graph.drawPointColor = drawPointColor;
      a_graph.drawPointStyle = drawPointStyle;
      a_graph.Visibility = visiblity;
    }
  }

}
