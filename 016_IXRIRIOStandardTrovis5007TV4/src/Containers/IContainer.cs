namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  ///   Defines a container interface.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This interface is required to break the circular dependency between <see cref="CContainer" />
  ///     and <see cref="CContainerPart" />.
  ///   </para>
  /// </remarks>
  public interface IContainer
  {
    #region Properties

    /// <summary>
    ///   Gets the angle of the container.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The angle of the container.
    ///   </para>
    ///   <para>
    ///     With an angle of 0 being horizontal and 90 degree being vertical.
    ///   </para>
    /// </value>
    int angle { get; }

    #endregion

    #region Methods

    /// <summary>
    ///   Gets the position of the specified container part.
    /// </summary>
    /// <param name="a_containerPart">
    ///   The container part for which the position should be retrieved for.
    /// </param>
    /// <returns>
    ///   <para>
    ///     The position of the specified container part.
    ///   </para>
    /// </returns>
    int getContainerPosition(CContainerPart a_containerPart);
    #endregion
  }
}
