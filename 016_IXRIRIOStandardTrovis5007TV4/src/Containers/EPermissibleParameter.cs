namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Container parameter that has been changed.
  /// </summary>
  public enum EPermissibleParameter
  {
    /// <summary>
    /// The height has been changed.
    /// </summary>
    HEIGHT_CHANGED = 0,

    /// <summary>
    /// The volume has been changed.
    /// </summary>
    VOLUME_CHANGED = 1,

    /// <summary>
    /// The level has been changed.
    /// </summary>
    FILLING_LEVEL_CHANGED = 2
  }
}
