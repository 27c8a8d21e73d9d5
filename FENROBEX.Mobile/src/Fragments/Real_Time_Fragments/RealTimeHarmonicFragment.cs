/*
 * Shows live harmonic measurements for one feeder as a Syncfusion column chart and keeps it
 * updated. OnStart picks the harmonic range, builds the series once through
 * CreatePlotModelBarSeries, then starts RefreshRealDataPrmsScreenPeriodically on a worker thread.
 * That loop refreshes the bound point collections every few seconds through
 * DataGridUtils.RefreshHarmonicChart. When a counter comes round, or when the shared gateway's
 * IsNeedToUpdateHarmonicChart flag is set, it looks up the feeder topology again and rebuilds the
 * series on the UI thread. The _isNeedRefreshScreen and _isInRefreshScreen flags are set by
 * OnStart and OnStop and read by the loop, so OnStart starts a new loop only when none is marked
 * running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Com.Syncfusion.Charts;
using Com.Syncfusion.Sfbusyindicator;
using Google.Android.Material.Snackbar;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;

namespace FENROBEX.Mobile.Fragments.Real_Time_Fragments
{
    public class RealTimeHarmonicFragment : RealTimeFragmentPage
    {
        /// <summary>
        /// Identifies this fragment's snackbars to
        /// FENROBEXApplication.ShowSnackbarIfFragmentVisible.
        /// </summary>
        private const int FRAGMENT_SNACK_BAR_NUM = 2;
        /// <summary>
        /// Delay between two passes of the refresh loop when no rebuild has been requested through
        /// the gateway flag.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(4);
        private readonly TimeSpan PRMS_REFRESH_TIME_CYCLE = TimeSpan.FromMinutes(2);
        private Guid _compGuid;
        private View _view;
        /// <summary>
        /// True from the moment OnStart launches the refresh loop until that loop exits; OnStart
        /// reads it to avoid starting a second loop.
        /// </summary>
        private bool _isInRefreshScreen;
        /// <summary>
        /// Keeps the refresh loop going; OnStart sets it and OnStop clears it, so the loop leaves
        /// after its current pass.
        /// </summary>
        private bool _isNeedRefreshScreen = false;
        /// <summary>
        /// Number of loop passes between full chart rebuilds; the loop compares its refreshCounter
        /// against this value.
        /// </summary>
        private int _numOfCounterToCallBuildLayout;
        private SecondarySelectionType _msrPrmType;
        private HarmonicPrmSelectionType _harmonicPrmSelectionType;
        private SfBusyIndicator _sfBusyIndicator;
        private uint _feederID;
        private TopologyEnum _topology;
        private HashSet<MeasurementParameterBase> _msrPrmSet;
        private List<MeasurementParameterBase> _msrPrmList;
        private LinearLayout _linearLayout;
        private SfChart _chart;
        private MyChart _myChart;
        private short _minHarmonicNum;
        /// <summary>
        /// One point collection per chart series, bound as that series' ItemsSource;
        /// CreatePlotModelBarSeries replaces the list, and RefreshHarmonicChart fills the
        /// collections in place.
        /// </summary>
        private List<ObservableCollection<LineDataPoint>> _seriesDataSourceList;
        private string _axisYTitle;
        private bool _isConnectedToDevice;
        private DeviceConnectionGateway _deviceConnectionGateway;
        private CoordinatorLayout _msgLayout;
        private ConnectionGateway _generalConnectionGateway;
        private bool _userVisibleHint;
        private Snackbar _snackbar;
        private NestedScrollView _nestedScrollView;
        private short _maxHarmonic;
        private bool _isDifferentialCurrentExist;

        /// <summary>
        /// Packs both selection types as shorts into the fragment's Arguments bundle, so Android
        /// can recreate the fragment with the same arguments.
        /// </summary>
        public static RealTimeHarmonicFragment NewInstance(SecondarySelectionType secondarySelectionType,
            HarmonicPrmSelectionType harmonicPrmSelectionType)
        {
            RealTimeHarmonicFragment fragment = new RealTimeHarmonicFragment();
            Bundle b = new Bundle();
            b.PutShort("gridType", (short)secondarySelectionType);
            b.PutShort("harmonicCheckBoxSelectionType", (short)harmonicPrmSelectionType);
            fragment.Arguments = b;

            return fragment;
        }

        public override bool UserVisibleHint
        {
            get
            {
                return _userVisibleHint;
            }
            // Dismisses any snackbar this fragment showed as soon as it becomes hidden, so a
            // message does not stay over a neighbouring page.
            set
            {
                _userVisibleHint = value;
                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The busy indicator starts visible and spinning, and stays that way until the first
            // chart build in OnStart hides it.
            _view = inflater.Inflate(Resource.Layout.realTimeHarmonic, container, false);
            _sfBusyIndicator = _view.FindViewById<SfBusyIndicator>(Resource.Id.sfBusyIndicatorSpectrum);
            _sfBusyIndicator.TextColor = new Color(ContextCompat.GetColor(Activity, Resource.Color.blue));
            _sfBusyIndicator.AnimationType = Com.Syncfusion.Sfbusyindicator.Enums.AnimationTypes.SlicedCircle;
            _sfBusyIndicator.Visibility = ViewStates.Visible;
            _sfBusyIndicator.IsBusy = true;
            _sfBusyIndicator.Title = "";


            _chart = _view.FindViewById<SfChart>(Resource.Id.realtimeBarChart);
            _myChart = new MyChart(_chart);
            LinearLayout.LayoutParams _chartLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            _chartLayoutParams.Gravity = GravityFlags.Center;

            return _view;
        }


        public override async void OnStart()
        {
            base.OnStart();

            // Set before the running check so that a loop still alive from an earlier start keeps
            // going instead of exiting on its next pass.
            _isNeedRefreshScreen = true;
            InvokeOnMainThread.Context = Activity;

            if (!_isInRefreshScreen)
            {
                _isInRefreshScreen = true;

                // Hides the chart behind the busy indicator while the first build runs.
                _chart.Visibility = ViewStates.Gone;
                _sfBusyIndicator.Visibility = ViewStates.Visible;
                _sfBusyIndicator.IsBusy = true;

                _maxHarmonic = 25;

                // Plain harmonic voltage and current views start at harmonic 1. Otherwise Odd
                // starts at 3 and every other selection starts at 2.
                if (_msrPrmType == SecondarySelectionType.HarmonicVoltage || _msrPrmType == SecondarySelectionType.HarmonicCurrents)
                {
                    _minHarmonicNum = 1;
                }
                else if (_harmonicPrmSelectionType == HarmonicPrmSelectionType.Odd)
                {
                    _minHarmonicNum = 3;
                }
                else
                {
                    _minHarmonicNum = 2;
                }

                if (_harmonicPrmSelectionType == HarmonicPrmSelectionType.Even)
                    _maxHarmonic = _maxHarmonic--;

                PQZStatus retVal = PQZStatus.OK;
                // Builds the chart only when no rebuild has been requested through the gateway or
                // when no series exist yet. Otherwise the refresh loop does the rebuild on its
                // first pass, because the flag makes it skip the delay.
                if (!_generalConnectionGateway.IsNeedToUpdateHarmonicChart || _seriesDataSourceList == null)
                {
                    // A feeder ID of zero is reported as a format error and no chart is built.
                    if (_feederID != 0)
                    {
                        retVal = await CreatePlotModelBarSeries(_compGuid, _msrPrmSet, _minHarmonicNum, 25, 1, _myChart, _harmonicPrmSelectionType);
                    }
                    else
                    {
                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, PQZStatus.FormatError_FeederID, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                    }
                }

                _sfBusyIndicator.Visibility = ViewStates.Gone;
                _sfBusyIndicator.IsBusy = false;
                _chart.Visibility = ViewStates.Visible;

                if (retVal != PQZStatus.OK)
                {
                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, retVal, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                }
                // The loop runs on a pool thread and is not awaited, so OnStart returns once the
                // first build is done.
                Task.Run(() => RefreshRealDataPrmsScreenPeriodically());
            }
            else
            {
                // A loop from an earlier start is still running, so it is only asked to rebuild
                // the chart on its next pass.
                _generalConnectionGateway.IsNeedToUpdateHarmonicChart = true;
            }
        }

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

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

        #region [PRIVATE METHOD]

        /// <summary>
        /// Each pass either refreshes the existing series or rebuilds them. The counter starts at 0
        /// and is compared with _numOfCounterToCallBuildLayout. If that field held 3, passes 1 to 3
        /// would refresh, pass 4 would rebuild and reset the counter, and every fourth pass after
        /// that would rebuild again.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            int refreshCounter = 0;
            bool isCurrentlyBuildingChart = false;
            while (_isNeedRefreshScreen)
            {
                // When a rebuild was requested, the delay and the visibility check are skipped so
                // the rebuild happens at once. Otherwise a hidden fragment waits without touching
                // the chart.
                if (!_generalConnectionGateway.IsNeedToUpdateHarmonicChart)
                {
                    await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(false);
                    if (!_userVisibleHint)
                    {
                        continue;
                    }
                }
                try
                {
                    // Skips the whole pass while a rebuild posted to the UI thread has not
                    // finished, so the series lists are not refreshed while they are being
                    // replaced.
                    if (!isCurrentlyBuildingChart)
                    {
                        if (refreshCounter != _numOfCounterToCallBuildLayout && !_generalConnectionGateway.IsNeedToUpdateHarmonicChart)
                        {
                            // Refreshes harmonics 1 to 25 into the existing collections; the
                            // snackbar is shown only when the gateway asks for harmonic status
                            // messages.
                            var retVal = await DataGridUtils.RefreshHarmonicChart(_compGuid, _myChart, _msrPrmSet, _seriesDataSourceList, 1, 25, true, _msrPrmType, _harmonicPrmSelectionType);

                            if (_generalConnectionGateway.IsNeedToShowHarmonicChartStatus)
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, retVal.Item1, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                            }
                        }
                        else
                        {
                            // Cleared first so that a rebuild happens once per request rather than
                            // on every following pass.
                            _generalConnectionGateway.IsNeedToUpdateHarmonicChart = false;
                            Activity.RunOnUiThread(() =>
                            {
                                _chart.Visibility = ViewStates.Gone;
                                _sfBusyIndicator.Visibility = ViewStates.Visible;
                                _sfBusyIndicator.IsBusy = true;
                            });

                            TopologyEnum curTopology;
                            bool _isTopologyExist = false;
                            // The current feeder comes from the device gateway when connected to a
                            // device. Otherwise the stored _feederID is looked up in the current
                            // component's electrical map.
                            if (_isConnectedToDevice)
                            {
                                _feederID = _deviceConnectionGateway.CurFeederID;
                                _isTopologyExist = _deviceConnectionGateway.FeederToTopologyMAP.TryGetValue(_feederID, out curTopology);
                            }
                            else
                            {
                                _isTopologyExist = FENROBEXApplication.Instance.CurComp.SysElectricalMap.TryGetTopologyByFeeder(_feederID, out curTopology);
                            }

                            if (_isTopologyExist)
                            {
                                if (_topology != curTopology)
                                {
                                    _topology = curTopology;
                                }
                                // Parameters are fetched for all harmonics; the odd or even
                                // selection is applied later, when the series are built and
                                // refreshed.
                                this._msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, PhasorPrmsEnum.PhasorSeperated,
               HarmonicPrmSelectionType.All);

                                this._msrPrmSet = new HashSet<MeasurementParameterBase>(_msrPrmList);

                                // Set before posting the rebuild and cleared at the end of the
                                // UI-thread lambda. RunOnUiThread returns at once, so this flag is
                                // what holds the loop back meanwhile.
                                isCurrentlyBuildingChart = true;

                                if (Activity != null)
                                {
                                    Activity.RunOnUiThread(async () =>
                                    {
                                        PQZStatus retVal = await CreatePlotModelBarSeries(_compGuid, _msrPrmSet, _minHarmonicNum, 25, 1, _myChart, _harmonicPrmSelectionType);

                                        _sfBusyIndicator.Visibility = ViewStates.Gone;
                                        _sfBusyIndicator.IsBusy = false;
                                        _chart.Visibility = ViewStates.Visible;

                                        if (retVal != PQZStatus.OK)
                                        {
                                            // Empties the series on a failed rebuild, so old
                                            // points are not shown under the new error message.
                                            ClearData();
                                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, retVal, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                                        }

                                        isCurrentlyBuildingChart = false;
                                    });
                                }
                            }
                            else
                            {
                                // An unknown feeder is reported with the connection kind in use; a
                                // zero feeder ID is reported as a format error instead.
                                if (_feederID != 0)
                                {
                                    if (_isConnectedToDevice)
                                    {
                                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, PQZStatus.CommunicationError_Feeder_No_Exist_In_Topology_Map, Snackbar.LengthShort, ConnectionEnum.DeviceConnected);
                                    }
                                    else
                                    {
                                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, PQZStatus.CommunicationError_Feeder_No_Exist_In_Topology_Map, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                                    }
                                }
                                else
                                {
                                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, PQZStatus.FormatError_FeederID, Snackbar.LengthShort, ConnectionEnum.ServiceConnected);
                                }

                                ClearData();
                            }

                            // Reset to 0 and then raised to 1 below, so the next rebuild comes a
                            // full _numOfCounterToCallBuildLayout passes later.
                            refreshCounter = 0;
                        }

                        refreshCounter++;
                    }
                }
                catch (Exception)
                {
                    ClearData();
                }
            }

            // Marks the loop as finished so that the next OnStart can launch a new one.
            _isInRefreshScreen = false;
        }

        /// <summary>
        /// Empties every series' points without removing the series. This runs on the UI thread
        /// because the collections are bound to the chart, and it does nothing when the fragment is
        /// detached or no series exist yet.
        /// </summary>
        private void ClearData()
        {
            if (Activity != null && _seriesDataSourceList != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    foreach (var collection in _seriesDataSourceList)
                    {
                        collection.Clear();
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the chart's legend, zoom behaviour, axes and series, then fills them with a
        /// first data fetch. The series count comes from the harmonic range. With min 1 and max 25
        /// under All, 24 + 1 = 25 harmonics per series. With Odd, min 3 and max 25, ceil(22 / 2) +
        /// 1 = 12.
        /// </summary>
        public async Task<PQZStatus> CreatePlotModelBarSeries(Guid compGuid, HashSet<MeasurementParameterBase> msrPrmSet,
            short minHarmonicNum, short maxHarmonicNum, short quantityNum, MyChart myChart, HarmonicPrmSelectionType harmonicPrmSelectionType)
        {
            SfChart chart = myChart.Chart;
            chart.SetBackgroundColor(Color.White);

            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
            chart.Legend.DockPosition = ChartDock.Right;
            chart.Legend.ToggleSeriesVisibility = true;

            chart.ColorModel.ColorPalette = ChartColorPalette.Custom;

            // Clears existing behaviours first so that repeated rebuilds do not stack zoom
            // behaviours.
            chart.Behaviors.Clear();
            chart.Behaviors.Add(new ChartZoomPanBehavior { ScrollingEnabled = true, ZoomingEnabled = true });


            int numOfHarmonics = maxHarmonicNum - minHarmonicNum;
            if (harmonicPrmSelectionType == HarmonicPrmSelectionType.Even ||
                harmonicPrmSelectionType == HarmonicPrmSelectionType.Odd)
            {
                numOfHarmonics = (int)Math.Ceiling(numOfHarmonics / (double)2);
                numOfHarmonics++;
            }
            else
            {
                numOfHarmonics++;
            }

            // Each series holds numOfSeries parameters. With 25 per series and 75 parameters, the
            // loops below run for i = 0, 25 and 50 and create 3 series.
            int numOfSeries = numOfHarmonics * quantityNum;


            CategoryAxis categoryAxis = new CategoryAxis();
            categoryAxis.Title.Text = "Harmonics";
            chart.PrimaryAxis = categoryAxis;

            // Replaces the list, so the refresh loop and ClearData work on the new collections
            // from here on.
            _seriesDataSourceList = new List<ObservableCollection<LineDataPoint>>();
            Tuple<PQZStatus, List<string>, string, float, float> retVal;
            NumericalAxis valueAxis;

            // A single quantity gives one value per harmonic (ColumnSeries). More than one gives a
            // High and Low range per harmonic (RangeColumnSeries).
            if (quantityNum == 1)
            {
                ColumnSeries columnSeries = null;
                short curSeriesColor = 0;
                List<ColumnSeries> columnSeriesList = new List<ColumnSeries>();
                for (int i = 0; i < msrPrmSet.Count; i += numOfSeries)
                {
                    columnSeries = new ColumnSeries()
                    {
                        Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.SERIES_COLOR[curSeriesColor % 4]),
                        LegendIcon = ChartLegendIcon.SeriesType,
                        TooltipEnabled = true,
                    };
                    _seriesDataSourceList.Add(new ObservableCollection<LineDataPoint>());
                    columnSeriesList.Add(columnSeries);
                    curSeriesColor++;
                }

                // The data fetch runs off the UI thread; the series are attached only afterwards,
                // once their labels are known.
                retVal = await Task.Run(() => DataGridUtils.RefreshHarmonicChart(compGuid, myChart, msrPrmSet, this._seriesDataSourceList, quantityNum, maxHarmonicNum, false, _msrPrmType, harmonicPrmSelectionType));

                _chart.Series.Clear();
                // Series are attached only when labels came back, and each series takes the label
                // at the same index as its collection.
                if (0 < retVal.Item2.Count)
                {
                    for (int i = 0; i < columnSeriesList.Count; i++)
                    {
                        columnSeriesList[i].Label = retVal.Item2[i];
                        columnSeriesList[i].ItemsSource = this._seriesDataSourceList[i];
                        columnSeriesList[i].XBindingPath = "XValue";
                        columnSeriesList[i].YBindingPath = "YValue";
                        _chart.Series.Add(columnSeriesList[i]);
                    }
                }
            }
            else
            {
                RangeColumnSeries columnSeries = null;
                short curSeriesColor = 0;
                List<RangeColumnSeries> columnSeriesList = new List<RangeColumnSeries>();
                for (int i = 0; i < msrPrmSet.Count; i += numOfSeries)
                {
                    columnSeries = new RangeColumnSeries()
                    {
                        Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.SERIES_COLOR[curSeriesColor % 4]),
                        LegendIcon = ChartLegendIcon.SeriesType,
                        TooltipEnabled = true,
                        EnableAnimation = true,
                    };
                    _seriesDataSourceList.Add(new ObservableCollection<LineDataPoint>());
                    columnSeriesList.Add(columnSeries);
                    curSeriesColor++;
                }

                retVal = await Task.Run(() => DataGridUtils.RefreshHarmonicChart(compGuid, myChart, msrPrmSet, this._seriesDataSourceList, quantityNum, maxHarmonicNum, false, _msrPrmType, harmonicPrmSelectionType));

                _chart.Series.Clear();
                for (int i = 0; i < columnSeriesList.Count; i++)
                {
                    columnSeriesList[i].Label = retVal.Item2[i];
                    columnSeriesList[i].ItemsSource = this._seriesDataSourceList[i];
                    columnSeriesList[i].XBindingPath = "XValue";
                    // Range series read their bars from the points' High and Low properties rather
                    // than a single Y value.
                    columnSeriesList[i].High = "High";
                    columnSeriesList[i].Low = "Low";
                    _chart.Series.Add(columnSeriesList[i]);
                }
            }

            valueAxis = new NumericalAxis();

            // The third item returned by the refresh is the unit text, which is shown in the
            // harmonic axis title.
            _axisYTitle = retVal.Item3;

            categoryAxis.Title.Text = "Harmonics (" + _axisYTitle + ")";

            chart.SecondaryAxis = valueAxis;

            return PQZStatus.OK;

        }

        #endregion [PRIVATE METHOD]
    }
}
