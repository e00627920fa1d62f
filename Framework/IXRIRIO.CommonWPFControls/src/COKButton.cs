using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The default button of a dialog: shows the translated "OK" and, after its Click handlers ran,
  /// closes a modal dialog with DialogResult true. A Clicking handler that cancels keeps the dialog
  /// open (Click is not raised then).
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

    public event CancelEventHandler Clicking;

    protected override void OnClick() {
      CancelEventArgs e = new CancelEventArgs();
      Clicking?.Invoke(this, e);
      if (e.Cancel) {
        return;
      }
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
