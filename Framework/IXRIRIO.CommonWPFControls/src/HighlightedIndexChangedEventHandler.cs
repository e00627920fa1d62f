namespace IXRIRIO.CommonWPFControls {
  public delegate void HighlightedIndexChangedEventHandler(object a_sender, CHighlightedIndexChangedEventArgs a_args);
}
