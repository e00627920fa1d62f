namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// MEDIUM evaluation on this unit
  /// </summary>
  public enum EMediumUnit
  {
    /// <summary>
    /// Percent %
    /// </summary>
    PERCENT = 0,
    /// <summary>
    /// Kilogram kg
    /// </summary>
    KILOGRAM = 1,
    /// <summary>
    /// Cubic meter (m3)
    /// </summary>
    CUBIC_METER = 2,
    /// <summary>
    /// Liter (l)
    /// </summary>
    LITER = 3,
    /// <summary>
    /// Cubic feet (ft3)
    /// </summary>
    CUBIC_FEET = 4,
    /// <summary>
    /// Pound lb
    /// </summary>
    POUND = 5
  }
}
