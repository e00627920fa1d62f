namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Container for volume calculation.
  /// </summary>
  public enum EVolumeAt20MA
  {
    /// <summary>
    /// No automatic volume calculation at 20mA
    /// </summary>
    NONE = 0,
    /// <summary>
    /// Monitored container network total volume calculator.
    /// </summary>
    MCN_TOTAL_VOLUME = 1,
    /// <summary>
    /// Storage container network volume up to gauge pipe calculator.
    /// </summary>
    SCN_VOLUME_UP_TO_GAUGE_PIPE = 2,
    /// <summary>
    /// A volume calculation of the user database that the device's parameter cannot hold; it is
    /// not written to the device.
    /// </summary>
    SPECIAL = 3
  }
}
