// Stand-in for Prism 4's DelegateCommand and DelegateCommand<T> (Microsoft.Practices.Prism.Commands), which no
// registry serves here: Execute and CanExecute call the view model's delegates, RaiseCanExecuteChanged tells the
// bound controls to ask again.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>Common part of the delegate commands.</summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;
        private readonly List<EventHandler> canExecuteChangedHandlers = new List<EventHandler>();
        private bool isActive;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Add(value); }
            remove { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Remove(value); }
        }

        /// <summary>Raised when <see cref="IsActive"/> changes (CompositeCommand watches it).</summary>
        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    var handler = this.IsActiveChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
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

        void ICommand.Execute(object parameter)
        {
            this.Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute(parameter);
        }

        protected void Execute(object parameter)
        {
            this.executeMethod(parameter);
        }

        protected bool CanExecute(object parameter)
        {
            return this.canExecuteMethod(parameter);
        }
    }

    /// <summary>A command without a parameter.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }
        }

        public void Execute()
        {
            base.Execute(null);
        }

        public bool CanExecute()
        {
            return base.CanExecute(null);
        }
    }

    /// <summary>
    /// A command with a parameter of type T. As in Prism 4, T must be a reference type or a Nullable, because
    /// WPF may call CanExecute with null before the binding gives the parameter.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod((T)o), o => canExecuteMethod((T)o))
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }

            Type genericType = typeof(T);
            if (genericType.IsValueType)
            {
                if (!genericType.IsGenericType || !typeof(Nullable<>).IsAssignableFrom(genericType.GetGenericTypeDefinition()))
                {
                    throw new InvalidCastException("T for DelegateCommand<T> is not an object nor Nullable.");
                }
            }
        }

        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }
    }
}
