namespace IXRIRIO.StandardTrovis5007_TV4
{
  /// <summary>
  /// MEDIA DEVICE type
  /// </summary>
  public enum EMediaDeviceTypes
  {
    /// <summary>
    /// unknown
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Media 6 calculator
    /// </summary>
    Media6 = 1,
    /// <summary>
    /// Media 7 calculator
    /// </summary>
    Media7 = 2
  }
}
