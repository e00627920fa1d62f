using System;
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    public class CAboutInfoDialogCommand : ICommand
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
            CAboutDlg window = new CAboutDlg(CProgramm.applicationControlManager);
            // With the main window as owner the dialog stays in front of it, and ShowDialog blocks
            // until the dialog closes.
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
