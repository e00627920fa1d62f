using System;
using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
  /// <summary>
  /// Represents any number of medium 
  /// values that got changed from outside.
  /// </summary>
  [Flags]
  public enum EMediumFlags
  {
    /// <summary>
    /// No special flags
    /// </summary>
    NONE = 0,
    /// <summary>
    /// set if mixed density has been changed
    /// </summary>
    MIXED_DENSITY_CHANGED = 1,
    /// <summary>
    /// Set if reference end has been changed from UI.
    /// </summary>
    REFERENCE_END_VALUE_CHANGED = 2,
    /// <summary>
    /// Set if gas column correction value has been changed from UI.
    /// </summary>
    GAS_COLUMN_CORRECTION_CHANGED = 4,
    /// <summary>
    /// Set if nominal capacity has been changed from UI.
    /// </summary>
    NOMINAL_CAPACITY_TYPE_CHANGED = 8,
  }
}
