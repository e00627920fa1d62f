using System;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// One graph of a trend log file: its name and unit, how it is drawn, its points and the ranges
  /// of its y axis. Colours are ARGB (0xAARRGGBB). Free of WPF types, like the log file.
  /// </summary>
  internal class CTrendViewerLogGraph
  {
    public string name { get; set; } = "";

    public string unit { get; set; } = "";

    public uint lineColor { get; set; } = 0xFF000000;

    public uint pointColor { get; set; } = 0xFF000000;

    public TDrawPointStyles drawPointStyle { get; set; } = TDrawPointStyles.DRAW_STANDARD;

    public DashStyle dashStyle { get; set; } = DashStyle.SOLID;

    /// <summary>
    /// The texts of a combo graph, whose y value i stands for comboValues[i]; null for a graph of
    /// numbers.
    /// </summary>
    public string[] comboValues { get; set; }

    public string fixedYFormatString { get; set; } = "";

    /// <summary>
    /// The ranges of the graph's y axis; null when the file holds no axes.
    /// </summary>
    public CAxeCore yAxeCore { get; set; }

    public IDataCore dataCore { get; set; }

    /// <summary>
    /// A name ending in " [ text ]", with the bracket not at the start, yields the text inside.
    /// For example, "Flow [ 1.2 ]" gives "1.2". Other names give an empty string.
    /// </summary>
    public string shortName
    {
      get
      {
        string unitNums = "";
        int brackedPos = name.IndexOf(" [ ", StringComparison.Ordinal);
        if (brackedPos > 0)
        {
          int brackedPosEnd = name.IndexOf(" ]", StringComparison.Ordinal);
          if (brackedPosEnd > brackedPos && brackedPosEnd + 2 == name.Length)
          {
            unitNums = name.Substring(brackedPos + 3, brackedPosEnd - brackedPos - 3);
          }
        }
        return unitNums;
      }
    }
  }
}
