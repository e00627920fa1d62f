using System;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// A command that does nothing, for entries that only need an enabled command.
    /// </summary>
    public class CDummyCommand : ICommand
    {
        #region ICommand Members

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
        }

        #endregion
    }
}
