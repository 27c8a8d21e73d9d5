/*
 * Shows live phasors for one feeder as a polar chart with a value grid above it, and refreshes
 * both in a background loop while the page is started. OnCreateView inflates the layout and chart
 * wrapper. OnStart loads the parameter list, draws once and starts
 * RefreshRealDataPrmsScreenPeriodically. That loop either updates the existing series in place or,
 * on its counter or when the gateway's IsNeedToUpdatePhasorChart flag is set, re-reads the
 * feeder's topology and rebuilds the chart through UpdateChartAndGrid and
 * CreatePlotModelPhasorSeries. The loop and the UI thread share the grid rows, parameter list and
 * series collections, so every view change is posted with RunOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Com.Syncfusion.Charts;
using Com.Syncfusion.Sfbusyindicator;
using Google.Android.Material.Snackbar;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;
using FENROBEX.Mobile.Fragments.Component.RealTimeFragments;
using TableBaseGridRow = FENROBEX.Mobile.Data.DataGrid.TableBaseGridRow;

namespace FENROBEX.Mobile.Fragments.Real_Time_Fragments
{
    public class RealTimePhasorFragment : RealTimeFragmentPage
    {
        /// <summary>
        /// Number of times OnStart asks the service whether angles are in degrees before it gives
        /// up and keeps the last answer.
        /// </summary>
        private const int MAX_REQUEST_ATTEMPTS = 2;
        /// <summary>
        /// Snackbar slot number handed to every ShowSnackbarIfFragmentVisible call on this page.
        /// </summary>
        private const int FRAGMENT_SNACK_BAR_NUM = 1;
        /// <summary>
        /// Wait between two passes of the refresh loop, skipped when the gateway asks for an
        /// immediate chart rebuild.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(4);
        private readonly TimeSpan PRMS_REFRESH_TIME_CYCLE = TimeSpan.FromMinutes(2);
        private Guid _compGuid;
        private View _view;
        /// <summary>
        /// True while RefreshRealDataPrmsScreenPeriodically is running, so OnStart never starts a
        /// second loop; the loop clears it when it exits.
        /// </summary>
        private bool _isInRefreshScreen;
        /// <summary>
        /// Loop condition for the refresh loop: OnStart sets it and OnStop clears it, so the loop
        /// ends after its current pass.
        /// </summary>
        private bool _isNeedRefreshScreen;
        /// <summary>
        /// Value of the refresh counter at which the loop does a full rebuild instead of an
        /// in-place update.
        /// </summary>
        private int _numOfCounterToCallBuildLayout;
        private SecondarySelectionType _msrPrmType;
        private SfBusyIndicator _sfBusyIndicator;

        private uint _feederID;
        private TopologyEnum _topology;
        private bool _isDataValid;

        /// <summary>
        /// Set by OnStart only when the component reports PureAndG5Phasor and a current-only phasor
        /// view is selected, and then passed to every chart refresh.
        /// </summary>
        private bool _isTemporarilyAddVoltFirstPhaseMsrPrm;

        private List<MeasurementParameterBase> _msrPrmList;
        private LinearLayout _linearLayout;
        private Com.Syncfusion.Charts.SfChart _chart;
        private MyChart _myChart;
        /// <summary>
        /// One point collection per polar series, in the same order as the series, so index i feeds
        /// series i.
        /// </summary>
        private List<ObservableCollection<PhasorPoint>> _seriesDataSourceList;

        private string _axisYTitle;
        private PhasorPrmsEnum _phasorSupportedPrmsEnum;

        private bool _isNormalize;
        /// <summary>
        /// Nominal value per phase; UpdatePhaseToNominalMap reduces it into the map below.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, float> _phaseToNominalValMap;
        /// <summary>
        /// Per phase, the largest nominal value of its group (all voltages or all currents), passed
        /// to the chart refresh.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, float> _phaseToNominalMaxValMap;

        private Snackbar _snackbar;
        private TableLayout _dataGrid;
        private List<TableBaseGridRow> _gridRowList;
        /// <summary>
        /// Smallest data value reported by the last chart refresh; CreatePlotModelPhasorSeries pins
        /// the amplitude axis at zero when it is below 20.
        /// </summary>
        private int _minDataVal;

        private bool _isAngleInDegree;
        private bool _isConnectedToDevice;

        private ConnectionGateway _generalConnectionGateway;
        private DeviceConnectionGateway _deviceConnectionGateway;
        private LinearLayout _rootLayout;
        private View _parentRootView;
        private bool _userVisibleHint;
        private bool _isDifferentialCurrentExist;
        /// <summary>
        /// Dismisses this page's snackbar as soon as the page becomes hidden, so a status message
        /// does not stay over another page.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => _userVisibleHint;
            set
            {
                _userVisibleHint = value;
                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }
        /// <summary>
        /// Inflates the chart page, wraps the chart in MyChart for the refresh helpers, and sets up
        /// a hidden busy indicator that OnStart and the rebuild path show while data loads.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.phasor_charts_page, container, false);

            _linearLayout = (LinearLayout)_view.FindViewById(Resource.Id.layout_above_chart);
            _chart = (SfChart)_view.FindViewById(Resource.Id.chart);
            _myChart = new MyChart(_chart);
            // Seeded high and replaced by the first refresh result.
            _minDataVal = 10000000;
            _parentRootView = Activity.Window.DecorView.FindViewById(Resource.Id.rootLayout);

            _sfBusyIndicator = (SfBusyIndicator)_view.FindViewById(Resource.Id.sfBusyIndicator);
            _sfBusyIndicator.TextColor = new Color(ContextCompat.GetColor(Activity, Resource.Color.fenrobex_app_toolbar));
            _sfBusyIndicator.AnimationType = Com.Syncfusion.Sfbusyindicator.Enums.AnimationTypes.SlicedCircle;
            _sfBusyIndicator.Title = "";
            _sfBusyIndicator.Visibility = ViewStates.Gone;

            // Places the value grid above the chart; RemoveGridTablesFromLayout undoes this in
            // OnDestroyView and on topology changes.
            AddGridTablesToLayout();

            return _view;
        }
        /// <summary>
        /// Draws the page once and starts the refresh loop. It is async void, so an exception
        /// thrown after the first await does not reach the caller.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();

            // Set before the check below so that a loop still running from before OnStop keeps
            // going instead of ending.
            _isNeedRefreshScreen = true;
            InvokeOnMainThread.Context = Activity;

            // If the loop is still running (stopped and restarted within one cycle), no new loop
            // is started; the else branch sets the gateway flag so the running loop rebuilds on
            // its next pass.
            if (!_isInRefreshScreen)
            {
                _isInRefreshScreen = true;
                _chart.Visibility = ViewStates.Gone;
                _dataGrid.Visibility = ViewStates.Gone;
                _sfBusyIndicator.Visibility = ViewStates.Visible;
                _sfBusyIndicator.IsBusy = true;

                // The phasor support level and angle unit are fetched only on the first start;
                // later starts reuse the stored values.
                if (_msrPrmList == null)
                {
                    _phasorSupportedPrmsEnum = await FENROBEXApplication.Instance.GeneralConnectionGateway.IsSupportSinglePhasorAngPrm(_compGuid);
                    if (_phasorSupportedPrmsEnum == PhasorPrmsEnum.PureAndG5Phasor && (_msrPrmType == SecondarySelectionType.PhasorCurrents ||
                          _msrPrmType == SecondarySelectionType.PhasorNormalizeCurrents))
                    {
                        _isTemporarilyAddVoltFirstPhaseMsrPrm = true;
                    }
                    else
                    {
                        _isTemporarilyAddVoltFirstPhaseMsrPrm = false;
                    }

                    // With MAX_REQUEST_ATTEMPTS = 2 the query runs at most twice; if both fail,
                    // _isAngleInDegree still holds the second failed reply's value.
                    for (int numOfAttempts = 0; numOfAttempts < MAX_REQUEST_ATTEMPTS; numOfAttempts++)
                    {
                        var angleInDegreeResult = await FENROBEXApplication.Instance.GeneralConnectionGateway.IsAngleInDegree(_compGuid);
                        _isAngleInDegree = angleInDegreeResult.Item2;
                        if (angleInDegreeResult.Item1 == PQZStatus.OK)
                        {
                            break;
                        }
                    }
                }
                _msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, _phasorSupportedPrmsEnum, HarmonicPrmSelectionType.All);
                // When the gateway already asks for a rebuild, the first draw is left to the loop,
                // which skips its delay for that flag and rebuilds at once.
                if (!_generalConnectionGateway.IsNeedToUpdatePhasorChart)
                {
                    await UpdateChartAndGrid();
                }
                _chart.Visibility = ViewStates.Visible;
                _dataGrid.Visibility = ViewStates.Visible;
                _sfBusyIndicator.Visibility = ViewStates.Gone;
                _sfBusyIndicator.IsBusy = false;

                // Not awaited: the loop runs on the thread pool and posts its view changes back to
                // the UI thread.
                Task.Run(RefreshRealDataPrmsScreenPeriodically);
            }
            else
            {
                // Makes the running loop skip its delay and rebuild the chart for the current
                // feeder.
                _generalConnectionGateway.IsNeedToUpdatePhasorChart = true;
            }
        }

        /// <summary>
        /// Rebuilds the chart series and refreshes the grid, then clears both unless the data
        /// arrived with OK status for a selection type that has data. Failures are shown in a
        /// snackbar whose arguments depend on device versus service connection.
        /// </summary>
        private async Task UpdateChartAndGrid()
        {
            // Stays true, so data is cleared, unless a branch below sees an OK result for a
            // selected electrical type.
            bool isNeedToClearChartAndGridData = true;
            Tuple<PQZStatus, List<float>> result = null;

            // Feeder ID 0 means no feeder: the page shows FeederNotFound, empties the grid and
            // series, and restores the views that OnStart or the loop hid.
            if (_feederID == 0) // There are no feeders to show, so clear all data.
            {
                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                   View, PQZStatus.FeederNotFound, -1, ConnectionEnum.ServiceConnected);
                ClearData();
                _chart.Visibility = ViewStates.Visible;
                _dataGrid.Visibility = ViewStates.Visible;
                _sfBusyIndicator.Visibility = ViewStates.Gone;
                _sfBusyIndicator.IsBusy = false;
                return;
            }

            // The normalized branches pass _isDataValid to the grid, while the plain branch always
            // passes true.
            if (_isNormalize)
            {
                if (!_isConnectedToDevice)
                {
                    // Service connection: errors are reported with -1 and ServiceConnected.
                    result = await CreatePlotModelPhasorSeries(_compGuid, _msrPrmList, _phasorSupportedPrmsEnum, _isNormalize,
                        _chart);
                    DataGridUtils.RefreshPhasorGrid(_compGuid, _msrPrmList, result.Item2,
                        _gridRowList, _isNormalize, _isDataValid);

                    if (result.Item1 == PQZStatus.OK)
                    {
                        isNeedToClearChartAndGridData = false;
                    }

                    // For the two "not selected electrical" types no error is shown and the data
                    // is always cleared, even when the status was OK.
                    if (_msrPrmType != SecondarySelectionType.PhasorNotSelectedElectrical &&
                        _msrPrmType != SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
                    {
                        if (result != null && result.Item1 != PQZStatus.OK)
                        {
                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                View, result.Item1, -1, ConnectionEnum.ServiceConnected);
                        }
                    }
                    else
                    {
                        isNeedToClearChartAndGridData = true;
                    }
                }
                else
                {
                    // Device connection: errors are reported with 0 and DeviceConnected.
                    result = await CreatePlotModelPhasorSeries(_compGuid, _msrPrmList, _phasorSupportedPrmsEnum, _isNormalize, _chart);
                    DataGridUtils.RefreshPhasorGrid(_compGuid, _msrPrmList, result.Item2,
                        _gridRowList, _isNormalize, _isDataValid);

                    if (result.Item1 == PQZStatus.OK)
                    {
                        isNeedToClearChartAndGridData = false;
                    }

                    if (_msrPrmType != SecondarySelectionType.PhasorNotSelectedElectrical &&
                        _msrPrmType != SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
                    {
                        if (result != null && result.Item1 != PQZStatus.OK)
                        {
                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                View, result.Item1, 0, ConnectionEnum.DeviceConnected);
                        }
                    }
                    else
                    {
                        isNeedToClearChartAndGridData = true;
                    }
                }
            }
            else
            {
                // Non-normalized view: the snackbar arguments follow the current connection type.
                result = await CreatePlotModelPhasorSeries(_compGuid, _msrPrmList, _phasorSupportedPrmsEnum, _isNormalize, _chart);
                DataGridUtils.RefreshPhasorGrid(_compGuid, _msrPrmList, result.Item2,
                    _gridRowList, _isNormalize, true);
                if (_msrPrmType != SecondarySelectionType.PhasorNotSelectedElectrical &&
                        _msrPrmType != SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
                {
                    if (result.Item1 != PQZStatus.OK)
                    {
                        if (_isConnectedToDevice)
                        {
                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                View, result.Item1, 0, ConnectionEnum.DeviceConnected);
                        }
                        else
                        {
                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                View, result.Item1, -1, ConnectionEnum.ServiceConnected);
                        }
                    }
                    else
                    {
                        isNeedToClearChartAndGridData = false;
                    }
                }
            }


            // Only one clear is done here, after whichever branch ran.
            if (isNeedToClearChartAndGridData)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Turns per-phase nominals into per-group maxima: every voltage key gets the largest
        /// voltage nominal and every current key the largest current nominal. For example Ua=230,
        /// Ub=240, IA=5 gives Ua=240, Ub=240, IA=5. Keys outside both groups are left out of the
        /// new map.
        /// </summary>
        private void UpdatePhaseToNominalMap()
        {
            // Start at float.MinValue so the first value of each group always replaces it.
            var maxFirstPhasorPhasePrmVal = float.MinValue;
            var maxSecondPhasorPhasePrmVal = float.MinValue;
            foreach (var entry in _phaseToNominalValMap)
            {
                var step = entry.Key;
                switch (step)
                {
                    case PhaseMeasurementEnum.Ua:
                    case PhaseMeasurementEnum.Ub:
                    case PhaseMeasurementEnum.Uc:
                    case PhaseMeasurementEnum.Uab:
                    case PhaseMeasurementEnum.Ubc:
                    case PhaseMeasurementEnum.Uca:
                    case PhaseMeasurementEnum.Un:
                        if (maxFirstPhasorPhasePrmVal < entry.Value)
                        {
                            maxFirstPhasorPhasePrmVal = entry.Value;
                        }
                        break;
                    case PhaseMeasurementEnum.IA:
                    case PhaseMeasurementEnum.IB:
                    case PhaseMeasurementEnum.IC:
                    case PhaseMeasurementEnum.Iab:
                    case PhaseMeasurementEnum.Ibc:
                    case PhaseMeasurementEnum.Ica:
                    case PhaseMeasurementEnum.IN:
                        if (maxSecondPhasorPhasePrmVal < entry.Value)
                        {
                            maxSecondPhasorPhasePrmVal = entry.Value;
                        }
                        break;
                }
            }

            // A new dictionary is assigned rather than the old one changed, so a reader holding
            // the old map sees no partial update.
            _phaseToNominalMaxValMap = new Dictionary<PhaseMeasurementEnum, float>();
            foreach (var entry in _phaseToNominalValMap)
            {
                var step = entry.Key;
                switch (step)
                {
                    case PhaseMeasurementEnum.Ua:
                    case PhaseMeasurementEnum.Ub:
                    case PhaseMeasurementEnum.Uc:
                    case PhaseMeasurementEnum.Uab:
                    case PhaseMeasurementEnum.Ubc:
                    case PhaseMeasurementEnum.Uca:
                    case PhaseMeasurementEnum.Un:
                        _phaseToNominalMaxValMap[step] = maxFirstPhasorPhasePrmVal;
                        break;
                    case PhaseMeasurementEnum.IA:
                    case PhaseMeasurementEnum.IB:
                    case PhaseMeasurementEnum.IC:
                    case PhaseMeasurementEnum.Iab:
                    case PhaseMeasurementEnum.Ibc:
                    case PhaseMeasurementEnum.Ica:
                    case PhaseMeasurementEnum.IN:
                        _phaseToNominalMaxValMap[step] = maxSecondPhasorPhasePrmVal;
                        break;
                }
            }

        }

        /// <summary>
        /// Clearing the flag ends the refresh loop after its current pass; it does not cancel a
        /// pending delay.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();

            _isNeedRefreshScreen = false;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Detaches the grid from the layout so that a later view can add it to its own layout.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            RemoveGridTablesFromLayout();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        /// <summary>
        /// Stores the phasor support level (as a short) and the grid validity under fixed keys.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutShort("phasorAngSinglePrm", (short)_phasorSupportedPrmsEnum);
            savedInstanceState.PutBoolean("gridValidity", _isDataValid);

            base.OnSaveInstanceState(savedInstanceState);
        }


        /// <summary>
        /// Background loop. Each pass waits DATA_REFRESH_TIME_CYCLE, skips hidden pages, and then
        /// either updates the existing series and grid in place or rebuilds everything for the
        /// current feeder and topology. It runs until OnStop clears _isNeedRefreshScreen, then
        /// marks itself as no longer running.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            int refreshCounter = 0;
            // True from posting a rebuild until that rebuild finishes on the UI thread; meanwhile
            // passes do nothing and the counter does not advance.
            bool isCurrentlyBuildingChart = false;
            while (_isNeedRefreshScreen)
            {
                // A pending rebuild request skips both the delay and the visibility check, so the
                // rebuild happens on this pass.
                if (!_generalConnectionGateway.IsNeedToUpdatePhasorChart)
                {
                    // ConfigureAwait(false) keeps the loop on pool threads, which is why every
                    // view change below goes through RunOnUiThread.
                    await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(false);

                    if (!_userVisibleHint)
                    {
                        continue;
                    }
                }

                try
                {
                    if (!isCurrentlyBuildingChart)
                    {
                        // In-place update unless the counter has reached
                        // _numOfCounterToCallBuildLayout or a rebuild is requested. For example,
                        // with a target of 30 the counter runs 1 to 29 between rebuilds, giving 29
                        // light updates of about 4 s each.
                        if (refreshCounter != _numOfCounterToCallBuildLayout && !_generalConnectionGateway.IsNeedToUpdatePhasorChart)
                        {
                            // The final true tells the helper this is an in-place refresh of
                            // existing series; CreatePlotModelPhasorSeries passes false when it
                            // builds new ones.
                            var prmValues = await DataGridUtils.RefreshPhasorChart(_compGuid, _myChart, _feederID, _topology, _msrPrmList, _seriesDataSourceList,
                                _phasorSupportedPrmsEnum, _isAngleInDegree, _phaseToNominalMaxValMap, _isNormalize, _isTemporarilyAddVoltFirstPhaseMsrPrm,
                                 true, _minDataVal, _msrPrmType);

                            DataGridUtils.RefreshPhasorGrid(_compGuid, _msrPrmList, prmValues.Item3,
                                        _gridRowList, _isNormalize, true);

                            // The minimum is truncated to an int; CreatePlotModelPhasorSeries
                            // later compares it with 20.
                            _minDataVal = (int)prmValues.Item5;

                            if (prmValues.Item1 != PQZStatus.OK)
                            {
                                // The gateway decides whether status snackbars are shown for
                                // periodic updates; the grid is marked invalid either way.
                                if (_generalConnectionGateway.IsNeedToShowPhasorChartStatus)
                                {
                                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity,
                                        View, prmValues.Item1, -1, ConnectionEnum.ServiceConnected);
                                }
                                _isDataValid = false;
                            }
                        }
                        else
                        {
                            // The request flag is cleared before the rebuild starts, so a new
                            // request made during the rebuild causes one more rebuild afterwards.
                            _generalConnectionGateway.IsNeedToUpdatePhasorChart = false;

                            Activity.RunOnUiThread(() =>
                            {
                                _chart.Visibility = ViewStates.Gone;
                                _dataGrid.Visibility = ViewStates.Gone;
                                _sfBusyIndicator.Visibility = ViewStates.Visible;
                                _sfBusyIndicator.IsBusy = true;
                            });


                            TopologyEnum topologyType;
                            bool isFeederExistInDevice = false;
                            // With a device connection the feeder comes from the device gateway
                            // and its topology from the device's map; otherwise the stored feeder
                            // is looked up in the current component's electrical map.
                            if (_isConnectedToDevice)
                            {
                                _feederID = _deviceConnectionGateway.CurFeederID;
                                isFeederExistInDevice = _deviceConnectionGateway.FeederToTopologyMAP.TryGetValue(_feederID, out topologyType);
                            }
                            else
                            {
                                isFeederExistInDevice = FENROBEXApplication.Instance.CurComp.SysElectricalMap.TryGetTopologyByFeeder(_feederID, out topologyType);
                            }

                            if (isFeederExistInDevice)
                            {
                                _isDataValid = true;
                                // On a topology change the grid, its rows and the parameter list
                                // are rebuilt on the UI thread. This work is posted before the
                                // chart rebuild below, so the rebuild reads the new grid and list.
                                if (_topology != topologyType)
                                {

                                    Activity.RunOnUiThread(() =>
                                    {
                                        RemoveGridTablesFromLayout();
                                        _topology = topologyType;
                                        _dataGrid = DataGridUtils.GetDataTable(Activity, _msrPrmType, _isDifferentialCurrentExist, _topology);
                                        _gridRowList = DataGridUtils.AddGridRows(_dataGrid, _feederID, _isDifferentialCurrentExist, _topology, _msrPrmType);
                                        _msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, _phasorSupportedPrmsEnum, HarmonicPrmSelectionType.All);
                                        AddGridTablesToLayout();
                                    });
                                }
                                else
                                {
                                    _msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, _phasorSupportedPrmsEnum, HarmonicPrmSelectionType.All);
                                }
                                // Activity is null once the page is detached, so no rebuild is
                                // posted then and the flag stays false.
                                if (Activity != null)
                                {
                                    isCurrentlyBuildingChart = true;
                                    Activity.RunOnUiThread(async () =>
                                    {
                                        await UpdateChartAndGrid();
                                        isCurrentlyBuildingChart = false;
                                    });
                                }

                            }
                            else
                            {
                                // Unknown feeder: the grid and series are cleared, and the page
                                // reports FeederNotFound through the service-connection form.
                                _isDataValid = false;
                                ClearData();
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(UserVisibleHint, _generalConnectionGateway,
                                    FRAGMENT_SNACK_BAR_NUM, Activity, View, PQZStatus.FeederNotFound, -1, ConnectionEnum.ServiceConnected);
                            }

                            // Posted after the rebuild, so it runs once the rebuild reaches its
                            // first await, not after the rebuild finishes.
                            Activity.RunOnUiThread(() =>
                            {
                                _chart.Visibility = ViewStates.Visible;
                                _dataGrid.Visibility = ViewStates.Visible;
                                _sfBusyIndicator.Visibility = ViewStates.Gone;
                                _sfBusyIndicator.IsBusy = false;
                            });
                            // Set to 0 here and raised to 1 just below, so counting toward the
                            // next full rebuild starts at 1.
                            refreshCounter = 0;
                        }


                        refreshCounter++;
                    }
                }
                catch (Exception)
                {
                    // Any failure in a pass empties the grid and series, and the loop goes on with
                    // the next pass.
                    ClearData();
                }
            }
            // Lets the next OnStart start a new loop.
            _isInRefreshScreen = false;
        }

        /// <summary>
        /// Posts a UI-thread job that empties every grid row and every series collection; nothing
        /// happens when the page has no Activity or no rows yet.
        /// </summary>
        private void ClearData()
        {
            if (Activity != null && _gridRowList != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    foreach (var curRow in _gridRowList)
                    {
                        curRow.ClearRowData();
                    }
                    if (_seriesDataSourceList != null)
                    {
                        foreach (var curSeries in _seriesDataSourceList)
                        {
                            curSeries.Clear();
                        }
                    }

                });
            }

        }

        /// <summary>
        /// Adds the current _dataGrid, centered with a 10-pixel top margin and wrap-content size,
        /// to the layout above the chart.
        /// </summary>
        private void AddGridTablesToLayout()
        {
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

            layoutParams.SetMargins(0, 10, 0, 0);
            layoutParams.Gravity = GravityFlags.Center;

            _linearLayout.AddView(_dataGrid, layoutParams);
        }

        private void RemoveGridTablesFromLayout()
        {
            _linearLayout.RemoveView(_dataGrid);
        }

        /// <summary>
        /// Rebuilds the polar chart from scratch, with one series for each measured parameter (or
        /// each pair) and a fixed 0–360° angle axis. It fills the series through RefreshPhasorChart
        /// and sets the amplitude axis title and minimum from the result. It returns the status and
        /// the values for the grid.
        /// </summary>
        public async Task<Tuple<PQZStatus, List<float>>> CreatePlotModelPhasorSeries(Guid compGuid, List<MeasurementParameterBase> msrPrmList,
            PhasorPrmsEnum phasorSupportedPrmsEnum, bool isNormalize, Com.Syncfusion.Charts.SfChart chart)
        {
            chart.SetBackgroundColor(Color.White);

            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
            chart.Legend.DockPosition = ChartDock.Bottom;
            chart.Legend.Orientation = ChartOrientation.Vertical;
            chart.Legend.ToggleSeriesVisibility = false;
            chart.ColorModel.ColorPalette = ChartColorPalette.Natural;
            // Zoom, pan and double tap are turned off, so the chart stays at its fixed 0–360°
            // view.
            chart.Behaviors.Clear();
            chart.Behaviors.Add(new ChartZoomPanBehavior
            {
                DoubleTapEnabled = false,
                ScrollingEnabled = false,
                ZoomingEnabled = false
            });

            var axisX = new NumericalAxis();
            axisX.Title.Text = "Angles";

            // Inverted angle axis from 0 to 360 with labels every 45°, relabelled by
            // PrimaryAxis_LabelCreated.
            axisX.Maximum = 360;
            axisX.Minimum = 0;
            axisX.Inversed = true;
            axisX.Interval = 45;
            axisX.PolarAngle = ChartPolarAngle.Rotate0;
            chart.PrimaryAxis = axisX;
            axisX.LabelCreated += PrimaryAxis_LabelCreated;

            // New collections each rebuild; the loop's in-place refreshes fill these until the
            // next rebuild.
            _seriesDataSourceList = new List<ObservableCollection<PhasorPoint>>();

            PolarSeries series = null;
            short count = 0;
            List<PolarSeries> polarSeriesList = new List<PolarSeries>();

            // When the component supports phasor angle parameters, only every second entry starts
            // a series. For example 6 parameters give series for i = 0, 2 and 4, so 3 series;
            // unsupported gives 6.
            int tempInterval = 1;
            if (_phasorSupportedPrmsEnum != PhasorPrmsEnum.UnsupportedPrms)
            {
                tempInterval = 2;
            }

            // Three-phase layouts: the first three series are areas in palette colors 0–2 with the
            // series icon; later ones are thick diamond-marked series whose color index is count %
            // 6, so the 4th series uses color 3 and the 7th wraps to 0.
            if (_topology == TopologyEnum.WYE || _topology == TopologyEnum.DELTA || _topology == TopologyEnum.Unknown)
            {
                for (int i = 0; i < msrPrmList.Count; i += tempInterval)
                {
                    if (count < 3)
                    {
                        series = new PolarSeries
                        {
                            Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[count]),
                            LegendIcon = ChartLegendIcon.SeriesType,
                            TooltipEnabled = false,

                            DrawType = PolarChartDrawType.Area,
                            Closed = false,
                            Alpha = 0.6f,
                            XBindingPath = "Phase",
                            YBindingPath = "Amplitude",
                        };
                    }
                    else
                    {
                        series = new PolarSeries
                        {
                            Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[count % 6]),
                            LegendIcon = ChartLegendIcon.Diamond,
                            TooltipEnabled = false,

                            DrawType = PolarChartDrawType.Area,
                            Closed = false,
                            Alpha = 0.6f,
                            StrokeWidth = 6,
                            XBindingPath = "Phase",
                            YBindingPath = "Amplitude",
                        };

                    }
                    _seriesDataSourceList.Add(new ObservableCollection<PhasorPoint>());
                    polarSeriesList.Add(series);
                    count++;
                }
            }
            else
            {
                // Other topologies: the first series uses color 0, and every later series uses
                // color 3 with a diamond icon.
                for (int i = 0; i < msrPrmList.Count; i += tempInterval)
                {

                    if (count < 1)
                    {
                        series = new PolarSeries
                        {
                            Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[count]),
                            LegendIcon = ChartLegendIcon.SeriesType,
                            TooltipEnabled = false,

                            DrawType = PolarChartDrawType.Area,
                            Closed = false,
                            Alpha = 0.6f,
                            XBindingPath = "Phase",
                            YBindingPath = "Amplitude",
                        };
                    }
                    else
                    {
                        series = new PolarSeries
                        {
                            Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]),
                            LegendIcon = ChartLegendIcon.Diamond,
                            TooltipEnabled = false,

                            DrawType = PolarChartDrawType.Area,
                            Closed = false,
                            Alpha = 0.6f,
                            StrokeWidth = 6,
                            XBindingPath = "Phase",
                            YBindingPath = "Amplitude",
                        };

                    }
                    _seriesDataSourceList.Add(new ObservableCollection<PhasorPoint>());
                    polarSeriesList.Add(series);
                    count++;
                }
            }

            // Run on the thread pool with false for the in-place flag; the result gives status
            // (Item1), a label per series (Item2), grid values (Item3), axis title (Item4) and
            // minimum value (Item5).
            var plotModelResult = await Task.Run(() => DataGridUtils.RefreshPhasorChart(compGuid, _myChart, _feederID, _topology, msrPrmList, _seriesDataSourceList,
                _phasorSupportedPrmsEnum, _isAngleInDegree, _phaseToNominalMaxValMap, isNormalize, _isTemporarilyAddVoltFirstPhaseMsrPrm, false, _minDataVal, _msrPrmType));

            _chart.Series.Clear();
            _minDataVal = (int)plotModelResult.Item5;
            for (int i = 0; i < polarSeriesList.Count; i++)
            {
                // Labels are read by series index, so the helper must return at least one label
                // per series built above.
                polarSeriesList[i].Label = plotModelResult.Item2[i];
                polarSeriesList[i].ItemsSource = _seriesDataSourceList[i];
                _chart.Series.Add(polarSeriesList[i]);
            }



            var axisY = new NumericalAxis();

            // Views that mix voltages and currents get no amplitude title, since one title cannot
            // cover both.
            if (_msrPrmType != SecondarySelectionType.PhasorVoltageAndCurrents && _msrPrmType != SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
            {
                _axisYTitle = plotModelResult.Item4;
            }
            else
            {
                _axisYTitle = "";
            }

            axisY.Title.Text = _axisYTitle;

            // Below 20 the amplitude axis starts at zero; above that the chart chooses its own
            // minimum.
            if (_minDataVal < 20)
            {
                axisY.Minimum = 0;
            }

            chart.SecondaryAxis = axisY;



            return new Tuple<PQZStatus, List<float>>(plotModelResult.Item1, plotModelResult.Item3);
        }

        /// <summary>
        /// Rewrites each angle label as a whole number followed by a degree sign, first removing a
        /// degree sign the label may already end with. For example "90°" and "90" both become
        /// "90°". Int32.Parse throws if the rest is not an integer.
        /// </summary>
        private void PrimaryAxis_LabelCreated(object sender, ChartAxis.LabelCreatedEventArgs e)
        {
            var content = e.AxisLabel.LabelContent.ToString();
            var lastCharIndex = content.Length - 1;
            if (content[lastCharIndex] == 176)
            {
                content = content.Remove(lastCharIndex);
            }

            int parseRes = Int32.Parse(content);
            e.AxisLabel.LabelContent = parseRes.ToString() + "°";
        }
    }
}
