using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  /// <summary>
  ///   Container end with a radius form.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as a container end with a radius shape.
  ///     The radius is vertical and the curved front of the container and the flanging
  ///     radius is the horizontal end of the container.
  ///   </para>
  /// </remarks>
  public class CRadiusFlangingRadiusContainerEnd:
    CContainerEnd
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CRadiusFlangingRadiusContainerEnd"/> class.
    /// </summary>
    public CRadiusFlangingRadiusContainerEnd(IContainer a_container, double a_fRadius, double a_fFlangingRadius):
      base(a_container)
    {
      radius = a_fRadius;
      // Stored unclamped; getHeightFromRadii later limits it to D/2 by writing through the setter.
      flangingRadius = a_fFlangingRadius;
    }

    #region Properties

    public override double flangingRadius
    {
      get
      {
        return base.flangingRadius;
      }

      protected set
      {
        base.flangingRadius = value;
      }
    }

    public override double radius
    {
      get
      {
        // A radius below half the diameter cannot close the shell, so the reading is lifted to
        // D/2.
        return Math.Max(base.radius, diameter / 2);
      }

      protected set
      {
        base.radius = value;
      }
    }

    public override EContainerBottomShape shape
    {
      get
      {
        return EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS;
      }
    }
    #endregion
  }
}
