/*
 * Shows the servers directly linked below one configured server as SecondaryServerViewModel rows
 * and lets the user add or unlink them. A load clears DependencyServers and refills it from the
 * server's direct remote servers, changing the collection through Dispatcher.Invoke everywhere
 * except LoadDependencyServers. While the tab is selected, StartRefresh repeats that load every
 * ten seconds; LoadConfigurationImpl stops the loop before a full load and restarts it afterwards.
 * The toolbar commands read the selection from each row's IsSelected flag; delete hands
 * DeleteServices to the dialog controller, and adding or each successful delete starts a
 * background LoadConfigurations.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// View model of the secondary servers tab item.
    /// The secondary servers tab contains all the servers that listed in the Remote Servers table.
    /// This view model holds the information of the servers and presents it to the view.
    /// </summary>
    public class SecondaryServersConfigurationViewModel : DynamicLoadedConfigurationGroupBase
    {
        private IConfigurationService _service;
        /// <summary>
        /// Key of the configured server, fixed in the constructor and passed to the add-server
        /// dialog as the parent of the new link.
        /// </summary>
        private ServerCompositeKey _parent;
        private IDialogController _commonDialogController;
        private readonly IEventAggregator _eventAggregater;
        private readonly IDataService _dataSservice;
        private readonly ICommunicationService _comService;
        private SecondaryServerViewModel _currentServer;
        /// <summary>
        /// Translation key for the unlink confirmation text; its default text has a {0} slot that
        /// takes the list of names.
        /// </summary>
        private const string REMOVE_REMOTE_SERVERS_APRROVAL_MESSAGE_CODE = "Setup_ServerConfigurations_DeleteSecondaryServersApprovalMessage";
        private Dispatcher _dispatcher;
        private bool _isEditable = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configuration">configuration</param>
        public SecondaryServersConfigurationViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher) : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("Setup_Title_DependencyServers", "Dependency servers" ), dispatcher)
        {
            this.DependencyServers = new ObservableCollection<SecondaryServerViewModel>();
            this.SupportRefreshOnSelection = true;
            this._service = ServiceLocator.Current.GetInstance<IConfigurationService>();
            this._parent = configuration.ServerKey;
            _dataSservice = ServiceLocator.Current.GetInstance<IDataService>();
            _comService = ServiceLocator.Current.GetInstance<ICommunicationService>();
            this._commonDialogController = ServiceLocator.Current.GetInstance<IDialogController>();

            //Create commands
            this.Commands = new List<ICommand>() {
                new ToolbarCommand(AddServer,CanAddServer, ToolbarButtonType.AddButton, null),
                 new ToolbarCommand(RemoveServers, CanDeleteServers, ToolbarButtonType.DeleteButton, null)
            };
        }

        #region Properties
        /// <summary>
        /// Gets servers to be updated showing in the UI
        /// </summary>
        public ObservableCollection<SecondaryServerViewModel> DependencyServers { get; private set; }

        /// <summary>
        /// Selected server to be updated with the command "Update Server"
        /// </summary>
        public SecondaryServerViewModel SelectedServer
        {
            // Plain accessor with no change notification, so the view does not learn when code
            // sets it.
            get { return _currentServer; }
            set { _currentServer = value; }
        }

        /// <summary>
        /// Gets all logical view commands
        /// </summary>
        public IEnumerable<ICommand> Commands { get; private set; }

        /// <summary>
        /// Gets user credentials viewmodel
        /// </summary>
        public UpdateUserCredentialsViewModel UpdateUserCredentialsViewModel { get; private set; }

        /// <summary>
        /// AddServerCommand 
        /// </summary>
        public ICommand AddServerCommand { get; private set; }

        /// <summary>
        /// RemoveServiceCommand 
        /// </summary>
        public ICommand RemoveServiceCommand { get; private set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Invoke the server dialog 
        /// </summary>
        private void AddServer()
        {

            try
            {
                // The reload below starts only after this dialog call returns.
                _commonDialogController.AddServerCommand(_parent);
                // The reload runs on the thread pool and is not awaited, so the command returns at
                // once; the catch below covers only the dialog call and starting the task.
                Task.Run(async () => { await LoadConfigurations(); });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Clean the certificate stored on the current server.
        /// </summary>
        private Tuple<PQZStatus, string> CleanCertificates(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            try
            {
                // Blocks on the operation's task; its status becomes the returned status, paired
                // with the translated deleted-servers text.
                var result = _service.SendOperation(Configuration.ServerKey, OperationType.DeleteSecondaryServers, new ConfigurationParameterAndValueContainer()).Result;

                return new Tuple<PQZStatus, string>(result.Item1, TranslationManager.Instance.TranslateOrSetDefault("Setup_ServerConfigurations_DeleteSecondaryServers", "Servers are deleted"));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                // An exception raised through .Result arrives wrapped in an AggregateException, so
                // this message is the wrapper's text.
                return new Tuple<PQZStatus, string>(PQZStatus.Failed, ex.Message);
            }

        }


        /// <summary>
        /// Loads the dependency servers
        /// </summary>
        /// <param name="parent">parent</param>
        /// <param name="service">IConfigurationService</param>
        private void LoadDependencyServers(ServerCompositeKey parent, IConfigurationService service)
        {
            // Unlike LoadRemoteServers, this clears and refills DependencyServers on the calling
            // thread without Dispatcher.Invoke.
            this.DependencyServers.Clear();
            foreach (var server in service.GetRemoteServers(parent))
            {
                int batchServerCount = server.GetDirectRemoteServers().Count();
                SecondaryServerViewModel vm = new SecondaryServerViewModel(server.GetServerCompositeKey(), server.GetVirtualName());
                vm.AssignData(server);
                this.DependencyServers.Add(vm);
            }
        }

        /// <summary>
        /// Delete selected servers
        /// </summary>
        private Tuple<PQZStatus, string> DeleteServices(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // Expects the object[] that RemoveServers passes to the dialog controller, whose first
            // element is the list of selected rows.
            var servers = (data as object[])[0] as List<SecondaryServerViewModel>;

            try
            {
                // Starts at OK and is overwritten by each refused delete, so the last failure
                // wins: if the second of three deletes returns status X, the result is X with X's
                // description.
                var status = PQZStatus.OK;
                foreach (var server in servers)
                {
                    // Each successful delete starts its own reload, so deleting three servers can
                    // start up to three reloads. A refused delete is reported once all are tried.
                    var deleted = _service.DeleteSecondaryServer(server.ServerKey);
                    if (deleted == PQZStatus.OK)
                    {
                        Task.Run(async () => { await LoadConfigurations(); });
                    }
                    else
                    {
                        status = deleted;
                    }
                }

                return new Tuple<PQZStatus, string>(status, status == PQZStatus.OK ? TranslationManager.Instance.TranslateOrSetDefault("Setup_ServerConfigurations_DeleteSecondaryServers", "Servers are deleted") : status.Description());
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return new Tuple<PQZStatus, string>(PQZStatus.Failed, ex.Message);
            }
        }

        /// <summary>
        /// Register to service to call it async
        /// </summary>
        private void RemoveServers()
        {
            try
            {
                // Selection is read from the rows' IsSelected flags, not from SelectedServer.
                var selectedServers = GetSelectedServers();
                var message = BuildApprovalMessage(selectedServers);
                // The confirmation dialog opens only when at least one row is selected; the dialog
                // controller then runs DeleteServices with the list wrapped in an object[].
                if (selectedServers != null && selectedServers.Count > 0)
                    _commonDialogController.OpendDialogCommand(new object[] { selectedServers }, DeleteServices, message, "", true);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Build approval message for the remove remote servers delete operation
        /// </summary>
        /// <param name="selectedServers">servers to be deleted</param>
        /// <returns>approval message</returns>
        private static string BuildApprovalMessage(List<SecondaryServerViewModel> selectedServers)
        {
            // Puts each name on its own line after a leading newline. For names A and B the
            // inserted text is "\nA\nB\n", so the list stands apart from the question.
            var concatServersName = new StringBuilder();
            concatServersName.Append("\n");
            foreach (var server in selectedServers)
            {
                concatServersName.Append(server.DisplayName);
                concatServersName.Append("\n");
            }
            var message = String.Format(TranslationManager.Instance.TranslateOrSetDefault(REMOVE_REMOTE_SERVERS_APRROVAL_MESSAGE_CODE, "Do you want to unlink next servers {0} ?"), concatServersName.ToString());
            return message;
        }

        /// <summary>
        /// Check if can delete the selected servers
        /// </summary>
        /// <returns>if deletable</returns>
        private bool CanDeleteServers()
        {
            // Enables the delete button only while at least one row is selected; a null list from
            // GetSelectedServers also disables it.
            var selectedServers = GetSelectedServers();
            return selectedServers != null && selectedServers.Count > 0;
        }

        /// <summary>
        /// Checks if only one secondary server is selected
        /// </summary>
        /// <returns>true|false</returns>
        private bool CanUpdateServer()
        {
            // True only when exactly one row is selected.
            return GetSelectedServers().Count == 1;
        }

        /// <summary>
        /// Gets selected in the UI servers for operations like delete,
        /// update credentials
        /// </summary>
        /// <returns>selected servers</returns>
        private List<SecondaryServerViewModel> GetSelectedServers()
        {
            // Stays null when the query throws, so callers must treat null as no selection.
            List<SecondaryServerViewModel> servers = null;
            try
            {
                servers = this.DependencyServers.Where(s => s.IsSelected == true).ToList();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return servers;
        }
        #endregion

        #region Model Commands
        /// <summary>
        /// Checks if can add server
        /// </summary>
        /// <returns>true|false</returns>
        public bool CanAddServer()
        {
            // Adding is always enabled, whatever the selection.
            return true;
        }

        /// <summary>
        /// Loads configuration
        /// </summary>
        protected async override Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Stops the polling loop first so it cannot reload the list while this load runs.
            StopRefresh();

            // The collection is cleared on the UI thread before the server lookup, so the list is
            // empty even when the lookup fails.
            Dispatcher.Invoke(delegate
            {
                DependencyServers.Clear();
            });



            Server server = _dataSservice.GetServer(dsConf.ServerKey);
            // With no server data the group is hidden, a not-initialized message is shown, and
            // polling is not restarted.
            if (server == null)
            {
                VisualState = WizardVisualState.Hidden;
                NotificationMessage = PQZStatus.ServerIsNotInitilized.Description();
                return;
            }

            // The load runs on the thread pool and is awaited, so the polling restart below comes
            // only after the list is rebuilt.
            await Task.Run(async () => { await LoadRemoteServers(server); });

            // Polling resumes only while this tab is selected.
            if (IsSelected)
            {
                StartRefresh();
            }
        }

        private async Task LoadRemoteServers(Server server)
        {
            // Yields once so the rest of the method runs as a continuation rather than
            // synchronously inside the caller.
            await Task.Delay(1);

            // Each call clears the list and rebuilds it, so the view can briefly show an empty or
            // partly filled list between the clear and the later adds.
            Dispatcher.Invoke(delegate
            {
                DependencyServers.Clear();
            });

            try
            {
                var remoteServers = server.GetDirectRemoteServers();
                foreach (Server newServer in remoteServers)
                {
                    // Counts one level deeper: a linked server that has two servers of its own
                    // shows 2.
                    var batchServers = newServer.GetDirectRemoteServers();
                    int batchServerCount = batchServers.Count();
                    SecondaryServerViewModel vm = new SecondaryServerViewModel(newServer.GetServerCompositeKey(), newServer.GetVirtualName());
                    vm.AssignData(newServer);
                    // Set after AssignData has raised its change notifications, and this
                    // auto-property raises none of its own.
                    vm.SecondaryServers = batchServerCount;
                    // Rows are added one Invoke at a time on the UI thread.
                    Dispatcher.Invoke(delegate { DependencyServers.Add(vm); });
                }
            }
            catch (Exception ex)
            {
                // Rows added before an exception stay in the list.
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion

        #region Override Methods From Base

        /// <summary>
        /// Starts the refresh of the users configurations
        /// </summary>
        /// <param name="ct">CancellationToken</param>
        /// <returns></returns>
        protected async override Task StartRefresh(CancellationToken ct)
        {
            // Polls every ten seconds until cancelled.
            while (!ct.IsCancellationRequested)
            {
                // The delay is not given the token, so a cancellation is seen only when the ten
                // seconds end, and the check below returns before any reload.
                await System.Threading.Tasks.Task.Delay(10000);
                if (ct.IsCancellationRequested) return;

                Server server = _dataSservice.GetServer(this.Configuration.ServerKey);
                // A missing server hides the group, shows the not-initialized message and ends the
                // loop for good.
                if (server == null)
                {
                    VisualState = WizardVisualState.Hidden;
                    NotificationMessage = PQZStatus.ServerIsNotInitilized.Description();
                    return;
                }

                // Awaited, so one reload finishes before the next delay starts and reloads from
                // this loop never overlap.
                await LoadRemoteServers(server);
            }
        }
        #endregion
    }
}
