using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  ///   Enumeration for container head/bottom shape.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     Specifies container head/bottom shape.
  ///   </para>
  /// </remarks>
  public enum EContainerBottomShape
  {
    /// <summary>
    ///   The container head/bottom will have a flat shape.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     A flat shape is a flat end closing of a container.
    ///   </para>
    /// </remarks>
    FLAT = 0,

    /// <summary>
    ///   The container head/bottom will have a dished end shape.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     A dished end shape is a rounded end closing of a container.
    ///     It uses the specified diameter to 
    ///     generate both main radius and flanging radius. The radius will be 1.0*diameter (equal to the diameter) and the flanging radius will be 0.1*diameter
    ///   </para>
    ///   <para>
    ///     <b>Note:</b> This shape does not allow to set the radii manually. This is done automatically
    ///     based on the diameter.
    ///   </para>
    /// </remarks>
    DISHED_END = 1,

    /// <summary>
    ///   The container head/bottom will have a basket arch end shape.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     A basket arch shape is a rounded end closing of a container.
    ///   </para>
    /// </remarks>
    BASKET_ARCH = 2,

    /// <summary>
    ///   The container head/bottom will have a flanging radius and a radius.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The container head/bottom can be set manually which is done on this type of container end.
    ///     The radii are independent from other end of the container.
    ///   </para>
    /// </remarks>
    VIA_RADIUS_FLANGING_RADIUS = 3,

    /// <summary>
    ///   The container head/bottom will have a radius and flanging radius of zero.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The container head/bottom can be set manually, so it can become a radius container.
    ///   </para>
    /// </remarks>
    VIA_RADIUS = 4,

    /// <summary>
    ///   The container head/bottom has no form
    /// </summary>
    NONE = 5
  };
}
