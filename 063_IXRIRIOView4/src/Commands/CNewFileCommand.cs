using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Starts another instance of the program with the current module and version and an empty
    /// file, so the open file stays as it is.
    /// </summary>
    public class CNewFileCommand : RoutedUICommand
    {
        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static void execute(object parameter)
        {
            try
            {
                CProgramm.applicationControlManager.newFile(CProgramm.database.moduleKey, CProgramm.database.versionTable.currentVersionNr, new string[0]);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }
        #endregion
    }
}
