using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
  /// <summary>
  ///   Defines a user database tanks info TROVIS-VIEW service interface.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     The <see cref="IUserDatabaseTanksInfoTrovisViewService"/> interface defines a user
  ///     database tanks info TROVIS-VIEW service.
  ///   </para>
  /// </remarks>
  public interface IUserDatabaseTanksInfoTrovisViewService:
    IUserDatabaseTrovisViewService,
    INotifyPropertyChanged
  {
    #region Methods

    /// <summary>
    ///   Gets the current tank info.
    /// </summary>
    /// <returns>
    ///   <para>
    ///     The current tank info.
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     Null if there is no current tank info.
    ///   </para>
    /// </returns>
    CUserDatabaseTankInfo GetCurrentTankInfo();

    /// <summary>
    ///   Sets the current tank info.
    /// </summary>
    /// <param name="a_tankInfo">
    ///   The tank info to set as current.
    /// </param>
    void SetCurrentTankInfo(CUserDatabaseTankInfo a_tankInfo);
    #endregion
  }
}
