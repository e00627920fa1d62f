/*
 * Abstract base of every container part. It holds the owning container, whose angle the parts
 * consult, plus settable height, diameter and volume that subclasses may override with computed
 * values. It also declares the two level and volume conversions that each part supplies.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  public abstract class CContainerPart
  {
    private IContainer m_container;
    public IContainer container
    {
      get
      {
        return m_container;
      }
    }
    public virtual double height { get; set; }
    public virtual double diameter { get; set; }
    public virtual double volume { get; set; }
    public double weight
    {
      get
      {
        throw new NotImplementedException();
      }
    }
    public abstract double getLevelForVolume(double a_fVolume);
    public abstract double getVolumeForLevel(double a_fLevel);

    protected CContainerPart(IContainer a_container)
    {
      m_container = a_container;
    }
  }
}
