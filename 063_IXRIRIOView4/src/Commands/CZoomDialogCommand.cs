/*
 * Always-enabled command that opens the zoom dialog modally over the main window, preset with the
 * global zoom factor and text option; ShowDialog blocks until the dialog closes.
 */
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    public class CZoomDialogCommand : ICommand
    {
        #region ICommand メンバ

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var window = new IXRIRIO.CommonWPFControls.CZoomDlgEx();
            window.zoomFactor = IXRIRIO.CommonWPFControls.CZoomFactor.globalZoomFactor;
            window.textOption = IXRIRIO.CommonWPFControls.CTextOption.globalTextOption;
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
