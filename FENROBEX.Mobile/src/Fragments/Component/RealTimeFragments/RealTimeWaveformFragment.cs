/*
 * Shows live voltage and current waveforms for one feeder as two line charts, with per-phase
 * checkboxes that choose which series are drawn. OnStart launches a background loop that fetches a
 * 200 ms window of samples every few seconds. For G5/G6 gateways the samples arrive as instant
 * channel data and are turned into a timestamped record; for other gateways they arrive as base
 * data. The loop filters the samples and pushes the points into observable collections bound to
 * the chart series. Periodically, or when the gateway raises a flag, the loop instead checks
 * whether the feeder or its topology changed, then asks the host to swap pages or rebuilds the
 * parameter lists. Checkbox clicks recompute the selected parameters and redraw from the last
 * stored record without a new request. A single AutoResetEvent serializes every change to the
 * parameter lists, the stored record and the series collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Graphics;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.RealTime;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;

using Google.Android.Material.Snackbar;

using Com.Syncfusion.Charts;
using Com.Syncfusion.Sfbusyindicator;
using TelroLor;
using SharedApp.RealTimeData.Enums;


namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    public class RealTimeWaveformFragment : RealTimeFragmentPage
    {
        /// <summary>
        /// Raised by the refresh loop when the current feeder's topology no longer matches this
        /// page's. It carries the current voltage and current selections so the host can build a
        /// replacement page that keeps them.
        /// </summary>
        public event EventHandler<FragmentPageArgs> ChangeFragmentPage;


        /// <summary>
        /// Pause between two polling cycles of the refresh loop. It is skipped on the first pass
        /// and whenever the gateway asks for an immediate chart update.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(4);
        private readonly TimeSpan PRMS_REFRESH_TIME_CYCLE = TimeSpan.FromMinutes(2);

        private byte DATA_DIVISION_FACTOR_G5 = 16;
        private byte DATA_DIVISION_FACTOR_G4 = 4;

        /// <summary>
        /// Length of the sample window requested on each cycle. The base-data path asks for the
        /// span from now to now plus this duration.
        /// </summary>
        private readonly PQZTimeSpan WaveformDuration = PQZTimeSpan.FromMilliseconds(200);



        /// <summary>
        /// Identifier handed to the shared snackbar helper with every status message shown by this
        /// page.
        /// </summary>
        private const int FRAGMENT_SNACK_BAR_NUM = 3;        // NEW_UI

        private Snackbar _snackbar;

        private bool _userVisibleHint;
        /// <summary>
        /// The setter records visibility and, when the page becomes hidden, dismisses any status
        /// snackbar it raised, so the message does not stay on screen over another page.
        /// </summary>
        public override bool UserVisibleHint
        {
            get { return _userVisibleHint; }
            set
            {
                _userVisibleHint = value;

                if (!_userVisibleHint && _snackbar != null)     // NEW_UI
                {
                    _snackbar.Dismiss();
                }
            }
        }



        private View _view;
        private SfBusyIndicator _sfBusyIndicator;

        private SfChart _voltageChart;
        private MyChart _myVoltageChart;
        private SfChart _currentChart;
        private MyChart _myCurrentChart;
        private CheckBox _volt1ChBox, _volt2ChBox, _volt3ChBox, _cur1ChBox, _cur2ChBox, _cur3ChBox;

        /// <summary>
        /// Starts signalled, so the first WaitOne passes at once. Every WaitOne here must be
        /// matched by a Set on every exit path, including early returns and finally blocks. A
        /// missed Set would block the refresh loop and all checkbox handlers from then on.
        /// </summary>
        private AutoResetEvent UpdateWaveformChart = new AutoResetEvent(true);

        private List<NetworkFeederMeasurementParameter> _msrPrmsVolt;
        private List<NetworkFeederMeasurementParameter> _msrPrmsCurrent;
        private List<NetworkFeederMeasurementParameter> _allWaveformMsrPrms;
        private List<MeasurementParameterBase> _allWaveformBasePrms;


        private WaveformPrmSelectionType _voltWaveformPrmSelectionType;
        private WaveformPrmSelectionType _currentWaveformPrmSelectionType;


        /// <summary>
        /// Per-phase point collections cleared by ClearData.
        /// </summary>
        private List<ObservableCollection<LineDataPoint>> _voltDataCollection;
        private List<ObservableCollection<LineDataPoint>> _curDataCollection;

        private int _buttonSelectionType;

        private bool _isInRotateState;

        /// <summary>
        /// One collection per voltage or current series, in the same order as the series added by
        /// CreatePlotModelWaveformSeries. The series bind to these collections as ItemsSource, so
        /// replacing their contents redraws the charts.
        /// </summary>
        private List<ObservableCollection<LineDataPoint>> _voltSeriesDataSourceList;
        private List<ObservableCollection<LineDataPoint>> _currentSeriesDataSourceList;

        /// <summary>
        /// Format for every time label after the first; _firstLabelFormat is used only for the
        /// first sample of a window.
        /// </summary>
        private string _labelFormat;
        private string _firstLabelFormat;
        private PQZTimeSpan _UTCOffset;

        private bool _isNeedRefreshScreen;
        private bool _isInRefreshScreen;

        private bool _isDataValid;
        private bool _isDifferentialCurrentExist;

        /// <summary>
        /// Number of polling cycles between two feeder/topology checks in the refresh loop.
        /// </summary>
        private int _numOfCounterToCallBuildLayout;
        private Guid _compGuid;

        private bool _isConnectedToDevice;

        /// <summary>
        /// Last filtered record that held at least one timestamp, paired with its status. Checkbox
        /// handlers redraw from it when the selection changes, without fetching new data.
        /// </summary>
        private Tuple<BaseDataRecord, PQZStatus> _lastBaseDataRecord;
        private DeviceConnectionGateway _deviceConnectionGateway;
        private ConnectionGateway _generalConnectionGateway;

        /// <summary>
        /// Passed to BuildFilterBaseDataRecord to thin each fetched record before it is plotted.
        /// </summary>
        private byte _dataDivisionFactor;

        private uint _feederID;
        private TopologyEnum _topology;
        /// <summary>
        /// Filled by BuildPrmsForRequest for G5/G6 gateways. Maps each channel parameter sent in
        /// the request back to the feeder parameter it came from, so BuildBaseDataRecord can key
        /// the results by feeder parameter.
        /// </summary>
        private Dictionary<MeasurementParameterBase, NetworkFeederMeasurementParameter> _chPrmToFeederPrmMap;


        /// <summary>
        /// Creates the page with both checkbox selections stored in its Arguments bundle as shorts
        /// under two fixed keys.
        /// </summary>
        public static RealTimeWaveformFragment NewInstance(WaveformPrmSelectionType voltWaveformPrmSelectionType, WaveformPrmSelectionType currentWaveformPrmSelectionType)
        {
            var dataGridFragment = new RealTimeWaveformFragment { Arguments = new Bundle() };

            dataGridFragment.Arguments.PutShort("waveformVoltCheckBoxSelectionType", (short)voltWaveformPrmSelectionType);
            dataGridFragment.Arguments.PutShort("waveformCurrentCheckBoxSelectionType", (short)currentWaveformPrmSelectionType);

            return dataGridFragment;
        }



        /// <summary>
        /// Requires _allWaveformMsrPrms to be filled before the view is built. Its first entry
        /// gives the voltage axis units and its last entry gives the current axis units.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // NEW_UI
            _view = inflater.Inflate(Resource.Layout.fragment_waveform, container, false);

            _sfBusyIndicator = _view.FindViewById<SfBusyIndicator>(Resource.Id.sf_busy_indicator);
            _sfBusyIndicator.TextColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(this.Activity, Resource.Color.colorFENROBEX_TEXT_SECOND));
            _sfBusyIndicator.AnimationType = Com.Syncfusion.Sfbusyindicator.Enums.AnimationTypes.CircularMaterial2;
            // The busy indicator starts hidden. OnStart shows it in place of the charts until the
            // first fetch has run.
            _sfBusyIndicator.Visibility = ViewStates.Gone;
            _sfBusyIndicator.Title = "";


            _voltageChart = _view.FindViewById<SfChart>(Resource.Id.sfChartVoltageWaveform);
            _myVoltageChart = new MyChart(_voltageChart);
            _currentChart = _view.FindViewById<SfChart>(Resource.Id.sfChartCurrentWaveform);
            _myCurrentChart = new MyChart(_currentChart);


            _voltSeriesDataSourceList = new List<ObservableCollection<LineDataPoint>>();
            _currentSeriesDataSourceList = new List<ObservableCollection<LineDataPoint>>();

            string voltYAxisTitle = MsrPrmTranslator.GetMsrPrmUnits(_allWaveformMsrPrms[0], null);

            string currentYAxisTitle = MsrPrmTranslator.GetMsrPrmUnits(_allWaveformMsrPrms.Last(), null);

            List<NetworkFeederMeasurementParameter> voltPrms = null;
            List<NetworkFeederMeasurementParameter> currentPrms = null;

            // Six parameters means three voltage phases followed by three current phases. Any
            // other count is treated as one voltage parameter followed by one current parameter,
            // for example a two-entry list yields one series per chart.
            if (_allWaveformMsrPrms.Count == 6)
            {
                voltPrms = _allWaveformMsrPrms.GetRange(0, 3);
                currentPrms = _allWaveformMsrPrms.GetRange(3, 3);
            }
            else
            {
                voltPrms = _allWaveformMsrPrms.GetRange(0, 1);
                currentPrms = _allWaveformMsrPrms.GetRange(1, 1);
            }

            CreatePlotModelWaveformSeries(voltPrms, _voltSeriesDataSourceList, voltYAxisTitle, _myVoltageChart);
            CreatePlotModelWaveformSeries(currentPrms, _currentSeriesDataSourceList, currentYAxisTitle, _myCurrentChart);


            // Not awaited: the checkbox setup and click handlers run synchronously up to the first
            // await, so they are in place before the view is returned. The parameter lists are
            // filled afterwards on a worker thread.
            SetUPImages(_view);

            return _view;
        }




        public override async void OnStart()
        {
            base.OnStart();

            // Set before the guard below, so a loop that is still finishing after OnStop keeps
            // running instead of exiting, and no second loop is started.
            _isNeedRefreshScreen = true;

            InvokeOnMainThread.Context = this.Activity;



            // Only one refresh loop may run at a time. The loop clears _isInRefreshScreen itself
            // when it exits.
            if (!_isInRefreshScreen)
            {
                _isInRefreshScreen = true;





                // No data has been drawn yet, so the charts are hidden behind the busy indicator
                // until the loop's first fetch.
                if (_lastBaseDataRecord is null)
                {   // NEW_UI
                    _voltageChart.Visibility = ViewStates.Gone;
                    _currentChart.Visibility = ViewStates.Gone;
                    _sfBusyIndicator.Visibility = ViewStates.Visible;
                    _sfBusyIndicator.IsBusy = true;
                }


                // Fire and forget: the loop runs on the thread pool until OnStop clears
                // _isNeedRefreshScreen.
                Task.Run(() => RefreshRealDataPrmsScreenPeriodically());
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnStop()
        {
            base.OnStop();

            // Only asks the loop to stop. It finishes its current cycle, which may include a full
            // delay, before it notices the flag.
            _isNeedRefreshScreen = false;
        }




        /// <summary>
        /// Labels and shows the six checkboxes by topology, restores their checked states from the
        /// saved selections and attaches the click handlers. It then derives the voltage and
        /// current parameter lists from the checked boxes.
        /// </summary>
        private async Task SetUPImages(View view)
        {
            var selectionType = (WaveformPrmSelectionType)(short)_buttonSelectionType;

            _volt1ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxVolt1);
            _volt2ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxVolt2);
            _volt3ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxVolt3);
            _cur1ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxCurrent1);
            _cur2ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxCurrent2);
            _cur3ChBox = view.FindViewById<CheckBox>(Resource.Id.chkboxCurrent3);

            // Phase-to-neutral style topologies label phases 1 to 3. SPLIT keeps only the first
            // voltage and current boxes visible, so it shows one series per chart.
            if (_topology == TopologyEnum.TLN || _topology == TopologyEnum.TLL || _topology == TopologyEnum.SPLIT)
            {
                if (_topology == TopologyEnum.SPLIT)
                {
                    _volt1ChBox.Text = "V1";
                    _cur1ChBox.Text = "I1";
                    _volt2ChBox.Visibility = ViewStates.Invisible;
                    _volt3ChBox.Visibility = ViewStates.Invisible;
                    _cur2ChBox.Visibility = ViewStates.Invisible;
                    _cur3ChBox.Visibility = ViewStates.Invisible;
                }
                else
                {
                    _volt1ChBox.Text = "V1";
                    _volt2ChBox.Text = "V2";
                    _volt3ChBox.Text = "V3";
                    _cur1ChBox.Text = "I1";
                    _cur2ChBox.Text = "I2";
                    _cur3ChBox.Text = "I3";
                    _volt2ChBox.Visibility = ViewStates.Visible;
                    _volt3ChBox.Visibility = ViewStates.Visible;
                    _cur2ChBox.Visibility = ViewStates.Visible;
                    _cur3ChBox.Visibility = ViewStates.Visible;
                }
            }
            else if (_topology == TopologyEnum.Single)
            {
                _volt1ChBox.Text = "V12";

                if (_isDifferentialCurrentExist)
                    _cur1ChBox.Text = "I12";
                else
                    _cur1ChBox.Text = "I1";

                _volt2ChBox.Visibility = ViewStates.Invisible;
                _volt3ChBox.Visibility = ViewStates.Invisible;
                _cur2ChBox.Visibility = ViewStates.Invisible;
                _cur3ChBox.Visibility = ViewStates.Invisible;
            }
            else
            {
                _volt1ChBox.Text = "V12";
                _volt2ChBox.Text = "V23";
                _volt3ChBox.Text = "V31";

                if (_isDifferentialCurrentExist)
                {
                    _cur1ChBox.Text = "I12";
                    _cur2ChBox.Text = "I23";
                    _cur3ChBox.Text = "I31";
                }
                else
                {
                    _cur1ChBox.Text = "I1";
                    _cur2ChBox.Text = "I2";
                    _cur3ChBox.Text = "I3";
                }

                _volt2ChBox.Visibility = ViewStates.Visible;
                _volt3ChBox.Visibility = ViewStates.Visible;
                _cur2ChBox.Visibility = ViewStates.Visible;
                _cur3ChBox.Visibility = ViewStates.Visible;
            }

            // Turns the saved selection type back into checked boxes. NoPhase leaves every voltage
            // box unchecked.
            switch (_voltWaveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    _volt1ChBox.Checked = true;
                    break;

                case WaveformPrmSelectionType.SecondPhaseOnly:
                    _volt2ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    _volt3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    _volt1ChBox.Checked = true;
                    _volt2ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    _volt1ChBox.Checked = true;
                    _volt3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    _volt2ChBox.Checked = true;
                    _volt3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.ThreePhases:
                    _volt1ChBox.Checked = true;
                    _volt2ChBox.Checked = true;
                    _volt3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.NoPhase:
                    break;
            }

            switch (_currentWaveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    _cur1ChBox.Checked = true;
                    break;

                case WaveformPrmSelectionType.SecondPhaseOnly:
                    _cur2ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    _cur3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    _cur1ChBox.Checked = true;
                    _cur2ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    _cur1ChBox.Checked = true;
                    _cur3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    _cur2ChBox.Checked = true;
                    _cur3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.ThreePhases:
                    _cur1ChBox.Checked = true;
                    _cur2ChBox.Checked = true;
                    _cur3ChBox.Checked = true;
                    break;


                case WaveformPrmSelectionType.NoPhase:
                    break;
            }

            _volt1ChBox.Click += OnVoltCheckBoxClicked;
            _volt2ChBox.Click += OnVoltCheckBoxClicked;
            _volt3ChBox.Click += OnVoltCheckBoxClicked;
            _cur1ChBox.Click += OnCurrentCheckBoxClicked;
            _cur2ChBox.Click += OnCurrentCheckBoxClicked;
            _cur3ChBox.Click += OnCurrentCheckBoxClicked;


            // Runs off the UI thread. The out arguments recompute both selection types from the
            // actual checkbox states, so they always match what is on screen.
            await Task.Run(() =>
            {
                _msrPrmsVolt = DataGridUtils.GetVoltPrms(_topology, _allWaveformMsrPrms, _volt1ChBox.Checked, _volt2ChBox.Checked, _volt3ChBox.Checked, out _voltWaveformPrmSelectionType);
                _msrPrmsCurrent = DataGridUtils.GetCurrentPrms(_topology, _isDifferentialCurrentExist, _allWaveformMsrPrms, _cur1ChBox.Checked, _cur2ChBox.Checked, _cur3ChBox.Checked, out _currentWaveformPrmSelectionType);
            });

            _isOnCreate = false;
        }

        /// <summary>
        /// Rebuilds the voltage parameter list from the current checkbox states and redraws the
        /// voltage chart from the stored record. The click has already toggled the box, so its new
        /// state is what is read.
        /// </summary>
        private async void OnVoltCheckBoxClicked(object sender, EventArgs e)
        {
            CheckBox chBox = (CheckBox)sender;
            
            var phToDataMap = new Dictionary<PhaseMeasurementEnum, List<LineDataPoint>>();

            await Task.Run(() =>
            {
                // Held from here across the await until the finally block below, so the refresh
                // loop cannot replace _lastBaseDataRecord or the collections while this redraw is
                // in progress.
                UpdateWaveformChart.WaitOne();

                _msrPrmsVolt = DataGridUtils.GetVoltPrms(_topology, _allWaveformMsrPrms, _volt1ChBox.Checked, _volt2ChBox.Checked, _volt3ChBox.Checked, out _voltWaveformPrmSelectionType);


                if (_lastBaseDataRecord != null && _lastBaseDataRecord.Item1 != null)
                {
                    

                    var labelsList = new List<string>(_lastBaseDataRecord.Item1.DataTimeStamps.Count);

                    // The first sample gets its own label format and the rest share _labelFormat.
                    // Every label is shifted by _UTCOffset into local display time.
                    labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[0] + _UTCOffset).ToString(_firstLabelFormat));
                    for (int i = 1; i < _lastBaseDataRecord.Item1.DataTimeStamps.Count; i++)
                    {
                        labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[i] + _UTCOffset).ToString(_labelFormat));
                    }


                    var voltageMeasurementContainer = _lastBaseDataRecord.Item1.MeasurementContainer;

                    // Fills phToDataMap with points for the selected voltage parameters only. The
                    // map stays empty when no record is stored yet.
                    DataGridUtils.PrepareDataForChart(labelsList, phToDataMap, _msrPrmsVolt, voltageMeasurementContainer);
                }
            });


            // After the await, execution is back on the UI thread, so the bound collections can be
            // changed here.
            if (_lastBaseDataRecord != null)
            {
                try
                {
                    if (_lastBaseDataRecord.Item1 != null)
                    {
                        DataGridUtils.UpdateSeriesCollectionsLowHigh(_voltSeriesDataSourceList, phToDataMap);
                    }

                    // Re-shows the status of the stored record. The helper decides from the
                    // visibility flag whether anything appears.
                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, _lastBaseDataRecord.Item2);  // NEW_UI
                }
                finally
                {
                    UpdateWaveformChart.Set();
                }
            }
            else
            {
                // No record yet, so nothing to draw; the event is still released so other waiters
                // can proceed.
                UpdateWaveformChart.Set();
            }
        }

        /// <summary>
        /// Same flow as OnVoltCheckBoxClicked but for the current checkboxes, the current parameter
        /// list and the current chart.
        /// </summary>
        private async void OnCurrentCheckBoxClicked(object sender, EventArgs e)
        {
            CheckBox chBox = (CheckBox)sender;

            var phToDataMap = new Dictionary<PhaseMeasurementEnum, List<LineDataPoint>>();

            await Task.Run(() =>
            {
                UpdateWaveformChart.WaitOne();

                _msrPrmsCurrent = DataGridUtils.GetCurrentPrms(_topology, _isDifferentialCurrentExist, _allWaveformMsrPrms, _cur1ChBox.Checked, _cur2ChBox.Checked, _cur3ChBox.Checked, out _currentWaveformPrmSelectionType);


                if (_lastBaseDataRecord != null && _lastBaseDataRecord.Item1 != null)
                {
                    

                    var labelsList = new List<string>(_lastBaseDataRecord.Item1.DataTimeStamps.Count);

                    labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[0] + _UTCOffset).ToString(_firstLabelFormat));
                    for (int i = 1; i < _lastBaseDataRecord.Item1.DataTimeStamps.Count; i++)
                    {
                        labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[i] + _UTCOffset).ToString(_labelFormat));
                    }


                    var currentMeasurementContainer = _lastBaseDataRecord.Item1.MeasurementContainer;

                    DataGridUtils.PrepareDataForChart(labelsList, phToDataMap, _msrPrmsCurrent, currentMeasurementContainer);
                }
            });


            if (_lastBaseDataRecord != null)
            {
                try
                {
                    if (_lastBaseDataRecord.Item1 != null)
                    {
                        DataGridUtils.UpdateSeriesCollectionsLowHigh(_currentSeriesDataSourceList, phToDataMap);
                    }

                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, _lastBaseDataRecord.Item2);
                }
                finally
                {
                    UpdateWaveformChart.Set();
                }
            }
            else
            {
                UpdateWaveformChart.Set();
            }
        }



        /// <summary>
        /// Derives the current selection type from the three current checkboxes. Full matches are
        /// tested first, then pairs, then single phases, then none. For example, boxes 1 and 3
        /// checked give FirstAndThirdPhase.
        /// </summary>
        private void UpdateCurrentSelectionType()
        {
            if (_cur1ChBox.Checked && _cur2ChBox.Checked && _cur3ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.ThreePhases;
                return;
            }
            

            if (_cur1ChBox.Checked && _cur2ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.FirstAndSecondPhase;
                return;
            }


            if (_cur2ChBox.Checked && _cur3ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.SecondAndThirdPhase;
                return;
            }


            if (_cur1ChBox.Checked && _cur3ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.FirstAndThirdPhase;
                return;
            }



            if (_cur1ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                return;
            }

            if (_cur2ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.SecondPhaseOnly;
                return;
            }

            if (_cur3ChBox.Checked)
            {
                _currentWaveformPrmSelectionType = WaveformPrmSelectionType.ThirdPhaseOnly;
                return;
            }

            _currentWaveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
        }

        /// <summary>
        /// Returns the selection with the first phase added. For example, SecondAndThirdPhase
        /// becomes ThreePhases. Selections that already include the first phase come back
        /// unchanged.
        /// </summary>
        private WaveformPrmSelectionType FirstPhaseSelected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.SecondPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndSecondPhase;
                    break;

                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThreePhases;
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    break;

                default:
                    break;
            }

            return waveformPrmSelectionType;
        }

        /// <summary>
        /// Returns the selection with the first phase removed. For example, ThreePhases becomes
        /// SecondAndThirdPhase and FirstPhaseOnly becomes NoPhase. Selections without the first
        /// phase come back unchanged.
        /// </summary>
        private WaveformPrmSelectionType FirstPhaseUnselected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                    break;

                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondPhaseOnly;
                    break;

                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThirdPhaseOnly;
                    break;

                case WaveformPrmSelectionType.ThreePhases:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    break;

                default:
                    break;
            }

            return waveformPrmSelectionType;
        }



        /// <summary>
        /// Returns the selection with the second phase added. For example, FirstAndThirdPhase
        /// becomes ThreePhases and NoPhase becomes SecondPhaseOnly.
        /// </summary>
        private WaveformPrmSelectionType SecondPhaseSelected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndSecondPhase;
                    break;

                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThreePhases;
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondPhaseOnly;
                    break;

                default:
                    break;
            }

            return waveformPrmSelectionType;
        }

        /// <summary>
        /// Returns the selection with the second phase removed. For example, ThreePhases becomes
        /// FirstAndThirdPhase. Selections without the second phase come back unchanged.
        /// </summary>
        private WaveformPrmSelectionType SecondPhaseUnselected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.SecondPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                    break;

                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    break;

                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThirdPhaseOnly;
                    break;

                case WaveformPrmSelectionType.ThreePhases:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.FirstPhaseOnly:
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    break;
            }

            return waveformPrmSelectionType;
        }

        /// <summary>
        /// Returns the selection with the third phase added. For example, FirstAndSecondPhase
        /// becomes ThreePhases and NoPhase becomes ThirdPhaseOnly.
        /// </summary>
        private WaveformPrmSelectionType ThirdPhaseSelected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.SecondPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondAndThirdPhase;
                    break;

                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThreePhases;
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.ThirdPhaseOnly;
                    break;
            }

            return waveformPrmSelectionType;
        }

        /// <summary>
        /// Returns the selection with the third phase removed. For example, SecondAndThirdPhase
        /// becomes SecondPhaseOnly. Selections without the third phase come back unchanged.
        /// </summary>
        private WaveformPrmSelectionType ThirdPhaseUnselected(WaveformPrmSelectionType waveformPrmSelectionType)
        {
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                    break;

                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    break;

                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    waveformPrmSelectionType = WaveformPrmSelectionType.SecondPhaseOnly;
                    break;

                case WaveformPrmSelectionType.ThreePhases:
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstAndSecondPhase;
                    break;

                case WaveformPrmSelectionType.FirstPhaseOnly:
                    break;

                case WaveformPrmSelectionType.SecondPhaseOnly:
                    break;

                case WaveformPrmSelectionType.NoPhase:
                    break;
            }

            return waveformPrmSelectionType;
        }




        /// <summary>
        /// Each pass either fetches and plots a new window, or runs the feeder/topology check. The
        /// check runs when the counter reaches _numOfCounterToCallBuildLayout or when the gateway
        /// flags a chart update. For example, if that count were 3: the counter goes from -1 to 0
        /// with no delay, then passes at 0, 1 and 2 fetch, and at 3 the check runs. The counter is
        /// then reset to 0 and incremented to 1, so after the first round every third pass is a
        /// check.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            var refreshCounter = -1;

            while (_isNeedRefreshScreen)
            {
                // When the gateway asks for a chart update, the delay and the visibility test are
                // both skipped, so the check below runs at once.
                if (!_generalConnectionGateway.IsNeedToUpdateWaveformChart)
                {
                    if (refreshCounter != -1)
                    {
                        await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(false);
                    }
                    else
                    {
                        refreshCounter = 0;
                    }

                    // While the page is not visible the loop keeps waiting but neither fetches nor
                    // advances the counter.
                    if (!_userVisibleHint)
                        continue;
                }

                try
                {
                    if (refreshCounter != _numOfCounterToCallBuildLayout && !_generalConnectionGateway.IsNeedToUpdateWaveformChart)
                    {
                        // Captured before the fetch so that, after it, the code can tell whether
                        // this was the first fetch since the page started.
                        var lastBaseDataRecord = _lastBaseDataRecord;


                        var reqStartTime = PQZDateTime.UtcNowTelroLor;
                        var reqEndTime = reqStartTime + WaveformDuration;
                        // G5/G6 gateways return instant channel values, which BuildBaseDataRecord
                        // turns into a timestamped record. Other gateways are asked for base data
                        // over the window from now to now plus WaveformDuration.
                        var dataAndStatus = (_deviceConnectionGateway is G5DeviceConnectionGateway || _deviceConnectionGateway is G6DeviceConnectionGateway) ?
                                                BuildBaseDataRecord(_compGuid, await Task.Run(() => FENROBEXApplication.Instance.GetInstantData(_compGuid, _allWaveformBasePrms, GatewayConnectionTypeEnum.Binary))) :
                                                await Task.Run(() => FENROBEXApplication.Instance.GetBaseData(_compGuid, reqStartTime.TicksTelroLor, reqEndTime.TicksTelroLor, _allWaveformBasePrms, GatewayConnectionTypeEnum.Binary));
                        UpdateCharts(dataAndStatus);
                  

                        // A failed fetch leaves the charts showing the previous data. The status
                        // is shown only when the gateway asks for waveform status messages.
                        if (dataAndStatus.Item2 != PQZStatus.OK)
                        {
                            if (_generalConnectionGateway.IsNeedToShowWaveformChartStatus)
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, Activity, View, dataAndStatus.Item2);     // NEW_UI
                            }

                            _isDataValid = false;
                        }

                        // Runs after the first fetch whether or not it succeeded, swapping the
                        // busy indicator for the charts.
                        if (lastBaseDataRecord == null)
                        {
                            Activity.RunOnUiThread(() =>
                            {   // NEW_UI
                                _voltageChart.Visibility = ViewStates.Visible;
                                _currentChart.Visibility = ViewStates.Visible;
                                _sfBusyIndicator.Visibility = ViewStates.Gone;
                                _sfBusyIndicator.IsBusy = false;
                            });
                        }
                    }
                    else
                    {
                        // The flag is cleared first, so one request from the gateway triggers
                        // exactly one check.
                        _generalConnectionGateway.IsNeedToUpdateWaveformChart = false;

                        var needToRebuildLayout = false;
                        bool isCurFeederValid;
                        TopologyEnum curTopology;

                        // The feeder can change only on a live connection; otherwise the stored
                        // _feederID is kept and its topology is read from the current component's
                        // electrical map.
                        if (_isConnectedToDevice)    // connected to G5 device or is in simulation mode
                        {
                            if (_feederID != _deviceConnectionGateway.CurFeederID)
                            {
                                needToRebuildLayout = true;
                            }


                            _feederID = _deviceConnectionGateway.CurFeederID;

                            isCurFeederValid = _deviceConnectionGateway.FeederToTopologyMAP.TryGetValue(_feederID, out curTopology);
                        }
                        else // is viewing one of 07/11/18g5 comp's
                        {
                            isCurFeederValid = FENROBEXApplication.Instance.CurComp.SysElectricalMap.TryGetTopologyByFeeder(_feederID, out curTopology);
                        }



                        // A topology change cannot be handled in place because the checkbox labels
                        // and series layout depend on it, so the host is asked to replace the
                        // page. A feeder change within the same topology only rebuilds the
                        // parameter lists.
                        if (isCurFeederValid && curTopology != _topology)
                        {
                            ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.WaveformCharts, _voltWaveformPrmSelectionType, _currentWaveformPrmSelectionType));
                        }
                        else if (needToRebuildLayout)
                        {
                            // Held while the parameter lists are replaced, so a checkbox handler
                            // or UpdateCharts never sees a half-built set.
                            UpdateWaveformChart.WaitOne();
                            try
                            {
                                DataGridUtils.GetWaveformMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, out var voltPrms, out var currentPrms);

                                _allWaveformMsrPrms = new List<NetworkFeederMeasurementParameter>();
                                _allWaveformMsrPrms.AddRange(voltPrms);
                                _allWaveformMsrPrms.AddRange(currentPrms);
                                BuildPrmsForRequest();

                                _msrPrmsVolt = DataGridUtils.GetVoltPrms(_topology, _allWaveformMsrPrms, _volt1ChBox.Checked, _volt2ChBox.Checked, _volt3ChBox.Checked, out _voltWaveformPrmSelectionType);
                                _msrPrmsCurrent = DataGridUtils.GetCurrentPrms(_topology, _isDifferentialCurrentExist, _allWaveformMsrPrms, _cur1ChBox.Checked, _cur2ChBox.Checked, _cur3ChBox.Checked, out _currentWaveformPrmSelectionType);
                            }
                            finally
                            {
                                UpdateWaveformChart.Set();
                            }
                        }

                        // Set to 0 here and incremented to 1 just below, so the next check comes
                        // after the full count of cycles.
                        refreshCounter = 0;
                    }

                    refreshCounter++;
                }
                catch (Exception)
                {
                }

            }

            // Lets the next OnStart start a new loop.
            _isInRefreshScreen = false;
        }


        /// <summary>
        /// Filters a fetched record, stores it as _lastBaseDataRecord and replaces the points of
        /// both charts. A null or failed result leaves the charts untouched and does not touch the
        /// event.
        /// </summary>
        private void UpdateCharts(Tuple<BaseDataRecord, PQZStatus> dataAndStatus)
        {
            Dictionary<PhaseMeasurementEnum, List<LineDataPoint>> voltPhToDataMap;
            Dictionary<PhaseMeasurementEnum, List<LineDataPoint>> curPhToDataMap;


            if (dataAndStatus != null && dataAndStatus.Item2 == PQZStatus.OK)
            {
                // Released either on the empty-record return below or in the finally block that
                // runs on the UI thread. Between the two, the record and the collections cannot be
                // changed by a checkbox handler.
                UpdateWaveformChart.WaitOne();

                voltPhToDataMap = new Dictionary<PhaseMeasurementEnum, List<LineDataPoint>>();
                curPhToDataMap = new Dictionary<PhaseMeasurementEnum, List<LineDataPoint>>();

                var filteredBaseDataRecord = FENROBEXApplication.Instance.BuildFilterBaseDataRecord(dataAndStatus, _dataDivisionFactor);

                // A record with no timestamps after filtering is dropped, keeping the previous
                // record and points. The loops below rely on at least one timestamp.
                if (filteredBaseDataRecord.DataTimeStamps.Count == 0)
                {
                    UpdateWaveformChart.Set();
                    return;
                }

                _lastBaseDataRecord = new Tuple<BaseDataRecord, PQZStatus>(filteredBaseDataRecord, dataAndStatus.Item2);

                
                

                var labelsList = new List<string>(_lastBaseDataRecord.Item1.DataTimeStamps.Count);

                labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[0] + _UTCOffset).ToString(_firstLabelFormat));
                for (int i = 1; i < _lastBaseDataRecord.Item1.DataTimeStamps.Count; i++)
                {
                    labelsList.Add((_lastBaseDataRecord.Item1.DataTimeStamps[i] + _UTCOffset).ToString(_labelFormat));
                }


                var voltageMeasurementContainer = _lastBaseDataRecord.Item1.MeasurementContainer;
                
                // Points are prepared only once the current parameter list exists; otherwise both
                // maps stay empty. The same container holds both voltage and current values, and
                // each call picks out its own parameters.
                if (_msrPrmsCurrent != null)
                {
                    DataGridUtils.PrepareDataForChart(labelsList, voltPhToDataMap, _msrPrmsVolt, voltageMeasurementContainer);
                    DataGridUtils.PrepareDataForChart(labelsList, curPhToDataMap, _msrPrmsCurrent, voltageMeasurementContainer);
                }
            
            
                // Updates Data for Chart drawing

                Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        DataGridUtils.UpdateSeriesCollectionsLowHigh(_voltSeriesDataSourceList, voltPhToDataMap);
                        DataGridUtils.UpdateSeriesCollectionsLowHigh(_currentSeriesDataSourceList, curPhToDataMap);
                    }
                    finally
                    {
                        UpdateWaveformChart.Set();
                    }
                });
            }
        }



        /// <summary>
        /// Sets up one chart: a white background, a legend on the right that can toggle series,
        /// horizontal scrolling without zoom, a category time axis and a numeric axis titled with
        /// the units. It adds one line series per parameter. The caller must pass an empty
        /// seriesDataList, because series i is bound to seriesDataList[i] and labelled from
        /// msrPrmList[i]. It always returns OK.
        /// </summary>
        public PQZStatus CreatePlotModelWaveformSeries(List<NetworkFeederMeasurementParameter> msrPrmList, List<ObservableCollection<LineDataPoint>> seriesDataList, string axisYTitle, MyChart myChart)
        {
            // NEW FRAMEWORK CODE
            var myChartCore = myChart.Chart;
            myChartCore.SetBackgroundColor(global::Android.Graphics.Color.White);

            myChartCore.Legend.Visibility = Visibility.Visible;
            myChartCore.Legend.DockPosition = ChartDock.Right;
            myChartCore.Legend.ToggleSeriesVisibility = true;
            myChartCore.ColorModel.ColorPalette = ChartColorPalette.Custom;
            myChartCore.Behaviors.Clear();
            myChartCore.Behaviors.Add(new ChartZoomPanBehavior()
            {
                ScrollingEnabled = true,
                ZoomingEnabled = false
            });



            LineSeries series = null;
            short colorNum = 0;

            CategoryAxis chartAxisX = new CategoryAxis();
            chartAxisX.Title.Text = "Time";
            // Time labels are rotated to vertical so that many sample labels fit along the axis.
            chartAxisX.LabelRotationAngle = -90;

            myChartCore.PrimaryAxis = chartAxisX;

            List<LineSeries> seriessss = new List<LineSeries>();

            for (int j = 0; j < msrPrmList.Count; j++)
            {
                // Colours cycle through four palette entries, so three parameters take entries 0,
                // 1 and 2 and a fifth would reuse entry 0. Points bind by their XValue and YValue
                // properties.
                series = new LineSeries()
                {
                    Color = FENROBEXApplication.ToNativeColor(FENROBEXApplication.SERIES_COLOR[colorNum % 4]),
                    LegendIcon = ChartLegendIcon.SeriesType,
                    TooltipEnabled = true,
                    XBindingPath = "XValue",
                    YBindingPath = "YValue"
                };

                seriesDataList.Add(new ObservableCollection<LineDataPoint>());
                seriessss.Add(series);
                colorNum++;
            }



            for (int i = 0; i < seriesDataList.Count; i++)
            {
                seriessss[i].Label = MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmList[i]);
                // The series shows whatever is in this collection, so later updates only need to
                // change the collection.
                seriessss[i].ItemsSource = seriesDataList[i];

                myChartCore.Series.Add(seriessss[i]);
            }


            NumericalAxis axisRelated = new NumericalAxis();
            axisRelated.Title.Text = SharedString.ToString(axisYTitle);
            myChartCore.SecondaryAxis = axisRelated;

            return PQZStatus.OK;
        }

        /// <summary>
        /// Builds the parameter list sent with each data request. For G5/G6 gateways each feeder
        /// parameter is rewritten as a channel parameter through the current feeder's
        /// phase-to-channel map. Parameters whose phase has no channel are left out, and if the
        /// feeder is not in the map the list stays empty. Other gateways take the feeder parameters
        /// as they are.
        /// </summary>
        private void BuildPrmsForRequest()
        {
            if (_deviceConnectionGateway is G5DeviceConnectionGateway || _deviceConnectionGateway is G6DeviceConnectionGateway)
            {
                _chPrmToFeederPrmMap.Clear();

                _allWaveformBasePrms = new List<MeasurementParameterBase>();

                var feederToPhaseToChMap = (_deviceConnectionGateway as PQZDeviceConnectionGateway).FeederPhaseToChMap;
                var curFeederID = _deviceConnectionGateway.CurFeederID;

                if (feederToPhaseToChMap.TryGetValue(curFeederID, out Dictionary<PhaseMeasurementEnum, uint> phaseToChMap))
                {
                    foreach (var msrPrm in _allWaveformMsrPrms)
                    {
                        if (phaseToChMap.TryGetValue(msrPrm.Phase, out var ch))
                        {
                            var chPrm = new ChannelMeasurementParameter(ch, Group.None, msrPrm.SyncInterval, msrPrm.CalcultionBase, msrPrm.Quantity, msrPrm.AvgType);

                            _allWaveformBasePrms.Add(chPrm);

                            // Lets BuildBaseDataRecord key the returned values by the original
                            // feeder parameter instead of the channel parameter.
                            _chPrmToFeederPrmMap[chPrm] = msrPrm;
                        }
                    }
                }
            }
            else
            {
                _allWaveformBasePrms = new List<MeasurementParameterBase>(_allWaveformMsrPrms.Cast<MeasurementParameterBase>());
            }
        }
        /// <summary>
        /// Turns an instant-data result into a BaseDataRecord: each value list becomes SGL float
        /// values keyed by its feeder parameter, and timestamps are spread evenly over the last 200
        /// ms. A failed overall status gives a null record with that status.
        /// </summary>
        private Tuple<BaseDataRecord, PQZStatus> BuildBaseDataRecord(Guid objectID, Tuple<MeasurementParameterAndValueContainer, PQZStatus> measurementParameterAndValueContainerAndStatus)
        {
            if (measurementParameterAndValueContainerAndStatus != null && measurementParameterAndValueContainerAndStatus.Item2 == PQZStatus.OK)
            {
                int countPowVal = 0;

                var container = measurementParameterAndValueContainerAndStatus.Item1;

                var measurementContainer = new MeasurementParameterAndValuesContainer();


                foreach (MeasurementParameterAndValue msrPrmAndValue in container)
                {
                    MeasurementParameterAndValues measurementParameterAndValues = null;

                    // A parameter with a failed status adds a null entry, keeping its place in the
                    // container.
                    if (msrPrmAndValue.Status == PQZStatus.OK)
                    {
                        var measurementValue = (msrPrmAndValue.MeasurementValue as FENROBEXValue<ListValuesContainer<float>>).Value;

                        var measurementValuesList = new List<BaseValue>();

                        foreach (float val in measurementValue)
                        {
                            BaseValue singleMsrVal = new BaseDataValue<float>(val, FENROBEXType.SGL);

                            measurementValuesList.Add(singleMsrVal);
                        }

                        // If the channel parameter has no mapping, feederPrm is left at its
                        // default and the values are stored under that.
                        _chPrmToFeederPrmMap.TryGetValue(msrPrmAndValue.MeasurementParameter, out var feederPrm);

                        measurementParameterAndValues = new MeasurementParameterAndValues(feederPrm, measurementValuesList);

                        // The timestamp count is taken from the last successful parameter, so
                        // every parameter is assumed to return the same number of samples.
                        countPowVal = measurementValuesList.Count;
                    }

                    measurementContainer.Add(measurementParameterAndValues);
                }



                var startTime = PQZDateTime.NowTelroLor.AddMilliseconds(-200);
                var endTime = PQZDateTime.NowTelroLor;

                var dataTimeStamps = new List<PQZDateTime>();
                var curDataTime = startTime;

                if (countPowVal > 0)
                {
                    // The spacing divides 200 ms evenly. For example, 64 samples give 200 / 64 =
                    // 3.125 ms, so the stamps run from start to start plus 196.875 ms.
                    double diffBetween = 200.0 / countPowVal;
                    
                    for (int i = 0; i < countPowVal; i++)
                    {
                        dataTimeStamps.Add(curDataTime);

                        curDataTime = curDataTime.AddMilliseconds(diffBetween);
                    }
                }


                var baseDataReq = new BaseDataRecord(objectID, PQZStatus.OK, startTime, endTime, startTime, endTime, dataTimeStamps, measurementContainer);

                return new Tuple<BaseDataRecord, PQZStatus>(baseDataReq, PQZStatus.OK);
            }

            return new Tuple<BaseDataRecord, PQZStatus>(null, measurementParameterAndValueContainerAndStatus.Item2);
        }

        /// <summary>
        /// Replaces the points of the phase A, B and C collections at indexes 0, 1 and 2 with the
        /// values of each parameter found in the record. Each point is labelled with its own
        /// timestamp shifted by _UTCOffset.
        /// </summary>
        private void UpdateSeriesCollections(BaseDataRecord baseDataRecord, List<ObservableCollection<LineDataPoint>> seriesList, List<MeasurementParameterBase> msrPrms)
        {
            var measurementParameterContainer = baseDataRecord.MeasurementContainer;

            for (int i = 0; i < msrPrms.Count; i++)
            {
                var msrParam = msrPrms[i];

                if (measurementParameterContainer.TryGetValue(msrParam, out var msrValues))
                {
                    var msrValuesList = msrValues.MeasurementValues;

                    var feederMsrPrm = msrParam as NetworkFeederMeasurementParameter;

                    ObservableCollection<LineDataPoint> curCollection = null;

                    switch (feederMsrPrm.Phase)
                    {
                        case PhaseMeasurementEnum.A:
                            curCollection = seriesList[0];
                            break;

                        case PhaseMeasurementEnum.B:
                            curCollection = seriesList[1];
                            break;

                        case PhaseMeasurementEnum.C:
                            curCollection = seriesList[2];
                            break;


                        default:
                            break;
                    }


                    float yVal = 0;
                    // Cleared before refilling, so the series holds only the points of this
                    // record.
                    curCollection.Clear();

                    if (msrValuesList != null)
                    {
                        for (int j = 0; j < msrValuesList.Count; j++)
                        {
                            var valueBase = msrValuesList[j] as BaseDataValue<float>;
                            // Values whose status is Visible are plotted as NaN instead of their
                            // stored value.
                            if (valueBase.Status == DataValueStatus.Visible)
                            {
                                yVal = float.NaN;
                            }
                            else
                            {
                                yVal = valueBase.Value;
                            }
                         
                            curCollection.Add(new LineDataPoint((baseDataRecord.DataTimeStamps[j] + _UTCOffset).ToString(_labelFormat), yVal));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties every per-phase collection. The work is posted to the UI thread, and nothing
        /// happens when the page is no longer attached to an Activity.
        /// </summary>
        private void ClearData()
        {
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    foreach (var collection in _voltDataCollection)
                        collection.Clear();
                    foreach (var collection in _curDataCollection)
                        collection.Clear();
                });
            }
        }
    }
}
