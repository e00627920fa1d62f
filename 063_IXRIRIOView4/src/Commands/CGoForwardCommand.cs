using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Goes forward to the directory visited after the current one, after going back.
    /// </summary>
    public class CGoForwardCommand : RoutedUICommand
    {
        public CGoForwardCommand()
        {
            CNavigationHistory.init();
        }

        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CNavigationHistory.canGoForward;
        }

        public static void execute(object parameter)
        {
            CNavigationHistory.goForward();
        }
        #endregion
    }
}
