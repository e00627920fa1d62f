namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// LPG density/mass plugin media.
  /// </summary>
  public enum EDensityMedium
  {
    /// <summary>
    /// Argon
    /// </summary>
    AR = 0,
    /// <summary>
    /// Oxygen
    /// </summary>
    O2 = 1,
    /// <summary>
    /// Nitrogen
    /// </summary>
    N2 = 2,
    /// <summary>
    /// Carbon dioxide
    /// </summary>
    CO2 = 3,
    /// <summary>
    /// Methane
    /// </summary>
    CH4 = 4,
    /// <summary>
    /// Ethene
    /// </summary>
    C2H4 = 5,
    /// <summary>
    /// Liquid natural gas
    /// </summary>
    LNG = 6,
    /// <summary>
    /// unknown
    /// </summary>
    Unknown = 255
  }
}
