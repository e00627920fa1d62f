/*
 * Frustum of a vertical container described by its bottom diameter, height and volume, from which
 * the constructor solves the top diameter. Level-to-volume uses the frustum formula with the
 * radius changing linearly over the height. Volume-to-level is direct for a cylinder and uses
 * approximateValue otherwise. Both conversions throw unless the container angle is 90.
 */
using System;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public class CTruncatedConeContainerPart : CContainerMiddlePart
  {
    public double secondDiameter { get; private set; }

    public CTruncatedConeContainerPart(IContainer a_container, double a_fDiameter, double a_fHeight, double a_fVolume) : base(a_container)
    {
      diameter = a_fDiameter;
      height = a_fHeight;
      volume = a_fVolume;
      // Solves V = πh(D² + Dd + d²)/12 for the top diameter d, which gives d = 2·temp − D/2. For
      // example, D = 0, h = 3 and V = π give temp = 1 and d = 2, a cone with base radius 1.
      double temp = Math.Sqrt((a_fDiameter * a_fDiameter) / 16 - (a_fDiameter * a_fDiameter) / 4 + 3 * volume / (height * Math.PI));
      secondDiameter = (temp - a_fDiameter / 4) * 2;
    }

    public override double getLevelForVolume(double a_fVolume)
    {
      if (container.angle != 90)
        throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
      if (a_fVolume >= volume)
        return height;
      if (diameter == secondDiameter)
        return a_fVolume / (Math.PI * ((diameter * diameter) / 4));
      return CMediaFactory.approximateValue(a_fVolume, height, fLevel => getVolumeForLevel(fLevel));
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      if (container.angle != 90)
        throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
      if (a_fLevel >= height)
        return volume;
      // Atan followed by Tan returns the slope, so d is the radius at the given level, shrinking
      // from diameter/2 here and growing in the next branch. The result is the frustum volume from
      // the bottom up to that level.
      if (diameter > secondDiameter)
      {
        double tanS = Math.Atan((diameter / 2 - secondDiameter / 2) / height);
        double d = diameter / 2 - Math.Tan(tanS) * a_fLevel;
        return ((a_fLevel * Math.PI) / 3) * ((diameter * diameter) / 4 + (diameter / 2) * d + (d * d));
      }
      if (diameter < secondDiameter)
      {
        double tanS = Math.Atan((secondDiameter / 2 - diameter / 2) / height);
        double d = a_fLevel * Math.Tan(tanS) + diameter / 2;
        return ((a_fLevel * Math.PI) / 3) * ((diameter * diameter) / 4 + (diameter / 2) * d + (d * d));
      }
      return ((Math.PI * (diameter * diameter)) / 4) * a_fLevel;
    }
  }
}
