/*
 * Base class for workspace view models that raise Prism change notifications for their display
 * name, loading state and error message. It also keeps the dispatcher of the thread that built it,
 * for later use by subclasses.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Enums;
using System;
using System.Windows.Threading;

namespace FENROBEX.CommonUI.ViewModels.Configuration
{
    public abstract class BaseWorkspaceViewModel : NotificationObject, IDisposable
    {
        private string _displayName;
        private string _errorMessage;
        private WorkspaceState _workspaceState;

        protected Dispatcher Dispatcher { get; private set; }

        public BaseWorkspaceViewModel()
        {
            // CurrentDispatcher belongs to the constructing thread, so the view model should be
            // created on the UI thread it will marshal to.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public BaseWorkspaceViewModel(string displayName) : this()
        {
            this.DisplayName = displayName;
        }

        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
            set
            {
                this._displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public WorkspaceState WorkspaceState
        {
            get { return _workspaceState; }
            set
            {
                _workspaceState = value;
                // InLoadingState is derived from this value, so both names are raised together;
                // otherwise bindings to InLoadingState would go stale.
                base.RaisePropertyChanged("WorkspaceState", "InLoadingState");
            }
        }

        public virtual bool InLoadingState
        {
            get { return WorkspaceState == WorkspaceState.Loading; }
            set { }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        public virtual void Reload()
        {
        }

        public virtual void Dispose()
        {
            // After disposal Dispatcher is null, so subclasses must not use it from late
            // callbacks.
            this.Dispatcher = null;
        }
    }
}
