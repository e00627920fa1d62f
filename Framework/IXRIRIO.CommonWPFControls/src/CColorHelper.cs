using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Colours written as text (read: a name such as "Red" or "#AARRGGBB"; written: "0xAARRGGBB")
  /// and brushes that flash in a colour.
  /// </summary>
  public static class CColorHelper {
    private static readonly Dictionary<Color, Brush> s_flashingBrushes = new Dictionary<Color, Brush>();

    public static Color colorFromString(string a_str) {
      return (Color)ColorConverter.ConvertFromString(a_str);
    }

    /// <summary>
    /// "0x" and the colour as eight hex digits AARRGGBB, as files store colours (the readers skip
    /// the first two characters and read four hex byte pairs).
    /// </summary>
    public static string getStringFromColor(Color a_color) {
      return "0x" + a_color.A.ToString("X2") + a_color.R.ToString("X2") + a_color.G.ToString("X2") + a_color.B.ToString("X2");
    }

    /// <summary>
    /// A brush of the colour whose opacity pulses without end; one per colour.
    /// </summary>
    public static Brush getOrCreateFlashingBrush(Color a_color) {
      Brush brush;
      if (!s_flashingBrushes.TryGetValue(a_color, out brush)) {
        brush = new SolidColorBrush(a_color);
        DoubleAnimation animation = new DoubleAnimation(1.0, 0.2, new Duration(TimeSpan.FromMilliseconds(600)));
        animation.AutoReverse = true;
        animation.RepeatBehavior = RepeatBehavior.Forever;
        brush.BeginAnimation(Brush.OpacityProperty, animation);
        s_flashingBrushes[a_color] = brush;
      }
      return brush;
    }
  }
}
