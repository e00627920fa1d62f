using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  /// <summary>
  ///   Container end with a dished end form.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as a container end with a dished end shape.
  ///     This end type consistens out of a radius and a flanging radius.
  ///     The radius is vertical for the container and the flanging radius is horizontal.
  ///   </para>
  /// </remarks>
  public class CDishedEndBottom:
    CContainerEnd
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CDishedEndBottom"/> class.
    /// </summary>
    public CDishedEndBottom(IContainer a_container):
      base(a_container)
    {
      // Nothing to do here
    }

    #region Properties

    /// <summary>
    /// The flanging radius is fixed at 0.1 × diameter, rounded to 10 digits so that repeated reads
    /// give identical doubles.
    /// </summary>
    public override double flangingRadius
    {
      get
      {
        return Math.Round(0.1 * diameter, 10);
      }

      // Throws on set, so the clamp in getHeightFromRadii must not try to change this value; at
      // 0.1 × D it is never above D/2.
      protected set
      {
        throw new NotSupportedException("Dished end container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.");
      }
    }

    /// <summary>
    /// The radius always equals the diameter, which is at least D/2, so the lower clamp never needs
    /// to write it.
    /// </summary>
    public override double radius
    {
      get
      {
        return diameter;
      }

      protected set
      {
        throw new NotSupportedException("Dished end container ends do not support setting the radius directly! The radius is generated via the diameter.");
      }
    }

    public override EContainerBottomShape shape
    {
      get
      {
        return EContainerBottomShape.DISHED_END;
      }
    }
    #endregion
  }
}
