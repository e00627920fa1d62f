using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A text box that shows an info text greyed over its content while it is empty and has no
  /// focus. The info text is the text of its ToolTip.
  /// </summary>
  public class CInfoTextBox : TextBox {
    private CInfoTextAdorner m_adorner;

    public CInfoTextBox() {
      Loaded += CInfoTextBox_Loaded;
    }

    internal string infoText {
      get { return ToolTip as string ?? ""; }
    }

    /// <summary>
    /// The info text (the text of the ToolTip).
    /// </summary>
    public string textBoxInfo {
      get { return infoText; }
      set { ToolTip = value; }
    }

    private void CInfoTextBox_Loaded(object sender, RoutedEventArgs e) {
      if (m_adorner != null) {
        return;
      }
      AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
      if (layer == null) {
        return;
      }
      m_adorner = new CInfoTextAdorner(this);
      layer.Add(m_adorner);
      updateInfoText();
    }

    protected override void OnTextChanged(TextChangedEventArgs e) {
      base.OnTextChanged(e);
      updateInfoText();
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
      base.OnGotKeyboardFocus(e);
      updateInfoText();
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) {
      base.OnLostKeyboardFocus(e);
      updateInfoText();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
      base.OnPropertyChanged(e);
      if (e.Property == ToolTipProperty) {
        updateInfoText();
      }
    }

    private void updateInfoText() {
      if (m_adorner == null) {
        return;
      }
      m_adorner.Visibility = Text.Length == 0 && !IsKeyboardFocusWithin ? Visibility.Visible : Visibility.Collapsed;
      m_adorner.InvalidateVisual();
    }
  }
}
