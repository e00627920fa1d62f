namespace IXRIRIO.StandardTrovis5007_TV4.Characteristics
{
  /// <summary>
  ///   Class with tank properties for a specific level.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as representation of container characteristics in a specific level.
  ///     A compilation of CGridPoint's equals the tank characteristic.
  ///     The points can then be interpreted by tank sensors.
  ///   </para>
  /// </remarks>
  public class CGridPoint
  {
    /// <summary>
    ///   Gets or sets the gradient of the container in a specific level.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The gradient of the container.
    ///   </para>
    /// </value>
    public double gradient { get; set; }

    /// <summary>
    ///   Gets or sets the level of the container.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The level of the container.
    ///   </para>
    /// </value>
    public double level { get; set; }

    /// <summary>
    ///   Gets or sets the volume of the container.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The volume of the container.
    ///   </para>
    /// </value>
    public double volume { get; set; }
  }
}
