using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The list view the add-ons' lists are built on (item styles, grid view columns, context menu
  /// and drag and drop as the XAML sets them).
  /// </summary>
  public class CCMCListView : ListView {
  }
}
