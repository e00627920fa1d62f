/*
 * Holds one medium description as change-notifying properties, each setter delegating to the base
 * setProperty. CUserDatabaseMediaSIF fills it from device parameters and reads it back when
 * writing to the device. Equality is by value: Equals compares GetHashCode results, and
 * GetHashCode hashes a string concatenation of fifteen properties.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
  public class CUserDatabaseMediumInfo : CNotifyPropertyChangedObject
  {
    /// <summary>
    /// Left null by CUserDatabaseMediaSIF when the parameter list has no optional trailing block;
    /// operatingFillingLimit behaves the same way.
    /// </summary>
    private double? m_ambientTemperature;

    private double m_containerDensity;

    private EDensityCalculation m_densityCalculation;

    private double m_fluidDensity;

    private string m_gas;

    /// <summary>
    /// Starts as Manual, so a new instance that is never filled reports manual gas column
    /// correction.
    /// </summary>
    private EGasColumnCorrection m_gasColumnCorrection = EGasColumnCorrection.Manual;

    /// <summary>
    /// Defaults to true; CUserDatabaseMediaSIF sets it false when any parameter read was invalid.
    /// </summary>
    private bool m_isValid = true;

    private string m_manufacturer;

    private double m_measuringLineDensity;

    private string m_mediaId;

    private EDensityMedium m_mediumForDensityCorrection;

    private double m_mixedDensity;

    private double? m_operatingFillingLimit;

    private double m_operatingPressure;

    private double? m_shrinkFactor;

    private double m_standardGasDensity;

    public double? ambientTemperature
    {
      get
      {
        return m_ambientTemperature;
      }
      set
      {
        setProperty(ref m_ambientTemperature, value);
      }
    }

    public double containerDensity
    {
      get
      {
        return m_containerDensity;
      }
      set
      {
        setProperty(ref m_containerDensity, value);
      }
    }

    public EDensityCalculation densityCalculation
    {
      get
      {
        return m_densityCalculation;
      }
      set
      {
        setProperty(ref m_densityCalculation, value);
        // Raised as well because listeners that depend on the density calculation mode must
        // re-read the medium used for density correction when the mode changes.
        raisePropertyChangedEvent("mediumForDensityCorrection");
      }
    }

    public double fluidDensity
    {
      get
      {
        return m_fluidDensity;
      }
      set
      {
        setProperty(ref m_fluidDensity, value);
      }
    }

    public string gas
    {
      get
      {
        return m_gas;
      }
      set
      {
        setProperty(ref m_gas, value);
      }
    }

    public EGasColumnCorrection gasColumnCorrection
    {
      get
      {
        return m_gasColumnCorrection;
      }
      set
      {
        setProperty(ref m_gasColumnCorrection, value);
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

    public string manufacturer
    {
      get
      {
        return m_manufacturer;
      }
      set
      {
        setProperty(ref m_manufacturer, value);
      }
    }

    public EDensityMedium mediumForDensityCorrection
    {
      get
      {
        return m_mediumForDensityCorrection;
      }
      set
      {
        setProperty(ref m_mediumForDensityCorrection, value);
      }
    }

    public double measuringLineDensity
    {
      get
      {
        return m_measuringLineDensity;
      }
      set
      {
        setProperty(ref m_measuringLineDensity, value);
      }
    }

    public double mixedDensity
    {
      get
      {
        return m_mixedDensity;
      }
      set
      {
        setProperty(ref m_mixedDensity, value);
      }
    }

    public double? operatingFillingLimit
    {
      get
      {
        return m_operatingFillingLimit;
      }
      set
      {
        setProperty(ref m_operatingFillingLimit, value);
      }
    }

    public double operatingPressure
    {
      get
      {
        return m_operatingPressure;
      }
      set
      {
        setProperty(ref m_operatingPressure, value);
      }
    }

    public double? shrinkFactor
    {
      get
      {
        return m_shrinkFactor;
      }
      set
      {
        setProperty(ref m_shrinkFactor, value);
      }
    }

    public double standardGasDensity
    {
      get
      {
        return m_standardGasDensity;
      }
      set
      {
        setProperty(ref m_standardGasDensity, value);
      }
    }

    /// <summary>
    /// Two infos are equal when their concatenated-string hashes match. isValid is not in that
    /// string, so infos that differ only in validity compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      CUserDatabaseMediumInfo compareTo = obj as CUserDatabaseMediumInfo;
      return compareTo != null && this.GetHashCode() == compareTo.GetHashCode();
    }

    public override int GetHashCode()
    {
      // String.Concat formats each value as text, using the current culture for numbers, and null
      // nullables or strings add nothing. Any change to the set of properties must be made here
      // and in Equals' assumptions together.
      String toHash = String.Concat(this.ambientTemperature, this.containerDensity, this.densityCalculation, this.fluidDensity, this.gas, this.gasColumnCorrection, this.manufacturer, this.measuringLineDensity, this.mediaId, this.mediumForDensityCorrection, this.mixedDensity, this.operatingFillingLimit, this.operatingPressure, this.shrinkFactor, this.standardGasDensity);
      return toHash.GetHashCode();
    }
  }
}
