using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The combo box of the dialogs that choose one of a list of named entries; its callers fill
  /// Items with the entries' texts and read the selection.
  /// </summary>
  public class CEnumComboBox : ComboBox {
  }
}
