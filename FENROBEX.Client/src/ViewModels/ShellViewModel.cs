/*
 * Backs the main window with a title built from a state string and an exit command. Exiting first
 * offers a save dialog when unsaved module data exists, then announces the exit, notifies the file
 * handler and ends the process. Connection updates for the inner server reset the title once, on
 * the UI thread, through the dispatcher captured at construction, and then stop listening.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.ViewTokenEvents;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.DevDept;
using FENROBEX.Translator;

namespace FENROBEX.Client.ViewModels
{
    [Export]
    public class ShellViewModel : NotificationObject
    {
        #region Field
        /// <summary>
        /// This is the dispatcher of the thread that constructs the instance. CheckConnectionState
        /// marshals title updates through it, so the object should be built on the UI thread.
        /// </summary>
        private Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// State text passed to GetApplicationName to build Title; it stays empty until UpdateTitle
        /// replaces it.
        /// </summary>
        private string _state = string.Empty;
        #endregion

        #region Construct
        [ImportingConstructor]
        public ShellViewModel(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
            this.ExitCommand = new DelegateCommand(this.AppExit, this.CanAppExit);
            this._dispatcher = Dispatcher.CurrentDispatcher;

        } 
        #endregion

        #region Binding Property
        public string Title
        {
            // Recomputed on each read; UpdateTitle raises the change notification that makes
            // bindings read it again.
            get { return IfrastructuresUtils.GetApplicationName(_state); }
        }


        public DelegateCommand ExitCommand
        {
            get;
            private set;
        }


        #endregion

        #region Delegate Command 

        private void AppExit()
        {
            SaveModuleDataContainer saveManager = SaveModuleDataContainer.Instance;
            if (saveManager.HasUnsavedData())
            {
                IDialogController dialogController = ServiceLocator.Current.GetInstance<IDialogController>();
                if (null != dialogController)
                {
                    string message = TranslationManager.Instance.TranslateOrSetDefault("Common_SaveConfigurationApprovalMessage", "The server configurations were changed.Do you want to save changes?");
                    string title = TranslationManager.Instance.TranslateOrSetDefault("Inf_SaveConfigurationTitle", "Configurations were changed");
                    // Passes SaveConfigurations as the action the dialog runs; the exit steps
                    // below follow this call without checking any result from it.
                    dialogController.OpendDialogCommand(null, this.SaveConfigurations, message, title, false);
                }
            }

            // Subscribers to ApplicationExitEvent and OnApplicationExit must finish their work
            // before Environment.Exit below, which ends the process with exit code 1.
            this._eventAggregator.GetEvent<ApplicationExitEvent>().Publish(null);
            ReadWriteFileAutodesk.Instance.OnApplicationExit();
            Environment.Exit(1);
        }


        protected Tuple<PQZStatus, string> SaveConfigurations(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            string resultMsg = string.Empty;
            PQZStatus result = PQZStatus.OK;

            try
            {
                // An exception that reaches this call while the event is published is caught
                // below, logged and reported as a Failed status with a translated message instead
                // of propagating.
                this._eventAggregator.GetEvent<SaveConfigurationsEvent>().Publish(null);
                resultMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ConfigurationIsSaved_Successfull", "Configurations were successfully saved.");
            }
            catch (Exception ex)
            {
                resultMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ConfigurationIsSaved_Fail", "Failed to save  configurations.");
                UILoggerUtils.LogException(ex, false);
                result = PQZStatus.Failed;
            }

            return new Tuple<PQZStatus, string>(result, resultMsg);
        }



        private bool CanAppExit()
        {
            return true;
        }
        #endregion

        #region Property
        public string CurrentStateMessage { get; set; }
        #endregion

        #region Handle event
        private void UpdateData(BaseDataUpdatedEventArgs args)
        {
            // Ignores updates for any server other than the inner one.
            if (!args.ServerKey.RootURL.Equals(FENROBEXClientGlobals.FENROBEXInnerServerURL))
                return;

            if (args is ServerAddedEventArgs)
            {
                ServerAddedEventArgs serverArgs = (args as ServerAddedEventArgs);

                CheckConnectionState(serverArgs.ServerConnectionState);
            }

            if (args is ServerDataUpdatedEventArgs)
            {
                ServerDataUpdatedEventArgs serverArgs = (args as ServerDataUpdatedEventArgs);

                CheckConnectionState(serverArgs.ServerConnectionState);
            }
        }

        private void CheckConnectionState(Client.Infrastructers.Enums.ConnectionState connectionState)
        {
            // Any state other than DISCONNECTED counts as connected. The title is reset with an
            // empty state and the handler unsubscribes, so only the first such update has effect.
            if (connectionState != Client.Infrastructers.Enums.ConnectionState.DISCONNECTED)
            {
                // Invoke runs UpdateTitle on the dispatcher's thread and blocks the caller until
                // it finishes, so the property change is raised on the UI thread.
                _dispatcher.Invoke(new Action<string>(UpdateTitle), string.Empty);
                this._eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(UpdateData);
            }
        }
        #endregion

        public void UpdateTitle(string state)
        {
            _state = state;
            // Title has no setter, so this notification is what makes bindings pick up the new
            // _state.
            RaisePropertyChanged("Title");
        }
    }
}
