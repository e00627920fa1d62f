using System;

using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  /// <summary>
  ///   Base class for all container ends.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as a base class for all container end types.
  ///   </para>
  /// </remarks>
  public abstract class CContainerEnd:
    CContainerPart
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CContainerEnd"/> class.
    /// </summary>
    /// <param name="a_container">The container to which the container end belongs.</param>
    protected CContainerEnd(IContainer a_container):
      base(a_container)
    {
      // Nothing to do here
    }

    #region Properties

    /// <summary>
    ///   <para>
    ///     Gets the type of the container end.
    ///   </para>
    /// </summary>
    /// <value>
    ///   <para>
    ///     The type of the container end.
    ///   </para>
    /// </value>
    public abstract EContainerBottomShape shape
    {
      get;
    }

    #region Shape parameters

    /// <summary>
    /// Gets or sets the flanging radius of the container end.
    /// </summary>
    /// <value>
    /// The flanging radius of the container end.
    /// </value>
    /// <exception cref="NotSupportedException">Dished end container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.</exception>
    /// <exception cref="NotSupportedException">Radius container ends do not support setting the flanging radius directly! The flanging radius is always 0.</exception>
    /// <remarks>
    /// <para>
    /// This property gets or sets the flanging radius of the container end. It is used for calculation purposes.
    /// </para>
    /// <para>
    /// <b>Note:</b> Custom implementations may throw an exception when <see cref="EContainerBottomShape.DISHED_END"/> (the flanging radius is generated via the diameter) or 
    /// <see cref="EContainerBottomShape.VIA_RADIUS"/> (the flanging radius is always 0) container end types ar used.
    /// </para>
    /// </remarks>
    public virtual double flangingRadius
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the radius of the container end.
    /// </summary>
    /// <value>
    /// The radius of the container end.
    /// </value>
    /// <exception cref="NotSupportedException">Dished end container ends do not support setting the radius directly! The radius is generated via the diameter.</exception>
    /// <remarks>
    /// <para>
    /// This property gets or sets the radius of the container end. It is used for calculation purposes.
    /// </para>
    /// <para>
    /// <b>Note:</b> Custom implementations may throw an exception when <see cref="EContainerBottomShape.DISHED_END"/> (the radius is generated via the diameter) container end types ar used.
    /// </para>
    /// </remarks>
    public virtual double radius
    {
      get;
      protected set;
    }

    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Caps the volume at the end's full volume, then solves for the level numerically over
    /// 0..diameter when lying or 0..height when standing, using getVolumeForLevel as the curve.
    /// </summary>
    public override double getLevelForVolume(double a_fVolume)
    {
      a_fVolume = a_fVolume >= volume ? volume : a_fVolume;

      // Only 0 and 90 are evaluated; any other angle throws NotSupportedException instead of
      // guessing an orientation.
      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          return CMediaFactory.approximateValue(a_fVolume, diameter, _level => getVolumeForLevel(_level));
        case EContainerAngle.VERTICAL:
          return CMediaFactory.approximateValue(a_fVolume, height, _level => getVolumeForLevel(_level));
        default:
          throw new NotSupportedException("Given angle can not be evaluated for container ends!");
      }
    }

    public override double getVolumeForLevel(double a_level)
    {
      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          // Levels above the diameter are clamped, so anything past the top returns the full lying
          // volume.
          a_level = a_level > diameter ? diameter : a_level;
          return getVolumeForHorizontalFillingLevel(a_level);
        case EContainerAngle.VERTICAL:
          // A zero or negative height gives zero volume, which also keeps the clamp below from
          // producing a negative level.
          if (height <= 0)
            return 0;

          a_level = a_level > height ? height : a_level;

          // The end at position 0 is the lower one and fills from its apex; any other end is
          // filled from its open side, so its volume is the total minus the empty cap above the
          // liquid.
          if (container.getContainerPosition(this) == 0)
            return getVolumeForVerticalFillingLevel(a_level);
          else
            return volume - getVolumeForVerticalFillingLevel(height - a_level);
        default:
          throw new NotSupportedException("Given angle can not be evaluated for container ends!");
      }
    }

    /// <summary>
    /// Calculates the volume for the flanging radius part of a horizontal container with a container end in a specific level.
    /// </summary>
    /// <param name="a_radiusIterationPoints">The number of integral parts.</param>
    /// <param name="a_flangingRadiusHeight">The height of the flanging radius from <see cref="CContainer.ORIGIN_LEVEL"/>.</param>
    /// <param name="a_level">The level to evaluate the volume for.</param>
    /// <returns>The volume of the flanging radius part in the given level.</returns>
    private double calculateVolumeForFlangingRadiusPart(int a_radiusIterationPoints, double a_flangingRadiusHeight, double a_level)
    {
      // Step width for the trapezoid rule. With one point it divides by zero, but the loop then
      // only sets the first sample and the integral stays 0.
      double dDValue = a_flangingRadiusHeight / (a_radiusIterationPoints - 1);

      double dIntegral = 0;
      // Zero or negative point counts skip the loop and return 0.
      if (a_radiusIterationPoints > 0)
      {
        double dPrevF = 0;

        // Integrates circular-segment areas across the flanging radius part. The first sample only
        // seeds dPrevF; each later one adds a trapezoid of width dDValue.
        for (int i = 1; i <= a_radiusIterationPoints; i++)
        {
          double dx = dDValue * (i - 1);

          // dK is the effective circle radius of the slice at offset dx inside the flanging
          // radius.
          double dK = (diameter / 2) - flangingRadius + Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(dx, 2));

          double dH = a_level - (flangingRadius - Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(dx, 2)));
          // Rounding to 7 digits removes tiny float noise so that dH stays inside 0..2*dK and the
          // square root and Acos keep valid arguments.
          dH = Math.Round(dH, 7);

          double dSValue = (dK - dH) * Math.Sqrt((2 * dK * dH) - Math.Pow(dH, 2));

          // This is the circular segment area K²·acos(1−h/K) − (K−h)·√(2Kh−h²).
          double dF = (Math.Pow(dK, 2) * Math.Acos(1 - (dH / dK))) - dSValue;

          if (i == 1)
            dIntegral = 0;
          else
            dIntegral = dIntegral + (dF + dPrevF) * dDValue / 2;

          dPrevF = dF;
        }
      }

      return dIntegral;
    }

    /// <summary>
    /// Calculates the volume for the radius part of a horizontal container with a container end in a specific level.
    /// </summary>
    /// <param name="a_radiusIterationPoints">The number of integral parts.</param>
    /// <param name="a_alpha">The angle to evaluate the radius for.</param>
    /// <param name="a_level">The level to evaluate the volume for.</param>
    /// <returns>The volume of the radius part in the given level.</returns>
    private double calculateVolumeForRadiusPart(int a_radiusIterationPoints, double a_alpha, double a_level)
    {
      double dIntegral = 0;

      double dMinHeight = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow((diameter / 2) - a_level, 2));
      double dMaxHeight = radius * Math.Cos(a_alpha);

      // Scales the sample count by the share of the radius span that the level covers. For
      // example, 50 points over half the span gives 25 points.
      a_radiusIterationPoints = (int)Math.Round(a_radiusIterationPoints * (dMinHeight - dMaxHeight) / (radius - dMaxHeight), MidpointRounding.ToEven);

      // A count of 1 gives division by zero here, but with a single point the integral stays 0.
      double dDValue = (dMinHeight - dMaxHeight) / (a_radiusIterationPoints - 1);

      if (a_radiusIterationPoints > 0)
      {
        double dPrevF = 0;
        double dF = 0;

        for (int i = 1; i <= a_radiusIterationPoints; i++)
        {
          double dx = (dDValue * (i - 1)) + dMaxHeight;

          double dR = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(dx, 2));

          double dH = Math.Round(dR - ((diameter / 2) - a_level), 7);

          // A zero slice radius would make h/r divide by zero, so that slice contributes no area.
          if (dR == 0)
            dF = 0;
          else
          {
            double dAlphaValue = Math.Acos(1 - (dH / dR));
            double dKValue = dR - dH;
            double dSValue = Math.Sqrt((2 * dR * dH) - Math.Pow(dH, 2));

            dF = (Math.Pow(dR, 2) * dAlphaValue) - (dKValue * dSValue);
          }

          if (i == 1)
            dIntegral = 0;
          else
            dIntegral = dIntegral + (dF + dPrevF) * dDValue / 2;

          dPrevF = dF;
        }
      }
      else
        dIntegral = 0;

      return dIntegral;
    }

    /// <summary>
    /// Gets the volume for a specific level in an elliptical form.
    /// </summary>
    /// <param name="a_level">The level to evaluate the volume for.</param>
    /// <returns>The volume.</returns>
    private double getEllipticalVolume(double a_level)
    {
      double retVal = 0;
      // A level of zero or below yields 0 volume.
      if (a_level > 0)
      {
        // dX is only real while the level is at most the flanging radius; beyond that the square
        // root gives NaN.
        double dX = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(a_level, 2));
        double dStuff1 = 8 * Math.Pow(flangingRadius, 2) * a_level;
        double dStuff2 = (4d / 3d) * Math.Pow(a_level, 3);
        double dStuff3 = 2 * diameter * a_level * dX;
        double dStuff4 = 2 * diameter * Math.Pow(flangingRadius, 2) * Math.Atan(a_level / dX);
        double dStuff5 = 4 * flangingRadius * a_level * dX;
        double dStuff6 = 4 * Math.Pow(flangingRadius, 3) * Math.Atan(a_level / dX);
        double dStuff7 = Math.Pow(diameter, 2) * a_level;
        double dStuff8 = 4 * a_level * diameter * flangingRadius;

        retVal = Math.PI / 4 * (dStuff1 - dStuff2 + dStuff3 + dStuff4 - dStuff5 - dStuff6 + dStuff7 - dStuff8);
      }

      return retVal;
    }

    /// <summary>
    /// Clamps the radius to at least D/2 and the flanging radius to at most D/2 before the square
    /// root. Both setters are called here, so ends whose setters throw must override the getters so
    /// that these clamps never trigger.
    /// </summary>
    internal virtual double getHeightFromRadii()
    {
      if (radius < diameter / 2)
        radius = diameter / 2;

      if (flangingRadius > diameter / 2)
        flangingRadius = diameter / 2;

      double dTempHeight = (diameter / 2) - flangingRadius;

      // Head depth from the two radii. With a flanging radius of D/2 (a hemisphere), dTempHeight
      // is 0 and the result is R − √((R−D/2)²) = D/2.
      double retVal = radius - Math.Sqrt((flangingRadius + dTempHeight - radius) * (flangingRadius - dTempHeight - radius));

      return retVal;
    }

    private double getSphericalVolume(double a_level)
    {
      return Math.PI * ((radius * Math.Pow(a_level, 2)) - ((1d/3d) * Math.Pow(a_level, 3)));
    }

    internal virtual double getVolumeForHorizontalFillingLevel(double a_level)
    {
      // The ratio (D/2 − r)/(R − r) is the sine of the angle where the flanging radius meets the
      // main radius. It is checked below to lie in [-1, 1] before Asin is applied.
      double constant = ((diameter / 2) - flangingRadius) / (radius - flangingRadius);

      double getHorizontalVolumeForLowerContainerHalf()
      {
        double dAlpha = Math.Asin(constant);
        double dH = (diameter / 2) - (radius * (((diameter / 2) - flangingRadius) / (radius - flangingRadius)));
        double dR2 = flangingRadius * Math.Cos(dAlpha);

        int iIntegralParts = 100;
        bool blnIsRadiusFullInContainerEnd = true;

        double dTempHeight;
        if (a_level <= dH)
        {
          dTempHeight = Math.Sqrt((2 * a_level * flangingRadius) - Math.Pow(a_level, 2));

          blnIsRadiusFullInContainerEnd = false;
        }
        else
        {
          dTempHeight = dR2;

          blnIsRadiusFullInContainerEnd = true;
        }

        // The 100 integration samples are split by how much of the height the flanging part
        // covers; the rest go to the spherical part.
        int radiusIterationPoints = (int)Math.Round(dTempHeight / height * iIntegralParts);
        double dIntegralFlangingRadiusPart = calculateVolumeForFlangingRadiusPart(radiusIterationPoints, dTempHeight, a_level);

        int iIntegralSphereParts = iIntegralParts - radiusIterationPoints;

        double dIntegralRadiusPart = blnIsRadiusFullInContainerEnd ? calculateVolumeForRadiusPart(iIntegralSphereParts, dAlpha, a_level) : 0d;

        return dIntegralRadiusPart + dIntegralFlangingRadiusPart;
      }

      // Can not evaluate via asin if not in interval [-1, 1]
      if (constant < -1 || constant > 1)
        return 0d;

      // The upper half is evaluated by symmetry as the full volume minus the empty region mirrored
      // from the top.
      if (a_level < diameter / 2)
        return getHorizontalVolumeForLowerContainerHalf();
      else
      {
        // Get the level position vertywards from the bottom
        a_level = diameter - a_level;

        // Get the volume greater null between the bottom and the evaluated level
        double vol = getHorizontalVolumeForLowerContainerHalf();

        // Subtract the range volume between the bottom and the evaluated level.
        // This results in the volume between the evaluated level (top) and the container top.
        return volume - vol;
      }
    }

    internal virtual double getVolumeForVerticalFillingLevel(double a_level)
    {
      double dFlatHeight = 0;
      double dSphericalHeightPartOnRadiusParent = 0;
      double dEllipticalHeightPartOnRadiusParent = 0;

      // If the radii are equal, the flange-to-sphere transition formula would divide by zero, so
      // only the spherical cap is used.
      if (radius != flangingRadius)
      {
        dFlatHeight = radius * ((diameter - (2 * flangingRadius)) / (radius - flangingRadius));
        dSphericalHeightPartOnRadiusParent = radius - (Math.Sqrt(Math.Pow(radius, 2) - (Math.Pow(dFlatHeight, 2) / 4)));
        dEllipticalHeightPartOnRadiusParent = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow((dFlatHeight / 2) - (diameter / 2) + flangingRadius, 2));
      }
      else
      {
        dFlatHeight = radius * (diameter / radius);
        dSphericalHeightPartOnRadiusParent = radius - (Math.Sqrt(Math.Pow(radius, 2) - (Math.Pow(dFlatHeight, 2) / 4)));
      }

      // Below the spherical cap depth the volume is a pure cap. Above it, the elliptical band is
      // added from the top down by subtracting the unfilled remainder.
      if (a_level < dSphericalHeightPartOnRadiusParent + dEllipticalHeightPartOnRadiusParent)
      {
        if (a_level <= dSphericalHeightPartOnRadiusParent)
          return getSphericalVolume(a_level);
        else
        {
          double dVolSpherical = getSphericalVolume(dSphericalHeightPartOnRadiusParent);

          double dNewA = dEllipticalHeightPartOnRadiusParent - (a_level - dSphericalHeightPartOnRadiusParent);

          double dVolEllipticalNewIntervall = getEllipticalVolume(dNewA);
          double dVolEllipticalTop = getEllipticalVolume(dEllipticalHeightPartOnRadiusParent) - dVolEllipticalNewIntervall;

          return dVolSpherical + dVolEllipticalTop;
        }
      }
      else
        return getSphericalVolume(dSphericalHeightPartOnRadiusParent) + getEllipticalVolume(dEllipticalHeightPartOnRadiusParent);
    }

    /// <summary>
    /// Order matters: the diameter must be set before the height is derived from it, and the height
    /// before the full volume.
    /// </summary>
    public void init(double a_fDiameter)
    {
      diameter = a_fDiameter;
      height = getHeightFromRadii();

      volume = getVolumeForVerticalFillingLevel(height);
    }

    #endregion
  }
}
