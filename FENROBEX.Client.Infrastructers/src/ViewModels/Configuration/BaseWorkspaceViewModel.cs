using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public abstract class BaseWorkspaceViewModel : NotificationObject
    {
        private string _displayName;
        private string _errorMessage = null;
        private WorkspaceState _workspaceState;

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseWorkspaceViewModel()
        {
            // The dispatcher of the constructing thread is captured, so instances must be created
            // on the UI thread for Dispatcher to be the UI dispatcher.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName"></param>
        public BaseWorkspaceViewModel(string displayName)
            : this()
        {
            DisplayName = displayName;
        }

        /// <summary>
        /// Gets/Sets DisplayName.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// UI thread dispatcher.
        /// </summary>
        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Gets/sets WrokspaceState.
        /// </summary>
        public WorkspaceState WorkspaceState
        {
            get { return _workspaceState; }
            set
            {
                _workspaceState = value;
                // InLoadingState is derived from WorkspaceState and has no setter, so it is raised
                // here for bindings to update.
                RaisePropertyChanged("WorkspaceState", "InLoadingState");
            }
        }

        /// <summary>
        /// Gets whether workspace is in loading state.
        /// </summary>
        public bool InLoadingState
        {
            get { return WorkspaceState == WorkspaceState.Loading; }
        }

        /// <summary>
        /// Gets/sets ErrorMessage.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; RaisePropertyChanged("ErrorMessage"); } 
        }
        
        /// <summary>
        /// Reloads the workspace with latest data.
        /// </summary>
        public virtual void Reload() { }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public virtual void CleanUp()
        {
            // Dispatcher is null after CleanUp; derived classes must not use it afterwards.
            Dispatcher = null;            
        }
        
    }
}
