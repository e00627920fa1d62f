namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// How texts are laid out: "ideal" keeps the glyph shapes (best when zoomed), "display" snaps
  /// them to pixels (sharpest at 100 %).
  /// </summary>
  public enum TTextOption {
    ideal,
    display
  }
}
