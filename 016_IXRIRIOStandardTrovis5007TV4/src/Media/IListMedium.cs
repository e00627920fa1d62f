namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// Limits and capacities of one medium entry, with values expressed in the medium's unit.
  /// </summary>
  public interface IListMedium
  {
    #region Properties

    /// <summary>
    /// medium code (identifier)
    /// </summary>
    string code
    {
      get; set;
    }

    /// <summary>
    /// MEDIUM max. differeantial pressure is inside valid range?
    /// </summary>
    bool IsMaxDP100Valid
    {
      get; set;
    }

    /// <summary>
    /// MEDIUM min. differeantial pressure is inside valid range?
    /// </summary>
    bool IsMinDP100Valid
    {
      get; set;
    }

    /// <summary>
    /// maximum nominal capacity
    /// </summary>
    double maxCapacityNominal
    {
      // Paired with safeCapacityNominal; ENominalCapacity selects which of the two applies.
      get; set;
    }

    /// <summary>
    /// maximum differential pressure
    /// </summary>
    double maxDifferentialPressure
    {
      get; set;
    }

    /// <summary>
    /// minimum differential pressure
    /// </summary>
    double minDifferentialPressure
    {
      get; set;
    }

    /// <summary>
    /// operating filling limit
    /// </summary>
    double operatingFillingLimit
    {
      get; set;
    }

    /// <summary>
    /// safe nominal capacity
    /// </summary>
    double safeCapacityNominal
    {
      get; set;
    }

    /// <summary>
    /// MEDIUM unit
    /// </summary>
    EMediumUnit unit
    {
      // Sets the unit in which the capacity values of this medium are read.
      get; set;
    }

    /// <summary>
    /// Usable capacity/working medium (WP)
    /// </summary>
    double usableCapacityWork
    {
      get; set;
    }

    #endregion
  };
}
