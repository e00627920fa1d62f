namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// GAS column correction mode
  /// </summary>
  public enum EGasColumnCorrection
  {
    /// <summary>
    /// Gas phase correction inactive.
    /// </summary>
    Off = 0,
    /// <summary>
    /// Manual input of the gas phase correction.
    /// </summary>
    Manual = 1,
    /// <summary>
    /// Automatically adjusted gas phase correction.
    /// </summary>
    Automatic = 2
  }
}
