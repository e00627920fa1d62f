using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
  /// <summary>
  ///   Defines a user database service interface.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     The <see cref="IUserDatabaseService"/> interface defines a user database service.
  ///   </para>
  /// </remarks>
  public interface IUserDatabaseService:
    INotifyPropertyChanged
  {
    #region Methods

    /// <summary>
    ///   Adds the specified medium info to the user database.
    /// </summary>
    /// <param name="a_newMediumInfo">
    ///   The new medium info to add.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the medium info gets added (Rows count got 1 greater).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the medium info does not get added (Rows count did not change).
    ///   </para>
    /// </returns>
    bool AddMediumInfo(CUserDatabaseMediumInfo a_newMediumInfo);

    /// <summary>
    ///   Adds the specified medium infos to the user database.
    /// </summary>
    /// <param name="a_newMediaInfo">
    ///   The new medium infos to add.
    /// </param>
    void AddMediaInfo(IEnumerable<CUserDatabaseMediumInfo> a_newMediaInfo);

    /// <summary>
    ///   Replaces the given old medium info with the specified new medium info in the user database.
    /// </summary>
    /// <param name="a_oldMediumInfo">
    ///   The old medium info to replace.
    /// </param>
    /// <param name="a_newMediumInfo">
    ///   The new medium info to be replaced with.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the medium info gets replaced (Row count did not change).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the medium info does not get replaced (Rows count did not change).
    ///   </para>
    /// </returns>
    bool ReplaceMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo, CUserDatabaseMediumInfo a_newMediumInfo);

    /// <summary>
    ///   Deletes the specified medium info from the user database.
    /// </summary>
    /// <param name="a_oldMediumInfo">
    ///   The medium info to delete.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the medium info gets deleted (Rows count got 1 smaller).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the medium info does not get deleted (Rows count did not change).
    ///   </para>
    /// </returns>
    bool DeleteMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo);

    /// <summary>
    ///   Adds the specified tank info to the user database.
    /// </summary>
    /// <param name="a_newTankInfo">
    ///   The new tank info to add.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the tank info gets added (Rows count got 1 greater).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the tank info does not get added (Rows count did not change).
    ///   </para>
    /// </returns>
    bool AddTankInfo(CUserDatabaseTankInfo a_newTankInfo);

    /// <summary>
    ///   Adds the specified tank infos to the user database.
    /// </summary>
    /// <param name="a_newTanksInfo">
    ///   The new tank infos to add.
    /// </param>
    void AddTanksInfo(IEnumerable<CUserDatabaseTankInfo> a_newTanksInfo);

    /// <summary>
    ///   Replaces the given old tank info with the specified new tank info in the user database.
    /// </summary>
    /// <param name="a_oldTankInfo">
    ///   The old tank info to replace.
    /// </param>
    /// <param name="a_newTankInfo">
    ///   The new tank info to be replaced with.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the tank info gets replaced (Row count did not change).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the tank info does not get replaced (Rows count did not change).
    ///   </para>
    /// </returns>
    bool ReplaceTankInfo(CUserDatabaseTankInfo a_oldTankInfo, CUserDatabaseTankInfo a_newTankInfo);

    /// <summary>
    ///   Deletes the specified tank info from the user database.
    /// </summary>
    /// <param name="a_oldTankInfo">
    ///   The tank info to delete.
    /// </param>
    /// <returns>
    ///   <para>
    ///     True if the tank info gets deleted (Rows count got 1 smaller).
    ///   </para>
    ///   <para>
    ///     OR
    ///   </para>
    ///   <para>
    ///     False if the tank info does not get deleted (Rows count did not change).
    ///   </para>
    /// </returns>
    bool DeleteTankInfo(CUserDatabaseTankInfo a_oldTankInfo);

    /// <summary>
    ///   Imports the user database from another user database.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This method gets the other user database from the user and imports it.
    ///   </para>
    /// </remarks>
    void ImportUserDatabase();

    /// <summary>
    ///   Imports the user database from the specified another
    ///   user database file name.
    /// </summary>
    /// <param name="a_otherUserDatabaseFileName">
    ///   The file name of the other user database to import from.
    /// </param>
    /// <remarks>
    ///   <para>
    ///     This method imports the user database from the specified another
    ///     user database file name (full file path).
    ///   </para>
    /// </remarks>
    void ImportUserDatabase(string a_otherUserDatabaseFileName);

    /// <summary>
    ///   Loads the user database from the specified user database file name.
    /// </summary>
    /// <param name="a_userDatabaseFileName">
    ///   The file name of the user database to load from.
    /// </param>
    /// <remarks>
    ///   <para>
    ///     This method loads the user database from the specified user database file name (full file path).
    ///   </para>
    /// </remarks>
    void LoadUserDatabase(string a_userDatabaseFileName);

    /// <summary>
    ///   Loads the user database from user input.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This method asks the user for the specified user database from which to load from.
    ///   </para>
    /// </remarks>
    void LoadUserDatabaseFrom();

    /// <summary>
    ///   Saves the current user database.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This method saves the current user database.
    ///     The current user database is saved in the path provided initially.
    ///     If no default was provided the evaluated document directory of docuements of the system
    ///     will be used insted. Additionally the default name is then set, too.
    ///   </para>
    /// </remarks>
    void SaveUserDatabase();

    /// <summary>
    ///   Saves the current user database as.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This method saves the user database. The path where to save the user database
    ///     is asked from the user.
    ///   </para>
    /// </remarks>
    void SaveUserDatabaseAs();

    /// <summary>
    ///   Saves the current user database as the specified new name.
    /// </summary>
    /// <param name="a_newName">
    ///   The new name of the user database
    /// </param>
    /// <remarks>
    ///   <para>
    ///     This method saves the user database with the specified new name (full path and file).
    ///   </para>
    /// </remarks>
    void SaveUserDatabaseAs(string a_newName);
    #endregion

    #region Properties

    /// <summary>
    ///   Gets a value indicating if the user database is modified.
    /// </summary>
    /// <value>
    ///   <para>
    ///     A value indicating if the user database is modified.
    ///   </para>
    /// </value>
    bool IsUserDatabaseModified { get; }

    /// <summary>
    ///   Gets the user database medium infos.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The user database medium infos.
    ///   </para>
    /// </value>
    IEnumerable<CUserDatabaseMediumInfo> MediaInfo { get; }

    /// <summary>
    ///   Gets or sets the medium info filter.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The medium info filter.
    ///   </para>
    /// </value>
    string MediumInfoFilter { get; set; }

    /// <summary>
    ///   Gets the user database tank infos.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The user database tank infos.
    ///   </para>
    /// </value>
    IEnumerable<CUserDatabaseTankInfo> TanksInfo { get; }

    /// <summary>
    ///   Gets or sets the tank info filter.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The tank info filter.
    ///   </para>
    /// </value>
    string TanksInfoFilter { get; set; }

    /// <summary>
    ///   Gets the current medium info path and file name.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The current medium info path and file name.
    ///   </para>
    /// </value>
    string UserDatabaseFileName { get; }
    #endregion

    #region Events

    /// <summary>
    ///   Occurs when the user database medium infos has changed.
    /// </summary>
    event NotifyCollectionChangedEventHandler MediaInfoChanged;

    /// <summary>
    ///   Occurs when the medium info filter has changed.
    /// </summary>
    event EventHandler MediumInfoFilterChanged;

    /// <summary>
    ///   Occurs when the user database tank infos has changed.
    /// </summary>
    event NotifyCollectionChangedEventHandler TanksInfoChanged;

    /// <summary>
    ///   Occurs when the tank info filter has changed.
    /// </summary>
    event EventHandler TanksInfoFilterChanged;
    #endregion
  }
}
