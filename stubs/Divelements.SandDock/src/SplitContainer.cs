// Stand-in for the Divelements SandDock docking library (not available): a panel of window groups
// docked at one side of a DockSite (or filling its middle), sharing its room evenly.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Divelements.SandDock {
  public class SplitContainer : Panel {
    /// <summary>
    /// Width or height of a side container whose groups are all unpinned.
    /// </summary>
    internal const double AutoHiddenSize = 26.0;

    /// <summary>
    /// True for a container docked at a side, false for the container that fills the middle.
    /// </summary>
    internal bool isDocked {
      get { return ReadLocalValue(DockSite.DockProperty) != DependencyProperty.UnsetValue; }
    }

    internal bool isVertical {
      get {
        if (!isDocked) {
          return false;
        }
        Dock d = DockSite.GetDock(this);
        return d == Dock.Left || d == Dock.Right;
      }
    }

    protected override void OnVisualChildrenChanged(DependencyObject a_visualAdded, DependencyObject a_visualRemoved) {
      base.OnVisualChildrenChanged(a_visualAdded, a_visualRemoved);
      updateSize();
    }

    /// <summary>
    /// A side container takes its content size, shrinks to a strip when all its groups are
    /// unpinned, and disappears when it holds no group.
    /// </summary>
    internal void updateSize() {
      if (!isDocked) {
        return;
      }
      bool bAnyVisible = false;
      bool bAllAutoHidden = true;
      foreach (UIElement child in Children) {
        if (child.Visibility == Visibility.Visible) {
          bAnyVisible = true;
          WindowGroup g = child as WindowGroup;
          if (g == null || !g.IsAutoHidden) {
            bAllAutoHidden = false;
          }
        }
      }
      Visibility = bAnyVisible ? Visibility.Visible : Visibility.Collapsed;
      double size = bAllAutoHidden ? AutoHiddenSize : DockSite.GetContentSize(this);
      if (isVertical) {
        Width = size;
        Height = double.NaN;
      }
      else {
        Height = size;
        Width = double.NaN;
      }
    }

    protected override Size MeasureOverride(Size a_available) {
      int count = visibleCount();
      Size slot = slotSize(a_available, count);
      double w = 0, h = 0;
      foreach (UIElement child in Children) {
        if (child.Visibility == Visibility.Collapsed) {
          continue;
        }
        child.Measure(slot);
        if (isVertical) {
          w = Math.Max(w, child.DesiredSize.Width);
          h += child.DesiredSize.Height;
        }
        else {
          h = Math.Max(h, child.DesiredSize.Height);
          w += child.DesiredSize.Width;
        }
      }
      return new Size(double.IsInfinity(a_available.Width) ? w : Math.Min(w, a_available.Width), double.IsInfinity(a_available.Height) ? h : Math.Min(h, a_available.Height));
    }

    protected override Size ArrangeOverride(Size a_final) {
      int count = visibleCount();
      Size slot = slotSize(a_final, count);
      double offset = 0;
      foreach (UIElement child in Children) {
        if (child.Visibility == Visibility.Collapsed) {
          continue;
        }
        if (isVertical) {
          child.Arrange(new Rect(0, offset, slot.Width, slot.Height));
          offset += slot.Height;
        }
        else {
          child.Arrange(new Rect(offset, 0, slot.Width, slot.Height));
          offset += slot.Width;
        }
      }
      return a_final;
    }

    private int visibleCount() {
      int count = 0;
      foreach (UIElement child in Children) {
        if (child.Visibility != Visibility.Collapsed) {
          count++;
        }
      }
      return count;
    }

    private Size slotSize(Size a_size, int a_nCount) {
      if (a_nCount == 0) {
        return a_size;
      }
      if (isVertical) {
        return new Size(a_size.Width, double.IsInfinity(a_size.Height) ? a_size.Height : a_size.Height / a_nCount);
      }
      return new Size(double.IsInfinity(a_size.Width) ? a_size.Width : a_size.Width / a_nCount, a_size.Height);
    }
  }
}
