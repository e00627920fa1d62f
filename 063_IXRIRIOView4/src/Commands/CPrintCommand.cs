using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Prints the current directory (or the one the navigation tree names) with its parameters and
    /// subdirectories, through the print setup dialog or, for the command line, directly.
    /// </summary>
    public class CPrintCommand : RoutedUICommand
    {
        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CProgramm.applicationControlManager.currentDirectory != null;
        }

        public static void execute(object parameter)
        {
            print(TPrintOptions.DEFAULT);
        }

        internal static void print(TPrintOptions a_printOptions)
        {
            print(CProgramm.applicationControlManager.currentDirectory, a_printOptions);
        }

        internal static void print(IBaseTreeNode a_directory, TPrintOptions a_printOptions)
        {
            try
            {
                CTV4DatabasePrinter printer = new CTV4DatabasePrinter();
                printer.print(a_directory, CProgramm.applicationControlManager.projectData, CTV4ParameterImageProvider.imgProvider, a_printOptions);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }
        #endregion
    }
}
