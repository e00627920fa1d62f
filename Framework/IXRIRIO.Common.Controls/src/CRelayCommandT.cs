using System;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls.Mvvm
{
    /// <summary>
    /// A command that runs a method of a view model with the command parameter; it asks the optional
    /// check whether it can run whenever WPF requeries its commands.
    /// </summary>
    public class CRelayCommand<T> : ICommand
    {
        private readonly Action<T> m_execute;
        private readonly Predicate<T> m_canExecute;

        public CRelayCommand(Action<T> a_execute, Predicate<T> a_canExecute = null)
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
            return m_canExecute == null || m_canExecute(a_parameter is T ? (T)a_parameter : default(T));
        }

        public void Execute(object a_parameter)
        {
            m_execute(a_parameter is T ? (T)a_parameter : default(T));
        }
    }
}
