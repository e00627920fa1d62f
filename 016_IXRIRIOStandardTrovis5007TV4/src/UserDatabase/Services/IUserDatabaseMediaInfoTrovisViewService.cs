using System;
using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
  /// <summary>
  ///   Defines a user database media info TROVIS-VIEW service interface.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     The <see cref="IUserDatabaseMediaInfoTrovisViewService"/> interface defines a
  ///     user database media info TROVIS-VIEW service.
  ///   </para>
  /// </remarks>
  public interface IUserDatabaseMediaInfoTrovisViewService:
    IUserDatabaseTrovisViewService,
    INotifyPropertyChanged
  {
    #region Methods

    /// <summary>
    ///   Gets the current medium info.
    /// </summary>
    /// <returns>
    ///   <para>
    ///     The current medium info.
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     Null if there is no current medium info.
    ///   </para>
    /// </returns>
    CUserDatabaseMediumInfo GetCurrentMediumInfo();

    /// <summary>
    ///   Sets the current medium info.
    /// </summary>
    /// <param name="a_mediumInfo">
    ///   The medium info to set as current.
    /// </param>
    void SetCurrentMediumInfo(CUserDatabaseMediumInfo a_mediumInfo);
    #endregion

    #region Properties

    /// <summary>
    ///   Gets the operating pressure unit.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The operating pressure unit.
    ///   </para>
    /// </value>
    string OperatingPressureUnit { get; }
    #endregion

    #region Events

    /// <summary>
    ///   Occurs when the operating pressure unit has changed.
    /// </summary>
    event EventHandler OperatingPressureUnitChanged;
    #endregion
  }
}
