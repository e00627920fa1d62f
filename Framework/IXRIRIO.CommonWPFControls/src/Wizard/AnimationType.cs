namespace IXRIRIO.CommonWPFControls.Wizard {
  /// <summary>
  /// How a wizard window shows a new page: at once (None) or sliding in from the side (Slide).
  /// </summary>
  public enum AnimationType {
    None,
    Slide,
  }
}
