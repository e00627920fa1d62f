/*
 * Models a tank as an ordered list of parts and converts between fill level and fill volume. The
 * constructor fixes angle from the type: 0 for a horizontal cylinder, 90 for the other types. init
 * places one middle part (none for a ball) between a bottom and a top end, sizes the parts from
 * whichever dimensions are known, flags non-positive dimensions and derives the permissible
 * volume, height and filling limit. Until parts exist, diameter, height and volume fall back to
 * the constructor values. Level and volume conversions walk the parts in list order, so init must
 * run before they give part-based results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  public class CContainer : IContainer
  {
    /// <summary>
    /// Tells init which dimensions the caller supplied and so which sizing branch to run; init
    /// forces it to grid points for characteristic containers.
    /// </summary>
    private EKnownParameters m_knownParameters;
    /// <summary>
    /// Percentage of the total volume. Together with the permissible height and volume,
    /// determinePermissibleValues keeps it in step, and the getters of all three report NaN as 0.
    /// </summary>
    private double m_fPermissibleFillingLimit;
    private double m_fDiameter;
    /// <summary>
    /// Upper limit passed to the diameter search when only height and volume are known.
    /// </summary>
    private double m_fMaxDiameter;
    private double m_fHeight;
    private double m_fPermissibleHeight;
    private double m_fPermissibleVolume;
    /// <summary>
    /// Curvature radius for radius-based ends; for a ball, init overwrites it with half the
    /// diameter.
    /// </summary>
    private double m_fRadius;
    private double m_fFlangingRadius;
    private double m_fVolume;
    public double diameter
    {
      get
      {
        if (parts == null || parts.Count == 0)
          return m_fDiameter;
        return parts.Select(item => item.diameter).Max();
      }
    }
    public EContainerBottomShape bottomShape { get; set; }
    /// <summary>
    /// Parts are stacked, so the height is their sum: ends of 1 and a middle of 8 give 10.
    /// </summary>
    public double height
    {
      get
      {
        if (parts == null || parts.Count == 0)
          return m_fHeight;
        return m_parts.Sum(item => item.height);
      }
    }
    public double measuringLineHeight { get; set; }
    public List<CContainerPart> parts
    {
      get
      {
        return m_parts;
      }
    }
    public double permissibleFillingLimit
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleFillingLimit))
          return m_fPermissibleFillingLimit;
        return 0;
      }

      set
      {
        m_fPermissibleFillingLimit = value;
      }
    }
    public double permissibleHeight
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleHeight))
          return m_fPermissibleHeight;
        return 0;
      }

      set
      {
        m_fPermissibleHeight = value;
      }
    }
    public double permissibleVolume
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleVolume))
          return m_fPermissibleVolume;
        return 0;
      }

      set
      {
        m_fPermissibleVolume = value;
      }
    }
    /// <summary>
    /// Vertical extent used for the static column in the differential pressure. It is the full
    /// height for a standing container, but the diameter for a horizontal cylinder lying on its
    /// side.
    /// </summary>
    public double staticColumn
    {
      get
      {
        if (angle != 0)
          return height;
        return diameter;
      }
    }
    public EContainerType type { get; private set; }
    public double volume
    {
      get
      {
        if (parts == null || parts.Count == 0)
          return m_fVolume;
        return m_parts.Sum(item => item.volume);
      }
    }
    public double weight
    {
      get
      {
        return m_parts.Sum(item => item.weight);
      }
    }
    /// <summary>
    /// Ordered from the bottom end through the middle to the top end, and vertical level and volume
    /// conversions depend on this order. init only inserts and appends, never clears, so each init
    /// call adds another set of parts.
    /// </summary>
    private List<CContainerPart> m_parts = new List<CContainerPart>();

    /// <summary>
    /// Starts true; init sets it to false when any part has a non-positive dimension, and nothing
    /// here sets it back to true.
    /// </summary>
    public bool isValid { get; private set; } = true;
    public string validityMessage { get; private set; } = String.Empty;

    public CContainer(EContainerType a_type, EKnownParameters a_knownParameters, double a_fRadius,
      double a_fFlangingRadius, double a_fDiameter, double a_fMaxDiameter, double a_fHeight, double a_fVolume,
      EContainerBottomShape a_bottomShape)
    {
      type = a_type;
      m_knownParameters = a_knownParameters;
      m_fRadius = a_fRadius;
      m_fFlangingRadius = a_fFlangingRadius;
      m_fDiameter = a_fDiameter;
      m_fMaxDiameter = a_fMaxDiameter;
      m_fHeight = a_fHeight;
      m_fVolume = a_fVolume;
      bottomShape = a_bottomShape;
      // The angle is set only here. The level and volume conversions branch on 0 versus 90.
      switch (a_type)
      {
        case EContainerType.HORIZONTAL_CYLINDER:
          angle = 0;
          break;
        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.BALL:
        case EContainerType.CHARACTERISTIC:
          angle = 90;
          break;
        default:
          throw new NotSupportedException(String.Format("Containertyp currently not supported! Type:{0}", type.ToString()));
      }
    }

    public int angle { get; private set; }

    /// <summary>
    /// Index of the part in the ordered list, or -1 if the part does not belong to this container.
    /// </summary>
    public int getContainerPosition(CContainerPart a_containerPart)
    {
      return parts.IndexOf(a_containerPart);
    }

    public double getLevelForVolume(double a_fVolume)
    {
      double fLevel = 0;
      foreach (CContainerPart containerPart in parts)
      {
        // Horizontal: all parts share one level, so the level comes from approximateValue, called
        // with the target volume, the diameter and this container's getVolumeForLevel.
        if (angle == 0)
          fLevel = CMediaFactory.approximateValue(a_fVolume, diameter, fNewLevel => getVolumeForLevel(fNewLevel));
        else if (angle == 90)
        {
          // Vertical: parts fill from the bottom. Each part converts the remaining volume to a
          // level, and then its full volume is removed. With part volumes 10, 100 and 10 and a
          // target of 50: if the bottom part answers its full height, the middle part gets 40, and
          // the loop stops before the top part because 50-10-100 is negative.
          if (a_fVolume <= 0)
            break;
          fLevel += containerPart.getLevelForVolume(a_fVolume);
          a_fVolume -= containerPart.volume;
        }
      }
      return fLevel;
    }

    public double getVolumeForLevel(double a_fLevel)
    {
      double fVolume = 0;
      foreach (CContainerPart containerPart in m_parts)
      {
        // Horizontal: every part is cut at the same level and the partial volumes add up.
        if (angle == 0)
          fVolume += containerPart.getVolumeForLevel(a_fLevel);
        else if (angle == 90)
        {
          // Vertical: the level is spent bottom-up, each part receiving what remains, so parts
          // lying wholly above the level are skipped.
          if (a_fLevel <= 0)
            break;
          fVolume += containerPart.getVolumeForLevel(a_fLevel);
          a_fLevel -= containerPart.height;
        }
        else
          throw new NotImplementedException("Determine the volume for diagonal containers is not implemented!");
      }
      return fVolume;
    }

    /// <summary>
    /// Both overloads chain to the full init with no grid points and FILLING_LEVEL_CHANGED. They
    /// therefore throw for characteristic containers, which need grid points.
    /// </summary>
    [DebuggerStepThrough]
    public void init()
    {
      init(null);
    }

    [DebuggerStepThrough]
    public void init(List<CGridPoint> a_oldGridPoints)
    {
      init(a_oldGridPoints, EPermissibleParameter.FILLING_LEVEL_CHANGED);
    }

    /// <summary>
    /// a_permissibleParameter names which permissible value was set last;
    /// determinePermissibleValues derives the other two from it after sizing.
    /// </summary>
    public void init(List<CGridPoint> a_oldGridPoints, EPermissibleParameter a_permissibleParameter)
    {
      switch (type)
      {
        case EContainerType.BALL:
          // A ball has no middle part: two radius ends with a radius of half the diameter make up
          // the whole container.
          bottomShape = EContainerBottomShape.VIA_RADIUS;
          m_fRadius = m_fDiameter / 2;
          break;
          
        case EContainerType.CHARACTERISTIC:
          // Characteristic containers only consider a flat bottom part.
          bottomShape = EContainerBottomShape.FLAT;
          m_knownParameters = EKnownParameters.HEIGHT_VOLUME_GRID_POINTS;
          parts.Add(new Containers.ContainerMiddleParts.CCharacteristicContainerPart(this));
          break;
        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.HORIZONTAL_CYLINDER:
          // Both cylinder types use the same part, which reads its orientation from
          // container.angle.
          parts.Add(new Containers.ContainerMiddleParts.CCylindricContainerPart(this));
          break;
        default:
          throw new NotSupportedException(String.Format("Containertyp currently not supported! Type:{0}", type.ToString()));
      }

      // Non-flat shapes insert one end at index 0 and append one, giving bottom end, middle, top
      // end. They then fall through to FLAT, where all parts are sized.
      switch (bottomShape)
      {
        case EContainerBottomShape.BASKET_ARCH:
          parts.Insert(0, new Containers.ContainerEnds.CBasketArchContainerEnd(this));
          parts.Add(new Containers.ContainerEnds.CBasketArchContainerEnd(this));
          goto case EContainerBottomShape.FLAT;
        case EContainerBottomShape.DISHED_END:
          parts.Insert(0, new Containers.ContainerEnds.CDishedEndBottom(this));
          parts.Add(new Containers.ContainerEnds.CDishedEndBottom(this));
          goto case EContainerBottomShape.FLAT;
        case EContainerBottomShape.VIA_RADIUS:
          parts.Insert(0, new Containers.ContainerEnds.CRadiusContainerEnd(this, m_fRadius));
          parts.Add(new Containers.ContainerEnds.CRadiusContainerEnd(this, m_fRadius));
          goto case EContainerBottomShape.FLAT;
        case EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS:
          parts.Insert(0, new Containers.ContainerEnds.CRadiusFlangingRadiusContainerEnd(this, m_fRadius, m_fFlangingRadius));
          parts.Add(new Containers.ContainerEnds.CRadiusFlangingRadiusContainerEnd(this, m_fRadius, m_fFlangingRadius));
          goto case EContainerBottomShape.FLAT;
        case EContainerBottomShape.FLAT:
          switch(m_knownParameters)
          {
            // The ends are sized from the diameter first, and the middle gets the height they
            // leave. For example, height 10, diameter 2 and ends 1 high give a cylinder 8 high
            // with volume 8π.
            case EKnownParameters.DIAMETER_HEIGHT:
              double fTempHeight = m_fHeight;
              foreach(Containers.ContainerEnds.CContainerEnd item in parts.OfType<Containers.ContainerEnds.CContainerEnd>())
              {
                item.init(m_fDiameter);
                fTempHeight -= item.height;
              }
              foreach(Containers.ContainerMiddleParts.CCylindricContainerPart item in parts.OfType<Containers.ContainerMiddleParts.CCylindricContainerPart>())
              {
                item.diameter = m_fDiameter;
                item.height = fTempHeight;
                item.volume = item.getVolumeForHeight(item.height);
              }
              break;
            // Same scheme on volume: the ends' volumes are subtracted, and the cylinder height is
            // solved from the remainder.
            case EKnownParameters.DIAMETER_VOLUME:
              double fTempVolume = m_fVolume;
              foreach (Containers.ContainerEnds.CContainerEnd item in parts.OfType<Containers.ContainerEnds.CContainerEnd>())
              {
                item.init(m_fDiameter);
                fTempVolume -= item.volume;
              }
              foreach (Containers.ContainerMiddleParts.CCylindricContainerPart item in parts.OfType<Containers.ContainerMiddleParts.CCylindricContainerPart>())
              {
                item.diameter = m_fDiameter;
                item.volume = fTempVolume;
                item.height = item.getHeightForVolume(item.volume);
              }
              break;
            case EKnownParameters.HEIGHT_VOLUME:
              // The diameter is unknown, so approximateValue receives the target volume,
              // m_fMaxDiameter and a function that re-sizes every part for a candidate diameter
              // and returns the resulting total volume. The diameter it returns is stored.
              m_fDiameter = CMediaFactory.approximateValue(m_fVolume, m_fMaxDiameter, (a_fDiameter) =>
              {
                double fTempHeight2 = m_fHeight;
                double fTempVolume2 = m_fVolume;
                foreach (var item in parts.OfType<Containers.ContainerEnds.CContainerEnd>())
                {
                  item.init(a_fDiameter);
                  // Min stops a single end from removing more than the whole height. The middle
                  // height still goes negative if both ends together exceed it, and the validity
                  // check below then marks the container invalid.
                  fTempHeight2 -= Math.Min(m_fHeight, item.height);
                  fTempVolume2 -= item.volume;
                }

                foreach (var item in parts.OfType<Containers.ContainerMiddleParts.CContainerMiddlePart>())
                {
                  item.diameter = a_fDiameter;
                  // Any middle part is sized here as a cylinder, πd²h/4.
                  item.volume = (fTempHeight2 * a_fDiameter * a_fDiameter * Math.PI) / 4;
                  item.height = fTempHeight2;
                }
                return volume;
              });
              break;
            case EKnownParameters.HEIGHT_VOLUME_GRID_POINTS:
              // Only this branch reads the grid points, so it throws when they are missing.
              if (a_oldGridPoints == null)
                throw new ArgumentNullException("No grid points given to determine the characteristic container!");
              foreach (var item in parts.OfType<ContainerMiddleParts.CCharacteristicContainerPart>())
                item.init(a_oldGridPoints);
              break;
            case EKnownParameters.VOLUME:
              // Diameter of a sphere with the given volume, from V = πd³/6; V = 4π/3 gives d = 2.
              // Only the ends are sized, as for a ball.
              double diameter = Math.Pow(6 * m_fVolume / Math.PI, 1.0 / 3);
              foreach (var item in parts.OfType<Containers.ContainerEnds.CContainerEnd>())
                item.init(diameter);
              break;
            default:
              throw new NotSupportedException("This type of the unkown value is not supported!");  
          }
          // Any non-positive volume, height or diameter in any part marks the container invalid.
          // The permissible values are still computed afterwards.
          foreach (var item in parts)
          {
            if(item.volume <= 0 || item.height <= 0 || item.diameter <= 0)
            {
              isValid = false;
              validityMessage = "Invalid container dimensions!";
            }
          }
          determinePermissibleValues(a_permissibleParameter);
          break;
        default:
          throw new NotSupportedException("Bottom shape is currently not supported!");
      }
    }

    /// <summary>
    /// Derives the permissible values from the one the caller changed. A changed filling limit
    /// gives the volume, and a changed height gives the volume. A changed or just-derived volume
    /// gives the height. The limit is then always recomputed from the volume. For example, volume
    /// 200 and limit 80 give 160, then the level for 160, then 80 again. A container volume of 0
    /// makes the last division NaN or infinite.
    /// </summary>
    private void determinePermissibleValues(EPermissibleParameter a_permissibleParameter)
    {
      if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED)
        m_fPermissibleVolume = (m_fPermissibleFillingLimit * volume) / 100;

      if (a_permissibleParameter == EPermissibleParameter.HEIGHT_CHANGED)
        m_fPermissibleVolume = getVolumeForLevel(m_fPermissibleHeight);

      if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED || a_permissibleParameter == EPermissibleParameter.VOLUME_CHANGED)
        m_fPermissibleHeight = getLevelForVolume(m_fPermissibleVolume);

      m_fPermissibleFillingLimit = (m_fPermissibleVolume * 100) / volume;
    }
  }
}
