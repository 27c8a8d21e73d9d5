/*
 * Implements ICommand over plain delegates: the generic command runs an Action<T> with the
 * parameter cast by "as", and the non-generic subclass adapts parameterless actions by ignoring
 * the parameter.
 */
using System;
using System.Windows.Input;

namespace FENROBEX.Client.InvestigationModule.CustomControls
{
    public class DelegateCommand<T> : ICommand where T : class
    {
        private Action<T> _execute;
        private Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable; a parameter of another type
            // reaches the predicate as null.
            return _canExecute == null || _canExecute(parameter as T);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (_execute != null)
                _execute(parameter as T);
        }

        public void RaiseCanExecuteChanged()
        {
            // Listeners learn of changes only when this is called explicitly.
            if (this.CanExecuteChanged != null)
                this.CanExecuteChanged(this, new EventArgs());
        }
    }

    public class DelegateCommand : DelegateCommand<Object>
    {
        public DelegateCommand(Action execute) : base(o => execute()) { }
        public DelegateCommand(Action execute, Func<bool> canExecute) : base(o => execute(), o => canExecute()) { }
    }
}
