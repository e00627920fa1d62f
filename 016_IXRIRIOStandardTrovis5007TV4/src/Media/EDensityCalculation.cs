namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// GAS density calculation mode
  /// </summary>
  public enum EDensityCalculation
  {
    /// <summary>
    /// Manual mode.
    /// </summary>
    MANUAL = 0,
    /// <summary>
    /// Automatic calculation by operating pressure
    /// </summary>
    AUTOMATIC_AT_OPERATING_PRESSURE = 1,
    /// <summary>
    /// Automatic calculation by pressure sensor value
    /// </summary>
    AUTOMATIC_WITH_PRESSURE_SENSOR = 2
  }
}
