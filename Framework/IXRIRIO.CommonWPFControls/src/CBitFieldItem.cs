using System.Windows;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A cell of a CBitFieldControl: its state (null: unknown), its margin and its tooltip.
  /// </summary>
  public class CBitFieldItem {
    public bool? isSet { get; set; }

    public Thickness margin { get; set; }

    public string toolTipText { get; set; }
  }
}
