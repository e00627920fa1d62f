using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Goes back to the directory visited before the current one.
    /// </summary>
    public class CGoBackCommand : RoutedUICommand
    {
        public CGoBackCommand()
        {
            CNavigationHistory.init();
        }

        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CNavigationHistory.canGoBack;
        }

        public static void execute(object parameter)
        {
            CNavigationHistory.goBack();
        }
        #endregion
    }
}
