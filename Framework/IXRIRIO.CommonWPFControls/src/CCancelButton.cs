using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The cancel button of a dialog: shows the translated "Cancel"; as cancel button it closes a
  /// modal dialog with DialogResult false (also on Escape).
  /// </summary>
  public class CCancelButton : Button {
    public CCancelButton() {
      IsCancel = true;
      MinWidth = 75;
      translate();
    }

    public void translate() {
      Content = CWPFCommonLanguages.rm.getString("strCancel");
    }
  }
}
