/*
 * Shows a server's component statuses in a table whose columns the user can choose. The chosen
 * columns come from the client workspace, stored per server URL, or from a default set. They are
 * flattened into a list of configuration parameters, sent to the system service, and the reply is
 * handed to StatusesViewModel. A polling loop refreshes statuses every four seconds and, every
 * seventh pass, checks the selected columns against the list the server currently offers.
 * CurrentWorkspace switches between the status table, a column selector and a per-component
 * editor, and every column change goes through SetNewSelectedColumns, which saves the selection
 * and reloads.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Dynamic.Configurations;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.License;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DynamicComponentStatusesViewModel : DynamicLoadedConfigurationGroupBase
    {
        /// <summary>
        /// Table view model that holds the component rows. It is created in the constructor before
        /// GetDynamicConfiguration runs, because the first call to GetDynamicConfiguration pushes
        /// the loaded columns into it.
        /// </summary>
        private StatusesViewModel _statusesViewModel;
        /// <summary>
        /// Currently shown columns, kept in VisualCounter order. This is the list saved to the
        /// workspace and flattened into the parameters requested from the server.
        /// </summary>
        private List<IDynamicConfiguration> _selectedConfiguration;
        /// <summary>
        /// True until GetDynamicConfiguration first runs. That first call reads the saved selection
        /// from the workspace; later calls copy _selectedConfiguration instead.
        /// </summary>
        private bool _isInit = true;
        private ISystemService _systemService;
        private IEventAggregator _eventAggregator;
        private IDataService _dataService;
        private Dispatcher _dispatcher;
        private ISystemController _systemController;
        private ISecurityService _securityService;
        private IConfigurationService _configurationService;
        /// <summary>
        /// Set while the column selector or the component editor is shown. It makes
        /// UpdateExportColumnSettings leave ShowColumnSettingsButton unchanged, so the button stays
        /// hidden over those views.
        /// </summary>
        private bool _inColumnSettingsMode = false;
        /// <summary>
        /// Number of refresh passes per column check. With four-second ticks this is about every 28
        /// seconds.
        /// </summary>
        private const int VALIDATE_PERIOD = 7;
        /// <summary>
        /// Starts equal to VALIDATE_PERIOD, so the first refresh pass checks the columns at once.
        /// </summary>
        private int validateColumnCounter = 7;

        public DynamicComponentStatusesViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher) :
           base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_UnitsCaption", "Components"), dispatcher)
        {
            // Services are resolved from the Prism service locator rather than injected. They must
            // be resolved before StatusesViewModel is built below, because it needs the
            // controller, security and data services.
            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            _dataService = serviceLocator.GetInstance<IDataService>();
            var securityService = serviceLocator.GetInstance<ISecurityService>();
            var controller = serviceLocator.GetInstance<ISystemController>();
            _configurationService = serviceLocator.GetInstance<IConfigurationService>();
            _systemController = controller;
            _dispatcher = Dispatcher.CurrentDispatcher;
            ShowColumnSettingsButton = false;
            // Prism event used by other views to ask for a component to be opened in the editor.
            // It is handled by OpenComponentForEdit.
            _eventAggregator.GetEvent<OpenComponentForUpdateEvent>().Subscribe(OpenComponentForEdit);
            _systemService = serviceLocator.GetInstance<ISystemService>();
            _statusesViewModel = new StatusesViewModel(dispatcher, controller, securityService, _dataService, configuration.ServerKey, this);
            // First call, so the columns are read from the workspace, or from defaults, and given
            // to _statusesViewModel.
            _selectedConfiguration = GetDynamicConfiguration();

            // Fetches the columns on offer from the server before it swaps in the selector. The
            // first callback applies the user's choice; the second cancels and returns to the
            // table.
            ColumnSettingsCommand = new DelegateCommand(async () =>
                {
                    var availableConfugurations = await GetAvailableConfigurations();
                    _inColumnSettingsMode = true;
                    CurrentWorkspace = new ColumnSelectorViewModel(_selectedConfiguration, availableConfugurations,
                        () =>
                        {
                            try
                            {
                                var selectedColumns = (CurrentWorkspace as ColumnSelectorViewModel)
                                  .GetSelectedColumns().ToList();
                                // Copy of each current column's VisualCounter, keyed by the
                                // column. It lets old columns get their position back after the
                                // renumbering below.
                                var dictionary = new Dictionary<IDynamicConfiguration, int>();
                                //save old visual counteres. Use dictionary to process done IEnumerable.
                                foreach (var col in _selectedConfiguration)
                                {
                                    dictionary[col] = col.VisualCounter;
                                }

                                // New picks are numbered from count + 100 so they sort after every
                                // existing column. Example: old A=0, B=1, C=2 and picks [A, D, E].
                                // Here the numbering starts at 103, so A=103, D=104, E=105, and
                                // then A is restored to 0.
                                int counter = selectedColumns.Count() + 100;
                                foreach (var column in selectedColumns)
                                {
                                    column.VisualCounter = counter;
                                    counter++;
                                }
                                //Set old visual counters
                                foreach (var col in selectedColumns)
                                {
                                    int cnt = -1;
                                    if (dictionary.TryGetValue(col, out cnt))
                                    {
                                        col.VisualCounter = cnt;
                                    }
                                }

                                // Old columns are walked in their existing order. A removable
                                // column stays only if it is still picked; a non-removable column
                                // always stays. Continuing the example with B removable and C not,
                                // the list is A, C.
                                var selectedColumnsHash = new HashSet<IDynamicConfiguration>(selectedColumns);
                                //Сreating list of selected columns ignoring columns that cannot since a user cannot lose such columns!
                                var cols = new List<IDynamicConfiguration>();
                                foreach (var old in _selectedConfiguration)
                                {
                                    if (old.CanBeRemoved)
                                    {
                                        if (selectedColumnsHash.Contains(old))
                                        {
                                            cols.Add(old);
                                        }
                                    }
                                    else
                                    {
                                        cols.Add(old);
                                    }
                                }
                                // Picks not in the old selection are appended. The example becomes
                                // A(0), C(2), D(104), E(105).
                                var hash = new HashSet<IDynamicConfiguration>(_selectedConfiguration);
                                //processing new columns
                                foreach (var newcol in selectedColumns)
                                {
                                    if (!hash.Contains(newcol))
                                    {
                                        cols.Add(newcol);
                                    }
                                }

                                // Sorting and renumbering from zero gives A=0, C=1, D=2, E=3. This
                                // keeps the counters dense for the next column change.
                                var newList = cols.OrderBy(p => p.VisualCounter).ToList();
                                //for normalization indexes
                                for (int i = 0; i < newList.Count; i++)
                                {
                                    newList[i].VisualCounter = i;
                                }

                                SetNewSelectedColumns(newList);
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged and the previous columns stay. The finally
                                // block still leaves settings mode.
                                UILoggerUtils.LogException(ex, false);
                            }
                            finally
                            {
                                _inColumnSettingsMode = false;
                            }
                        },
                        () =>
                        {
                            // Cancel callback: returns to the table without changing the columns.
                            CurrentWorkspace = _statusesViewModel;
                            ShowColumnSettingsButton = true;
                            _inColumnSettingsMode = false;
                            this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
                        });
                    // The button is hidden while the selector is shown. It comes back through
                    // either callback.
                    ShowColumnSettingsButton = false;
                    this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
                }
            );
            _statusesViewModel.Selection.CollectionChanged += OnSelectedComponentsChanged;
            _securityService = securityService;
            SupportRefreshOnSelection = true;
            CurrentWorkspace = _statusesViewModel;
            ExportCommand = new RelayCommand(() =>
                {
              // Only columns that support export are passed. The data covers every component row
              // the table holds.
              _systemController.ExportData(_selectedConfiguration.ToList().Where(sc => sc.SupportExport), _statusesViewModel.GetAllComponentsData());
                },
                () =>
                {
            // CanExecute: export is offered only when at least one status row exists.
            return _statusesViewModel.HasStatuses();
                });

        }

        /// <summary>
        /// Called from outside to show or hide the column settings button. The call is ignored
        /// while the selector or editor is up, so the button cannot reappear over it.
        /// </summary>
        public void UpdateExportColumnSettings(bool showHideSettings)
        {
            if(_inColumnSettingsMode)
            {
                return;
            }
            ShowColumnSettingsButton = showHideSettings;
            this.RaisePropertyChanged("ShowColumnSettingsButton");
        }

        /// <summary>
        /// Asks the server for its SystemUnitsViewGroupConfigurations value and parses it into the
        /// list of columns the server offers. A non-OK reply passes its status through, and a parse
        /// exception becomes ParsingError. If the value is absent, the result is OK with an empty
        /// list.
        /// </summary>
        private async Task<FENROBEXResultStatusPair<IEnumerable<IDynamicConfiguration>>> GetValidAvailableConfigurationsConfigurationsFromServer()
        {
            List<IDynamicConfiguration> configurations = new List<IDynamicConfiguration>();
            var response = await _configurationService.GetInstantConfigurations(Configuration.ServerKey, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance[StandardConfigurationEnum.SystemUnitsViewGroupConfigurations] });

            if (response.ResponseStatus == PQZStatus.OK)
            {
                try
                {
                    string raw;
                    if (response.Response.TryGetConfigurationValue(StandardConfigurationEnum.SystemUnitsViewGroupConfigurations, out raw))
                    {
                        var list = FENROBEX.PQZxml.PQZxmlReader.ReadConfigurationList(raw, false);
                        // Entries whose ParameterCode does not parse as a
                        // StandardConfigurationEnum name are skipped. Model group and MAC are
                        // added as non-removable and all others as removable.
                        foreach (var l in list)
                        {
                            StandardConfigurationEnum enumP = StandardConfigurationEnum.Reserved;
                            if (Enum.TryParse(l.ParameterCode, out enumP))
                            {
                                if (enumP == StandardConfigurationEnum.SystemUnitsModelGroup || enumP == StandardConfigurationEnum.SystemUnitsMAC)
                                {
                                    configurations.Add(new SimpleConfiguration(l,false));
                                }
                                else
                                {
                                    configurations.Add(new SimpleConfiguration(l, true));
                                }
                            }
                        }
                    }
                    return new FENROBEXResultStatusPair<IEnumerable<IDynamicConfiguration>>(configurations, PQZStatus.OK);
                }
                catch (Exception)
                {
                    return FENROBEXResultStatusPair<IEnumerable<IDynamicConfiguration>>.GetErrorResult(PQZStatus.ParsingError);
                }
            }
            else
           {
                return FENROBEXResultStatusPair<IEnumerable<IDynamicConfiguration>>.GetErrorResult(response.ResponseStatus);

            }
           
        }

        /// <summary>
        /// Builds everything the column selector lists: the server's columns plus fixed groups
        /// added on the client. Model and the data availability report are added only when the
        /// server list lacks an equal entry.
        /// </summary>
        private async Task<IEnumerable<IDynamicConfiguration>> GetAvailableConfigurations()
        {
            List<IDynamicConfiguration> configurations = new List<IDynamicConfiguration>();
            //Show loading animation
            this.VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server",
                "Sending request to server...");

            this.VisualState = WizardVisualState.Normal;
      
        // The "sending request" message set above stays visible while this awaits the server. It
        // is cleared once the reply arrives.
        var serverConfigurationResponse = await GetValidAvailableConfigurationsConfigurationsFromServer();

            if (serverConfigurationResponse.ResponseStatus == PQZStatus.OK)
            {
                // On a non-OK reply no server columns are added. The client-side groups below are
                // still offered.
                configurations.AddRange(serverConfigurationResponse.Response);
            }

            // Used below to tell whether the server already supplied Model or the report column,
            // so neither is listed twice.
            var serverConfiguratonKeys = new HashSet<IDynamicConfiguration>(serverConfigurationResponse.Response);

            NotificationMessage = String.Empty;

            // Several parameters are grouped into one selectable column. This group is also in
            // FillDefaultConfigurations and should be kept the same there.
            configurations.Add(new CompositeDynamicConfiguration(ConfigurationType.DataAcqusition,
                new List<ConfigurationParameterBase> {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsWicID),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsPort),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsIp4Address),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsPGCPort),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsContactsEnabled),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsIp6Address)
                }));
                
            configurations.Add(new CompositeDynamicConfiguration(
                ConfigurationType.FileProcess,
                new List<ConfigurationParameterBase> {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFileProcessMode),
 
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFileProcessPriority),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFPMaxExistingPeriod)

                }));

            // The historical data calculation group is offered only in the Administrator
            // application. GetDynamicConfigurationFromWorkspace likewise drops it for User.
            if (FENROBEX.Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Administrator)
            {
                configurations.Add(new CompositeDynamicConfiguration(
                    ConfigurationType.HistoricalDataCalculation,
                    new List<ConfigurationParameterBase> {
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsHistoricalDataCalculationEnabled),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsHistoryDepth)

                    }));
            }

            var modelConfigurationParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsModel);
            var modelConfiguration = new SimpleConfiguration(modelConfigurationParam, DynamicUtils.IsConfigurationCanBeRemoved(modelConfigurationParam));
           
            //Will add that item if required item not present in the list
            if(!serverConfiguratonKeys.Contains(modelConfiguration))
                configurations.Add(modelConfiguration);
            

            // The server entry is looked up to read its version, which decides whether the data
            // availability report column is offered.
            var server = _dataService.GetServer(Configuration.ServerKey);

            var dataAvailabReport = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsDABReport);
            var dabConfiguration = new DataAvailabilityConfiguration(dataAvailabReport, DynamicUtils.IsConfigurationCanBeRemoved(dataAvailabReport));

            var version = server.GetVersion();

            // Old server will not be support data availability report
            if (version.Build > 1)
            {
                if (!serverConfiguratonKeys.Contains(dabConfiguration))
                    configurations.Add(dabConfiguration);
            }
            else
            {
                // On an older build the report column is removed. Remove matches by equality, so a
                // server-supplied entry equal to dabConfiguration is dropped too.
                configurations.Remove(dabConfiguration);
            }

            return configurations;
        }

        /// <summary>
        /// View bound to the main area: the status table, the column selector or the component
        /// editor. Set it together with ShowColumnSettingsButton and raise change for both.
        /// </summary>
        public NotificationObject CurrentWorkspace { get; set; }

        public RelayCommand ExportCommand { get; set; }

        public DelegateCommand ColumnSettingsCommand { get; set; }

        public StatusesViewModel Statuses
        {
            get
            {
                return _statusesViewModel;
            }
        }

        public bool ShowColumnSettingsButton { get; set; }

        /// <summary>
        /// Column set used when the workspace holds no saved selection for this server. MAC is
        /// skipped under a Demo license and the historical group is skipped outside Administrator.
        /// Counters are then numbered in insertion order; for example, an Administrator with a
        /// non-demo license gets six columns numbered 0 to 5, ending with Model.
        /// </summary>
        private static void FillDefaultConfigurations(Server server, List<IDynamicConfiguration> configurations)
        {
            var modelConfigurationParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsModelGroup);
            configurations.Add(new SimpleConfiguration(modelConfigurationParam, DynamicUtils.IsConfigurationCanBeRemoved(modelConfigurationParam)));
            if (server.LicenseType != FENROBEXLicenseType.Demo)
            {
                var macConfigurationParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsMAC);
                configurations.Add(new SimpleConfiguration(macConfigurationParam, DynamicUtils.IsConfigurationCanBeRemoved(macConfigurationParam)));
            }

            configurations.Add(new CompositeDynamicConfiguration(ConfigurationType.DataAcqusition,
                new List<ConfigurationParameterBase> {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsWicID),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsPort),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsIp4Address),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsPGCPort),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsContactsEnabled),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsIp6Address)
                }));

            configurations.Add(new CompositeDynamicConfiguration(
                ConfigurationType.FileProcess,
                new List<ConfigurationParameterBase> {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFileProcessMode),

                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFileProcessPriority),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsFPMaxExistingPeriod),

                }));

            if (FENROBEX.Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Administrator)
            {
                configurations.Add(new CompositeDynamicConfiguration(
                    ConfigurationType.HistoricalDataCalculation,
                    new List<ConfigurationParameterBase> {
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsHistoricalDataCalculationEnabled),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsHistoryDepth)

                    }));
            }

            var unitsModelParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemUnitsModel);
            configurations.Add(new SimpleConfiguration(unitsModelParam, DynamicUtils.IsConfigurationCanBeRemoved(unitsModelParam)));
            for (int i = 0; i < configurations.Count; i++)
            {
                configurations[i].VisualCounter = i;
            }
        }

        /// <summary>
        /// Passes the rows to the table, then picks the view state from the result. An empty table
        /// shows the "No componets" warning; otherwise the message is cleared and the state returns
        /// to Normal.
        /// </summary>
        private void ProcessResponse(IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>> response)
        {
            _statusesViewModel.ProcessResponse(response);
            if (VisualState == WizardVisualState.HasNoDataError)
            {
                VisualState = WizardVisualState.Normal;
            }

            if (!_statusesViewModel.HasStatuses())
            {
                VisualState = WizardVisualState.HasNoDataWarning;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UnitsView_NoUnitsMessage", "No componets");
            }
            else
            {
                NotificationMessage = string.Empty;
                VisualState = WizardVisualState.Normal;
            }
        }

        /// <summary>
        /// IDs of components whose full details the table asks for. These go with each status
        /// request. If enumeration throws, the error is logged and the IDs gathered so far are
        /// returned.
        /// </summary>
        private HashSet<Guid> GetFullStatusesWithDetails()
        {
            HashSet<Guid> fullstatuses = new HashSet<Guid>();
            try
            {
                foreach (Guid componentID in _statusesViewModel.GetAllComponentsWithDetails())
                {
                    fullstatuses.Add(componentID);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return fullstatuses;
        }

        /// <summary>
        /// Polling loop, run until the token is cancelled. The delay does not take the token, so a
        /// cancel is noticed only after the current four-second wait; the later checks stop a
        /// finished request from touching the view.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(4000);
                try
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // Trace: the counter starts at 7, so pass 1 checks the columns and resets the
                    // counter to 1. Passes 2 to 7 raise it to 7, so pass 8 checks again, and so on
                    // every seventh pass.
                    if (validateColumnCounter % VALIDATE_PERIOD == 0 )
                    {
                        await ValidateColumns();
                        validateColumnCounter = 1;
                    }
                    else
                    {
                        validateColumnCounter++;
                    }

                 var fullstatuses = GetFullStatusesWithDetails();

                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // The parameters are rebuilt each pass from _selectedConfiguration, so a
                    // column change made by ValidateColumns above is already in this request.
                    var response = await _systemService.GetComponentStatuses(Configuration, fullstatuses, GetConfigurationToRequest());
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    if (response.ResponseStatus == PQZStatus.OK)
                    {
                        ProcessResponse(response.Response);
                    }
                    else
                    {
                        // A non-OK status shows as an error with the status description. The next
                        // successful pass clears it through ProcessResponse.
                        VisualState = WizardVisualState.HasNoDataError;
                        NotificationMessage = EnumHelper.Description(response.ResponseStatus);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and polling goes on with the next tick.
                    UILoggerUtils.LogException(ex, false);
                }


            }
        }


        private void OnSelectedComponentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only for a component-based data source: clears its component list and the table, shows
        /// loading, then reloads on the thread pool. For any other configuration type nothing
        /// happens.
        /// </summary>
        internal void SetNoComponentsSelected()
        {
            if (Configuration is ComponentDataSourceConfiguration)
            {
                (Configuration as ComponentDataSourceConfiguration).Components = new List<Guid>();
                VisualState = WizardVisualState.Loading;
                _statusesViewModel.Clear();

                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server",
                    "Sending request to server...");
          
                Task.Run(async () =>
                    {
                        await LoadConfigurations();
                    });
            }

        }

        /// <summary>
        /// Reports unsaved edits only while the component editor is shown. Otherwise it returns
        /// false.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            bool isChanged = false;
            if (CurrentWorkspace is EditConfigurationViewModule)
            {
                EditConfigurationViewModule configView = CurrentWorkspace as EditConfigurationViewModule;
                if (configView != null)
                {
                    isChanged = configView.IsChanged();
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Reports invalid input only while the component editor is shown. Otherwise it returns
        /// false.
        /// </summary>
        public override bool HasInvalidValues()
        {
            bool isInvalid = false;
            if (CurrentWorkspace is EditConfigurationViewModule)
            {
                EditConfigurationViewModule configView = CurrentWorkspace as EditConfigurationViewModule;
                if (configView != null)
                {
                    isInvalid = configView.IsInvalid();
                }
            }
            return isInvalid;
        }

        /// <summary>
        /// Returns the editor's changed values, or null when the editor is not the current view.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            if (CurrentWorkspace is EditConfigurationViewModule)
            {
                EditConfigurationViewModule configView = CurrentWorkspace as EditConfigurationViewModule;
                if (configView != null)
                {
                    return configView.GetUpdatedValus();
                }
            }
            return null;
        }

        /// <summary>
        /// Handles OpenComponentForUpdateEvent. It opens the editor only if the table holds a view
        /// model for that component ID; an unknown ID does nothing.
        /// </summary>
        private void OpenComponentForEdit(OpenComponentForUpdateEventArgs args)
        {
            try
            {
                DynamicComponentStatusViewModel ds;
                if (_statusesViewModel.TryGetComponentVM(args.ComponentID, out ds))
                {
                    var configView = new EditConfigurationViewModule(ds, () =>
                       {
                           // Close callback: puts the table and the button back and leaves the
                           // mode flag.
                           _inColumnSettingsMode = false;
                           ShowColumnSettingsButton = true;
                           CurrentWorkspace = _statusesViewModel;
                           this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
                       });
                    CurrentWorkspace = configView;
                    // Editor mode reuses the column-settings flag, so UpdateExportColumnSettings
                    // cannot re-show the button during editing.
                    _inColumnSettingsMode = true;
                    ShowColumnSettingsButton = false;
                    this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Single path for replacing the columns, used by the column selector and by
        /// ValidateColumns. Polling stops before the list changes. The new list is given to the
        /// table and saved in the workspace under the server URL, and the data reload runs on the
        /// thread pool.
        /// </summary>
        private void SetNewSelectedColumns(IEnumerable<IDynamicConfiguration> selected)
        {
            StopRefresh();
            _selectedConfiguration = new List<IDynamicConfiguration>(selected);
            _statusesViewModel.SetChosenConfigurations(_selectedConfiguration);
            CurrentWorkspace = _statusesViewModel;
            ShowColumnSettingsButton = true;
            this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
            var serverEntry = _dataService.GetServer(this.Configuration.ServerKey);
            FENROBEXClientWorkspace.Instance.SetSystemConfigurationSelection(serverEntry.URL, DynamicUtils.ConvertDynamicConfigurationsToString(_selectedConfiguration));
            Task.Run(() => LoadConfigurations());
        }

        /// <summary>
        /// Full load: stops polling and checks the columns first, so the request uses only columns
        /// the server still offers. An empty reply shows the warning without changing the table
        /// rows. Polling restarts only when this group is selected.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            StopRefresh();
            await ValidateColumns();
            var configurationParameters = GetConfigurationToRequest();
            var fullstatuses = GetFullStatusesWithDetails();

            var response = await _systemService.GetComponentStatuses(Configuration, fullstatuses, configurationParameters);
            if (response.ResponseStatus == PQZStatus.OK)
            {
                if (response.Response.Count() == 0)
                {
                    VisualState = WizardVisualState.HasNoDataWarning;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UnitsView_NoUnitsMessage", "No componets");
                }
                else
                {
                    ProcessResponse(response.Response);
                    // Change notification is raised only on the full-load path, after the rows are
                    // filled.
                    _statusesViewModel.FireChanges(this, EventArgs.Empty);
                }
            }
            else
            {
                VisualState = WizardVisualState.HasNoDataError;
                NotificationMessage = EnumHelper.Description(response.ResponseStatus);
            }
            if (IsSelected)
            {
                StartRefresh();
            }
      }

        /// <summary>
        /// Flattens the current columns into the distinct parameters that are sent with a status
        /// request.
        /// </summary>
        private List<ConfigurationParameterBase> GetConfigurationToRequest()
        {
            var l = GetDynamicConfiguration();
            return ConvertDynamicConfigurationsToBaseConfigurations(l);
        }

        /// <summary>
        /// The first call loads the saved or default columns and hands them to the table. Later
        /// calls return a copy of _selectedConfiguration, so callers cannot change the field
        /// through the result.
        /// </summary>
        private List<IDynamicConfiguration> GetDynamicConfiguration()
        {
            List<IDynamicConfiguration> configuration;
            if (_isInit)
            {
                configuration = GetDynamicConfigurationFromWorkspace(Configuration.ServerKey);
                _selectedConfiguration = new List<IDynamicConfiguration>(configuration);
                _statusesViewModel.SetChosenConfigurations(_selectedConfiguration);
                _isInit = false;
            }
            else
            {
                configuration = new List<IDynamicConfiguration>(_selectedConfiguration);
            }

            return configuration;
        }

        /// <summary>
        /// A HashSet removes parameters shared by several columns, so each is requested once. The
        /// order of the returned list is not tied to the column order.
        /// </summary>
        private List<ConfigurationParameterBase> ConvertDynamicConfigurationsToBaseConfigurations(IEnumerable<IDynamicConfiguration> configurations)
        {
            HashSet<ConfigurationParameterBase> set = new HashSet<ConfigurationParameterBase>();
            foreach (var configuration in configurations)
            {
                var list = configuration.GetConfigurations();
                foreach (var item in list)
                {
                    set.Add(item);
                }
            }

            return set.ToList();
        }

        /// <summary>
        /// Returns null when the data service has no server for the key. Otherwise it returns the
        /// saved selection for that server's URL, or the defaults if none is saved.
        /// </summary>
        private List<IDynamicConfiguration> GetDynamicConfigurationFromWorkspace(ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return null;
            }

            string value;
            List<IDynamicConfiguration> list = new List<IDynamicConfiguration>();
            if (FENROBEXClientWorkspace.Instance.TrySystemConfigurationSelection(server.URL, out value))
            {
                var l = DynamicUtils.ConvertDynamicConfigurationsFromString(value);
                // User builds drop the historical data calculation column from a saved selection.
                // Only the first match is removed, and when none exists Remove(null) removes
                // nothing.
                if(FENROBEX.Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.User)
                {
                    var configList = l.ToList();
                    var item = configList.Find(v => v is CompositeDynamicConfiguration && ((CompositeDynamicConfiguration)v).ConfigurationType == ConfigurationType.HistoricalDataCalculation);
                    configList.Remove(item);
                    l = configList;
                }
                list.AddRange(l);
            }
            else
            {
                FillDefaultConfigurations(server, list);
            }

            return list;
        }

        /// <summary>
        /// After values are applied, the view always returns to the status table with the settings
        /// button shown.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                ShowColumnSettingsButton = true;
                CurrentWorkspace = _statusesViewModel;
                this.RaisePropertyChanged("CurrentWorkspace", "ShowColumnSettingsButton");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reorders the columns from a map of display name to position, then saves the order to the
        /// workspace. Columns whose name is not in the map keep their counter. Example: map
        /// {Model:0, MAC:1} with MAC=0, Model=1, X=5 gives Model, MAC, X.
        /// </summary>
        internal void SetNewConfigurationOrder(Dictionary<string, int> currentOrder)
        {
            try
            {
                Dictionary<string, IDynamicConfiguration> dict = new Dictionary<string, IDynamicConfiguration>();
                List<IDynamicConfiguration> newSelectedColumns = new List<IDynamicConfiguration>(_selectedConfiguration);
                foreach (var newcol in newSelectedColumns)
                {
                    dict[newcol.DisplayName] = newcol;
                }

                foreach (var col in newSelectedColumns)
                {
                    int visCounter = 0;
                    if (currentOrder.TryGetValue(col.DisplayName, out visCounter))
                    {
                        col.VisualCounter = visCounter;
                    }
                }

                // OrderBy is a stable sort, so columns with equal counters keep their previous
                // relative order.
                var l = newSelectedColumns.OrderBy(p => p.VisualCounter).ToList();
                _selectedConfiguration = new List<IDynamicConfiguration>(l);
                var serverEntry = _dataService.GetServer(this.Configuration.ServerKey);
                FENROBEXClientWorkspace.Instance.SetSystemConfigurationSelection(serverEntry.URL, DynamicUtils.ConvertDynamicConfigurationsToString(_selectedConfiguration));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Drops selected columns that the server no longer offers. Only simple columns whose
        /// underlying parameter is not a StandardConfiguration are checked; every other column is
        /// kept. An error reply leaves the selection unchanged.
        /// </summary>
        internal async Task ValidateColumns()
        {
            try
            {
                var newColumns = await GetValidAvailableConfigurationsConfigurationsFromServer();

                if (newColumns.ResponseStatus != PQZStatus.OK)
                {
                    return;
                }

                var prev = _selectedConfiguration.Where(c => c is SimpleConfiguration && !((c as SimpleConfiguration).Configuration is StandardConfiguration)).ToList();

                var oldSelected = new HashSet<IDynamicConfiguration>(prev);
                var newSelected = new HashSet<IDynamicConfiguration>(newColumns.Response);



                List<IDynamicConfiguration> configurations = new List<IDynamicConfiguration>();

                bool isNeedToApdate = false;
                foreach (var config in _selectedConfiguration)
                {
                    // Columns outside the checked set pass straight through, so client-side groups
                    // and standard columns are never removed here.
                    if (!oldSelected.Contains(config))
                    {
                        configurations.Add(config);
                        continue;
                    }

                    if (newSelected.Contains(config))
                    {
                        configurations.Add(config);
                    }
                    else
                    {
                        isNeedToApdate = true;
                    }

            }
            // The selection is replaced only when a column was actually dropped. This avoids a
            // stop, save and reload on every check.
            if (isNeedToApdate)
            {
                SetNewSelectedColumns(configurations);
            }



           }
           catch (Exception ex)
           {
            // Errors are logged. A failed check leaves the current columns in place until the next
            // one.
            UILoggerUtils.LogException(ex, false);

           }

            
        }

    }
}
