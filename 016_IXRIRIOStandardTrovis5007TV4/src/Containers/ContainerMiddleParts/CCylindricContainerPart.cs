/*
 * Cylinder middle part whose conversions depend on the container angle. Standing, volume is linear
 * in level; lying, volume is the circular segment area times the length held in height. Inputs
 * beyond the full volume, height or diameter are clamped.
 */
using System;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public class CCylindricContainerPart : CContainerMiddlePart
  {
    public CCylindricContainerPart(IContainer a_container)
      : base(a_container)
    {

    }

    public override double getLevelForVolume(double a_fVolume)
    {
      if (a_fVolume >= volume)
        a_fVolume = volume;

      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          // Horizontal: the level comes from approximateValue, called with the clamped volume, the
          // diameter and getVolumeForLevel.
          return CMediaFactory.approximateValue(a_fVolume, diameter, fLevel => getVolumeForLevel(fLevel));
        case EContainerAngle.VERTICAL:
          return getHeightForVolume(a_fVolume);
        default:
          throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
      }
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          if (a_fLevel > diameter)
            a_fLevel = diameter;
          double fTemp = (2 * a_fLevel) / diameter;
          // Segment area r²(acos(1−t) − (1−t)√(t(2−t))) with r = D/2 and t = level/r, times the
          // length. A level of D/2 gives t = 1, acos(0) = π/2 and a zero second term, so the
          // result is half of πD²/4 times the length.
          return ((height * diameter * diameter) / 4) * (Math.Acos(1 - fTemp) - (1 - fTemp) * Math.Sqrt(fTemp * (2 - fTemp)));
        case EContainerAngle.VERTICAL:
          if (a_fLevel > height)
            a_fLevel = height;
          return getVolumeForHeight(a_fLevel);
        default:
          throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
      }
    }
    
    public double getHeightForVolume(double a_fVolume)
    {
      return (4 * a_fVolume) / (Math.PI * diameter * diameter);
    }

    public double getVolumeForHeight(double a_fHeight)
    {
      return (Math.PI * diameter * diameter * a_fHeight) / 4;
    }
  }
}
