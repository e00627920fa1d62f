using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A turning ring of dots that shows that work is going on; it turns only while visible.
  /// </summary>
  public class CWaitAnimation : UserControl {
    private const int DOT_COUNT = 10;
    private readonly RotateTransform m_rotation = new RotateTransform();

    public CWaitAnimation() {
      Width = 40;
      Height = 40;
      Canvas canvas = new Canvas() { Width = 40, Height = 40, RenderTransform = m_rotation, RenderTransformOrigin = new Point(0.5, 0.5) };
      for (int i = 0; i < DOT_COUNT; i++) {
        double angle = 2 * Math.PI * i / DOT_COUNT;
        Ellipse dot = new Ellipse() { Width = 6, Height = 6, Fill = Brushes.SteelBlue, Opacity = 0.15 + 0.85 * i / DOT_COUNT };
        Canvas.SetLeft(dot, 17 + 15 * Math.Cos(angle));
        Canvas.SetTop(dot, 17 + 15 * Math.Sin(angle));
        canvas.Children.Add(dot);
      }
      Viewbox box = new Viewbox() { Child = canvas };
      Content = box;
      IsVisibleChanged += (s, e) => updateAnimation();
    }

    /// <summary>
    /// The time of one turn in milliseconds (0 or less: 1200).
    /// </summary>
    public int roundTime { get; set; } = 1200;

    private void updateAnimation() {
      if (IsVisible) {
        DoubleAnimation a = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromMilliseconds(roundTime > 0 ? roundTime : 1200))) { RepeatBehavior = RepeatBehavior.Forever };
        m_rotation.BeginAnimation(RotateTransform.AngleProperty, a);
      }
      else {
        m_rotation.BeginAnimation(RotateTransform.AngleProperty, null);
      }
    }
  }
}
