/*
 * Keeps one server's component statuses as grid rows. Each row is a DynamicDataTable row carrying
 * its DynamicComponentStatusViewModel, indexed by component ID in two dictionaries: one of view
 * models and one of rows. SetChosenConfigurations must run before data arrives, because it stores
 * the chosen configuration columns and rebuilds the table, clearing both dictionaries.
 * ProcessResponse then diffs each server response against the known IDs to update, remove or add
 * rows, with grid changes marshalled onto the stored dispatcher. Every selection change recomputes
 * which toggle, recalculate and force-scan actions are allowed and their captions; the commands
 * send the selected component IDs to the system controller.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
#endregion

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public partial class StatusesViewModel : NotificationObject
    {
        /// <summary>
        /// Raised by FireChanges with the master statuses view model as sender rather than this
        /// instance.
        /// </summary>
        public event EventHandler ValuesAdded;

        /// <summary>
        /// Returns every tracked status view model as a container. The as cast adds null for any
        /// view model that does not implement the interface. Exceptions are swallowed, so a failure
        /// yields whatever had been collected.
        /// </summary>
        internal IEnumerable<IDynamicConfigurationContainer> GetAllComponentsData()
        {
            List<IDynamicConfigurationContainer> res = new List<IDynamicConfigurationContainer>();
            try
            {
                List<DynamicComponentStatusViewModel> vms = _statuses.Values.ToList<DynamicComponentStatusViewModel>();
                foreach (var val in vms)
                {
                    res.Add(val as IDynamicConfigurationContainer);
                }
            }
            catch (Exception)
            { 

            }
            return res;
        }

        /// <summary>
        /// Column order of the grid after the connectivity column. It stays null until
        /// SetChosenConfigurations, and SetNewColumnOrder, CreateTableColumns and MapData all
        /// dereference it.
        /// </summary>
        private List<IDynamicConfiguration> _selectedConfiguration;

        /// <summary>
        /// Component ID to its grid row, used by Remove to find the row to delete; kept in step
        /// with _statuses by ProcessResponse.
        /// </summary>
        Dictionary<Guid, System.Data.DataRow> _rowsMap;
        Dispatcher _curentDispatcher;
        /// <summary>
        /// The set of components currently shown, keyed by ID; ProcessResponse computes its
        /// add/update/remove diff against these keys.
        /// </summary>
        private Dictionary<Guid, DynamicComponentStatusViewModel> _statuses;

        /// <summary>
        /// Selected grid rows; each is expected to wrap an ExtendedDataRow whose CustomViewModel is
        /// a status view model, as GetSelectedComponentIDs and UpdateCommandStatuses cast without
        /// checks.
        /// </summary>
        public ObservableCollection<System.Data.DataRowView> Selection { get; set; }

        public string EnableDisableDownloadCaption { get; set; }
        public bool AllowEnablingDisablingDownload { get; set; }


        public string EnableDisableProcessCaption { get; set; }
        public bool AllowEnablingDisablingProcess { get; set; }


        public string EnableDisableHistoricalCaption { get; set; }
        public bool AllowEnablingDisablingHistorical { get; set; }

        public bool EnableRecalculate { get; set; }
        public bool EnableForceScan { get; set; }

        public ICommand RecalculateCommand { get; set; }

        public ICommand EnableDisableDownloadCommand { get; set; }

        public ICommand EnableDisableProcessingCommand { get; set; }
        public ICommand ForceScanningCommand { get; set; }
        public ICommand EnableDisableHistoricalCalculationCommand { get; set; }


        IDataService _dataService;
        ServerCompositeKey _serverKey;
        ISecurityService _securityService;
        ISystemController _systemController;
        DynamicComponentStatusesViewModel _masterVM;

        public event EventHandler ComponentsDeleteStatusChanged;

       

        /// <summary>
        /// Wires selection changes to UpdateCommandStatuses. Starts with an empty table that has no
        /// columns until SetChosenConfigurations builds one. Every command logs its own exceptions
        /// instead of letting them escape.
        /// </summary>
        public StatusesViewModel(Dispatcher dispatcher, ISystemController systemController, ISecurityService service, IDataService dataService, ServerCompositeKey serverKey, DynamicComponentStatusesViewModel vm)
        {
            _dataService = dataService;
            _rowsMap = new Dictionary<Guid, DataRow>();
            _statuses = new Dictionary<Guid, DynamicComponentStatusViewModel>();
            Selection = new ObservableCollection<DataRowView>();
            Selection.CollectionChanged += Selection_CollectionChanged;
            _securityService = service;
            _curentDispatcher = dispatcher;
            _serverKey = serverKey;
            Statuses = new DynamicDataTable();
            _systemController = systemController;
            _masterVM = vm;

            RecalculateCommand = new DelegateCommand(() =>
            {
                try
                {
                    List<Guid> componentIDs = GetSelectedComponentIDs();
                    _systemController.RecalculateData(_serverKey, componentIDs);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });

            EnableDisableDownloadCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        List<Guid> componentIDs = GetSelectedComponentIDs();

                        // The toggle direction comes from the first selected row only.
                        // UpdateCommandStatuses allows the toggle only when all selected rows
                        // share the same download state, so that row stands for all. An empty
                        // selection makes First throw, which is logged.
                        DynamicComponentStatusViewModel first = (Selection.First().Row as ExtendedDataRow).CustomViewModel as DynamicComponentStatusViewModel;

                        _systemController.EnableDisableDownload(_serverKey, componentIDs, !first.IsDownloadEnabled);

                        UpdateCommandStatuses();

                        if (componentIDs != null)
                        {
                            // Only the first selected ID is reloaded, even when several were
                            // toggled.
                            ReloadComponent?.Invoke(this, new ReloadComponentArgs(_serverKey, componentIDs.First()));
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                });

            EnableDisableProcessingCommand = new DelegateCommand(() =>
            {
                try
                {
                    List<Guid> componentIDs = GetSelectedComponentIDs();

                    DynamicComponentStatusViewModel first = (Selection.First().Row as ExtendedDataRow).CustomViewModel as DynamicComponentStatusViewModel;

                    // As with download, the flag is taken from the first row; the toggle is
                    // offered only when all selected rows agree on processing.
                    _systemController.EnableDisableFileProcessing(_serverKey, componentIDs, !first.IsProcessingDisabled);

                    UpdateCommandStatuses();

                    if (componentIDs != null)
                    {
                        ReloadComponent?.Invoke(this, new ReloadComponentArgs(_serverKey, componentIDs.First()));
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });

            EnableDisableHistoricalCalculationCommand = new DelegateCommand(() =>
            {
                try
                {
                    List<Guid> componentIDs = GetSelectedComponentIDs();

                    DynamicComponentStatusViewModel first = (Selection.First().Row as ExtendedDataRow).CustomViewModel as DynamicComponentStatusViewModel;

                    _systemController.EnableDisableHistoricalCalculation(_serverKey, componentIDs, !first.IsHistoricalDataDisabled);

                    UpdateCommandStatuses();

                    // Unlike the other toggles, a reload is requested only when exactly one
                    // component is selected and the grid holds exactly one status.
                    if (componentIDs != null && componentIDs.Count == 1 && _statuses.Count == 1)
                    {
                        ReloadComponent?.Invoke(this, new ReloadComponentArgs(_serverKey, componentIDs.First()));
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });

            ForceScanningCommand = new DelegateCommand(() =>
            {
                try
                {
                    List<Guid> componentIDs = GetSelectedComponentIDs();

                    _systemController.ForceScanningCommand(_serverKey, componentIDs);

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });
        }

        internal void SetNewColumnOrder(Dictionary<string, int> currentOrder)
        {
            // The new order is forwarded only when it has one entry per chosen configuration; for
            // example, 5 configured columns with a 4-entry order are ignored.
            if (currentOrder.Count == _selectedConfiguration.Count)
            {
                _masterVM.SetNewConfigurationOrder(currentOrder);
            }
        }

        internal void FireChanges(DynamicComponentStatusesViewModel dynamicComponentStatusesViewModel, EventArgs empty)
        {
            try
            {
                // Exceptions thrown by handlers are swallowed so the caller continues.
                ValuesAdded?.Invoke(dynamicComponentStatusesViewModel, empty);
            }
            catch (Exception)
            {
                
            }
        }

        internal bool IsNameColumn(string name)
        {
            // A column counts as the name column when its caption equals the description text of
            // STD_NAME.
            return EnumHelper.Description(StandardConfigurationEnum.STD_NAME) == name;
        }

        public event EventHandler<ReloadComponentArgs> ReloadComponent;
        /// <summary>
        /// Any add or remove in Selection recomputes command availability and captions.
        /// </summary>
        private void Selection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCommandStatuses();
        }

        private List<Guid> GetSelectedComponentIDs()
        {
            // IDs come back in selection order and the list is never null; a row without an
            // ExtendedDataRow or status view model throws here.
            List<Guid> res = new List<Guid>();
            foreach (DataRowView row in Selection)
            {
                DynamicComponentStatusViewModel row_vm = (row.Row as ExtendedDataRow).CustomViewModel as DynamicComponentStatusViewModel;

                res.Add(row_vm.ComponentID);
            }

            return res;
        }

        /// <summary>
        /// Drops the row mapping first, then deletes the row on the dispatcher thread. _statuses is
        /// left untouched, so callers remove the entry there themselves. An unknown ID does
        /// nothing.
        /// </summary>
        internal void Remove(DynamicComponentStatusViewModel currStatus)
        {
            try
            {
                DataRow dt;
                if(_rowsMap.TryGetValue(currStatus.ComponentID, out dt))
                {
                    _rowsMap.Remove(currStatus.ComponentID);
                    _curentDispatcher.Invoke(() =>
                    {
                        dt.Delete();
                    });
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        internal void Add(DynamicComponentStatusViewModel st)
        {
            try
            {
                // The row is filled off the dispatcher and only attached to the table on it; a
                // second Add for the same ID overwrites the row mapping.
                ExtendedDataRow dt = Statuses.NewRow() as ExtendedDataRow;
                MapData(dt, st);

                _curentDispatcher.Invoke(() =>
                {
                    Statuses.Rows.Add(dt);
                });

                _rowsMap[st.ComponentID] = dt;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Column 0 is connectivity; then one column follows per chosen configuration, in order.
        /// Repeated display names get a counter suffix: three configurations named "Temp" become
        /// "Temp", "Temp(1)", "Temp(2)". Both dictionaries are cleared too, so every component is
        /// re-added as new on the next response.
        /// </summary>
        private void CreateTableColumns(DataTable statusesTable)
        {
            statusesTable.Rows.Clear();
            statusesTable.Columns.Clear();
            _statuses.Clear();
            _rowsMap.Clear();

            //Make connectivity column:
            statusesTable.Columns.Add(TranslationManager.Instance.TranslateOrSetDefault("System_Units_Connectivity", "Connectivity"), typeof(object));

            Dictionary<string, int> columnValues = new Dictionary<string, int>();

            foreach (var config in _selectedConfiguration)
            {
                string colName = string.Empty;
                int colVal;
                if (!columnValues.TryGetValue(config.DisplayName, out colVal))
                {
                    columnValues.Add(config.DisplayName, 0);
                    colName = config.DisplayName;
                }
                else
                {
                    colVal++;
                    colName = config.DisplayName + "(" + colVal + ")";
                    columnValues[config.DisplayName]++;
                }
                statusesTable.Columns.Add(colName, typeof(object));
            }
        }

        private void MapData(ExtendedDataRow dt, DynamicComponentStatusViewModel value)
        {
            // The value for configuration i goes to column i + 1, matching the order
            // CreateTableColumns used, so both must run against the same _selectedConfiguration
            // list.
            int count = 0;
            if(dt == null)
            {
                return;
            }

            // Storing the view model on the row lets selection handling get back from a grid row
            // to its component.
            dt.CustomViewModel = value;

            //Add Connectivity value:
            dt[0] = value.ConnectionState;
            count++;

            foreach (var config in _selectedConfiguration)
            {
                dt[count] = value.GetValue(config);
                count++;
            }
        }
        /// <summary>
        /// Replaced wholesale by SetChosenConfigurations, which is why StatusesView raises a change
        /// notification instead of the table being edited in place.
        /// </summary>
        private DynamicDataTable Statuses { get; set; }
        public DataView StatusesView
        {
            get
            {
                if (Statuses == null)
                {
                    return null;
                }
                return Statuses.DefaultView;
            }
        }

        public bool IsAtLeastOneComponentInDeleteStatus { get; internal set; }

        public bool SupportDataAcqusition { get; internal set; }

        internal bool TryGetComponentVM(Guid componentID, out DynamicComponentStatusViewModel vm)
        {
            return _statuses.TryGetValue(componentID, out vm);
        }

        internal void SetChosenConfigurations(List<IDynamicConfiguration> selectedConfiguration)
        {
            // The new table is fully built on the dispatcher before it replaces the old one, and
            // only then is the view change announced.
            _selectedConfiguration = selectedConfiguration;

            _curentDispatcher.Invoke(() =>
            {
                // create table for all data grid cells 
                DynamicDataTable dt = new DynamicDataTable();


                //add correct headers
                CreateTableColumns(dt);

                Statuses = dt;


                RaisePropertyChanged("StatusesView");
            });
        }

        /// <summary>
        /// Reads the unit's database status (DBActiveStatus, sent by the server as a byte) from its values; dbStatus
        /// keeps its value when the response holds none.
        /// </summary>
        private static void GetDBStatus(ConfigurationParameterAndValueContainer values, ref DataBaseStatus dbStatus)
        {
            byte status;
            if (values.TryGetConfigurationValue(StandardConfigurationEnum.DBActiveStatus, out status))
            {
                dbStatus = (DataBaseStatus)status;
            }
        }

        public void ProcessResponse(IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>> response)
        {
            // Components are looked up on the root server. If the server is missing, s stays null,
            // new units are skipped, and any update then throws and is logged.
            Server s = _dataService.GetServer(_serverKey);
            if (s != null)
                s = s.RootServer;

            try
            {
                Dictionary<Guid, ConfigurationParameterAndValueContainer> newStatusesMap = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();
                foreach (Tuple<Guid, ConfigurationParameterAndValueContainer> item in response)
                {
                    // A component ID repeated in the response keeps its last container.
                    newStatusesMap[item.Item1] = item.Item2;
                }


                List<Guid> newComponentIDs = newStatusesMap.Keys.ToList();

                List<Guid> oldComponentIDs = new List<Guid>(_statuses.Keys);

                // For old {A, B} and new {B, C}: forAdd = {C}, statusesToUpdate = {B},
                // statusesToRemove = {A}.
                List<Guid> forAdd = newComponentIDs.Except(oldComponentIDs).ToList();

                List<Guid> statusesToUpdate = oldComponentIDs.Intersect(newComponentIDs).ToList();

                List<Guid> statusesToRemove = oldComponentIDs.Except(statusesToUpdate).ToList();

                // Updates run on the dispatcher. One try wraps the whole loop, so an exception,
                // such as a null server, stops the remaining updates of this response.
                _curentDispatcher.Invoke(() =>
                {
                    try
                    {
                        foreach (Guid componentID in statusesToUpdate)
                        {
                            DynamicComponentStatusViewModel val;
                            ConfigurationParameterAndValueContainer newValues;
                            if (_statuses.TryGetValue(componentID, out val) && newStatusesMap.TryGetValue(componentID, out newValues))
                            {

                                FENROBEX.Client.Infrastructers.Data.Component component = null;
                                DataBaseStatus dbStatus = default(DataBaseStatus);
                                // When the response carries no DBActiveStatus, dbStatus stays at
                                // the enum default.
                                GetDBStatus(newValues, ref dbStatus);
                                if (dbStatus != DataBaseStatus.Deleted)
                                {
                                    if (s.TryGetComponent(componentID, out component))
                                    {
                                        // If the component is not found on the server, the
                                        // previous IsEditable value is kept.
                                        val.IsEditable = component.IsWritable;
                                    }

                                    val.AssignData(newStatusesMap[componentID], _selectedConfiguration);
                                }
                                else
                                {
                                    // A component whose database status turned Deleted leaves both
                                    // the grid and the tracked set, even though it is still
                                    // present in the response.
                                    Remove(val);

                                    _statuses.Remove(val.ComponentID);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                });


                HashSet<Guid> toRemove = new HashSet<Guid>(statusesToRemove);
                // Iterates a copy because entries are removed from _statuses inside the loop.
                foreach (var status in new List<DynamicComponentStatusViewModel>(_statuses.Values))
                {
                    var currStatus = status;
                    if (toRemove.Contains(status.ComponentID))
                    {
                        try
                        {
                            Remove(currStatus);             
                            _statuses.Remove(currStatus.ComponentID);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                }


                foreach (Guid componentID in forAdd)
                {
                    Infrastructers.Data.Component component = null;
                    // A unit unknown to the root server, or a missing server, is skipped for now.
                    if (s == null || !s.TryGetComponent(componentID, out component))
                    {
                        continue;
                    }

                    // Must be called after the TryGetComponent check, since component is only set
                    // when the unit is known.
                    bool forInvestigation = component.IsInvestigation();

                    DataBaseStatus dbStatus = default(DataBaseStatus);
                    GetDBStatus(newStatusesMap[componentID], ref dbStatus);

                    if (dbStatus != DataBaseStatus.Deleted)
                    {
                        ComponentUnitTypeEnum unitType = ComponentUnitTypeEnum.NotSet;
                        component.TryGetUnitType(out unitType);

                        DynamicComponentStatusViewModel st = new DynamicComponentStatusViewModel(componentID, forInvestigation, unitType);
                        st.IsEditable = component.IsWritable;
                        st.ServerKey = _serverKey;


                        st.AssignData(newStatusesMap[componentID], _selectedConfiguration);
                        // Stored before the row is added, so the component stays tracked even if
                        // adding the row fails and is logged.
                        _statuses[componentID] = st;

                        // adding in DataGrid
                        try
                        {

                            Add(st);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }

                        _statuses[componentID] = st;
                    }
                }

                try
                {
                    // Recomputed because added or removed rows may change the selected components'
                    // states.
                    UpdateCommandStatuses();

                    bool isAtLeastOneBeingDeleted = HasAtleastOneComponentInDeletedStatus();

                    if (IsAtLeastOneComponentInDeleteStatus != isAtLeastOneBeingDeleted)
                    {
                        IsAtLeastOneComponentInDeleteStatus = isAtLeastOneBeingDeleted;
                    }

                    //Notify for event:
                    ComponentsDeleteStatusChanged?.Invoke(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                // Export column settings are told whether any component is currently shown.
                _masterVM.UpdateExportColumnSettings(_statuses.Count > 0);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }

        internal bool HasAtleastOneComponentInDeletedStatus()
        {
            // Stops at the first status with IsDataBeingDeleted; an empty set gives false.
            foreach (var status in _statuses.Values)
            {
                if (status.IsDataBeingDeleted)
                    return true;
            }

            return false;
        }

        internal bool HasStatuses()
        {
            return _statuses.Count > 0;
        }

        internal IEnumerable<Guid> GetAllComponentsWithDetails()
        {
            List<Guid> res = new List<Guid>();
            // Copies the values first, then returns the IDs of components with ShowDetails set.
            List<DynamicComponentStatusViewModel> vms = new List<DynamicComponentStatusViewModel>(_statuses.Values);
            foreach (var val in vms)
            {
                if (val.ShowDetails)
                {
                    res.Add(val.ComponentID);
                }
            }
            return res;
        }

        /// <summary>
        /// Each has/no pair records whether the selected rows include both states; a toggle is
        /// offered only when exactly one of the pair is set. With an empty selection both stay
        /// false, so every toggle is disallowed, while recalculate and force scan stay enabled.
        /// </summary>
        private void UpdateCommandStatuses()
        {
            bool hasDownloading = false;
            bool hasNoDownloading = false;

            bool hasNotDisabledProcess = false;
            bool hasDisabledToProcess = false;

            bool isForceScanningEnabled = true;

            bool hasComponentsWithoutHistorical = false;
            bool haComponentsWithHistorical = false;
            bool isAtLeastOneComponentNonEditable = true;

            EnableRecalculate = true;

            bool hasComponentWritable = true;
        
            for (int i = 0; i < Selection.Count; i++)
            {
                DynamicComponentStatusViewModel status = (Selection[i].Row as ExtendedDataRow).CustomViewModel as DynamicComponentStatusViewModel;

                if (status.IsDownloadEnabled)
                {
                    hasDownloading = true;
                }
                else
                {
                    hasNoDownloading = true;
                }

                // Each row overwrites this flag, so the result reflects only the last row
                // inspected. Rows in Downloading then any other state give false; the reverse
                // order gives true.
                if (status.DownloadState == FileFetcherStatusEnum.Downloading || 
                    status.DownloadState == FileFetcherStatusEnum.FallingBehind || 
                    status.DownloadState == FileFetcherStatusEnum.RetryingFailedFiles)
                {
                    isForceScanningEnabled = true;
                }
                else
                {
                    isForceScanningEnabled = false;
                }

                 

                if (status.IsProcessingDisabled)
                {
                    hasDisabledToProcess = true;
                }
                else
                {
                    hasNotDisabledProcess = true;
                }

                if (status.IsHistoricalDataDisabled)
                {
                    hasComponentsWithoutHistorical = true;
                }
                else
                {
                    haComponentsWithHistorical = true;
                }

                // Writability is checked per row. The first non-writable row ends the loop,
                // leaving the flags from earlier rows, and the block below then turns off
                // recalculate and all three toggles.
                hasComponentWritable = _securityService.IsComponentWritable(status.ServerKey, status.ComponentID);

                if (!hasComponentWritable)
                {
                    break;
                }

                // A row without data acquisition support or without a defined IP clears
                // isAtLeastOneComponentNonEditable, which then disallows the download toggle and
                // shows the not-available caption.
                if (!status.SupportDataAcquisition || !status.IsIPDefined())
                {
                    isAtLeastOneComponentNonEditable = false;

                }
            }

            if (isAtLeastOneComponentNonEditable)
            {
                UpdateDataAcqusionStatus(hasDownloading, hasNoDownloading);
            }
            else
            {
                UpdateDataAcqusionStatus(false, false);
                AllowEnablingDisablingDownload = false;
            }

            UpdateHistoricalDataCalculationStatus(hasComponentsWithoutHistorical, haComponentsWithHistorical);

            UpdateDataProcessingStatus(hasDisabledToProcess, hasNotDisabledProcess);

            EnableForceScan = isForceScanningEnabled;


            // Applied last so it overrides whatever the three status updates allowed.
            if (!hasComponentWritable)
            {
                EnableRecalculate = false;

                AllowEnablingDisablingDownload = false;
                AllowEnablingDisablingProcess = false;
                AllowEnablingDisablingHistorical = false;
            }

            // The properties are plain auto-properties, so the bound views learn of the new values
            // only through these explicit notifications.
            RaisePropertyChanged("EnableRecalculate");

            RaisePropertyChanged("EnableDisableDownloadCaption");
            RaisePropertyChanged("AllowEnablingDisablingDownload");

            RaisePropertyChanged("AllowEnablingDisablingProcess");
            RaisePropertyChanged("EnableDisableProcessCaption");

            RaisePropertyChanged("EnableDisableHistoricalCaption");
            RaisePropertyChanged("AllowEnablingDisablingHistorical");

            RaisePropertyChanged("EnableForceScan");
        }

        internal void Clear()
        {
            try
            {
                // Clears rows and both dictionaries together on the dispatcher; Selection is not
                // reset, and exceptions are swallowed.
                _curentDispatcher.Invoke(() =>
                {
                    Statuses.Rows.Clear();
                    _statuses.Clear();
                    _rowsMap.Clear();
                });
            }
            catch (Exception)
            {

            }
        }
        private void UpdateDataAcqusionStatus(bool hasDownloading, bool hasNoDownloading)
        {
            // Equal flags mean either an empty selection or a mix of enabled and disabled rows; in
            // both cases the toggle is off and the not-available caption is shown.
            if (hasDownloading == hasNoDownloading)
            {
                AllowEnablingDisablingDownload = false;

                EnableDisableDownloadCaption = TranslationManager.Instance.TranslateOrSetDefault("System_AcquisionNotAvailable", "Acquision is not available");
            }
            else
            {
                AllowEnablingDisablingDownload = true;

                if (hasDownloading)
                {
                    EnableDisableDownloadCaption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableAcquision", "Disable data acquision");
                }
                else
                {
                    EnableDisableDownloadCaption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableAcquision", "Enable data acquision");
                }
            }
        }

        private void UpdateHistoricalDataCalculationStatus(bool hasComponentsWithoutHistorical, bool haComponentsWithHistorical)
        {
            // When disallowed, the historical caption keeps its previous text, unlike the download
            // caption.
            if (hasComponentsWithoutHistorical == haComponentsWithHistorical)
            {
                AllowEnablingDisablingHistorical = false;
            }
            else
            {
                AllowEnablingDisablingHistorical = true;

                if (haComponentsWithHistorical)
                {
                    EnableDisableHistoricalCaption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableHistorical", "Disable historical data calculation");
                }
                else
                {
                    EnableDisableHistoricalCaption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableHistorical", "Enable historical data calculation");
                }
            }
        }

        private void UpdateDataProcessingStatus(bool hasComponentsWithoutProcessing, bool haComponentsInProcessing)
        {
            // As for historical calculation, a disallowed processing toggle keeps its previous
            // caption.
            if (hasComponentsWithoutProcessing == haComponentsInProcessing)
            {
                AllowEnablingDisablingProcess = false;
            }
            else
            {
                AllowEnablingDisablingProcess = true;

                if (haComponentsInProcessing)
                {
                    EnableDisableProcessCaption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableProcessing", "Disable data processing");
                }
                else
                {
                    EnableDisableProcessCaption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableProcessing", "Enable data processing");
                }
            }
        }
    }
}
