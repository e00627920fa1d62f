// Stand-in for the Divelements SandDock docking library (not available): the bar at the inner
// edge of a side SplitContainer that resizes it (its ContentSize) by dragging.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Divelements.SandDock {
  internal class ResizeThumb : Thumb {
    private const double THICKNESS = 4;
    private const double MIN_SIZE = 30;

    private readonly SplitContainer m_container;

    public ResizeThumb(SplitContainer a_container) {
      m_container = a_container;
      Dock dock = DockSite.GetDock(a_container);
      bool bVertical = dock == Dock.Left || dock == Dock.Right;
      if (bVertical) {
        Width = THICKNESS;
        Cursor = Cursors.SizeWE;
      }
      else {
        Height = THICKNESS;
        Cursor = Cursors.SizeNS;
      }
      DockPanel.SetDock(this, dock);
      Template = createTemplate();
      SetBinding(VisibilityProperty, new Binding("Visibility") { Source = a_container });
      DragDelta += thumb_DragDelta;
    }

    private void thumb_DragDelta(object sender, DragDeltaEventArgs e) {
      double size = DockSite.GetContentSize(m_container);
      switch (DockSite.GetDock(m_container)) {
        case Dock.Left:
          size += e.HorizontalChange;
          break;
        case Dock.Right:
          size -= e.HorizontalChange;
          break;
        case Dock.Top:
          size += e.VerticalChange;
          break;
        default:
          size -= e.VerticalChange;
          break;
      }
      DockSite.SetContentSize(m_container, Math.Max(MIN_SIZE, size));
    }

    private static ControlTemplate createTemplate() {
      FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
      border.SetValue(Border.BackgroundProperty, SystemColors.ControlBrush);
      return new ControlTemplate(typeof(Thumb)) { VisualTree = border };
    }
  }
}
