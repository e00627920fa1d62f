/*
 * Command that is always executable and asks the control manager to reset the layout; its
 * availability never changes, so CanExecuteChanged is never raised.
 */
using System;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    public class CResetLayoutCommand : ICommand
    {
        #region ICommand メンバ

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CProgramm.applicationControlManager.resetLayout();
        }

        #endregion
    }
}
