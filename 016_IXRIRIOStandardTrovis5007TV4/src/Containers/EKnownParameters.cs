namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  ///   Enumeration which volume parameters are set directly for a container.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     Specifies which volume parameters are set directly for a container.
  ///   </para>
  /// </remarks>
  public enum EKnownParameters
  {
    /// <summary>
    ///   The height and the volume are known.
    ///   These parameters are immutable in combination.
    /// </summary>
    HEIGHT_VOLUME = 0,

    /// <summary>
    ///   The diameter and the volume are known.
    ///   These parameters are immutable in combination.
    /// </summary>
    DIAMETER_VOLUME = 1,

    /// <summary>
    ///   The diameter and the height are known.
    ///   These parameters are immutable in combination.
    /// </summary>
    DIAMETER_HEIGHT = 2,

    /// <summary>
    ///   The height is known.
    /// </summary>
    HEIGHT = 3,

    /// <summary>
    ///   The volume is known.
    /// </summary>
    VOLUME = 4,

    /// <summary>
    ///   The height and the volume are known with the range that
    ///   the grid points can be interchanged to.
    /// </summary>
    HEIGHT_VOLUME_GRID_POINTS = 5
  }
}
