/*
 * Models a vertical profile, given by grid points of level and cumulative volume, as a stack of
 * truncated cones. The first cone starts from a point, and each next cone starts with the top
 * diameter of the one below. Diameter, height and volume are computed from the cones, and the
 * conversions walk them bottom-up as CContainer walks its parts. init must run before any getter,
 * since Max on an empty cone list throws.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public class CCharacteristicContainerPart : CContainerMiddlePart
  {
    private List<CTruncatedConeContainerPart> m_truncatedConeParts = new List<CTruncatedConeContainerPart>();

    public CCharacteristicContainerPart(IContainer a_container)
      : base(a_container)
    {
    }

    public override double diameter
    {
      get
      {
        return m_truncatedConeParts.Select(item => item.diameter).Max();
      }
    }

    public override double height
    {
      get
      {
        return m_truncatedConeParts.Sum(item => item.height);
      }
    }

    public override double volume
    {
      get
      {
        return m_truncatedConeParts.Sum(item => item.volume);
      }
    }

    /// <summary>
    /// Each cone takes the remaining volume, and then its full volume is removed before the next
    /// cone.
    /// </summary>
    public override double getLevelForVolume(double a_fVolume)
    {
      double fLevel = 0;
      foreach (CTruncatedConeContainerPart truncatedConeContainerPart in m_truncatedConeParts)
      {
        if (a_fVolume <= 0)
          break;
        fLevel += truncatedConeContainerPart.getLevelForVolume(a_fVolume);
        a_fVolume -= truncatedConeContainerPart.volume;
      }
      return fLevel;
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      double fVolume = 0;
      foreach (CTruncatedConeContainerPart truncatedConeContainerPart in m_truncatedConeParts)
      {
        if (a_fLevel <= 0)
          break;
        fVolume += truncatedConeContainerPart.getVolumeForLevel(a_fLevel);
        a_fLevel -= truncatedConeContainerPart.height;
      }
      return fVolume;
    }

    /// <summary>
    /// Point 0 is not read, so the first cone spans level 0 to point 1, and at least two points are
    /// required. For example, points (3, π) and (4, 2π) give a cone with base 0, height 3 and top
    /// diameter 2. They then give a part with diameter 2, height 1 and volume π, whose top diameter
    /// is also 2, i.e. a cylinder. The assignments also write the inherited setters, which the
    /// getters here do not read.
    /// </summary>
    internal void init(List<CGridPoint> a_gridPoints)
    {
      m_truncatedConeParts.Clear();
      m_truncatedConeParts.Add(new CTruncatedConeContainerPart(container, diameter = 0, height = a_gridPoints[1].level, volume = a_gridPoints[1].volume));
      for (int i = 2; i < a_gridPoints.Count; ++i)
        m_truncatedConeParts.Add(new CTruncatedConeContainerPart(container, diameter = m_truncatedConeParts.Last().secondDiameter, height = a_gridPoints[i].level - a_gridPoints[i - 1].level, volume = a_gridPoints[i].volume - a_gridPoints[i - 1].volume));
    }
  }
}
