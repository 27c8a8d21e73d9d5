/*
 * Wraps a parameterless action and an optional enable check as a WPF ICommand, so view models can
 * bind actions to buttons without a class for each command.
 */
using System;
using System.Windows.Input;

namespace FENROBEX.CommonUI.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no check supplied, the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers are attached to WPF's global requery event only when a check exists;
                // without one, the enabled state never changes.
                if( _canExecute != null )
                    CommandManager.RequerySuggested += value;
            }

            remove
            {
                if( _canExecute != null )
                    CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void Execute()
        {
            _execute();
        }

        public void Refresh()
        {
            // Asks WPF to raise RequerySuggested, which makes bound controls call CanExecute
            // again.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
