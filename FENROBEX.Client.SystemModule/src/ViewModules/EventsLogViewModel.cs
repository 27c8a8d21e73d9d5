/*
 * Shows the event log of a server or of a set of components, and exports it as CSV. Events are
 * fetched through ISystemService with the current Filter and turned into EventEntryViewModel rows,
 * each named from the IDataService server model, then placed into Events on the dispatcher thread.
 * A per-request Guid lets only the newest fetch publish its results. The class is also its own
 * export enumerator: ExportToCSVCommand calls Reset and passes this object to the system
 * controller, which reads rows through MoveNext and Current, each row holding the values for the
 * column names that GetColumns read from ColumnsProvider.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Translator;
using System;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Services;
using System.Linq;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Data;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.Events;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data;
using System.Collections;
using Component = FENROBEX.Client.Infrastructers.Data.Component;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    /// <summary>
    /// The export source hands out itself as the enumerator, so all enumerations share one cursor,
    /// _currentIndex, over Events, and only one export can walk it at a time.
    /// </summary>
    public class EventsLogViewModel : DynamicLoadedConfigurationGroupBase, Infrastructers.Data.Export.IExportSource, IEnumerator<IEnumerable<string>>
    {
        private ISystemService _service;
        private ServerCompositeKey _serverKey;
        private IEnumerable<Guid> _components;
        private IDataService _dataService;
        /// <summary>
        /// Currently executing request key
        /// </summary>
        private Guid _currentRequest;
        /// <summary>
        /// Threshold for offering custom log events: both the parent-server check and the
        /// own-server check in CustomEventVisible need a version at or above 1.0.4.4.
        /// </summary>
        private readonly Version MINIMUM_SEVRER_VERSION_FOR_CUSTOM_EVENT = new Version(1, 0, 4, 4);
        public EventsLogViewModel(BaseDataSourceConfiguration configuration, System.Windows.Threading.Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_EventLog_Name", "Log"), dispatcher)
        {
            // The filter object lives for the whole view model, so settings made in the filter
            // dialog carry over to every later fetch and refresh.
            Filter = new EventLogFilter();
            _service = ServiceLocator.Current.GetInstance<ISystemService>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();
            Events = new RangeObservableCollection<EventEntryViewModel>();
            
            #region SetupCMD

            LogSettingsCommands = new List<BaseMenuItemViewModel>();
            BaseMenuItemViewModel TimePeriodCommand = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_EventLog_SettingsTitle", "Log filter"), null)
            {
                ToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_EventLog_SettingsTitle", "Log filter"),
            };
            LogSettingsCommands.Add(TimePeriodCommand);

            _systemController = ServiceLocator.Current.GetInstance<ISystemController>();
            // The filter dialog edits Filter in place; the log is fetched again only when the
            // dialog reports OK, and any other status leaves the shown events as they were.
            BaseMenuItemViewModel OpenLogFilterCMD = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_EventLog_LogFilterCaption", "Log filter"), new DelegateCommand(()=> {
                try
                {
                    if (_systemController.ShowFilter(Filter) == FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        // The fetch runs on a pool thread, so FetchEvents must marshal every
                        // change to Events through the Dispatcher.
                        Task.Run(async () => {
                            await FetchEvents();
                        });
                    }
                }
                catch (Exception ex)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(ex);
                }
            }));
            TimePeriodCommand.Children.Add(OpenLogFilterCMD);

            // Refresh can run only while no background fetch is in progress, which is why
            // FetchEvents raises CanExecuteChanged after each VisualState change.
            RefreshLogCommand = new DelegateCommand(() =>
            {
                Task.Run(async () => {
                    await FetchEvents();
                });
            },()=> { return VisualState != WizardVisualState.BackgroundProcessInProgress; });

            ExportToCSVCommand = new DelegateCommand(() =>
            {
                try
                {
                    // _currentIndex starts at 0, not -1, so without this Reset the first MoveNext
                    // would move to index 1 and the first event would be skipped in the export.
                    Reset();
                    _systemController.ExportToCSV(this);
                }
                catch (Exception ex)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(ex);
                }                
            });
            CreateLogEvent = new DelegateCommand(() => {
                try
                {
                    // Target choice: a component configuration with exactly one component always
                    // logs against that component; with several it uses the selected event's
                    // source; a server configuration also uses the selected event's source. A
                    // component configuration with no components logs nothing.
                    if (Configuration is ComponentDataSourceConfiguration)
                    {
                        ComponentDataSourceConfiguration conf = Configuration as ComponentDataSourceConfiguration;
                        if (conf.Components.Count() == 1)
                        {
                            _systemController.CreateLogEvent(Configuration.ServerKey, conf.Components.First());
                        }
                        else if (conf.Components.Count() > 1)
                        {
                            _systemController.CreateLogEvent(Configuration.ServerKey, SelectedEvent.SourceID);
                        }
                    }
                    else if(Configuration is ServerDataSourceConfiguration)
                    {
                        ServerDataSourceConfiguration conf = Configuration as ServerDataSourceConfiguration;
                        _systemController.CreateLogEvent(Configuration.ServerKey, SelectedEvent.SourceID);
                    }
                }
                catch (Exception ex)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(ex);
                }
            });

            #endregion

        }
        List<BaseMenuItemViewModel> logSettingsCommands;
        public List<BaseMenuItemViewModel> LogSettingsCommands
        {
            get { return logSettingsCommands; }
            private set { logSettingsCommands = value; }
        }


        /// <summary>
        /// Refreshes the events log
        /// </summary>
        public DelegateCommand RefreshLogCommand { get; set; }

        /// <summary>
        /// Exports data to csv files
        /// </summary>
        public DelegateCommand ExportToCSVCommand { get; set; }

        public DelegateCommand CreateLogEvent { get; set; }

        /// <summary>
        /// Enumerable colection of events
        /// </summary>
        public RangeObservableCollection<EventEntryViewModel> Events { get; set; }
        private EventEntryViewModel _selectedEvent;
        public EventEntryViewModel SelectedEvent
        {
            get { return _selectedEvent; }
            set { _selectedEvent = value; RaisePropertyChanged("SelectedEvent"); }
        }

        public bool CustomEventVisible
        {
            get
            {
                Server server = _dataService.GetServer(Configuration.ServerKey);

                if (server != null)
                {
                    if (_service.IsAdmin(Configuration.ServerKey) != true)
                    {
                        return false;
                    }

                    try
                    {
                        // The keys are compared by their string forms, so two distinct key objects
                        // that describe the same server count as equal.
                        if (Configuration.ServerKey.ToString() != server.ParentServerKey.ToString() &&
                            (server.ParentServerKey.RootURL != null && _dataService.GetServer(server.ParentServerKey).GetVersion().CompareTo(MINIMUM_SEVRER_VERSION_FOR_CUSTOM_EVENT) >= 0))
                        {
                            return true;
                        }
                        else
                        {
                            if (server != null && server.GetVersion().CompareTo(MINIMUM_SEVRER_VERSION_FOR_CUSTOM_EVENT) >= 0)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonUI.Utils.UILoggerUtils.LogException(ex);
                    }
                }

                return false;
            }
        }
        public EventEntryViewModel CurrentEvent { get; set; }

        /// <summary>
        /// Filter for events to fetch
        /// </summary>
        public EventLogFilter Filter { get; set; }

        private IEnumerable<string> _columnsNames;
        private int _currentIndex;
        private ISystemController _systemController;

        #region IExportSource

        /// <summary>
        /// Row for the export: the selected event's values for the column names that GetColumns
        /// stored. Before the first MoveNext or after Reset and Dispose the index is -1, so this
        /// returns null.
        /// </summary>
        public IEnumerable<string> Current
        {
            get
            {
                if (_currentIndex >= 0 && _currentIndex < Events.Count)
                {
                    return Events[_currentIndex].GetValues(_columnsNames);
                }
                else
                {
                    return null;
                }
            }
        }

        public IGetColumns ColumnsProvider { get; set; }

        object IEnumerator.Current
        {
            get
            {
                if (_currentIndex >= 0 && _currentIndex < Events.Count)
                {
                    return Events[_currentIndex].GetValues(_columnsNames);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Fetches events
        /// </summary>
        public async Task FetchEvents()
        {
            try
            {
                // The key and component list are read once at the start, so the request uses one
                // consistent configuration even if Configuration changes while the fetch is
                // awaited.
                ServerCompositeKey _configServerKey = Configuration.ServerKey;
                IEnumerable<Guid> components = null;
                if (Configuration is ComponentDataSourceConfiguration)
                {
                    components = (Configuration as ComponentDataSourceConfiguration).Components;
                }
                SelectedEvent = null;
                // Entering the in-progress state disables RefreshLogCommand once CanExecuteChanged
                // is raised.
                VisualState = WizardVisualState.BackgroundProcessInProgress;
                ExportToCSVCommand.RaiseCanExecuteChanged();

                // Each call stamps a new Guid. Example: fetch A stores a, then fetch B stores b;
                // when A's response arrives _currentRequest is b, so A returns without touching
                // Events and B's result is the one shown.
                Guid currentRequest = Guid.NewGuid();
                _currentRequest = currentRequest;
                _serverKey = _configServerKey;
                _components = components;
                RefreshLogCommand.RaiseCanExecuteChanged();

                FENROBEXResultStatusPair<IEnumerable<SystemEvent>> eventStatus = await _service.FetchEvents(_configServerKey, components,Filter);
                if (_currentRequest != currentRequest)
                {
                    return;
                }
                if (eventStatus.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage  = eventStatus.ResponseStatus.Description();
                    return;
                }
                // Events is cleared only after a successful, current response, so a failed fetch
                // keeps the previous rows on screen.
                Dispatcher.Invoke(() =>
                {
                    Events.Clear();
                });
                Server server = _dataService.GetServer(_configServerKey);
                List<EventEntryViewModel> eventsList = new List<EventEntryViewModel>();

                // Rows are built off the dispatcher into a local list and added in one AddRange
                // call, so the UI thread is entered once for the whole batch. Null entries in the
                // response are skipped.
                foreach (SystemEvent e in eventStatus.Response)
                {
                    if (e != null)
                    {
                        string name = GetSourceName(e, server);
                        eventsList.Add(new EventEntryViewModel(e, name));
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    Events.AddRange(eventsList);
                });

                VisualState = WizardVisualState.Normal;
            }
            catch (Exception ex)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = ex.Message;
                CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
            finally
            {
                // Runs on success, error and superseded requests alike, so both commands re-read
                // their state whenever a fetch ends.
                RefreshLogCommand.RaiseCanExecuteChanged();
                ExportToCSVCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Name lookup order: an event raised by the server itself takes the server's virtual name;
        /// otherwise the component with that ObjectID on the server is used. Example: an ObjectID
        /// that matches neither the server nor any of its components gives "N/A".
        /// </summary>
        private string GetSourceName(SystemEvent e, Server server)
        {
            if(e.ObjectID == server.ID) 
            {
                return server.GetVirtualName();
            }
            else
            {
                Component component;

                if (server.TryGetComponent(e.ObjectID, out component))
                {
                    return component.GetVirtualName();
                }
            }
            return "N/A";
        }

        /// <summary>
        /// Loads the log for a configuration in the same way as FetchEvents, but it reads the key
        /// and components from dsConf rather than Configuration and has no request stamp or
        /// exception handling.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            IEnumerable<Guid> components = null;
            if (dsConf is ComponentDataSourceConfiguration)
            {
                components = (dsConf as ComponentDataSourceConfiguration).Components;
            }
            RefreshLogCommand.RaiseCanExecuteChanged();
            FENROBEXResultStatusPair<IEnumerable<SystemEvent>> eventStatus = await _service.FetchEvents(dsConf.ServerKey, components, Filter);
            if (eventStatus.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = eventStatus.ResponseStatus.Description();
                return;
            }
            Dispatcher.Invoke(() =>
            {
                Events.Clear();
            });
            Server server = _dataService.GetServer(dsConf.ServerKey);
            List<EventEntryViewModel> eventsList = new List<EventEntryViewModel>();

            foreach (SystemEvent e in eventStatus.Response)
            {
                if (e != null)
                {
                    string name = GetSourceName(e, server);
                    eventsList.Add(new EventEntryViewModel(e, name));
                }
            }
            Dispatcher.Invoke(() =>
            {
                Events.AddRange(eventsList);
            });

            VisualState = WizardVisualState.Normal;
            RefreshLogCommand.RaiseCanExecuteChanged();
        }

        protected override Task StartRefresh(CancellationToken ct)
        {
            return null;
        }
        /// <summary>
        /// Builds the localized header row. The ColumnsProvider call runs through Dispatcher.Invoke
        /// on the dispatcher's thread, and any exception there is logged there. The raw names are
        /// kept in _columnsNames, so Current returns values in the same order.
        /// </summary>
        public IEnumerable<string> GetColumns()
        {
            _columnsNames = null;

            Dispatcher.Invoke(() => {
                try
                {
                    _columnsNames = ColumnsProvider.GetColumns();
                }
                catch (Exception ex)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(ex);
                }
            });
            List<string> columns = new List<string>();
            string id = TranslationManager.Instance.TranslateOrSetDefault("System_Log_ID", "Id");
            // A translation of exactly "ID" is rewritten to "Id"; example: "ID" gives the header
            // "Id", while any other translation is kept.
            if (id == "ID")
                id = "Id";

            foreach (var value in _columnsNames)
            {
                switch (value)
                {
                    case "ID":
                        columns.Add(id);
                        break;
                    case "DateTimeDesc":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_DateAndTime", "Date and time"));
                        break;
                    case "LogSeverity":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_Type", "Type"));
                        break;
                    case "Source":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_Source", "Source"));
                        break;
                    case "EventDescription":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_Description", "Description"));
                        break;
                    case "SourceName":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_ServerComponentName", "Server/Component Name"));
                        break;
                    case "SourceID":
                        columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_ServerComponentID", "Server/Component ID"));
                        break;
                    // Column names without a case here add no header, and a "Details" header is
                    // always appended after the matched ones.
                    default:
                        break;
                }
            }
            columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Log_Header_Details", "Details"));
            return columns;

        }
        public IEnumerator<IEnumerable<string>> GetEnumerator()
        {
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }

        public void Dispose()
        {
            _currentIndex = -1;
        }

        /// <summary>
        /// Cursor steps: from -1 the first call moves to 0 and returns true; with three events it
        /// then goes 0→1 and 1→2, and at index 2 (Count - 1) it returns false. The first call
        /// returns true even when Events is empty; Current then yields null.
        /// </summary>
        public bool MoveNext()
        {
            if (_currentIndex < 0)
            {
                _currentIndex = 0;
                return true;
            }
            else if (_currentIndex >= 0 && _currentIndex < (Events.Count - 1))
            {
                _currentIndex++;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Reset()
        {
            _currentIndex = -1;
        }

        #endregion IExportSource
    }
}
