using System;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
  /// <summary>
  ///   Enum for specifying the user database mode.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This enum is used for specifying the user database mode.
  ///   </para>
  /// </remarks>
  public enum EUserDatabaseDataModes
  {
    /// <summary>
    ///   unknown mode
    /// </summary>
    Unknown = 0,

    /// <summary>
    ///   The user database is in medium info mode.
    /// </summary>
    Medium = 1,

    /// <summary>
    ///   The user database is in tank info mode.
    /// </summary>
    Tank = 2
  }
}
