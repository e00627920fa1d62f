using System;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The cell of a CBitFieldControl under the mouse (-1: none).
  /// </summary>
  public class CHighlightedIndexChangedEventArgs : EventArgs {
    public CHighlightedIndexChangedEventArgs(int a_nHighlightedIndex) {
      highlightedIndex = a_nHighlightedIndex;
    }

    public int highlightedIndex { get; private set; }
  }
}
