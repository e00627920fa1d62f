namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Container lower pressure pipe position.
  /// </summary>
  public enum ELowerPressurePipePosition
  {
    /// <summary>
    /// The lower pressure pipe of the container is inside.
    /// </summary>
    INSIDE = 0,

    /// <summary>
    /// The lower pressure pipe of the container is outside.
    /// </summary>
    OUTSIDE = 1
  }
}
