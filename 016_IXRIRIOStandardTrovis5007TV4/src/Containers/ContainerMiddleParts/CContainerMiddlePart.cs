/*
 * Shared base for middle parts; CContainer sizes them together by this type.
 */
namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public abstract class CContainerMiddlePart : CContainerPart
  {
    public CContainerMiddlePart(IContainer a_container)
      : base(a_container)
    {
    }

  }
}
