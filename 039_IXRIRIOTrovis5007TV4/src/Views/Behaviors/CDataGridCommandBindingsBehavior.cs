using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace IXRIRIO.Trovis5007_TV4.Views.Behaviors
{
    /// <summary>
    ///     Behavior that added commands to datagrid.
    ///     This is required for e.g. adding global copy-paste commands.
    /// </summary>
    internal class CDataGridCommandBindingsBehavior : Behavior<DataGrid>
    {
        #region Protected Methods

        /// <summary>
        ///     If the behaviour is attached, we add an global SelectAll command (Ctrl-A) to avoid selecting all TV4 measuring points.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // Setting this binding on the grid instance keeps select-all blocked wherever this
            // behavior is attached.
            var selectAllCommandBinding = new CommandBinding(
                ApplicationCommands.SelectAll, SelectAllCommandExecuted, SelectAllCommandCanExecute);
            AssociatedObject.CommandBindings.Add(selectAllCommandBinding);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        ///     This function determines if the user can execute the select all on TV4 measuring points.  This does currently not
        ///     execute as we prevent this explicitly.
        /// </summary>
        private void SelectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs a_canExecuteEventArgs)
        {
            // False also disables any menu item or button bound to SelectAll while focus is inside
            // the grid.
            a_canExecuteEventArgs.CanExecute = false;
            // Handled stops the query from routing further, so no outer binding can report true.
            a_canExecuteEventArgs.Handled = true;
        }

        /// <summary>
        ///     Gets raised when the select all command is executed, marked as handled to avoid superclass behaviour that allows
        ///     selection
        /// </summary>
        private void SelectAllCommandExecuted(object sender, ExecutedRoutedEventArgs a_executedEventArgs)
        {
            // Handled keeps a direct invocation a no-op and stops any other handler from running.
            a_executedEventArgs.Handled = true;
        }

        #endregion Private Methods
    }
}
