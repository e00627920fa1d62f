using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Wraps the content of a GridView cell: once loaded, the margin that the row presenter gives
  /// the cell's ContentPresenter is set to 0, so the content fills the whole cell.
  /// </summary>
  public class CRemoveParentListViewMargin : Decorator {
    public CRemoveParentListViewMargin() {
      Loaded += CRemoveParentListViewMargin_Loaded;
    }

    private void CRemoveParentListViewMargin_Loaded(object sender, RoutedEventArgs e) {
      DependencyObject child = this;
      DependencyObject parent = VisualTreeHelper.GetParent(child);
      while (parent != null && !(parent is GridViewRowPresenter)) {
        child = parent;
        parent = VisualTreeHelper.GetParent(child);
      }
      ContentPresenter cell = child as ContentPresenter;
      if (parent != null && cell != null) {
        cell.Margin = new Thickness(0);
      }
    }
  }
}
