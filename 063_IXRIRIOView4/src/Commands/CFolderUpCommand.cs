using System;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Opens the parent of the current directory; disabled in the root directory.
    /// </summary>
    public class CFolderUpCommand : ICommand
    {
        public CFolderUpCommand()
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
            // Disabled with no directory open and in the root, whose parent is null; Execute
            // relies on this check and reads the parent without testing it.
            return CProgramm.applicationControlManager.currentDirectory != null
                && CProgramm.applicationControlManager.currentDirectory.parentDirectoryTreeNode != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CProgramm.applicationControlManager.openDirectory(CProgramm.applicationControlManager.currentDirectory.parentDirectoryTreeNode);
        }

        #endregion
    }
}
