/*
 * Basket arch end whose radius and flanging radius both follow from its diameter: radius 0.8·D and
 * flanging radius 0.154·D, so D = 2 gives 1.6 and 0.308. Setting either property throws, so only
 * the diameter sizes this end.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  public class CBasketArchContainerEnd : CContainerEnd
  {
    public CBasketArchContainerEnd(IContainer a_container) : base(a_container) { }

    public override double flangingRadius
    {
      get
      {
        return 0.154 * diameter;
      }

      protected set
      {
        throw new NotSupportedException("Basket arch container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.");
      }
    }

    public override double radius
    {
      get
      {
        return diameter * 0.8;
      }

      protected set
      {
        throw new NotSupportedException("Basket arch container ends do not support setting the radius directly! The radius is generated via the diameter.");
      }
    }

    public override EContainerBottomShape shape
    {
      get
      {
        return EContainerBottomShape.BASKET_ARCH;
      }
    }
  }
}
