using System;
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Shows the customer data of the current file.
    /// </summary>
    public class CCustomerDataCommand : ICommand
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
            CCustomerDataDlg window = new CCustomerDataDlg(CProgramm.applicationControlManager);
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
