namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  ///   Enumeration for container type.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     Specifies container type.
  ///   </para>
  /// </remarks>
  public enum EContainerType
  {
    /// <summary>
    ///   The container will be a vertically-orientated cylindrical container.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This container types consists out of an outer cylindrical form and two
    ///     container ends. These ends are identical cut.
    ///   </para>
    ///   <para>
    ///     <b>Note:</b> Container ends for a vertically-orientated cylindrical container commonly have flat ends.
    ///   </para>
    /// </remarks>
    VERTICAL_CYLINDER = 0,

    /// <summary>
    ///   The container will be a horizontally-orientated cylindrical container.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This container types consists out of an outer cylindrical form and two
    ///     container ends. These ends are identical cut.
    ///   </para>
    ///   <para>
    ///     <b>Note:</b> Container ends for a horizontally-orientated cylindrical container are not commonly used
    ///     with flat ends.
    ///   </para>
    /// </remarks>
    HORIZONTAL_CYLINDER = 1,

    /// <summary>
    ///   The container will consist out of four angles and moreby two container ends. Both ends are identical cut.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The angular type can be evaluated exactly, not a closed form equation is needed for.
    ///   </para>
    /// </remarks>
    ANGULAR = 2,

    /// <summary>
    ///   The container will be one ball with the radius of the diameter.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This type can be evaluated like a vertical cylindrical container, 
    ///     not like a ball (but the result has the same expectation value).
    ///   </para>
    ///   <para>
    ///     <b>Note:</b> Ball container ends are commonly not flat used.
    ///   </para>
    /// </remarks>
    BALL = 3,

    /// <summary>
    ///   The container will have a characteristic which is measured (custom container).
    /// </summary>
    /// <value>
    ///   The container will have a characteristic which is measured.
    /// </value>
    CHARACTERISTIC = 4
  };
}
