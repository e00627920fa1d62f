using System;
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Shows the communication options (protocol, connection, server).
    /// </summary>
    public class CCommunicationOptionsDialogCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Always enabled, so CanExecuteChanged never needs to be raised.
        /// </summary>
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
            CCommunicationOptionsDlg window = new CCommunicationOptionsDlg(CProgramm.applicationControlManager);
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
