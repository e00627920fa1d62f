using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The states a CBitFieldControl is about to take; a handler that sets Handled keeps the old ones.
  /// </summary>
  public class CBeforeBitFieldItemStateChangeEventArgs : RoutedEventArgs {
    public CBeforeBitFieldItemStateChangeEventArgs(RoutedEvent a_routedEvent, IList<bool?> a_newBitFieldItemStates)
      : base(a_routedEvent) {
      newBitFieldItemStates = a_newBitFieldItemStates;
    }

    public IList<bool?> newBitFieldItemStates { get; private set; }
  }
}
