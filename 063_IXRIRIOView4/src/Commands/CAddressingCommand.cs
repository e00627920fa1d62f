using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Lets the communication library ask for a new device address and stores it in the address
    /// parameter of the protocol table; disabled while a device connection is open.
    /// </summary>
    public class CAddressingCommand : ICommand
    {
        public CAddressingCommand()
        {
            // The manager holds this handler for as long as the manager lives, so the command is
            // never collected before it.
            CProgramm.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);
        }

        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            // With no listener there is nothing to re-query, so no thread switch is made.
            if (CanExecuteChanged != null)
            {
                // The event may come from a worker thread; the handler posts itself to the UI
                // thread, where WPF expects CanExecuteChanged and re-queries CanExecute.
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                    return;
                }
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                IBaseParameter address = CProgramm.database.currentMainTable.currentSdcProtocolTable.address;
                // null means the user cancelled the dialog
                string newAddress = CProgramm.applicationControlManager.communicationManager.communicationInterface.showAddressingDialog(address.getProcessed());
                // Only a confirmed address changes the table and marks the configuration modified.
                if (newAddress != null)
                {
                    address.setProcessed(newAddress);
                    CProgramm.applicationControlManager.setModified();
                }
            }
            catch (Exception x)
            {
                // Errors from the communication library are shown to the user and not passed on.
                CHandledExceptionDlg.show(x);
            }
        }

        #endregion
    }
}
