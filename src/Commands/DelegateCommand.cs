/*
 * Adapts a parameterless Action to ICommand. Execute ignores its parameter and calls the action,
 * CanExecute always returns true, and CanExecuteChanged drops every handler, so bound controls
 * stay enabled.
 */
using System;
using System.Windows.Input;

namespace Expert.Kassa.Commands
{
    /// <summary>
    /// Команда, выполняющая переданное действие
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
