// Stand-in for Prism 4's CompositeCommand (Microsoft.Practices.Prism.Commands), which no registry serves here:
// executes every registered command, and can execute only when all of them can.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        private readonly bool monitorCommandActivity;

        public CompositeCommand()
        {
        }

        /// <summary>With monitorCommandActivity only the active commands (DelegateCommandBase.IsActive) take part.</summary>
        public CompositeCommand(bool monitorCommandActivity)
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get
            {
                lock (this.registeredCommands)
                {
                    return this.registeredCommands.ToList().AsReadOnly();
                }
            }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == this) throw new ArgumentException("Cannot register a CompositeCommand in itself.");

            lock (this.registeredCommands)
            {
                if (this.registeredCommands.Contains(command))
                {
                    throw new InvalidOperationException("Cannot register the same command twice in the same CompositeCommand.");
                }
                this.registeredCommands.Add(command);
            }

            command.CanExecuteChanged += this.OnRegisteredCommandCanExecuteChanged;
            var activeAware = command as DelegateCommandBase;
            if (this.monitorCommandActivity && activeAware != null)
            {
                activeAware.IsActiveChanged += this.OnRegisteredCommandCanExecuteChanged;
            }
            this.OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (this.registeredCommands)
            {
                removed = this.registeredCommands.Remove(command);
            }

            if (removed)
            {
                command.CanExecuteChanged -= this.OnRegisteredCommandCanExecuteChanged;
                var activeAware = command as DelegateCommandBase;
                if (this.monitorCommandActivity && activeAware != null)
                {
                    activeAware.IsActiveChanged -= this.OnRegisteredCommandCanExecuteChanged;
                }
                this.OnCanExecuteChanged();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            bool hasEnabledCommandsThatShouldBeExecuted = false;
            ICommand[] commandList;
            lock (this.registeredCommands)
            {
                commandList = this.registeredCommands.ToArray();
            }

            foreach (ICommand command in commandList)
            {
                if (this.ShouldExecute(command))
                {
                    if (!command.CanExecute(parameter))
                    {
                        return false;
                    }
                    hasEnabledCommandsThatShouldBeExecuted = true;
                }
            }
            return hasEnabledCommandsThatShouldBeExecuted;
        }

        public virtual void Execute(object parameter)
        {
            ICommand[] commandList;
            lock (this.registeredCommands)
            {
                commandList = this.registeredCommands.Where(this.ShouldExecute).ToArray();
            }

            foreach (ICommand command in commandList)
            {
                command.Execute(parameter);
            }
        }

        protected virtual bool ShouldExecute(ICommand command)
        {
            var activeAware = command as DelegateCommandBase;
            if (this.monitorCommandActivity && activeAware != null)
            {
                return activeAware.IsActive;
            }
            return true;
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged();
        }
    }
}
