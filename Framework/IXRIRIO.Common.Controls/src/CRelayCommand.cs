using System;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls.Mvvm
{
    /// <summary>
    /// A command that runs a method of a view model; it asks the optional check whether it can run
    /// whenever WPF requeries its commands.
    /// </summary>
    public class CRelayCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public CRelayCommand(Action a_execute, Func<bool> a_canExecute = null)
        {
            m_execute = a_execute ?? throw new ArgumentNullException(nameof(a_execute));
            m_canExecute = a_canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object a_parameter)
        {
            return m_canExecute == null || m_canExecute();
        }

        public void Execute(object a_parameter)
        {
            m_execute();
        }
    }
}
