/*
 * Holds one tank geometry description as change-notifying properties. containerType is not stored
 * but derived from angle: 0, 90, -1 and 100 map to horizontal cylinder, vertical cylinder, ball
 * and characteristic, and CUserDatabaseTanksSIF applies the reverse mapping when it reads a tank.
 * Equality is by value, through a hash of the concatenated text of seventeen properties.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
  public class CUserDatabaseTankInfo : CNotifyPropertyChangedObject
  {
    /// <summary>
    /// Encodes the container type as well as an angle. Only the four values checked in
    /// containerType are readable without an exception.
    /// </summary>
    private double m_angle;

    private double m_bottomRadius;

    private double m_bottomCornerRadius;

    private EContainerBottomShape m_bottomShape;

    private string m_mediaId;

    private double m_diameter;

    private double m_fillingLimit;

    private bool? m_isTransportVehicle;

    /// <summary>
    /// Starts true; CUserDatabaseTanksSIF clears it when any parameter read was invalid.
    /// </summary>
    private bool m_isValid = true;

    private string m_label;

    private double m_length;

    private double? m_lengthOfMeasuringLine;

    private ELowerPressurePipePosition m_lowerPressurePipePosition;

    private double? m_lowerPressurePipePositionFactorX;

    private int? m_ownWeight;

    private int? m_permissibleTotalWeight;

    private double? m_totalVolume;

    private EVolumeAt20MA m_volumeAt20MA;

    public double angle
    {
      get
      {
        return m_angle;
      }

      set
      {
        setProperty(ref m_angle, value);
        // containerType is computed from angle, so its change notification has to be raised here
        // by hand.
        raisePropertyChangedEvent("containerType");
      }
    }

    public double bottomRadius
    {
      get
      {
        return m_bottomRadius;
      }

      set
      {
        setProperty(ref m_bottomRadius, value);
      }
    }

    public double bottomCornerRadius
    {
      get
      {
        return m_bottomCornerRadius;
      }

      set
      {
        setProperty(ref m_bottomCornerRadius, value);
      }
    }

    public EContainerBottomShape bottomShape
    {
      get
      {
        return m_bottomShape;
      }

      set
      {
        setProperty(ref m_bottomShape, value);
      }
    }

    public EContainerType containerType
    {
      get
      {
        // Comparisons are exact. An angle of 89.9, for example, matches no branch and reaches the
        // exception.
        if (this.angle == 0)
        {
          return EContainerType.HORIZONTAL_CYLINDER;
        }
        else if (this.angle == 90)
        {
          return EContainerType.VERTICAL_CYLINDER;
        }
        else if (this.angle == -1)
        {
          return EContainerType.BALL;
        }
        else if (this.angle == 100)
        {
          return EContainerType.CHARACTERISTIC;
        }
        else
        {
          // Reached for every angle outside 0, 90, -1 and 100, including when the getter is read
          // while writing the tank to the device.
          throw new ArgumentException($"The angle '{this.angle}' cannot be converted to an EContainerType value!");
        }
      }
    }

    public string mediaId
    {
      get
      {
        return m_mediaId;
      }
      set
      {
        setProperty(ref m_mediaId, value);
      }
    }

    public double diameter
    {
      get
      {
        return m_diameter;
      }
      set
      {
        setProperty(ref m_diameter, value);
      }
    }

    /// <summary>
    /// Stored as a fraction. CUserDatabaseTanksSIF reads a raw 95 as 0.95 and writes it back
    /// divided by 0.01.
    /// </summary>
    public double fillingLimit
    {
      get
      {
        return m_fillingLimit;
      }
      set
      {
        setProperty(ref m_fillingLimit, value);
      }
    }

    /// <summary>
    /// Nullable; when writing, CUserDatabaseTanksSIF treats null the same as false.
    /// </summary>
    public bool? isTransportVehicle
    {
      get
      {
        return m_isTransportVehicle;
      }
      set
      {
        setProperty(ref m_isTransportVehicle, value);
      }
    }

    public bool isValid
    {
      get
      {
        return m_isValid;
      }
      set
      {
        setProperty(ref m_isValid, value);
      }
    }

    public string label
    {
      get
      {
        return m_label;
      }
      set
      {
        setProperty(ref m_label, value);
      }
    }

    /// <summary>
    /// Filled from the height parameter in CUserDatabaseTanksSIF.
    /// </summary>
    public double length
    {
      get
      {
        return m_length;
      }
      set
      {
        setProperty(ref m_length, value);
      }
    }

    public double? lengthOfMeasuringLine
    {
      get
      {
        return m_lengthOfMeasuringLine;
      }
      set
      {
        setProperty(ref m_lengthOfMeasuringLine, value);
      }
    }

    public ELowerPressurePipePosition lowerPressurePipePosition
    {
      get
      {
        return m_lowerPressurePipePosition;
      }
      set
      {
        setProperty(ref m_lowerPressurePipePosition, value);
      }
    }

    public double? lowerPressurePipePositionFactorX
    {
      get
      {
        return m_lowerPressurePipePositionFactorX;
      }
      set
      {
        setProperty(ref m_lowerPressurePipePositionFactorX, value);
      }
    }

    public int? ownWeight
    {
      get
      {
        return m_ownWeight;
      }
      set
      {
        setProperty(ref m_ownWeight, value);
      }
    }

    public int? permissibleTotalWeight
    {
      get
      {
        return m_permissibleTotalWeight;
      }
      set
      {
        setProperty(ref m_permissibleTotalWeight, value);
      }
    }

    public double? totalVolume
    {
      get
      {
        return m_totalVolume;
      }
      set
      {
        setProperty(ref m_totalVolume, value);
      }
    }

    public EVolumeAt20MA volumeAt20MA
    {
      get
      {
        return m_volumeAt20MA;
      }
      set
      {
        setProperty(ref m_volumeAt20MA, value);
      }
    }

    /// <summary>
    /// Equal when the concatenated-string hashes match. isValid and the derived containerType are
    /// not part of that string.
    /// </summary>
    public override bool Equals(object obj)
    {
      CUserDatabaseTankInfo compareTo = obj as CUserDatabaseTankInfo;
      return compareTo != null && this.GetHashCode() == compareTo.GetHashCode();
    }

    public override int GetHashCode()
    {
      // Values are joined as text with no separator, using current-culture number formatting, and
      // null entries add nothing.
      String toHash = String.Concat(this.angle, this.bottomCornerRadius, this.bottomRadius, this.bottomShape, this.diameter, this.fillingLimit, this.isTransportVehicle, this.label, this.length, this.lengthOfMeasuringLine, this.lowerPressurePipePosition, this.lowerPressurePipePositionFactorX, this.mediaId, this.ownWeight, this.permissibleTotalWeight, this.totalVolume, this.volumeAt20MA);
      return toHash.GetHashCode();
    }
  }
}
