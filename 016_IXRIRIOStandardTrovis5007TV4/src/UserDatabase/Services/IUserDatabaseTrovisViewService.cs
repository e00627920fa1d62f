namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
    using System.ComponentModel;

    /// <summary>
    /// Extends INotifyPropertyChanged so bound screens can be told when isOnlineModeActive changes;
    /// the property itself has no setter here.
    /// </summary>
    public interface IUserDatabaseTrovisViewService : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates if the online mode is active
        /// </summary>
        bool isOnlineModeActive { get; }
      }
}
