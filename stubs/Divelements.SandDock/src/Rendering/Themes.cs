// Stand-in for the Divelements SandDock docking library (not available): theme selection. The
// scheme sets the brush that the window group headers use.
using System.Windows;
using System.Windows.Media;
using Divelements.SandDock.Rendering.Office2007;

namespace Divelements.SandDock.Rendering {
  public static class Themes {
    public static readonly object HeaderBrushKey = new ComponentResourceKey(typeof(Themes), "HeaderBrush");
    public static readonly object HeaderForegroundKey = new ComponentResourceKey(typeof(Themes), "HeaderForeground");

    public static Office2007ColorScheme CurrentColorScheme { get; private set; }

    public static void SetOffice2007Theme(Office2007ColorScheme a_scheme) {
      CurrentColorScheme = a_scheme;
      if (Application.Current == null) {
        return;
      }
      Color header;
      Color foreground = Colors.Black;
      switch (a_scheme) {
        case Office2007ColorScheme.Black:
          header = Color.FromRgb(0x53, 0x53, 0x53);
          foreground = Colors.White;
          break;
        case Office2007ColorScheme.Silver:
          header = Color.FromRgb(0xD0, 0xD4, 0xDD);
          break;
        default:
          header = Color.FromRgb(0xBF, 0xDB, 0xFF);
          break;
      }
      Application.Current.Resources[HeaderBrushKey] = new SolidColorBrush(header);
      Application.Current.Resources[HeaderForegroundKey] = new SolidColorBrush(foreground);
    }
  }
}
