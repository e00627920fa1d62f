using System;
using System.Collections.Generic;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Runs one entry of the module's menu table (device menu and its toolbar buttons): the main
    /// table names the global hook of each entry under the entry's name.
    /// </summary>
    public class CMENUEntryExecuteCommand : ICommand
    {
        private int m_nIndex;

        /// <param name="a_nIndex">the row of the entry in the current menu table</param>
        public CMENUEntryExecuteCommand(int a_nIndex)
        {
            m_nIndex = a_nIndex;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            try
            {
                CProgramm.database.callGlobalHook(CProgramm.database.currentMenuTable.names[m_nIndex], new List<IDelayedOperation>());
                // the hook may have changed any value
                CProgramm.applicationControlManager.invalidateAll();
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }

        #endregion
    }
}
