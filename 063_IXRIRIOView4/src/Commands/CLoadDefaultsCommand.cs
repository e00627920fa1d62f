using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Sets all parameters to the defaults of the module database after the user confirms;
    /// disabled in online mode, where the values come from the device.
    /// </summary>
    public class CLoadDefaultsCommand : ICommand
    {
        public CLoadDefaultsCommand()
        {
            CProgramm.applicationControlManager.isOnlineModeChangedEvent += new EventHandler(applicationControlManager_isOnlineModeChangedEvent);
        }

        void applicationControlManager_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isOnlineModeChangedEvent), new object[] { sender, e });
                    return;
                }
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return !CProgramm.applicationControlManager.isOnlineMode;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strLoadDefaults"), CGUIResourceManager.resourceManager.getString("strLoadDefaultsDesc"), CProgramm.database.applicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != MessageBoxResultEx.Yes)
            {
                return;
            }
            try
            {
                // the list and the views show the new values at the next event tick
                CProgramm.applicationControlManager.loadDefaults();
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }

        #endregion
    }
}
