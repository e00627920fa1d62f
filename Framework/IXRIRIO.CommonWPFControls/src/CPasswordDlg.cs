using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Asks for a password; password holds it after OK.
  /// </summary>
  public class CPasswordDlg : Window {
    private readonly PasswordBox m_ctrlPasswordBox = new PasswordBox() { Name = "m_ctrlPasswordBox", MinWidth = 200, Margin = new Thickness(0, 4, 0, 8) };

    public CPasswordDlg() {
      Title = CWPFCommonLanguages.rm.getString("strPasswordDlgTitle");
      SizeToContent = SizeToContent.WidthAndHeight;
      ResizeMode = ResizeMode.NoResize;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(new COKButton() { Margin = new Thickness(0, 0, 8, 0) });
      buttons.Children.Add(new CCancelButton());
      Content = new StackPanel() {
        Margin = new Thickness(8),
        Children = { new TextBlock() { Text = CWPFCommonLanguages.rm.getString("strPassword") }, m_ctrlPasswordBox, buttons }
      };
      Loaded += (s, e) => m_ctrlPasswordBox.Focus();
    }

    public string password {
      get { return m_ctrlPasswordBox.Password; }
    }
  }
}
