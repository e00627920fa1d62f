using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Searches in the visual tree.
  /// </summary>
  public static class CVisualExtention {
    /// <summary>
    /// The first element below a_parent (depth first, a_parent excluded) with the given name, or
    /// null.
    /// </summary>
    public static DependencyObject getVisualChildByName(this DependencyObject a_parent, string a_strName) {
      if (a_parent == null) {
        return null;
      }
      int count = VisualTreeHelper.GetChildrenCount(a_parent);
      for (int i = 0; i < count; i++) {
        DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
        FrameworkElement fe = child as FrameworkElement;
        if (fe != null && fe.Name == a_strName) {
          return child;
        }
        DependencyObject found = getVisualChildByName(child, a_strName);
        if (found != null) {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// The first element below a_parent (depth first, a_parent excluded) of the given type, or
    /// null.
    /// </summary>
    public static DependencyObject getVisualChildByType(this DependencyObject a_parent, Type a_type) {
      if (a_parent == null) {
        return null;
      }
      int count = VisualTreeHelper.GetChildrenCount(a_parent);
      for (int i = 0; i < count; i++) {
        DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
        if (a_type.IsInstanceOfType(child)) {
          return child;
        }
        DependencyObject found = getVisualChildByType(child, a_type);
        if (found != null) {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// The nearest element above a_child (a_child excluded) of the given type, or null.
    /// </summary>
    public static DependencyObject getVisualParentByType(this DependencyObject a_child, Type a_type) {
      DependencyObject parent = a_child == null ? null : getParent(a_child);
      while (parent != null && !a_type.IsInstanceOfType(parent)) {
        parent = getParent(parent);
      }
      return parent;
    }

    /// <summary>
    /// The nearest element above a_child in the logical tree (a_child excluded) of the given type,
    /// or null.
    /// </summary>
    public static DependencyObject getLogicalParentByType(this DependencyObject a_child, Type a_type) {
      DependencyObject parent = a_child == null ? null : LogicalTreeHelper.GetParent(a_child);
      while (parent != null && !a_type.IsInstanceOfType(parent)) {
        parent = LogicalTreeHelper.GetParent(parent);
      }
      return parent;
    }

    private static DependencyObject getParent(DependencyObject a_object) {
      if (a_object is Visual || a_object is System.Windows.Media.Media3D.Visual3D) {
        return VisualTreeHelper.GetParent(a_object);
      }
      return LogicalTreeHelper.GetParent(a_object);
    }
  }
}
