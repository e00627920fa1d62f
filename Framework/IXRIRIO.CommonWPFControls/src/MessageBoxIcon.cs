namespace IXRIRIO.CommonWPFControls {
  public enum MessageBoxIcon {
    None,
    Hand,
    Question,
    Exclamation,
    Asterisk,
    Stop,
    Error,
    Warning,
    Information
  }
}
