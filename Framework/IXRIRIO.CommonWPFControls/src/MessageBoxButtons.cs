namespace IXRIRIO.CommonWPFControls {
  public enum MessageBoxButtons {
    OK,
    OKCancel,
    AbortRetryIgnore,
    YesNoCancel,
    YesNo,
    RetryCancel
  }
}
