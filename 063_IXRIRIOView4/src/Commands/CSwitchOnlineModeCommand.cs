/*
 * Toggles the control manager between online and offline mode; enabled only when a database is
 * loaded and its current main table allows online mode, and it never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    public class CSwitchOnlineModeCommand : ICommand
    {
        #region ICommand メンバ

        public bool CanExecute(object parameter)
        {
            if (CProgramm.database == null) return false;
            return CProgramm.database.currentMainTable.onlineModus;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (CProgramm.applicationControlManager.isOnlineMode)
                CProgramm.applicationControlManager.goOffline();
            else
                CProgramm.applicationControlManager.goOnline();
        }

        #endregion
    }
}
