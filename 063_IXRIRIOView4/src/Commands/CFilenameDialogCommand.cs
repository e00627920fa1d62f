using System;
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Shows the dialog for the format of proposed file names.
    /// </summary>
    public class CFilenameDialogCommand : ICommand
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
            CFileNameDlg window = new CFileNameDlg(CProgramm.applicationControlManager);
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
