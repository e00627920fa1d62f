namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  ///   Enumeration for container angle.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     Specifies container angle.
  ///   </para>
  /// </remarks>
  public enum EContainerAngle
  {
    /// <summary>
    ///   The container position will be horizontal.
    /// </summary>
    HORIZONTAL = 0,

    /// <summary>
    ///   The container position will be vertical.
    /// </summary>
    VERTICAL = 90,
  }
}
