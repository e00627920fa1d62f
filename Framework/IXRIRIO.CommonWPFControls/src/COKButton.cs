using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The default button of a dialog: shows the translated "OK" and, after its Click handlers ran,
  /// closes a modal dialog with DialogResult true.
  /// </summary>
  public class COKButton : Button {
    public COKButton() {
      IsDefault = true;
      MinWidth = 75;
      translate();
    }

    public void translate() {
      Content = CWPFCommonLanguages.rm.getString("strOK");
    }

    protected override void OnClick() {
      base.OnClick();
      Window w = Window.GetWindow(this);
      if (w == null || !w.IsVisible) {
        return;
      }
      try {
        w.DialogResult = true;
      }
      catch (InvalidOperationException) {
        // not shown as a dialog
        w.Close();
      }
    }
  }
}
