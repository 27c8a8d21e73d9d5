/*
 * Builds the data acquisition settings page of a component data source as a list of view model
 * rows, and validates, tracks and saves edits to those rows. LoadConfigurationImpl fetches the
 * configuration, and also the gateway settings when a transport is known or can be inferred from
 * the unit type. AssignData then picks NewAssignMethod or LegacyAssignData by server version. Both
 * builders consume the shared configurationMap, removing each parameter as its row is placed, so
 * whatever is left goes to the advanced view and other settings. Row changes reach
 * OnUpdateConfigurationValue, and the save methods walk Parameters, including the advanced items.
 */
using DevExpress.Mvvm;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DataAcquisition;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using System.Windows.Threading;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Rows are built into a local list and then added to the inherited Parameters collection on
    /// the UI dispatcher. The validation, change and save overrides below read that collection, so
    /// a row type they do not handle is shown but never validated or saved.
    /// </summary>
    public class DataAcquisitionConfigurationGroup : ListConfigurationViewModel
    {
        #region Fields

        /// <summary>
        /// Default remote file paths. SetFileSource swaps one for the other when the file fetch
        /// method moves between the FTP-style methods and SFTP, but only while the current path
        /// still equals the other default.
        /// </summary>
        private const string DEFAULT_FTP_PATH = "/PQZ/PQZDA_";
        private const string DEFAULT_SFTP_PATH = "/mnt/PQZ/PQZDA_";

        /// <summary>
        /// View model of the FILE_SOURCE row, assigned only by NewAssignMethod. When the
        /// configuration has no file source it is null, and SetFileSource then does nothing.
        /// </summary>
        ConfigurationParameterViewModel _fileSource = null;

        /// <summary>
        /// Last PMU command type, read from the stored byte in AddPmuCommandMethod or from a string
        /// in OnCommandTypeChanged. A change that does not parse keeps the previous value.
        /// </summary>
        private PMUCommandTypeEnum _commandType;
        /// <summary>
        /// Set in NewAssignMethod from the component's unit type string. When true, the file source
        /// paths are not rewritten on fetch method changes, the data fetcher is not locked, and no
        /// download schedule is built.
        /// </summary>
        private bool _isEvbelor = false;
        private readonly IEventAggregator _eventAggregator;
        private const string GROUP_NAME_PATTERN = "Inf_ConfigurationSectonName_";
        /// <summary>
        /// The two date-time pairs of the download window. Both are set only when
        /// ENABLE_TIME_RANGE, DOWNLOAD_START_TIME and DOWNLOAD_END_TIME are all present. The time
        /// range handlers read them directly, so those handlers only run once that block has
        /// created them.
        /// </summary>
        private PairedEnabledConfigurationViewModel _startTime = null, _endTime = null;
        /// <summary>
        /// Not readonly, because the build methods reassign it to the mapping's current parameter.
        /// </summary>
        private static ConfigurationParameterBase _enableTimeRangeParameter =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_TIME_RANGE);
        /// <summary>
        /// Static parameter objects compared with Equals to recognise start and end time updates in
        /// OnUpdateConfigurationValue and ValidateTimeRange.
        /// </summary>
        private static readonly ConfigurationParameterBase _startTimePattern =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_START_TIME);

        private static readonly ConfigurationParameterBase _endTimePattern =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_END_TIME);

        /// <summary>
        /// Scan type read by ProceesFetchingMethod and HasInvalidValues. AddPureG5FileFetchMethod
        /// sets it to LOCAL for Evbelor units. Nothing else in this class assigns it, so in every
        /// other case it keeps its default value.
        /// </summary>
        private FetchTypeEnum _scanType;
        /// <summary>
        /// Current file fetch method. It is parsed from the FETCH_METHOD value at build time and
        /// again on every change in OnFileFetchTypeChanged. ProceesDataMethod switches on it to
        /// show or hide the FTP fields and credentials.
        /// </summary>
        FetchTypeEnum _dataFetchType;


        /// <summary>
        /// ENABLE_DOWNLOAD row. Its bool value is what ValidateIP receives when the device IP
        /// changes, so an empty IP counts as an error only while download is on.
        /// </summary>
        ConfigurationParameterViewModel _dataAcqusition = null;
        /// <summary>
        /// Device and FTP credential, port and IP rows, kept so the fetch type handlers can show or
        /// hide them and the test view models can read the IP. A builder call that finds no
        /// parameter assigns null to its field.
        /// </summary>
        ConfigurationParameterViewModel _deviceUsername = null;
        ConfigurationParameterViewModel _ftpUsername = null;
        ConfigurationParameterViewModel _devicePassword = null;
        ConfigurationParameterViewModel _ftpPassword = null;
        ConfigurationParameterViewModel _ftpPort = null;
        ConfigurationParameterViewModel _deviceIP = null;
        /// <summary>
        /// FETCH_METHOD selector built by AddPureG5FileFetchMethod for pure/G5 and Evbelor units.
        /// For these units the file fetch test is placed inside it rather than as a row of its own.
        /// </summary>
        G5PureFetchDataMethodViewModel _fetchMethodVM = null;
        /// <summary>
        /// DATA_FETCHER selector for pure/G5 units. A file fetch change to HTTP or HTTPS copies the
        /// method into it and locks it, and FTP, FTPS or SFTP unlocks it.
        /// </summary>
        ConfigurationParameterViewModel _rtFetchMethodVM = null;
        /// <summary>
        /// Caption row above the time pairs. EnableDisableTimeRange shows or hides it together with
        /// the pairs.
        /// </summary>
        CaptionViewModule _limitDownloadCaption = null;
        /// <summary>
        /// Advanced section of the last build, kept between builds.
        /// </summary>
        DataFetcherAdvancedView _advancedView = null;

        /// <summary>
        /// Map from parameter to the view model created for it. The AddSimpleConfiguration
        /// overloads and the fetch and PMU method builders fill it, and a later row for the same
        /// parameter replaces the earlier entry.
        /// </summary>
        Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> _simpleConfigurationMap = null;
        /// <summary>
        /// Working set of received parameters not yet placed in a row. It is rebuilt at the start
        /// of each build and every placement removes its key, so what remains feeds the advanced
        /// view and then AddOtherConfigurations.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap;
        /// <summary>
        /// Optional test view model set from outside. OnUpdateConfigurationValue copies the current
        /// device IP into its Values on every change.
        /// </summary>
        public TestFetchViewModel UpgradeTestMehtod { get; set; }
        /// <summary>
        /// The data fetch test. NewAssignMethod sets it for single-component pure/G5 sources that
        /// have gateway settings and a DATA_FETCHER parameter, and OnUpdateConfigurationValue keeps
        /// its values in step with each edit.
        /// </summary>
        public TestFetchViewModel DataFetchTest
        {
            get { return _dataTestVM; }
            set
            {
                _dataTestVM = value;
            }
        }
        /// <summary>
        /// Gateway transport row. It receives the server key, the unit type, and the map of gateway
        /// rows built after it.
        /// </summary>
        GatewayConfigurationParameterViewModel _gvm = null;
        /// <summary>
        /// File fetch test for a single-component source. Every change that passes validation is
        /// copied into its Values map, keyed by parameter.
        /// </summary>
        TestFetchViewModel _testVM = null;
        /// <summary>
        /// PMU command test and the PMU command type selector it is attached to. Both are built
        /// only for PMU components.
        /// </summary>
        PmuCommandViewModel _pmuCmdVM = null;
        PmuCommandDataMethodViewModel _pmuCmdMethodVM = null;
        /// <summary>
        /// Download schedule editor and its enable checkbox. OnEnableDownloadChanged shows both
        /// only while download is enabled.
        /// </summary>
        DownloadScheduleViewModel _dsvm = null;
        ConfigurationParameterViewModel _enableSchedule = null;
        TestFetchViewModel _dataTestVM = null;
        #endregion

        /// <summary>
        /// Builds the rows for servers newer than the version checked in AssignData, and for
        /// Marketing builds. The order of calls sets the order of rows: enable download, device IP,
        /// fetch method, file source, credentials and FTP fields, PMU command, tests, gateway rows,
        /// download window, schedule, advanced section, data processing and other settings. Each
        /// helper removes the keys it places from configurationMap, so every step that places a
        /// parameter must run before the advanced view is built.
        /// </summary>
        private void NewAssignMethod(IEnumerable<IClientConfigurationParameterAndValue> configurations, IEnumerable<IClientConfigurationParameterAndValue> gatewayConfigurations, bool isHaveFileExtenation = false)
        {

            // Later steps read cds.Components directly and take its first element, so this build
            // expects the group's configuration to be a component data source with at least one
            // component.
            ComponentDataSourceConfiguration cds = this.Configuration as ComponentDataSourceConfiguration;

            var elemetns = new List<IConfigurationElement>();
            // Marketing builds use the list view. There the DataProcessing header is left out, the
            // analysis flag is only taken out of the map, and leftover parameters are not added as
            // other settings.
            var isListView = Globals.FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Marketing;
            // Gateway entries keyed by parameter, used here only to copy the ModbusTransport
            // choices for FastModbus units. When a parameter appears twice, the last entry is
            // kept.
            var valuesMap = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();

            if (gatewayConfigurations != null)
            {
                foreach (IClientConfigurationParameterAndValue item in gatewayConfigurations)
                {
                    valuesMap[item.ConfigurationParameter] = item;
                }
            }

            // Replaces the previous load's map. Everything below reads from and removes from this
            // new map.
            configurationMap = InitConfigurationMap(configurations);


            // Placed first, so it becomes the first value row. A null result means the
            // configuration has no ENABLE_DOWNLOAD, and then the window visibility, the schedule
            // and both test view models are not created.
            var en = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DOWNLOAD, false, ref elemetns);

            if (en != null)
            {
                _dataAcqusition = en as ConfigurationParameterViewModel;
                // AddSimpleConfiguration already attached OnUpdateConfigurationValue. It is
                // swapped for OnEnableDownloadChanged, which calls it itself, so the value is not
                // stored twice. The -= before += also stops a second subscription if this runs
                // again.
                _dataAcqusition.UpdateValueEvent -= OnUpdateConfigurationValue;
                _dataAcqusition.UpdateValueEvent -= OnEnableDownloadChanged;
                _dataAcqusition.UpdateValueEvent += OnEnableDownloadChanged;
            }
            var collapseTransparancyOnClick = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COLLAPSE_TRANSPARENCY_ON_CLICK);

            string unitType;
            Component cmp;
            Server s;
            // Reads the server, the first component and its unit type string. s and cmp are used
            // by the pure/G5, Evbelor and PMU checks below.
            GetUnitType(cds, out s, out cmp, out unitType);

            // Only FastModbus units take this step, and the unit type string must match exactly.
            if (unitType == "FastModbus")
            {
                CustomConfiguration transport = new CustomConfiguration(CustomConfigurationEnum.ModbusTransport, FENROBEXType.STRING);

                IClientConfigurationParameterAndValue val;

                // For FastModbus, the ModbusTransport choices are taken from the gateway's copy of
                // the parameter. Both maps must hold it for this to happen.
                if (valuesMap.ContainsKey(transport) && configurationMap.TryGetValue(transport, out val))
                {
                    val.ConfigurationParameter.Details = valuesMap[transport].ConfigurationParameter.Details;
                }
            }

            // Placed right after enable download. ValidateIP later checks this same row, and its
            // value is copied into each test view model.
            _deviceIP = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_IP, false, ref elemetns);

            // Workspace-wide setting read once per build. GetUpdatedValues reads it again at save
            // time to leave the shared IP out.
            bool disableIPAddressEditOnDataSourceViewForMultipleComponents = Data.FENROBEXClientWorkspace.Instance.DisableIPAddressChangeForMultipleComponents;
            // With more than one component and the workspace setting on, the IP stays read-only,
            // because one address cannot fit all components.
            if ((cds != null && cds.Components != null && cds.Components.Count() > 1 && _deviceIP != null) && disableIPAddressEditOnDataSourceViewForMultipleComponents)
            {
                _deviceIP.IsEditable = false;
            }

            ConfigurationParameterAndValue cv = null;
            // For pure/G5 units, the device credentials and the gateway row are hidden here. They
            // get the fetch method selector, and with gateway settings they also get a
            // DATA_FETCHER limited to HTTP and HTTPS.
            bool pureG5 = IsPureOrG5(cmp);
            _isEvbelor = IsEvbelor(cmp);

            // Only pure/G5 and Evbelor units get the file fetch method selector. It must be
            // created before ProceesDataMethod reads _dataFetchType.
            if (pureG5 || _isEvbelor)
            {
                AddPureG5FileFetchMethod(ref elemetns);
            }

            // A DeviceIPConfigurationParameterViewModel is given the server key and the unit type.
            // Any other row type used for the IP is left as the factory created it.
            if (_deviceIP != null)
            {
                DeviceIPConfigurationParameterViewModel deivceIP = _deviceIP as DeviceIPConfigurationParameterViewModel;
                if (deivceIP != null)
                {
                    deivceIP.ServerKey = this.Configuration.ServerKey;
                    deivceIP.DeviceType = unitType;
                }
            }

            //add file source configuration
            var fileSourceConfigurationValue = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FILE_SOURCE, false, ref elemetns);
            // Kept so SetFileSource can swap between the FTP and SFTP default paths. A null result
            // also means no schedule is built, and no data processing section appears unless the
            // unit is an investigation one or comment source data is present.
            _fileSource = fileSourceConfigurationValue;

            // Pure/G5 units do not show device credentials at this point. They can still come in
            // through the gateway settings, see SetGatewayParameter.
            if (!pureG5)
            {
                _deviceUsername = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_USER_NAME, false, ref elemetns);
                _devicePassword = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_PASSWORD, false, ref elemetns);
            }

            // Assigned before the credentials, so HideShowUserNameAndPassword can toggle it
            // together with the FTP user name and password.
            _ftpPort = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_PORT, false, ref elemetns);

            _ftpUsername = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_USERNAME, false, ref elemetns);
            _ftpPassword = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_PASSWORD, false, ref elemetns);

            // Investigation flag of the single component. It is passed to the advanced view, and
            // it opens the data processing section even when there is no file source.
            bool isInv = false;
            // A test view model is created only for a single-component source with an
            // enable-download parameter. Here cmp is reassigned to the looked-up component.
            if (cds.Components.Count() == 1 && s.TryGetComponent(cds.Components.First(), out cmp))
            {
                isInv = cmp.IsInvestigation();
                if (en != null)
                {
                    cv = cmp.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE));
                    // The test receives the component's unit type value, the server key and the
                    // full received list. OnUpdateConfigurationValue then keeps its Values map
                    // current.
                    var testVM = new TestFetchViewModel(cv, this.Configuration.ServerKey, configurations, Enums.TestConnectionType.FileFetch);
                    _testVM = testVM;
                }
            }

            // cmp here is whichever component the last lookup returned.
            if (IsPMU(cmp))
            {
                AddPmuCommandMethod(elemetns);
                // The PMU command view model is built only for a single component, with a default
                // command value of 1.
                if (cds.Components.Count() == 1 && s.TryGetComponent(cds.Components.First(), out cmp))
                {
                    // A fresh value with OK status and command value 1 is built here. The
                    // component's stored command is not read.
                    cv = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PMU_COMMAND_TYPE), PQZStatus.OK, null);
                    cv.ConfigurationValue = new FENROBEXValue<byte>(1, FENROBEXType.UINT1);
                    _pmuCmdVM = new PmuCommandViewModel(cv, this.Configuration.ServerKey, null);
                    _pmuCmdVM.ComponentId = cmp.ID;
                }
                // _pmuCmdMethodVM stays null if no PMU_COMMAND_TYPE parameter was found. Only then
                // would this assignment fail.
                if (_pmuCmdMethodVM != null)
                {
                    _pmuCmdMethodVM.PmuCommandVM = _pmuCmdVM;
                }
            }

            if (_testVM != null)
            {
                // For pure/G5 and Evbelor the test is shown inside the fetch method control, not
                // as a separate row.
                if (pureG5 || _isEvbelor)
                {
                    _fetchMethodVM.TestVM = _testVM;
                }
                else
                {
                    elemetns.Add(_testVM);
                }
            }

            // Key for the Transport parameter. As elsewhere in this class, it matches the received
            // entry through Equals.
            CustomConfiguration gatewayParameter = new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING);
            IClientConfigurationParameterAndValue gatewayValue;
            if (configurationMap.TryGetValue(gatewayParameter, out gatewayValue))
            {
                // The cast result is used directly on the next lines, so the factory must return a
                // gateway view model for the Transport parameter.
                ConfigurationParameterViewModel gatewayParameterVM = ConfigurationParameterFactory.CreateParameter(gatewayValue);
                GatewayConfigurationParameterViewModel gatewayVM = gatewayParameterVM as GatewayConfigurationParameterViewModel;
                gatewayVM.ServerKey = this.Configuration.ServerKey;
                _gvm = gatewayVM;
                _gvm.DeviceType = unitType;
                // Device search is allowed only while the page is editable.
                gatewayVM.IsDeviceSearchEnabled = IsEditable;
                // A row the factory made read-only stays read-only. An editable row follows the
                // page.
                if (gatewayParameterVM.IsEditable)
                {
                    gatewayParameterVM.IsEditable = IsEditable;
                }
                // Pure/G5 units keep the gateway view model for its settings but do not show it,
                // and do not save it through the update handler.
                if (!pureG5)
                {
                    elemetns.Add(gatewayVM);
                    gatewayParameterVM.UpdateValueEvent += OnUpdateConfigurationValue;
                }
                // The transport parameter is removed so it does not show up again under the
                // advanced or other settings.
                configurationMap.Remove(gatewayParameter);

                // The gateway view model holds this same dictionary, so rows that
                // SetGatewayParameter adds to it afterwards are visible to the gateway view model.
                var gatewayValuesMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
                gatewayVM.ConfigurationMap = gatewayValuesMap;
                if (gatewayConfigurations != null)
                {
                    if (pureG5)
                    {
                        // For pure/G5 the data fetcher offers only HTTP and HTTPS.
                        var dataFetchTypes = new List<BaseValue>();
                        dataFetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.Http.ToString(), FENROBEXType.STRING));
                        dataFetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.Https.ToString(), FENROBEXType.STRING));
                        // The data fetcher is placed here, with only these two choices, ahead of
                        // the other gateway rows.
                        var dataFetchMethod = AddFetchMethodConfiguration(configurationMap, StandardConfigurationEnum.DATA_FETCHER, ref elemetns, dataFetchTypes);
                        if (cds.Components.Count() == 1 && s.TryGetComponent(cds.Components.First(), out cmp))
                        {
                            isInv = cmp.IsInvestigation();
                            if (en != null)
                            {
                                cv = cmp.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE));
                                // This second test uses the DataFetch connection type. It is also
                                // exposed as DataFetchTest.
                                dataFetchMethod.TestVM = new TestFetchViewModel(cv, this.Configuration.ServerKey, configurations, Enums.TestConnectionType.DataFetch);
                                _dataTestVM = dataFetchMethod.TestVM;
                            }
                        }
                        _rtFetchMethodVM = dataFetchMethod;
                        if (dataFetchMethod != null)
                        {
                            // The data fetcher's update goes through OnScanTypeChanged instead of
                            // the default handler, so it is not handled twice.
                            dataFetchMethod.UpdateValueEvent -= OnUpdateConfigurationValue;
                            dataFetchMethod.UpdateValueEvent += OnScanTypeChanged;
                        }
                        // Each gateway entry goes through SetGatewayParameter, which reuses the
                        // main map's entry when one exists.
                        foreach (IClientConfigurationParameterAndValue item in gatewayConfigurations)
                        {
                            // The data fetcher is skipped here because it was already added above.
                            if (!item.ConfigurationParameter.Equals(dataFetchMethod.Parameter))
                            {
                                elemetns = SetGatewayParameter(elemetns, gatewayValuesMap, item);
                            }
                        }
                    }
                    else
                    {
                        foreach (IClientConfigurationParameterAndValue item in gatewayConfigurations)
                        {
                            elemetns = SetGatewayParameter(elemetns, gatewayValuesMap, item);
                        }
                    }
                }
            }

            // This runs after the credentials and port view models exist, so their visibility
            // matches the stored fetch type.
            ProceesDataMethod();

            // Looked up again from the mapping, to serve as keys into configurationMap.
            var enableTimeRange = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_TIME_RANGE);
            var startTime = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_START_TIME);
            var endTime = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_END_TIME);
            IClientConfigurationParameterAndValue enableTimeRangeValue, startTimeValue, endTimeValue;
            // The download window appears only when the enable flag and both times are all
            // present.
            if (configurationMap.TryGetValue(enableTimeRange, out enableTimeRangeValue)
                && configurationMap.TryGetValue(startTime, out startTimeValue)
                && configurationMap.TryGetValue(endTime, out endTimeValue))
            {
                CaptionViewModule limitCaption = new CaptionViewModule("LimitDownloadPeriod");
                _limitDownloadCaption = limitCaption;
                elemetns.Add(limitCaption);

                // A stored time outside the range IsValidTime accepts leaves its pair unticked.
                bool isStartValid = IsValidTime(startTimeValue.ConfigurationValue);
                bool isEndValid = IsValidTime(endTimeValue.ConfigurationValue);
                // Each pair's checkbox starts ticked only if its stored time passes IsValidTime.
                // Both wrap the same enableTimeRange parameter rather than separate ones.
                var enableStart = new ClientConfigurationParameterAndValue(enableTimeRange, new FENROBEXValue<bool>(isStartValid, FENROBEXType.Bool), PQZStatus.OK);
                var enableEnd = new ClientConfigurationParameterAndValue(enableTimeRange, new FENROBEXValue<bool>(isEndValid, FENROBEXType.Bool), PQZStatus.OK);

                // Both pairs take the page's IsEditable. The null and false arguments are passed
                // the same way for start and end.
                var startPair = new DateTimeEnabledPairViewModel(enableStart, startTimeValue, null, false, IsEditable);
                var endPair = new DateTimeEnabledPairViewModel(enableEnd, endTimeValue, null, false, IsEditable);
                // Each pair is linked to the other, so each can compare against its opposite.
                endPair.OppositeDateTime = startPair;
                startPair.OppositeDateTime = endPair;
                _startTime = startPair;
                _endTime = endPair;
                _enableTimeRangeParameter = enableTimeRange;

                // Checkbox changes go to OnEnableDisableDateTimeConfiguration, so the shared
                // ENABLE_TIME_RANGE value reflects both pairs. Time changes go to
                // OnUpdateConfigurationValue, which runs the start-before-end check.
                startPair.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;
                startPair.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                endPair.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                endPair.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;
                // Input validation is turned on for the time values only, not for the checkboxes.
                startPair.Configuration.SupportInputValidation = true;
                endPair.Configuration.SupportInputValidation = true;

                elemetns.Add(startPair);
                elemetns.Add(endPair);
                // All three keys leave the map, so the advanced view does not show them again.
                configurationMap.Remove(enableTimeRange);
                configurationMap.Remove(startTime);
                configurationMap.Remove(endTime);
            }

            // The window's visibility follows the download-enabled value at load time.
            if (en != null)
            {
                EnableDisableTimeRange(en.Value);
            }

            // Evbelor units get no download schedule.
            if (en != null && fileSourceConfigurationValue != null && !_isEvbelor)
            {
                ConfigurationParameterViewModel enableSchedule = null;
                bool isDownloadEnabled = false;
                // A missing or non-bool download value counts as disabled, so the schedule rows
                // start hidden.
                var downloadValue = en.Value as FENROBEXValue<bool>;
                if (downloadValue != null)
                {
                    isDownloadEnabled = downloadValue.Value;
                }

                var enableScheduleParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_DOWNLOAD_SCHEDULE);
                IClientConfigurationParameterAndValue enableScheduleValue;
                // A missing or empty schedule flag defaults to false, so the schedule starts off.
                if (!configurationMap.TryGetValue(enableScheduleParameter, out enableScheduleValue))
                {
                    enableScheduleValue = new ClientConfigurationParameterAndValue(enableScheduleParameter, new FENROBEXValue<bool>(false, FENROBEXType.Bool), PQZStatus.OK);
                }
                else if (enableScheduleValue.ConfigurationValue == null || enableScheduleValue.ConfigurationValue is NoValue)
                {
                    enableScheduleValue = new ClientConfigurationParameterAndValue(enableScheduleParameter, new FENROBEXValue<bool>(false, FENROBEXType.Bool), PQZStatus.OK);
                }

                // The factory builds the checkbox from the found entry or from the false default
                // above.
                enableSchedule = ConfigurationParameterFactory.CreateParameter(enableScheduleValue);
                if (enableSchedule.IsEditable)
                {
                    enableSchedule.IsEditable = IsEditable;
                }
                _enableSchedule = enableSchedule;
                // Hidden while download is off. OnEnableDownloadChanged toggles it later.
                enableSchedule.IsVisible = isDownloadEnabled;
                elemetns.Add(enableSchedule);
                enableSchedule.UpdateValueEvent += OnUpdateConfigurationValue;
                configurationMap.Remove(enableScheduleParameter);

                // DOWNLOAD_SCHEDULE holds the schedule as text. A missing entry or a non-string
                // value gives an empty schedule.
                var scheduleParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_SCHEDULE);
                IClientConfigurationParameterAndValue scheduleValue;
                if (!configurationMap.TryGetValue(scheduleParameter, out scheduleValue))
                {
                    scheduleValue = new ClientConfigurationParameterAndValue(scheduleParameter, new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING), PQZStatus.OK);
                }

                string schedule = string.Empty;
                var scheduleText = scheduleValue.ConfigurationValue as FENROBEXValue<string>;
                if (scheduleText != null)
                {
                    schedule = scheduleText.Value;
                }

                // The editor is built from the text. GetUpdatedValues saves it through its own
                // Parameter and Value.
                DownloadScheduleViewModel dsvm = new DownloadScheduleViewModel(schedule);
                _dsvm = dsvm;
                dsvm.IsVisible = isDownloadEnabled;
                var isScheduleEnabled = enableSchedule.Value as FENROBEXValue<bool>;
                // When loading, the schedule is enabled only on an editable page. Later toggles
                // set IsEnabled from the flag alone.
                dsvm.IsEnabled = isScheduleEnabled.Value && IsEditable;
                enableSchedule.UpdateValueEvent += (sen, e) =>
                {
                    var enabled = enableSchedule.Value as FENROBEXValue<bool>;
                    dsvm.IsEnabled = enabled.Value;
                };
                configurationMap.Remove(scheduleParameter);
                elemetns.Add(dsvm);
            }

            // Whatever is still in configurationMap becomes the advanced section. So every
            // parameter shown elsewhere must be removed from the map before this point.
            var advancedView = new DataFetcherAdvancedView(this.Configuration.ServerKey, this.Configuration.GroupCode, configurationMap, this, configurations, cv, isInv, false, IsEditable, pureG5);
            if (_advancedView != null)
            {
                // The expanded state of the advanced section is kept across reloads.
                advancedView.IsExpanded = _advancedView.IsExpanded;
            }
            // Kept so the next build can copy its expanded state and ClearParameters can
            // unsubscribe its items. It is stored even when it is empty and not shown.
            _advancedView = advancedView;
            if (!advancedView.IsEmpty)
            {
                elemetns.Add(advancedView);
            }

            // A "DataFetcher" header is added only when at least one element exists, and always
            // goes first.
            if (elemetns.Count > 0)
            {
                // Index 0 puts the header above enable download and every row after it.
                elemetns.Insert(0, new ConfigurationHeaderViewModel("DataFetcher"));
            }

            // The processing section appears only with a file source, an investigation unit, or
            // comment source data. Otherwise its parameters are dropped so they do not land under
            // other settings.
            if (fileSourceConfigurationValue != null || isInv || isHaveFileExtenation)
            {
                if (!isListView)
                {
                    elemetns.Add(new ConfigurationHeaderViewModel("DataProcessing"));
                }
                // When present, the processing flag is always shown in this branch. A missing flag
                // adds nothing.
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DATA_PROCESSING, false, ref elemetns);
                // In list view the analysis flag is only removed from the map, not displayed.
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DATA_ANALYSIS, isListView, ref elemetns);
            }
            else
            {
                // The keys are built as new bool StandardConfiguration objects. They remove
                // entries only if they equal the received keys by Equals.
                configurationMap.Remove(new StandardConfiguration(StandardConfigurationEnum.ENABLE_DATA_PROCESSING, FENROBEXType.Bool));
                configurationMap.Remove(new StandardConfiguration(StandardConfigurationEnum.ENABLE_DATA_ANALYSIS, FENROBEXType.Bool));
            }

            if (!isListView && configurationMap.Count > 0)
            {
                elemetns = AddOtherConfigurations(elemetns);
            }

            // Parameters is bound to the view, so the finished list is added in one go on the UI
            // dispatcher. Errors are logged, not thrown.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Parameters.AddRange(elemetns);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }));
        }

        /// <summary>
        /// A snapshot of the keys is taken with ToList, because AddSimpleConfiguration removes each
        /// key while the loop runs. In Marketing builds TABLE_VIEW is left out.
        /// </summary>
        private List<IConfigurationElement> AddOtherConfigurations(List<IConfigurationElement> elements)
        {
            // TABLE_VIEW is matched against each leftover key by Equals.
            var tableView = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TABLE_VIEW);
            foreach (ConfigurationParameterBase parameter in configurationMap.Keys.ToList())
            {
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Marketing)
                {
                    if (!tableView.Equals(parameter))
                    {
                        AddSimpleConfiguration(configurationMap, parameter, ref elements);
                    }
                }
                else
                {
                    AddSimpleConfiguration(configurationMap, parameter, ref elements);
                }
            }
            return elements;
        }

        /// <summary>
        /// Only the first component's unit type is read, even when the source has several
        /// components.
        /// </summary>
        private void GetUnitType(ComponentDataSourceConfiguration cds, out Server s, out Component cmp, out string cmpType)
        {
            // The server is looked up by the group's server key. s is handed back so callers can
            // look up components again.
            s = ConfigurationService.GetServer(this.Configuration.ServerKey);
            // Starts empty, so a source whose first component is not found still yields a string.
            cmpType = string.Empty;
            if (s.TryGetComponent(cds.Components.First(), out cmp))
            {
                cmp.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, out cmpType);
            }
        }

        private bool IsEvbelor(Component cmp)
        {
            string unitType = string.Empty;
            // A unit type string that cannot be read counts as not Evbelor.
            return cmp.TryGetUnitTypeString(out unitType) && unitType == "EvbelorMainControl";
        }

        private void AddPmuCommandMethod(List<IConfigurationElement> elements)
        {
            var commandTypes = new List<BaseValue>();
            // Every PMUCommandTypeEnum name becomes a string choice, in the order Enum.GetNames
            // returns them.
            foreach (string name in Enum.GetNames(typeof(PMUCommandTypeEnum)))
            {
                commandTypes.Add(new FENROBEXValue<string>(name, FENROBEXType.STRING));
            }

            var commandMethod = AddPmuCommandMethodConfiguration(configurationMap, StandardConfigurationEnum.STD_PMU_COMMAND_TYPE, ref elements, commandTypes);
            // Stored even when null, so a component without a PMU command parameter leaves
            // _pmuCmdMethodVM null for NewAssignMethod's check.
            _pmuCmdMethodVM = commandMethod;
            if (commandMethod != null)
            {
                commandMethod.UpdateValueEvent += OnUpdateConfigurationValue;
                commandMethod.UpdateValueEvent += OnCommandTypeChanged;
                // Only a byte value sets the initial command type. Any other value type leaves
                // _commandType as it was.
                var value = commandMethod.Value as FENROBEXValue<byte>;
                if (value != null)
                {
                    PMUCommandTypeEnum commandType;
                    // The stored byte is read as a PMUCommandTypeEnum name. Changes arrive later
                    // as strings, see OnCommandTypeChanged.
                    if (Enum.TryParse<PMUCommandTypeEnum>(((PMUCommandTypeEnum)value.Value).ToString(), out commandType))
                    {
                        _commandType = commandType;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the value through the shared handler first. It then records the command type only
        /// if the new value is a string naming a PMUCommandTypeEnum member.
        /// </summary>
        private void OnCommandTypeChanged(object sender, ConfigurationUpdateArgs e)
        {
            var value = e.Value as FENROBEXValue<string>;
            OnUpdateConfigurationValue(sender, e);
            if (value == null)
            {
                return;
            }
            PMUCommandTypeEnum commandType;
            if (!Enum.TryParse<PMUCommandTypeEnum>(value.Value, out commandType))
            {
                return;
            }
            _commandType = commandType;
        }

        /// <summary>
        /// Evbelor offers FTP, SFTP and LOCAL and starts with scan type LOCAL. Other units offer
        /// FTP, FTPS, SFTP, HTTP and HTTPS.
        /// </summary>
        private void AddPureG5FileFetchMethod(ref List<IConfigurationElement> elemetns)
        {
            var fetchTypes = new List<BaseValue>();
            // FTP is always the first choice. LOCAL is added last, and only for Evbelor.
            fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.FTP.ToString(), FENROBEXType.STRING));
            if (!_isEvbelor)
            {
                fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.FTPS.ToString(), FENROBEXType.STRING));
            }
            fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.SFTP.ToString(), FENROBEXType.STRING));
            if (!_isEvbelor)
            {
                fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.Http.ToString(), FENROBEXType.STRING));
                fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.Https.ToString(), FENROBEXType.STRING));
            }
            if (_isEvbelor)
            {
                // For Evbelor the scan type is set to LOCAL whatever method is stored, so
                // HasInvalidValues then ignores device IP errors for these units.
                _scanType = FetchTypeEnum.LOCAL;
                fetchTypes.Add(new FENROBEXValue<string>(FetchTypeEnum.LOCAL.ToString(), FENROBEXType.STRING));
            }

            // AddFetchMethodConfiguration writes these choices onto the received parameter's
            // Details before it creates the selector.
            var fetchMethod = AddFetchMethodConfiguration(configurationMap, StandardConfigurationEnum.FETCH_METHOD, ref elemetns, fetchTypes);
            _fetchMethodVM = fetchMethod;
            if (fetchMethod != null)
            {
                // AddFetchMethodConfiguration attached the default handler. It is removed here
                // because OnFileFetchTypeChanged calls it itself.
                fetchMethod.UpdateValueEvent -= OnUpdateConfigurationValue;
                // A fetch method change is handled by OnFileFetchTypeChanged, which also stores
                // the value. ClearTest resets any earlier test result.
                fetchMethod.UpdateValueEvent += OnFileFetchTypeChanged;
                fetchMethod.UpdateValueEvent += ClearTest;
                // The stored method sets _dataFetchType, so ProceesDataMethod can apply visibility
                // once the credential rows exist. A missing or unknown name leaves the previous
                // value.
                var value = fetchMethod.Value as FENROBEXValue<string>;
                FetchTypeEnum fetchType;
                if (value != null && Enum.TryParse<FetchTypeEnum>(value.Value, out fetchType))
                {
                    _dataFetchType = fetchType;
                }
            }
        }

        /// <summary>
        /// Handles a FETCH_METHOD change. It stores the value, adjusts the default file source path
        /// and the data fetcher lock for the new method, and then reapplies credential visibility.
        /// </summary>
        private void OnFileFetchTypeChanged(object sender, ConfigurationUpdateArgs e)
        {
            var value = e.Value as FENROBEXValue<string>;
            // The value is stored even when it does not parse to a FetchTypeEnum. In that case no
            // visibility changes follow.
            OnUpdateConfigurationValue(sender, e);
            if (value == null)
            {
                return;
            }
            FetchTypeEnum fetchType;
            if (!Enum.TryParse<FetchTypeEnum>(value.Value, out fetchType))
            {
                return;
            }
            _dataFetchType = fetchType;
            // For example, switching from SFTP to FTP on a non-Evbelor unit turns a file source of
            // "/mnt/PQZ/PQZDA_" back into "/PQZ/PQZDA_" and unlocks the data fetcher.
            switch (_dataFetchType)
            {
                case FetchTypeEnum.FTP:
                case FetchTypeEnum.FTPS:
                    if (!_isEvbelor)
                    {
                        SetFileSource(DEFAULT_FTP_PATH, false);
                    }
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = true;
                    }
                    break;
                case FetchTypeEnum.SFTP:
                    if (!_isEvbelor)
                    {
                        SetFileSource(DEFAULT_SFTP_PATH, true);
                    }
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = true;
                    }
                    break;
                case FetchTypeEnum.LOCAL:
                case FetchTypeEnum.Http:
                case FetchTypeEnum.Https:
                    // For LOCAL, HTTP and HTTPS on non-Evbelor units, the data fetcher is set to
                    // the same method and locked. FTP, FTPS and SFTP unlock it.
                    if (!_isEvbelor && _rtFetchMethodVM != null)
                    {
                        // The name is copied as is. Choosing Https, for example, writes "Https",
                        // the text of FetchTypeEnum.Https.
                        _rtFetchMethodVM.SetValue(new FENROBEXValue<string>(_dataFetchType.ToString(), FENROBEXType.STRING), true);
                        _rtFetchMethodVM.IsEditable = false;
                    }
                    break;
            }
            // Runs for every parsed method, after the lock changes above. For HTTP and HTTPS it
            // locks the data fetcher again.
            ProceesDataMethod();
        }

        /// <summary>
        /// Writes a default path into the file source row when the method moves between the
        /// FTP-style methods and SFTP. Any exception is logged, not thrown.
        /// </summary>
        private void SetFileSource(string defaultPath, bool isSFTP)
        {
            try
            {
                if (_fileSource != null)
                {
                    var value = _fileSource.Value as FENROBEXValue<string>;
                    if (value != null)
                    {
                        // The path is replaced only if it still holds the other protocol's
                        // default. A custom path is kept. For example, "/PQZ/PQZDA_" becomes
                        // "/mnt/PQZ/PQZDA_" when switching to SFTP. A non-string value is always
                        // replaced.
                        bool isOtherDefault = false;
                        if (isSFTP)
                        {
                            isOtherDefault = value.Value == DEFAULT_FTP_PATH;
                        }
                        else
                        {
                            isOtherDefault = value.Value == DEFAULT_SFTP_PATH;
                        }
                        if (isOtherDefault)
                        {
                            _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                        }
                    }
                    else
                    {
                        _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the rows for servers at or below the version checked in AssignData. It follows
        /// NewAssignMethod's steps in a different order and without the pure/G5, Evbelor and PMU
        /// variants. The collapse-transparency flag is shown read-only, the window and schedule
        /// come before the credentials, the credentials are always shown, the test is its own row,
        /// and the gateway row is always visible.
        /// </summary>
        private void LegacyAssignData(IEnumerable<IClientConfigurationParameterAndValue> configurations, IEnumerable<IClientConfigurationParameterAndValue> gatewayConfigurations, bool isHaveFileExtenation = false)
        {
            try
            {
                ComponentDataSourceConfiguration cds = this.Configuration as ComponentDataSourceConfiguration;
                var elemetns = new List<IConfigurationElement>();
                // AssignData reaches this method only outside Marketing builds, so isListView is
                // false here.
                var isListView = FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Marketing;
                configurationMap = InitConfigurationMap(configurations);

                // A copy, so removing unsupported entries does not change the caller's sequence.
                // The test and the advanced view below receive this copy.
                var listConfigurations = configurations.ToList();
                // Legacy servers do not support FETCH_METHOD or DATA_FETCHER from the list. They
                // are removed from both the map and the list, so neither the test nor the advanced
                // view sees them. These calls rely on configurationMap having been built just
                // above.
                RemoveNotSupportedConfiguration(listConfigurations, StandardConfigurationEnum.FETCH_METHOD);
                RemoveNotSupportedConfiguration(listConfigurations, StandardConfigurationEnum.DATA_FETCHER);
                configurations = listConfigurations;

                var en = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DOWNLOAD, false, ref elemetns);
                if (en != null)
                {
                    _dataAcqusition = en;
                    en.UpdateValueEvent -= OnUpdateConfigurationValue;
                    en.UpdateValueEvent -= OnEnableDownloadChanged;
                    en.UpdateValueEvent += OnEnableDownloadChanged;
                }

                var colTrCss = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.COLLAPSE_TRANSPARENCY_ON_CLICK, false, ref elemetns);
                if (colTrCss != null)
                {
                    // In the legacy layout this flag is shown but is never editable.
                    colTrCss.IsEditable = false;
                }

                AddFetchingMethod(configurationMap, ref elemetns);

                _deviceIP = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_IP, false, ref elemetns);

                // The same lookups as GetUnitType, done inline. s and cmp are reused for the
                // single-component test below.
                Server s = ConfigurationService.GetServer(this.Configuration.ServerKey);
                Component cmp;
                string unitType = string.Empty;
                if (s.TryGetComponent(cds.Components.First(), out cmp))
                {
                    cmp.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, out unitType);
                }

                if (_deviceIP != null)
                {
                    DeviceIPConfigurationParameterViewModel deivceIP = _deviceIP as DeviceIPConfigurationParameterViewModel;
                    if (deivceIP != null)
                    {
                        deivceIP.ServerKey = this.Configuration.ServerKey;
                        deivceIP.DeviceType = unitType;
                    }
                }

                // Used only to decide whether the schedule and data processing sections appear.
                // This path does not store it in _fileSource.
                var fileSource = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FILE_SOURCE, false, ref elemetns);

                var enableTimeRange = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_TIME_RANGE);
                var startTime = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_START_TIME);
                var endTime = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_END_TIME);
                IClientConfigurationParameterAndValue enableTimeRangeValue, startTimeValue, endTimeValue;
                // This block builds the download window the same way NewAssignMethod does, with
                // the same handlers and removals.
                if (configurationMap.TryGetValue(enableTimeRange, out enableTimeRangeValue)
                    && configurationMap.TryGetValue(startTime, out startTimeValue)
                    && configurationMap.TryGetValue(endTime, out endTimeValue))
                {
                    CaptionViewModule limitCaption = new CaptionViewModule("LimitDownloadPeriod");
                    _limitDownloadCaption = limitCaption;
                    elemetns.Add(limitCaption);

                    bool isStartValid = IsValidTime(startTimeValue.ConfigurationValue);
                    bool isEndValid = IsValidTime(endTimeValue.ConfigurationValue);
                    var enableStart = new ClientConfigurationParameterAndValue(enableTimeRange, new FENROBEXValue<bool>(isStartValid, FENROBEXType.Bool), PQZStatus.OK);
                    var enableEnd = new ClientConfigurationParameterAndValue(enableTimeRange, new FENROBEXValue<bool>(isEndValid, FENROBEXType.Bool), PQZStatus.OK);

                    var startPair = new DateTimeEnabledPairViewModel(enableStart, startTimeValue, null, false, IsEditable);
                    var endPair = new DateTimeEnabledPairViewModel(enableEnd, endTimeValue, null, false, IsEditable);
                    endPair.OppositeDateTime = startPair;
                    startPair.OppositeDateTime = endPair;
                    _startTime = startPair;
                    _endTime = endPair;
                    _enableTimeRangeParameter = enableTimeRange;

                    startPair.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;
                    startPair.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                    endPair.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                    endPair.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;
                    startPair.Configuration.SupportInputValidation = true;
                    endPair.Configuration.SupportInputValidation = true;

                    elemetns.Add(startPair);
                    elemetns.Add(endPair);
                    configurationMap.Remove(enableTimeRange);
                    configurationMap.Remove(startTime);
                    configurationMap.Remove(endTime);
                }

                if (en != null)
                {
                    EnableDisableTimeRange(en.Value);
                }

                // Unlike NewAssignMethod, no unit type is excluded from the schedule here.
                if (en != null && fileSource != null)
                {
                    ConfigurationParameterViewModel enableSchedule = null;
                    bool isDownloadEnabled = false;
                    var downloadValue = en.Value as FENROBEXValue<bool>;
                    if (downloadValue != null)
                    {
                        isDownloadEnabled = downloadValue.Value;
                    }

                    var enableScheduleParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_DOWNLOAD_SCHEDULE);
                    IClientConfigurationParameterAndValue enableScheduleValue;
                    if (!configurationMap.TryGetValue(enableScheduleParameter, out enableScheduleValue))
                    {
                        enableScheduleValue = new ClientConfigurationParameterAndValue(enableScheduleParameter, new FENROBEXValue<bool>(false, FENROBEXType.Bool), PQZStatus.OK);
                    }
                    else if (enableScheduleValue.ConfigurationValue == null || enableScheduleValue.ConfigurationValue is NoValue)
                    {
                        enableScheduleValue = new ClientConfigurationParameterAndValue(enableScheduleParameter, new FENROBEXValue<bool>(false, FENROBEXType.Bool), PQZStatus.OK);
                    }

                    enableSchedule = ConfigurationParameterFactory.CreateParameter(enableScheduleValue);
                    if (enableSchedule.IsEditable)
                    {
                        enableSchedule.IsEditable = IsEditable;
                    }
                    _enableSchedule = enableSchedule;
                    enableSchedule.IsVisible = isDownloadEnabled;
                    elemetns.Add(enableSchedule);
                    enableSchedule.UpdateValueEvent += OnUpdateConfigurationValue;
                    configurationMap.Remove(enableScheduleParameter);

                    var scheduleParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_SCHEDULE);
                    IClientConfigurationParameterAndValue scheduleValue;
                    if (!configurationMap.TryGetValue(scheduleParameter, out scheduleValue))
                    {
                        scheduleValue = new ClientConfigurationParameterAndValue(scheduleParameter, new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING), PQZStatus.OK);
                    }

                    string schedule = string.Empty;
                    var scheduleText = scheduleValue.ConfigurationValue as FENROBEXValue<string>;
                    if (scheduleText != null)
                    {
                        schedule = scheduleText.Value;
                    }

                    DownloadScheduleViewModel dsvm = new DownloadScheduleViewModel(schedule);
                    _dsvm = dsvm;
                    dsvm.IsVisible = isDownloadEnabled;
                    var isScheduleEnabled = enableSchedule.Value as FENROBEXValue<bool>;
                    dsvm.IsEnabled = isScheduleEnabled.Value && IsEditable;
                    enableSchedule.UpdateValueEvent += (sen, e) =>
                    {
                        var enabled = enableSchedule.Value as FENROBEXValue<bool>;
                        dsvm.IsEnabled = enabled.Value;
                    };
                    configurationMap.Remove(scheduleParameter);
                    elemetns.Add(dsvm);
                }

                // All five credential and port rows are placed after the schedule. Four of them
                // are kept in fields.
                _deviceUsername = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_USER_NAME, false, ref elemetns);
                _devicePassword = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.STD_DEVICE_PASSWORD, false, ref elemetns);
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_PORT, false, ref elemetns);
                _ftpUsername = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_USERNAME, false, ref elemetns);
                _ftpPassword = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FTP_PASSWORD, false, ref elemetns);

                bool isInv = false;
                ConfigurationParameterAndValue cv = null;
                if (cds.Components.Count() == 1 && s.TryGetComponent(cds.Components.First(), out cmp))
                {
                    if (en != null)
                    {
                        cv = cmp.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE));
                        // The legacy test uses the DataFetch connection type and is always added
                        // as its own row.
                        var testVM = new TestFetchViewModel(cv, this.Configuration.ServerKey, configurations, Enums.TestConnectionType.DataFetch);
                        _testVM = testVM;
                        elemetns.Add(testVM);
                    }
                    // The investigation flag is read after the test is created. With several
                    // components it stays false.
                    isInv = cmp.IsInvestigation();
                }

                // The legacy layout uses _scanType, which is not set in this path, so unless
                // something else set it no visibility change happens.
                ProceesFetchingMethod();

                CustomConfiguration gatewayParameter = new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING);
                IClientConfigurationParameterAndValue gatewayValue;
                if (configurationMap.TryGetValue(gatewayParameter, out gatewayValue))
                {
                    ConfigurationParameterViewModel gatewayParameterVM = ConfigurationParameterFactory.CreateParameter(gatewayValue);
                    GatewayConfigurationParameterViewModel gatewayVM = gatewayParameterVM as GatewayConfigurationParameterViewModel;
                    gatewayVM.ServerKey = this.Configuration.ServerKey;
                    _gvm = gatewayVM;
                    _gvm.DeviceType = unitType;
                    gatewayVM.IsDeviceSearchEnabled = IsEditable;
                    if (gatewayParameterVM.IsEditable)
                    {
                        gatewayParameterVM.IsEditable = IsEditable;
                    }
                    // Here the gateway row is always shown and saved, whatever the unit type.
                    elemetns.Add(gatewayVM);
                    gatewayParameterVM.UpdateValueEvent += OnUpdateConfigurationValue;
                    configurationMap.Remove(gatewayParameter);

                    var gatewayValuesMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
                    gatewayVM.ConfigurationMap = gatewayValuesMap;
                    if (gatewayConfigurations != null)
                    {
                        // This loop applies the same rule as SetGatewayParameter, but it does not
                        // track device credentials that arrive through the gateway.
                        foreach (IClientConfigurationParameterAndValue item in gatewayConfigurations)
                        {
                            if (configurationMap.ContainsKey(item.ConfigurationParameter))
                            {
                                // Gateway parameters that are also in the main map are shown only
                                // if editable. Read-only ones are dropped from the map and not
                                // shown at all.
                                if (configurationMap[item.ConfigurationParameter].IsEditable)
                                {
                                    var temp = AddSimpleConfiguration(configurationMap[item.ConfigurationParameter], isListView, ref elemetns);
                                    gatewayValuesMap[item.ConfigurationParameter] = temp;
                                }
                                else
                                {
                                    configurationMap.Remove(item.ConfigurationParameter);
                                }
                            }
                            else
                            {
                                var temp = AddSimpleConfiguration(item, isListView, ref elemetns);
                                gatewayValuesMap[item.ConfigurationParameter] = temp;
                            }
                        }
                    }
                }

                // The last argument is false, so in this path the advanced view is never built in
                // pure/G5 mode.
                var advancedView = new DataFetcherAdvancedView(this.Configuration.ServerKey, this.Configuration.GroupCode, configurationMap, this, configurations, cv, isInv, false, IsEditable, false);
                if (_advancedView != null)
                {
                    advancedView.IsExpanded = _advancedView.IsExpanded;
                }
                _advancedView = advancedView;
                if (!advancedView.IsEmpty)
                {
                    elemetns.Add(advancedView);
                }

                if (elemetns.Count > 0)
                {
                    elemetns.Insert(0, new ConfigurationHeaderViewModel("DataFetcher"));
                }

                if (fileSource != null || isInv || isHaveFileExtenation)
                {
                    // The DataProcessing header is added here without a list view check.
                    elemetns.Add(new ConfigurationHeaderViewModel("DataProcessing"));
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DATA_PROCESSING, false, ref elemetns);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.ENABLE_DATA_ANALYSIS, isListView, ref elemetns);
                }
                else
                {
                    configurationMap.Remove(new StandardConfiguration(StandardConfigurationEnum.ENABLE_DATA_PROCESSING, FENROBEXType.Bool));
                    configurationMap.Remove(new StandardConfiguration(StandardConfigurationEnum.ENABLE_DATA_ANALYSIS, FENROBEXType.Bool));
                }

                if (configurationMap.Count > 0)
                {
                    elemetns = AddOtherConfigurations(elemetns);
                }

                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Parameters.AddRange(elemetns);
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Exceptions from any step end up here. Rows built before the failure are then not
                // added to Parameters.
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the group with an empty parameter-to-row map. LoadConfigurationImpl builds the
        /// rows later.
        /// </summary>
        public DataAcquisitionConfigurationGroup(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
            var loc = ServiceLocator.Current;
            // Resolved from the service locator once, at construction.
            _eventAggregator = loc.GetInstance<IEventAggregator>();
            _simpleConfigurationMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
        }

        /// <summary>
        /// The advanced items are unsubscribed, because the base class clears only the top-level
        /// parameters.
        /// </summary>
        protected override void ClearParameters()
        {
            // The previous _advancedView is still referenced after this call, so the next build
            // can copy its expanded state.
            base.ClearParameters();

            if (_advancedView != null)
            {
                foreach (var item in _advancedView.AdvancedConfigurations)
                {
                    var config = item as ConfigurationParameterViewModel;
                    if (config != null)
                    {
                        config.UpdateValueEvent -= OnUpdateConfigurationValue;
                    }
                }
            }
        }


        /// <summary>
        /// Loads the group's configuration and builds its rows. On a non-OK response it shows the
        /// error and stops. Otherwise it checks each component for comment source data, fetches
        /// gateway settings when a transport is known or inferred, and hands both lists to
        /// AssignData.
        /// </summary>
        protected async override Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Runs before the request, so the old advanced items are unsubscribed before any
            // rebuild.
            ClearParameters();

            var responce = await ConfigurationService.GetConfiguration(this.Configuration);

            // The shown message is the description of the status value, taken from
            // EnumHelper.Description.
            if (responce.ResponseStatus != PQZStatus.OK)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = EnumHelper.Description(responce.ResponseStatus);
                return;
            }

            // This stays true only if every component returns COMMENT_SOURCE_COMPONENT. With no
            // components it stays true.
            bool isHaveFileExtenation = true;

            ComponentDataSourceConfiguration cds = this.Configuration as ComponentDataSourceConfiguration;

            foreach (var item in cds.Components)
            {
                // One request per component, asking only for COMMENT_SOURCE_COMPONENT as a VSTRING
                // parameter.
                var con = await ConfigurationService.GetComponentConfiguration(new List<ConfigurationParameterBase> { new StandardConfiguration(StandardConfigurationEnum.COMMENT_SOURCE_COMPONENT, FENROBEXType.VSTRING) }, this.Configuration.ServerKey, item);

                ListValuesContainer<String> vals;
                // A component counts as having comment source data only if the value reads as a
                // list of strings.
                if (!con.Response.TryGetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.COMMENT_SOURCE_COMPONENT, out vals))
                {
                    isHaveFileExtenation = false;
                }
            }

            // The gateway settings are fetched only when a Transport parameter is known. If the
            // response has none, a transport is chosen from the unit type below.
            var gateway = FindGateway(responce.Response);

            if (gateway != null)
            {
                // The request carries the server key, every component, and a fresh copy of the
                // found transport entry marked OK.
                var gatewayresponce = await ConfigurationService.GetConfigurationOfGateway(this.Configuration.ServerKey, cds.Components, new ClientConfigurationParameterAndValue(gateway.ConfigurationParameter, gateway.ConfigurationValue, PQZStatus.OK));
                if (gatewayresponce.ResponseStatus == PQZStatus.OK)
                {
                    AssignData(responce.Response, gatewayresponce.Response, isHaveFileExtenation);
                }
                else
                {
                    // A failed gateway request still builds the page, only without gateway rows.
                    AssignData(responce.Response, null, isHaveFileExtenation);
                }
            }
            else
            {
                Server s;
                Component cmp;
                string cmpType;

                // Used only to infer a transport when the response holds none.
                GetUnitType(cds, out s, out cmp, out cmpType);
                // These unit types get a built-in transport name. Any other type goes on without
                // gateway settings.
                switch (cmpType)
                {
                    // This unit type maps to the "Modbus" transport.
                    case "Schneider PM1120H":
                        gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING),
                            new FENROBEXValue<string>("Modbus", FENROBEXType.STRING), PQZStatus.OK);

                        break;
                    // Both of these unit types share the "PQZ" transport.
                    case "G5":
                    case "Pure_3_Phase":

                        gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING),
                            new FENROBEXValue<string>("PQZ", FENROBEXType.STRING), PQZStatus.OK);

                        break;
                    case "FastModbus":

                        gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING),
                           new FENROBEXValue<string>("FastModbusGateway", FENROBEXType.STRING), PQZStatus.OK); break;
                    default:
                        break;
                }

                if (gateway != null)
                {
                    var gatewayresponce = await ConfigurationService.GetConfigurationOfGateway(this.Configuration.ServerKey, cds.Components, new ClientConfigurationParameterAndValue(gateway.ConfigurationParameter, gateway.ConfigurationValue, PQZStatus.OK));
                    // Unlike the branch above, the gateway response is used without checking its
                    // status.
                    AssignData(responce.Response, gatewayresponce.Response, isHaveFileExtenation);
                }

                else
                {
                    AssignData(responce.Response, null, isHaveFileExtenation);
                }
            }


            // Reached after either branch. AssignData logs its own exceptions, so the page is
            // marked Data even if the build stopped early.
            VisualState = WizardVisualState.Data;
        }

        /// <summary>
        /// Returns the first entry whose parameter equals the Transport parameter, or null when
        /// none does.
        /// </summary>
        private IClientConfigurationParameterAndValue FindGateway(IEnumerable<IClientConfigurationParameterAndValue> response)
        {

            CustomConfiguration gatewayParamter = new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING);

            foreach (IClientConfigurationParameterAndValue item in response)
            {
                if (item.ConfigurationParameter.Equals(gatewayParamter))
                {
                    return item;

                }
            }

            return null;
        }

        private void AssignData(IEnumerable<IClientConfigurationParameterAndValue> configurations
            , IEnumerable<IClientConfigurationParameterAndValue> gatewayConfigurations, bool isHaveFileExtenation = false)
        {
            try
            {
                var version = ConfigurationService.GetServer(this.Configuration.ServerKey).GetVersion();
                // With no version known, neither layout is built and the page has no rows.
                if (version != null)
                {
                    if (version > new Version("1.0.3.15") || FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Marketing)
                    {
                        NewAssignMethod(configurations, gatewayConfigurations, isHaveFileExtenation);
                    }
                    else
                    {
                        LegacyAssignData(configurations, gatewayConfigurations, isHaveFileExtenation);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Removes not supported configurations (those which weren't added in enum) from the list
        /// </summary>
        /// <param name="listConf"></param>
        /// <param name="sce"></param>
        private void RemoveNotSupportedConfiguration(List<IClientConfigurationParameterAndValue> listConf
            , StandardConfigurationEnum sce)
        {
            // The key is removed from configurationMap, so this must run after
            // InitConfigurationMap.
            var param = StandardConfigurationMapping.Instance.GetParameterBase(sce);
            IClientConfigurationParameterAndValue val;
            // The entry is removed from the list only when the parameter is found in the map.
            if (configurationMap.TryGetValue(param, out val))
            {
                configurationMap.Remove(param);
                listConf.Remove(val);
            }
        }

        /// <summary>
        /// Places DATA_FETCHER like any simple row, then routes its changes through
        /// OnScanTypeChanged instead of the default handler.
        /// </summary>
        private void AddFetchingMethod(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, ref List<IConfigurationElement> elements)
        {
            var param = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.DATA_FETCHER, false, ref elements);
            if (param != null)
            {
                param.UpdateValueEvent -= OnUpdateConfigurationValue;
                param.UpdateValueEvent += OnScanTypeChanged;
            }
        }

        /// <summary>
        /// Process fetching method dependent configuration such as hiding and showing unneeded configurations
        /// </summary>
        private void ProceesFetchingMethod()
        {
            // FTPS and HTTPS are not listed here, so they leave visibility unchanged.
            switch (_scanType)
            {
                // FTP and SFTP show the FTP fields, HTTP hides them, and LOCAL hides credentials
                // and the IP.
                case FetchTypeEnum.FTP:
                case FetchTypeEnum.SFTP:
                    HideShowUserNameAndPassword(true);
                    break;
                case FetchTypeEnum.LOCAL:
                    HideAllUsernamesAndPasswords();
                    break;
                case FetchTypeEnum.Http:

                    HideShowUserNameAndPassword(false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Removes not used configurations from configuration mapping and adds needed configuration to list configuration parameter and values 
        /// </summary>
        /// <param name="elemetns"></param>
        /// <param name="valuesMap"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<IConfigurationElement> SetGatewayParameter(List<IConfigurationElement> elemetns, Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> valuesMap, IClientConfigurationParameterAndValue item)
        {
            // Parameters also present in the main map use the main map's entry and are removed
            // from it. Read-only ones are not shown.
            if (configurationMap.ContainsKey(item.ConfigurationParameter))
            {
                if (configurationMap[item.ConfigurationParameter].IsEditable)
                {
                    var temp = AddSimpleConfiguration(configurationMap[item.ConfigurationParameter], false, ref elemetns);
                    valuesMap[item.ConfigurationParameter] = temp;
                    // Device credentials that come through the gateway are tracked, so
                    // HideAllUsernamesAndPasswords can hide them.
                    if (item.ConfigurationParameter is StandardConfiguration && ((StandardConfiguration)item.ConfigurationParameter).ParameterEnum == StandardConfigurationEnum.STD_DEVICE_USER_NAME)
                    {
                        _deviceUsername = temp;
                    }
                    if (item.ConfigurationParameter is StandardConfiguration && ((StandardConfiguration)item.ConfigurationParameter).ParameterEnum == StandardConfigurationEnum.STD_DEVICE_PASSWORD)
                    {
                        _devicePassword = temp;
                    }
                }
                else
                {
                    configurationMap.Remove(item.ConfigurationParameter);
                }
            }
            else
            {
                // A gateway-only parameter is built from the gateway entry itself. It is not in
                // configurationMap, so the removal inside AddSimpleConfiguration changes nothing.
                var temp = AddSimpleConfiguration(item, false, ref elemetns);
                valuesMap[item.ConfigurationParameter] = temp;
            }
            return elemetns;
        }

        /// <summary>
        /// Runs on every FETCH_METHOD change. It resets the embedded test to its Data state with no
        /// message, so a result from the previous method is not left on screen.
        /// </summary>
        private void ClearTest(object sender, ConfigurationUpdateArgs e)
        {
            G5PureFetchDataMethodViewModel GPFVM = sender as G5PureFetchDataMethodViewModel;

            if (GPFVM != null && GPFVM.TestVM != null)
            {
                GPFVM.TestVM.VisualState = WizardVisualState.Data;
                GPFVM.TestVM.NotificationMessage = string.Empty;
            }
        }


        /// <summary>
        /// Add data fetching method type configuration
        /// </summary>
        /// <param name="configurationMap"></param>
        /// <param name="configuration"></param>
        /// <param name="elements"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private G5PureFetchDataMethodViewModel AddFetchMethodConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, ref List<IConfigurationElement> elements, List<BaseValue> values)
        {
            IClientConfigurationParameterAndValue val;
            var param = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            // A missing parameter returns null and leaves the choices unapplied.
            if (configurationMap.TryGetValue(param, out val))
            {
                if (values != null)
                {
                    // The allowed values are written onto the parameter of the received entry, so
                    // the fetch method's choices come from the list passed in.
                    if (val.ConfigurationParameter.Details == null)
                    {
                        val.ConfigurationParameter.Details = new ConfigurationParameterDetails();
                    }
                    val.ConfigurationParameter.Details.Values = values;
                }
                // Registered under the mapping's parameter, made read-only if the page is,
                // subscribed to the default handler and removed from the map, like any simple row.
                var returnValue = new G5PureFetchDataMethodViewModel(val, false, false);
                _simpleConfigurationMap[param] = returnValue as ConfigurationParameterViewModel;

                if (returnValue.IsEditable)
                {
                    returnValue.IsEditable = IsEditable;
                }
                elements.Add(returnValue);
                returnValue.UpdateValueEvent += OnUpdateConfigurationValue;
                configurationMap.Remove(param);
                return returnValue;
            }
            return null;
        }

        private PmuCommandDataMethodViewModel AddPmuCommandMethodConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, ref List<IConfigurationElement> elements, List<BaseValue> values)
        {
            IClientConfigurationParameterAndValue val;
            var param = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            // Works like AddFetchMethodConfiguration but builds a PmuCommandDataMethodViewModel.
            // It returns null when the parameter is absent.
            if (configurationMap.TryGetValue(param, out val))
            {
                if (values != null)
                {
                    if (val.ConfigurationParameter.Details == null)
                    {
                        val.ConfigurationParameter.Details = new ConfigurationParameterDetails();
                    }
                }
                var pmuCommandDataMethodViewModel = new PmuCommandDataMethodViewModel(val, false);
                // The PMU command list is passed in but not copied to Details. Only an empty
                // Details is created.
                _simpleConfigurationMap[param] = pmuCommandDataMethodViewModel as ConfigurationParameterViewModel;

                if (pmuCommandDataMethodViewModel.IsEditable)
                {
                    pmuCommandDataMethodViewModel.IsEditable = IsEditable;
                }
                elements.Add(pmuCommandDataMethodViewModel);
                pmuCommandDataMethodViewModel.UpdateValueEvent += OnUpdateConfigurationValue;
                configurationMap.Remove(param);
                return pmuCommandDataMethodViewModel;
            }
            return null;
        }

        private static bool IsPureOrG5(Component cmp)
        {
            ComponentUnitTypeEnum cuTypeEnum;
            bool pureOrG5 = false;

            // A unit type that cannot be read counts as neither pure nor G5.
            if (cmp.TryGetUnitType(out cuTypeEnum))
            {
                if (cuTypeEnum == ComponentUnitTypeEnum.PURE3 || cuTypeEnum == ComponentUnitTypeEnum.PQZ_G5)
                {
                    pureOrG5 = true;
                }
            }
            return pureOrG5;
        }

        private static bool IsPMU(Component component)
        {
            ComponentUnitTypeEnum unitType;
            // True only for the PMU unit type. A unit type that cannot be read gives false.
            if (component.TryGetUnitType(out unitType))
            {
                return unitType == ComponentUnitTypeEnum.PMU;
            }
            return false;
        }

        private bool IsValidTime(BaseValue configurationValue)
        {
            // Any value that is not a date-time wrapper, null included, counts as not set.
            FENROBEXValue<PQZDateTime> dateTime = configurationValue as FENROBEXValue<PQZDateTime>;
            if (dateTime != null)
            {
                // A time counts as set only when it is strictly after PQZDateTime.MinValue and
                // strictly before 2100-01-01. MinValue itself, or any date from 2100 on, leaves
                // the pair unticked.
                if (dateTime.Value > PQZDateTime.MinValue && dateTime.Value < new PQZDateTime(2100, 1, 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overload for gateway entries, which may be missing from configurationMap. Unlike the
        /// other overloads it always creates and returns the row. In remove-only mode the row is
        /// neither shown nor subscribed.
        /// </summary>
        private ConfigurationParameterViewModel AddSimpleConfiguration(IClientConfigurationParameterAndValue item
            , bool onlyRemoveFromMap, ref List<IConfigurationElement> elemetns)
        {
            ConfigurationParameterViewModel returnValue = ConfigurationParameterFactory.CreateParameter(item);

            if (!onlyRemoveFromMap)
            {
                _simpleConfigurationMap[item.ConfigurationParameter] = returnValue;

                if (returnValue.IsEditable)
                {
                    returnValue.IsEditable = IsEditable;
                }
                elemetns.Add(returnValue);
                returnValue.UpdateValueEvent += OnUpdateConfigurationValue;
            }

            // The entry is removed from the map, even in remove-only mode, so it is not shown
            // again under other settings.
            configurationMap.Remove(returnValue.Parameter);
            return returnValue;
        }

        /// <summary>
        /// Is called when the value of the special field is changed.All the other controls that binds EnableDownload are updated
        /// </summary>
        /// <param name="sender">ConfigurationParameterViewModel that calls event</param>
        /// <param name="e">Contains new value and parameter</param>
        private void OnEnableDownloadChanged(object sender, ConfigurationUpdateArgs e)
        {
            // The value is stored first, so the IP check and visibility updates below read the new
            // state.
            OnUpdateConfigurationValue(sender, e);
            BaseValue baseValue = e.Value;
            // The download window follows the new value. A non-bool value leaves it as it was.
            EnableDisableTimeRange(baseValue);
            FENROBEXValue<bool> val = baseValue as FENROBEXValue<bool>;
            if (val != null)
            {
                // An IP or URL is required only while download is enabled. Switching download off
                // clears any IP error.
                ValidateIP(val.Value);

                // The schedule checkbox and editor exist only when a file source was found and, in
                // the new layout, the unit is not Evbelor.
                if (_dsvm != null)
                {
                    _dsvm.IsVisible = val.Value;
                }
                if (_enableSchedule != null)
                {
                    _enableSchedule.IsVisible = val.Value;
                }
            }
        }

        /// <summary>
        /// Returns false only when download is enabled and the IP row holds no text. For example,
        /// enabled with an empty IP sets the error state and tooltip and returns false. Disabled
        /// clears both and returns true.
        /// </summary>
        private bool ValidateIP(bool isEnabled)
        {
            if (isEnabled)
            {
                if (_deviceIP == null)
                {
                    return true;
                }
                var value = _deviceIP.Value as FENROBEXValue<string>;
                // A non-string value and an empty string are both treated as a missing IP.
                if (value == null)
                {
                    _deviceIP.IsInErrorState = true;
                    _deviceIP.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_AddComponent_PleaseEnterIP", "Please , enter IP or URL");
                    return false;
                }
                if (string.IsNullOrEmpty(value.Value))
                {

                    _deviceIP.IsInErrorState = true;
                    _deviceIP.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_AddComponent_PleaseEnterIP", "Please , enter IP or URL");
                    return false;
                }
                _deviceIP.IsInErrorState = false;
                _deviceIP.ErrorToolTip = string.Empty;
            }
            else
            {
                if (_deviceIP == null)
                {
                    return true;
                }
                _deviceIP.ErrorToolTip = string.Empty;
                _deviceIP.IsInErrorState = false;
            }
            return true;
        }

        /// <summary>
        /// Shows or hides the caption and both time pairs together. Nothing changes unless all
        /// three exist and the value is a bool.
        /// </summary>
        private void EnableDisableTimeRange(BaseValue bv)
        {
            var enableValue = bv as FENROBEXValue<bool>;
            if (enableValue == null)
                return;

            if (_startTime != null && _endTime != null && _limitDownloadCaption != null)
            {
                _limitDownloadCaption.IsVisible = enableValue.Value;
                _startTime.IsVisible = enableValue.Value;
                _endTime.IsVisible = enableValue.Value;
            }
        }

        /// <summary>
        /// Only stores the value. Unlike OnFileFetchTypeChanged, it changes no visibility and
        /// leaves _scanType as it is.
        /// </summary>
        private void OnScanTypeChanged(object sender, ConfigurationUpdateArgs e)
        {
            OnUpdateConfigurationValue(sender, e);
        }

        /// <summary>
        /// Applies visibility for _dataFetchType. It runs once at the end of building and again
        /// after each file fetch change, so the credential, port and IP rows must exist before it
        /// runs.
        /// </summary>
        private void ProceesDataMethod()
        {
            switch (_dataFetchType)
            {
                case FetchTypeEnum.FTP:
                case FetchTypeEnum.FTPS:
                case FetchTypeEnum.SFTP:
                    HideShowUserNameAndPassword(true);
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = true;
                    }
                    break;
                case FetchTypeEnum.LOCAL:
                    // LOCAL leaves the data fetcher's editability unchanged.
                    HideAllUsernamesAndPasswords();
                    break;
                case FetchTypeEnum.Http:
                case FetchTypeEnum.Https:
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = false;
                    }
                    // HTTP and HTTPS hide the FTP user name, password and port but keep the device
                    // IP visible.
                    HideShowUserNameAndPassword(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the FTP fields change. The device IP is always shown, and device credentials are
        /// left as they are.
        /// </summary>
        private void HideShowUserNameAndPassword(bool showFtp)
        {
            // The FTP port is shown or hidden only when both the FTP user name and password rows
            // exist.
            if (_ftpPassword != null && _ftpUsername != null)
            {
                _ftpPassword.IsVisible = showFtp;
                _ftpUsername.IsVisible = showFtp;
                if (_ftpPort != null)
                {
                    _ftpPort.IsVisible = showFtp;
                }
            }
            if (_deviceIP != null)
            {
                _deviceIP.IsVisible = true;
            }
        }

        /// <summary>
        /// LOCAL needs no address or credentials, so the IP is hidden too. The FTP port is left
        /// visible.
        /// </summary>
        private void HideAllUsernamesAndPasswords()
        {
            // Each credential pair is hidden only when both of its rows exist.
            if (_ftpPassword != null && _ftpUsername != null)
            {
                _ftpPassword.IsVisible = false;
                _ftpUsername.IsVisible = false;
            }
            if (_devicePassword != null && _deviceUsername != null)
            {
                _devicePassword.IsVisible = false;
                _deviceUsername.IsVisible = false;
            }
            if (_deviceIP != null)
            {
                _deviceIP.IsVisible = false;
            }
        }

        private void OnEnableDisableDateTimeConfiguration(object sender, ConfigurationUpdateArgs e)
        {
            var enableValue = e.Value as FENROBEXValue<bool>;
            // A non-bool value is dropped without storing anything.
            if (enableValue == null)
            {
                return;
            }
            // A ticked box turns the shared flag on, so the other pair need not be checked.
            if (enableValue.Value)
            {
                OnUpdateConfigurationValue(sender, e);
                return;
            }

            bool isOppositeEnabled;
            // The sender is compared by reference to tell which pair was unticked, because both
            // enable checkboxes carry the same parameter.
            if (Object.ReferenceEquals(sender, _startTime.EnableConfiguration))
            {
                isOppositeEnabled = _endTime.IsPairEnabled;
            }
            else
            {
                isOppositeEnabled = _startTime.IsPairEnabled;
            }
            // Both time pairs share the single ENABLE_TIME_RANGE parameter. So when one pair is
            // switched off, the value sent is whether the other pair is still on. For example,
            // with start off and end still on, true is sent and the range stays enabled.
            var args = new ConfigurationUpdateArgs(e.Parameter, new FENROBEXValue<bool>(isOppositeEnabled, FENROBEXType.Bool), false);
            OnUpdateConfigurationValue(sender, args);
        }

        /// <summary>
        /// If a parameter appears more than once, the last entry wins.
        /// </summary>
        private static Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> InitConfigurationMap(IEnumerable<IClientConfigurationParameterAndValue> configurations)
        {
            var map = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
            foreach (IClientConfigurationParameterAndValue item in configurations)
            {
                map[item.ConfigurationParameter] = item;
            }
            return map;
        }

        /// <summary>
        /// Places the row for a standard parameter. It returns null when the parameter is absent,
        /// and also in remove-only mode, where the key is only removed from the map.
        /// </summary>
        private ConfigurationParameterViewModel AddSimpleConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, bool onlyRemoveFromMap, ref List<IConfigurationElement> elements, List<BaseValue> optionalValues = null)
        {
            IClientConfigurationParameterAndValue val;
            var param = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            // The choices are set on the parameter object returned by the mapping, before the
            // lookup.
            if (optionalValues != null)
            {
                if (param.Details == null)
                {
                    param.Details = new ConfigurationParameterDetails();
                }
                param.Details.Values = optionalValues;
            }
            if (configurationMap.TryGetValue(param, out val))
            {
                ConfigurationParameterViewModel returnValue = null;
                if (!onlyRemoveFromMap)
                {
                    // A parameter's editability can only be lowered to the page's IsEditable,
                    // never raised.
                    returnValue = ConfigurationParameterFactory.CreateParameter(val);
                    _simpleConfigurationMap[param] = returnValue;
                    if (returnValue.IsEditable)
                    {
                        returnValue.IsEditable = IsEditable;
                    }
                    elements.Add(returnValue);
                    returnValue.UpdateValueEvent += OnUpdateConfigurationValue;
                }
                configurationMap.Remove(param);
                return returnValue;
            }
            return null;
        }

        /// <summary>
        /// Overload for the leftover keys taken by AddOtherConfigurations. It has no remove-only
        /// mode and passes false, null and null to the factory.
        /// </summary>
        private ConfigurationParameterViewModel AddSimpleConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, ConfigurationParameterBase fpn, ref List<IConfigurationElement> elemets)
        {
            IClientConfigurationParameterAndValue val;
            if (configurationMap.TryGetValue(fpn, out val))
            {
                ConfigurationParameterViewModel returnValue = ConfigurationParameterFactory.CreateParameter(val, false, null, null);
                _simpleConfigurationMap[fpn] = returnValue;
                if (returnValue.IsEditable)
                {
                    returnValue.IsEditable = IsEditable;
                }
                elemets.Add(returnValue);
                returnValue.UpdateValueEvent += OnUpdateConfigurationValue;
                configurationMap.Remove(fpn);
                return returnValue;
            }
            return null;
        }

        /// <summary>
        /// Builds an enable/value pair row from two standard parameters when both are in the map.
        /// Both halves are subscribed to the default handler and both keys are removed.
        /// </summary>
        private void AddPair(StandardConfigurationEnum enable, StandardConfigurationEnum value, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, IConfigurationDataSource configurations, bool shouldChangesBeIgnored)
        {
            var enableParameter = StandardConfigurationMapping.Instance.GetParameterBase(enable);
            var valueParameter = StandardConfigurationMapping.Instance.GetParameterBase(value);
            IClientConfigurationParameterAndValue enableValue, valueValue;
            if (configurationMap.TryGetValue(enableParameter, out enableValue) && configurationMap.TryGetValue(valueParameter, out valueValue))
            {
                var pvm = new PairedEnabledConfigurationViewModel(enableValue, valueValue, configurations, IsEditable, shouldChangesBeIgnored, false);
                pvm.EnableConfiguration.UpdateValueEvent += OnUpdateConfigurationValue;
                pvm.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                configurationMap.Remove(enableParameter);
                configurationMap.Remove(valueParameter);
                // This adds directly to Parameters on the dispatcher instead of going through the
                // element list.
                Dispatcher.Invoke(new Action(() =>
                {
                    Parameters.Add(pvm);
                }));
            }
        }

        /// <summary>
        /// Shared handler for value changes. Time values only run the range check. Any other value
        /// is stored on the sender, the device IP is revalidated when it is the row that changed,
        /// an ENABLE_TIME_RANGE change rechecks the matching time, and the change is copied into
        /// the test view models.
        /// </summary>
        internal void OnUpdateConfigurationValue(object sender, ConfigurationUpdateArgs e)
        {
            try
            {
                // Start and end times only get the range check and then return. Their value is not
                // written back to the sender here, and it is not copied into the test view models.
                if (IsStartDateTimeParameter(e.Parameter) || IsEndDateTimeParameter(e.Parameter))
                {
                    ValidateTimeRange(e.Parameter, e.Value, sender as ConfigurationParameterViewModel);
                    return;
                }
                (sender as ConfigurationParameterViewModel).Value = e.Value;
                ConfigurationParameterViewModel currentModel = sender as ConfigurationParameterViewModel;

                // Every change refreshes the device IP held by each test view model, so a test
                // always uses the IP currently shown.
                if (_testVM != null && _deviceIP != null)
                {
                    _testVM.Values[_deviceIP.Parameter] = _deviceIP.Value;
                }
                if (_dataTestVM != null && _deviceIP != null)
                {
                    _dataTestVM.Values[_deviceIP.Parameter] = _deviceIP.Value;
                }
                if (UpgradeTestMehtod != null && _deviceIP != null)
                {
                    UpgradeTestMehtod.Values[_deviceIP.Parameter] = _deviceIP.Value;
                }
                // The IP is validated only when the changed row is the IP itself and an
                // ENABLE_DOWNLOAD row exists.
                if (currentModel == _deviceIP && _dataAcqusition != null)
                {
                    var ev = _dataAcqusition.Value as FENROBEXValue<bool>;

                    // If the IP fails validation, the later copy of this change into the test view
                    // models is skipped.
                    if (!ValidateIP(ev.Value))
                    {

                        return;
                    }
                }
                // Checkbox changes forwarded from OnEnableDisableDateTimeConfiguration arrive with
                // the ENABLE_TIME_RANGE parameter and trigger a recheck of one of the two times.
                if (IsSetTimeRangeParameter(e.Parameter))
                {
                    ValidateTimeRange(e.Value, sender as ConfigurationParameterViewModel);
                }

                // Any other change, including fetch methods and credentials, is copied by
                // parameter into both test value maps.
                if (_testVM != null)
                {
                    _testVM.Values[e.Parameter] = e.Value;
                }
                if (_dataTestVM != null)
                {
                    _dataTestVM.Values[e.Parameter] = e.Value;
                }

            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception);
            }
        }

        private bool IsStartDateTimeParameter(ConfigurationParameterBase param)
        {
            // Matches by Equals, so any parameter object equal to DOWNLOAD_START_TIME counts as a
            // start time.
            return param.Equals(_startTimePattern);
        }

        private bool IsEndDateTimeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_endTimePattern);
        }
        /// <summary>
        /// This overload handles the ENABLE_TIME_RANGE checkbox and rechecks the matching time
        /// value.
        /// </summary>
        private void ValidateTimeRange(BaseValue enableDisableValue, ConfigurationParameterViewModel vm)
        {

            // A non-bool value rechecks nothing.
            var enableValue = enableDisableValue as FENROBEXValue<bool>;
            if (enableValue != null)
            {
                PairedEnabledConfigurationViewModel opposideConfiguration;
                // The time to recheck is picked from the start pair's checkbox and the new value.
                // Ticking start rechecks start and unticking it rechecks end. For the end
                // checkbox, ticking rechecks end and unticking rechecks start.
                if (Object.ReferenceEquals(_startTime.EnableConfiguration, vm))
                {
                    opposideConfiguration = enableValue.Value == true ? _startTime : _endTime;
                }
                else
                {
                    opposideConfiguration = enableValue.Value == true ? _endTime : _startTime;
                }
                ValidateTimeRange(opposideConfiguration.Configuration.Parameter,
                    opposideConfiguration.Configuration.Value,
                    opposideConfiguration.Configuration);
            }
        }



        /// <summary>
        /// Checks a start or end time against the other pair and marks both pairs. For example, a
        /// start of 11:00 with an end of 10:00, while the end pair is ticked, puts both in error.
        /// Unticking the end pair makes the same start valid.
        /// </summary>
        private void ValidateTimeRange(ConfigurationParameterBase configurationParameterBase, BaseValue baseValue, ConfigurationParameterViewModel vm)
        {
            bool isInvalid = false;
            if (IsStartDateTimeParameter(configurationParameterBase))
            {
                var val = baseValue as FENROBEXValue<PQZDateTime>;
                // When either value is not a date-time, isInvalid stays false and both pairs are
                // cleared.
                if (val != null && _endTime.Configuration.Value != null)
                {
                    var enddate = _endTime.Configuration.Value as FENROBEXValue<PQZDateTime>;
                    if (enddate != null)
                    {
                        // Equal times are rejected as well. A start of 10:00 with an end of 10:00
                        // is invalid. The check applies only while the other pair is enabled.
                        if (_endTime.IsPairEnabled)
                            isInvalid = val.Value >= enddate.Value;
                        else
                            isInvalid = false;
                    }
                }
            }
            else if (IsEndDateTimeParameter(configurationParameterBase))
            {
                var val = baseValue as FENROBEXValue<PQZDateTime>;
                if (val != null && _startTime.Configuration.Value != null)
                {
                    var enddate = _startTime.Configuration.Value as FENROBEXValue<PQZDateTime>;
                    if (enddate != null)
                    {
                        // This is the mirror of the start check. Here enddate holds the start
                        // time, so an end that is not after the start is invalid.
                        if (_startTime.IsPairEnabled)
                            isInvalid = enddate.Value >= val.Value;
                        else
                            isInvalid = false;
                    }
                }
            }

            // An invalid range marks both pairs at once, and a valid one clears both. Neither side
            // stays in error after the other is fixed.
            if (isInvalid)
            {
                if (_startTime != null)
                {
                    _startTime.Configuration.IsInvalid = true;
                    // The start side gets its own message. The end side below gets the mirrored
                    // one.
                    _startTime.Configuration.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadStartTime_Msg"
                        , "Download start time must be less than download end time");
                    _startTime.Configuration.IsInErrorState = true;
                }
                if (_endTime != null)
                {
                    _endTime.Configuration.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadEndTime_Msg", "Download end time must be more than download start time");
                    _endTime.Configuration.IsInErrorState = true;
                    _endTime.Configuration.IsInvalid = true;
                }

            }
            else
            {
                if (_startTime != null)
                {
                    // Clearing resets the error state and the invalid flag but leaves the tooltip
                    // text as it was.
                    _startTime.Configuration.IsInErrorState = false;
                    _startTime.Configuration.IsInvalid = false;
                }
                if (_endTime != null)
                {
                    _endTime.Configuration.IsInErrorState = false;
                    _endTime.Configuration.IsInvalid = false;
                }
            }
        }

        private bool IsSetTimeRangeParameter(ConfigurationParameterBase param)
        {
            // Compares with the static field, which each build sets to the mapping's
            // ENABLE_TIME_RANGE parameter.
            return param.Equals(_enableTimeRangeParameter);
        }

        /// <summary>
        /// The first invalid item stops the check. Only some branches set InvalidMessage.
        /// </summary>
        public override bool HasInvalidValues()
        {
            // Rows are checked in display order and the first invalid one decides. The device IP
            // is matched by reference before the generic row check.
            foreach (var item in Parameters)
            {
                if (item == _deviceIP)
                {
                    // Device IP errors are ignored when the scan type is LOCAL, because no address
                    // is needed then.
                    if (_scanType != FetchTypeEnum.LOCAL && (_deviceIP.IsInvalid || _deviceIP.IsInErrorState))
                    {
                        // The "null is not allowed" message is set only for a null value in a
                        // non-nullable field. Any other invalid entry still blocks, but leaves the
                        // previous InvalidMessage in place.
                        if (_deviceIP.Value == null && _deviceIP.AllowNullValues == false)
                        {
                            InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        }
                        return true;
                    }
                }
                else if (item is ConfigurationParameterViewModel)
                {
                    ConfigurationParameterViewModel cpvm = item as ConfigurationParameterViewModel;
                    if (cpvm.IsInvalid || cpvm.IsInErrorState)
                    {
                        if (cpvm.Value == null && cpvm.AllowNullValues == false)
                        {
                            InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        }
                        return true;
                    }
                }
                else if (item is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel pevm = item as PairedEnabledConfigurationViewModel;
                    // A paired value is checked only while its checkbox is ticked.
                    if (pevm.IsChecked && pevm.Configuration.IsInvalid)
                    {
                        return true;
                    }
                }
                else if (item is DataFetcherAdvancedView)
                {
                    foreach (var advItem in (item as DataFetcherAdvancedView).AdvancedConfigurations)
                    {
                        if (advItem is ConfigurationParameterViewModel)
                        {
                            ConfigurationParameterViewModel cpvm = advItem as ConfigurationParameterViewModel;
                            // Advanced parameters block saving only while they are visible.
                            if (cpvm.IsInvalid && cpvm.IsVisible)
                            {
                                return true;
                            }
                        }
                        else if (advItem is PairedEnabledConfigurationViewModel)
                        {
                            PairedEnabledConfigurationViewModel pevm = advItem as PairedEnabledConfigurationViewModel;
                            if (pevm.IsChecked && pevm.Configuration.IsInvalid)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (item is DownloadScheduleViewModel && (item as DownloadScheduleViewModel).IsVisible && item.IsInvalid)
                {
                    // An invalid schedule only blocks saving while it is visible, that is while
                    // download is enabled.
                    InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_StartTimeCannotEquelEndTime", "Start time shouldn't be equel to end");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Nothing is reset for this group.
        /// </summary>
        public override void ClearChanges()
        {
        }

        /// <summary>
        /// Commits the page after a save. Rows whose parameter is in notUpdatedValues go back to
        /// their old values, and every other row takes its new one. This includes rows inside the
        /// advanced view and the schedule editor.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                HashSet<ConfigurationParameterBase> notUpdated = null;
                // A null list means everything was accepted, so every field takes its new value.
                if (notUpdatedValues != null)
                {
                    notUpdated = new HashSet<ConfigurationParameterBase>(notUpdatedValues);
                }
                else
                {
                    notUpdated = new HashSet<ConfigurationParameterBase>();
                }


                foreach (var item in Parameters)
                {
                    if (item is ConfigurationParameterViewModel)
                    {
                        ConfigurationParameterViewModel pvm = item as ConfigurationParameterViewModel;
                        if (notUpdated.Contains(pvm.Parameter))
                        {
                            pvm.LoadOldValues();
                        }
                        else
                        {
                            pvm.LoadNewValues();
                        }
                    }
                    else if (item is PairedEnabledConfigurationViewModel)
                    {
                        PairedEnabledConfigurationViewModel pepvm = item as PairedEnabledConfigurationViewModel;
                        // Each half of a pair is checked on its own, so a rejected time can revert
                        // while its checkbox keeps the new value.
                        if (notUpdated.Contains(pepvm.EnableConfiguration.Parameter))
                        {
                            pepvm.EnableConfiguration.LoadOldValues();
                        }
                        else
                        {
                            pepvm.EnableConfiguration.LoadNewValues();
                        }
                        if (notUpdated.Contains(pepvm.Configuration.Parameter))
                        {
                            pepvm.Configuration.LoadOldValues();
                        }
                        else
                        {
                            pepvm.Configuration.LoadNewValues();
                        }
                    }
                    else if (item is DataFetcherAdvancedView)
                    {
                        foreach (var advItem in (item as DataFetcherAdvancedView).AdvancedConfigurations)
                        {
                            if (advItem is ConfigurationParameterViewModel)
                            {
                                ConfigurationParameterViewModel pvm = advItem as ConfigurationParameterViewModel;
                                if (notUpdated.Contains(pvm.Parameter))
                                {
                                    pvm.LoadOldValues();
                                }
                                else
                                {
                                    pvm.LoadNewValues();
                                }
                            }
                            else if (advItem is PairedEnabledConfigurationViewModel)
                            {
                                PairedEnabledConfigurationViewModel pevm = advItem as PairedEnabledConfigurationViewModel;
                                // Advanced paired values always take their new values, whatever
                                // notUpdatedValues holds.
                                pevm.EnableConfiguration.LoadNewValues();
                                pevm.Configuration.LoadNewValues();
                            }
                        }
                    }
                    else if (item is DownloadScheduleViewModel)
                    {
                        (item as DownloadScheduleViewModel).ApplyNewValues();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true at the first changed row found in display order.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            foreach (var item in Parameters)
            {
                if (item is ConfigurationParameterViewModel)
                {
                    ConfigurationParameterViewModel pvm = item as ConfigurationParameterViewModel;
                    // Hidden parameters do not count as changes here. GetUpdatedValues still sends
                    // every changed parameter, hidden or not.
                    if (pvm.IsVisible && pvm.IsChanged)
                    {
                        return true;
                    }
                }
                else if (item is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel pepvm = item as PairedEnabledConfigurationViewModel;
                    // A changed checkbox counts even when it is unticked. A changed value counts
                    // only while its box is ticked.
                    if (pepvm.EnableConfiguration.IsChanged ||
                        (pepvm.IsChecked && pepvm.Configuration.IsChanged))
                    {
                        return true;
                    }
                }
                else if (item is DataFetcherAdvancedView)
                {
                    foreach (var advItem in (item as DataFetcherAdvancedView).AdvancedConfigurations)
                    {
                        if (advItem is ConfigurationParameterViewModel)
                        {
                            // An advanced row counts when changed, even if it is hidden.
                            if ((advItem as ConfigurationParameterViewModel).IsChanged)
                            {
                                return true;
                            }
                        }
                        else if (advItem is PairedEnabledConfigurationViewModel)
                        {
                            PairedEnabledConfigurationViewModel pevm = advItem as PairedEnabledConfigurationViewModel;
                            if (pevm.EnableConfiguration.IsChanged ||
                                (pevm.IsChecked && pevm.Configuration.IsChanged))
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (item is DownloadScheduleViewModel)
                {
                    DownloadScheduleViewModel dsvm = item as DownloadScheduleViewModel;
                    if (dsvm.IsVisible && dsvm.IsChanged)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects changed values into one container for all of the source's components. Date-time
        /// pairs fold their two checkboxes into one ENABLE_TIME_RANGE value. Other pairs, advanced
        /// items and the schedule add their changed parts as they are.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            var cds = this.Configuration as ComponentDataSourceConfiguration;

            var updatedValuesMapping = new ConfigurationParameterAndValueContainer();
            // These two carry the first date-time pair's state on to the second pair.
            bool? pairEnabledValues = null;
            bool enableableChanged = false;
            foreach (var item in Parameters)
            {
                // Only a DeviceIPConfigurationParameterViewModel row can be skipped here. Every
                // other row goes on to the checks below.
                var deviceip = item as DeviceIPConfigurationParameterViewModel;
                if (deviceip != null && Configuration != null)
                {
                    var val = FENROBEXClientWorkspace.Instance.DisableIPAddressChangeForMultipleComponents;
                    // When IP editing is disabled for several components, the shared device IP is
                    // never sent, so each component keeps its own address.
                    if ((cds != null && cds.Components != null && cds.Components.Count() > 1) && val)
                    {
                        continue;
                    }
                }
                if (item is ConfigurationParameterViewModel)
                {
                    ConfigurationParameterViewModel cpvm = item as ConfigurationParameterViewModel;
                    if (cpvm.IsChanged)
                    {
                        // Only changed rows are sent. A hidden row is included if it changed.
                        updatedValuesMapping.Add(cpvm.Parameter, cpvm.Value);
                    }
                }
                else if (item is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel pepvm = item as PairedEnabledConfigurationViewModel;
                    if (pepvm is DateTimeEnabledPairViewModel)
                    {
                        // For example, take start ticked and unchanged, and end unticked by the
                        // user. After the first pair nothing is added. After the second,
                        // pairEnabledValues is true and enableableChanged is true, so
                        // ENABLE_TIME_RANGE is sent as true.
                        if (pairEnabledValues == null)
                        {
                            pairEnabledValues = pepvm.IsPairEnabled;
                            enableableChanged = pepvm.EnableConfiguration.IsChanged;
                        }
                        else
                        {
                            // The two date-time pairs are merged into one ENABLE_TIME_RANGE value
                            // by OR. Start disabled and end enabled gives true, and false is sent
                            // only when both are off. The enable value is added once either pair's
                            // checkbox has changed.
                            pairEnabledValues = pepvm.IsPairEnabled || pairEnabledValues.Value;
                            enableableChanged = pepvm.EnableConfiguration.IsChanged | enableableChanged;
                        }
                        if (enableableChanged)
                            updatedValuesMapping.Add(pepvm.EnableConfiguration.Parameter, new FENROBEXValue<bool>(pairEnabledValues.Value, FENROBEXType.Bool));
                        if (pepvm.Configuration.IsChanged)
                            updatedValuesMapping.Add(pepvm.Configuration.Parameter, pepvm.Configuration.Value);
                    }
                    else if (pepvm.EnableConfiguration.IsChanged)
                        updatedValuesMapping.Add(pepvm.EnableConfiguration.Parameter, pepvm.EnableConfiguration.Value);

                    // For date-time pairs, a changed time that is ticked can be added twice: once
                    // above and once here.
                    if (pepvm.IsChecked && pepvm.Configuration.IsChanged)
                    {
                        updatedValuesMapping.Add(pepvm.Configuration.Parameter, pepvm.Configuration.Value);
                    }
                }
                else if (item is DataFetcherAdvancedView)
                {
                    foreach (var advItem in (item as DataFetcherAdvancedView).AdvancedConfigurations)
                    {
                        if (advItem is ConfigurationParameterViewModel)
                        {
                            ConfigurationParameterViewModel cpvm = advItem as ConfigurationParameterViewModel;
                            if (cpvm.IsChanged)
                            {
                                updatedValuesMapping.Add(cpvm.Parameter, cpvm.Value);
                            }
                        }
                        else if (advItem is PairedEnabledConfigurationViewModel)
                        {
                            PairedEnabledConfigurationViewModel pepvm = advItem as PairedEnabledConfigurationViewModel;
                            // Advanced pairs send their checkbox when it changed, and their value
                            // only while ticked.
                            if (pepvm.EnableConfiguration.IsChanged)
                                updatedValuesMapping.Add(pepvm.EnableConfiguration.Parameter, pepvm.EnableConfiguration.Value);

                            if (pepvm.IsChecked && pepvm.Configuration.IsChanged)
                            {
                                updatedValuesMapping.Add(pepvm.Configuration.Parameter, pepvm.Configuration.Value);
                            }
                        }
                    }
                }
                else if (item is DownloadScheduleViewModel)
                {
                    DownloadScheduleViewModel dsvm = item as DownloadScheduleViewModel;
                    if (dsvm.IsChanged)
                    {
                        // The schedule is sent under its own parameter when it changed, whether or
                        // not it is visible.
                        updatedValuesMapping.Add(dsvm.Parameter, dsvm.Value);
                    }
                }
            }

            // The result names the server and the group and carries a copy of the component id
            // list.
            return new ComponentChangedConfiguration()
            {
                ServerKey = Configuration.ServerKey,
                Group = Configuration.GroupCode,
                UpdatedValues = updatedValuesMapping,
                Components = new List<Guid>(cds.Components)
            };
        }

        public override void GetAllParams(ComponentChangedConfiguration ccc)
        {

            // Every value is sent whether it changed or not. Date-time pairs and the schedule are
            // not included.
            var updatedValuesMapping = new ConfigurationParameterAndValueContainer();
            foreach (var item in Parameters)
            {

                if (item is ConfigurationParameterViewModel)
                {
                    ConfigurationParameterViewModel cpvm = item as ConfigurationParameterViewModel;
                    // Every top-level value row is added, changed or not, hidden ones included.
                    updatedValuesMapping.Add(cpvm.Parameter, cpvm.Value);
                }
                else if (item is DataFetcherAdvancedView)
                {
                    foreach (var advItem in (item as DataFetcherAdvancedView).AdvancedConfigurations)
                    {
                        if (advItem is ConfigurationParameterViewModel)
                        {
                            ConfigurationParameterViewModel cpvm = advItem as ConfigurationParameterViewModel;
                            updatedValuesMapping.Add(cpvm.Parameter, cpvm.Value);

                        }
                    }
                }


            }
            // Whatever ccc held before is replaced by this container.
            ccc.AdditionalConfigurations = new ConfigurationParameterAndValueContainer();
            ccc.AdditionalConfigurations = updatedValuesMapping;
        }
    }
}
