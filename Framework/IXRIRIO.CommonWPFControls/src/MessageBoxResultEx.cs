namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The answer of a CMessageBox: the standard buttons, or ButtonN for the N-th of the button
  /// texts given.
  /// </summary>
  public enum MessageBoxResultEx {
    None,
    OK,
    Cancel,
    Abort,
    Retry,
    Ignore,
    Yes,
    No,
    Button1,
    Button2,
    Button3,
    Button4,
    Button5
  }
}
