using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Prints the screen (SIF) of the current directory; enabled only for directories that have
    /// one.
    /// </summary>
    public class CPrintViewContentCommand : ICommand
    {
        public CPrintViewContentCommand()
        {
            CProgramm.applicationControlManager.currentDirectoryChangedEvent += new EventHandler(applicationControlManager_currentDirectoryChangedEvent);
        }

        void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                // The event may come from a worker thread; the handler posts itself to the UI
                // thread before raising CanExecuteChanged.
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_currentDirectoryChangedEvent), new object[] { sender, e });
                    return;
                }
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Enabled only when the open directory has a screen; Execute relies on this.
            return CProgramm.applicationControlManager.currentDirectory != null
                && CProgramm.applicationControlManager.currentDirectory.treeItemDirectory.hasSIF;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                CTV4DatabasePrinter printer = new CTV4DatabasePrinter();
                // The directory must be a CTV4Directory; any other type throws
                // InvalidCastException, which is caught below and shown.
                printer.print((CTV4Directory)CProgramm.applicationControlManager.currentDirectory.treeItemDirectory, CProgramm.database, TPrintOptions.DEFAULT);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }

        #endregion
    }
}
