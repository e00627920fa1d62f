namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// MEDIUM nominal capacity
  /// </summary>
  public enum ENominalCapacity
  {
    /// <summary>
    /// Maximum nominal capacity
    /// </summary>
    MAX = 0,
    /// <summary>
    /// Safe nominal capacity
    /// </summary>
    SAFE = 1
  }
}
