using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  /// <summary>
  ///   Container end with a radius form.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as a container end with a radius shape.
  ///     The radius is vertical and the curved front of the container.
  ///   </para>
  /// </remarks>
  public class CRadiusContainerEnd:
    CContainerEnd
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CRadiusContainerEnd"/> class.
    /// </summary>
    public CRadiusContainerEnd(IContainer a_container, double a_fRadius):
      base(a_container)
    {
      radius = a_fRadius;
    }

    #region Properties

    /// <summary>
    /// A flanging radius of zero turns the head into a pure spherical cap.
    /// </summary>
    public override double flangingRadius
    {
      get
      {
        return 0;
      }

      protected set
      {
        throw new NotSupportedException("Radius container ends do not support setting the flanging radius directly! The flanging radius is always 0.");
      }
    }

    /// <summary>
    /// Closed-form spherical cap volume π·h²·(3R − h)/3 replaces the flanged formula. For example,
    /// R = 1, h = 1 gives 2π/3, a half sphere.
    /// </summary>
    internal override double getVolumeForVerticalFillingLevel(double a_fHeight)
    {
      return Math.Pow(a_fHeight, 2) * Math.PI / 3 * ((3 * radius) - a_fHeight);
    }

    public override double radius
    {
      get
      {
        // Reading at least D/2 stops getHeightFromRadii from calling the setter to clamp the
        // radius.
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
        return EContainerBottomShape.VIA_RADIUS;
      }
    }
    #endregion 
  }
}
