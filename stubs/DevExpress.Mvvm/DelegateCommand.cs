// Stand-in for DevExpress MVVM's commands (DevExpress.Mvvm), which no registry serves here: Execute and CanExecute
// call the view model's delegates, RaiseCanExecuteChanged tells the bound controls to ask again.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    /// <summary>What the delegate commands share: the CanExecuteChanged handlers.</summary>
    public abstract class CommandBase
    {
        private readonly List<EventHandler> canExecuteChangedHandlers = new List<EventHandler>();

        public event EventHandler CanExecuteChanged
        {
            add { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Add(value); }
            remove { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Remove(value); }
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler[] handlers;
            lock (this.canExecuteChangedHandlers)
            {
                handlers = this.canExecuteChangedHandlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class DelegateCommand : CommandBase, ICommand
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute()
        {
            return this.canExecuteMethod == null || this.canExecuteMethod();
        }

        /// <summary>Runs the action when the command can execute.</summary>
        public void Execute()
        {
            if (this.CanExecute())
            {
                this.executeMethod();
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute();
        }
    }

    public class DelegateCommand<T> : CommandBase, ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(T parameter)
        {
            return this.canExecuteMethod == null || this.canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            if (this.CanExecute(parameter))
            {
                this.executeMethod(parameter);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute(ConvertParameter(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute(ConvertParameter(parameter));
        }

        /// <summary>The parameter as T: null gives default(T); other types are converted when they can be.</summary>
        private static T ConvertParameter(object parameter)
        {
            if (parameter == null) return default(T);
            if (parameter is T) return (T)parameter;

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)Enum.Parse(target, parameter.ToString());
            }
            return (T)Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
