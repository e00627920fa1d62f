namespace IXRIRIO.CommonWPFControls {
  public enum MessageBoxDefaultButton {
    Button1,
    Button2,
    Button3
  }
}
