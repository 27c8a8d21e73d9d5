/*
 * Shows live measurement values for one feeder in one or two Android table grids and keeps them
 * current with a background loop. OnStart does a first fill while a busy indicator covers the
 * tables, then starts RefreshRealDataPrmsScreenPeriodically, which polls every four seconds while
 * the page is visible and OnStop has not cleared _isNeedRefreshScreen. The connection gateway's
 * IsNeedToUpdateGridChart flag makes the loop look up the feeder's topology again. If the topology
 * changed, the loop rebuilds the tables through InitDataGrid and the add and remove layout
 * helpers. RefreshDataGrid picks the DataGridUtils refresh method by grid type, and failures reach
 * the user as snackbars.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;
using Java.Interop;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AndroidX.Core.Content;
using Android.Content.Res;
using Com.Syncfusion.Sfbusyindicator;
using Com.Syncfusion.Sfbusyindicator.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Data.Measurements;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data.RealTime.Enums;

using Google.Android.Material.Snackbar;
using Android.Widget;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace FENROBEX.Mobile.Fragments.Real_Time_Fragments
{
    /// <summary>
    /// Page state lives in fields that are shared between the UI thread and the thread-pool loop,
    /// so every view change made from the loop goes through Activity.RunOnUiThread.
    /// </summary>
    public class RealTimeGridFragment : RealTimeFragmentPage
    {
        #region ---=== Fields ===---

        private const int MAX_REQUEST_ATTEMPTS = 2;
        /// <summary>
        /// Slot number passed to every ShowSnackbarIfFragmentVisible call from this page.
        /// </summary>
        private const int FRAGMENT_SNACK_BAR_NUM = 0;

        /// <summary>
        /// Wait between polls in RefreshRealDataPrmsScreenPeriodically; the wait is skipped when a
        /// rebuild is pending.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(4d);
        private readonly TimeSpan PRMS_REFRESH_TIME_CYCLE = TimeSpan.FromMinutes(2d);

        private Guid _compGuid;
        private View _view;
        /// <summary>
        /// True while a refresh loop is running. OnStart checks it so that only one loop runs at a
        /// time, and the loop clears it when it exits.
        /// </summary>
        private bool _isInRefreshScreen;
        /// <summary>
        /// Loop condition: OnStart sets it and OnStop clears it, which ends the loop after its
        /// current pass.
        /// </summary>
        private bool _isNeedRefreshScreen;
        /// <summary>
        /// Compared with the loop's pass counter; when the two match, the loop takes the rebuild
        /// branch instead of a plain data refresh.
        /// </summary>
        private int _numOfCounterToCallBuildLayout;

        private SecondarySelectionType _msrPrmType;
        private SfBusyIndicator _sfBusyIndicator;
        private uint _feederID;
        private TopologyEnum _topology;
        /// <summary>
        /// Passed to the DataGridUtils refresh calls and saved in OnSaveInstanceState; set false
        /// when the topology lookup or a refresh fails.
        /// </summary>
        private bool _isDataValid;
        private TopologyEnum _topologyType;

        //  DataGrid 1
        private TableLayout _dataGrid;
        /// <summary>
        /// Set built from _msrPrmList; the two are always rebuilt together.
        /// </summary>
        private HashSet<MeasurementParameterBase> _msrPrmSet;
        private List<MeasurementParameterBase> _msrPrmList;
        /// <summary>
        /// Row objects of _dataGrid; ClearData empties them after errors.
        /// </summary>
        private List<TableBaseGridRow> _gridRowList;
        /// <summary>
        /// Decides whether the second table is built, added, shown, hidden and saved.
        /// </summary>
        private bool _isDataGrid2Exists;

        //  DataGrid 2
        private TableLayout _dataGrid2;
        private HashSet<MeasurementParameterBase> _msrPrmSet2;
        private List<MeasurementParameterBase> _msrPrmList2;
        private List<TableBaseGridRow> _gridRowList2;
        private LinearLayout _linearLayout;

        private bool _isSupportSinglePhasorAngPrm;
        private bool _isAngleInDegree;

        //  Differential current
        private bool _isDifferentialCurrentExist;

        /// <summary>
        /// Picks where the feeder's topology is looked up: the device gateway when true, otherwise
        /// the current component's electrical map. It also picks the connection type shown on error
        /// snackbars.
        /// </summary>
        private bool _isConnectedToDevice;
        private DeviceConnectionGateway _deviceConnectionGateway;
        private bool _userVisibleHint;
        private LinearLayout _msgLayout;
        /// <summary>
        /// Shared gateway whose IsNeedToUpdateGridChart and IsNeedToShowGridChartStatus flags steer
        /// the refresh loop.
        /// </summary>
        private FENROBEX.Mobile.Core.Communication.ConnectionGateway _generalConnectionGateway;

        /// <summary>
        /// Last snackbar shown, kept so that hiding the page can dismiss it.
        /// </summary>
        private Snackbar _snackbar;

        #endregion ---=== Fields ===---


        #region ---=== Properties ===---

        /// <summary>
        /// Hiding the page dismisses any snackbar it showed; the stored value also gates new
        /// snackbars and the loop's polling.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => _userVisibleHint;
            set
            {
                _userVisibleHint = value;
                if (_userVisibleHint == false && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }

        #endregion ---=== Properties ===---


        #region ---=== Events ===---

        public event EventHandler EnableButtonsHandler;
        #endregion ---=== Events ===---


        #region ---=== Methods ===---

        /// <summary>
        /// Replaces the tables with ones built for the given topology and refills them on the
        /// thread pool. It changes the view tree, so it must run on the UI thread. The table type
        /// still comes from _msrPrmType.
        /// </summary>
        private async Task RefreshDataGridWithReconstructTable(TopologyEnum topologyType, SecondarySelectionType secondarySelectionType)
        {
            // The old tables must leave the layout first; otherwise they would stay on screen
            // beside the new ones.
            RemoveGridTablesFromLayout();
            _topology = topologyType;
            InitDataGrid(_msrPrmType);
            AddGridTablesToLayout();
            await Task.Run(async () => { await RefreshDataGrid(); });
        }

        /// <summary>
        /// Dynamicly create all table and rows, according to selected parameter type and topology.
        /// </summary>
        private void InitDataGrid(SecondarySelectionType secondarySelectionType)
        {
            // The first table always follows _msrPrmType; the argument only chooses the second
            // table's type.
            _dataGrid = DataGridUtils.GetDataTable(this.Activity, _msrPrmType, _isDifferentialCurrentExist, _topology);
            _gridRowList = DataGridUtils.AddGridRows(_dataGrid, _feederID, _isDifferentialCurrentExist, _topology, _msrPrmType);
            _msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, PhasorPrmsEnum.PhasorSeperated, HarmonicPrmSelectionType.All);
            // Set copy of the list, handed to the refresh calls together with the list.
            _msrPrmSet = new HashSet<MeasurementParameterBase>(_msrPrmList);

            if (_isDataGrid2Exists)
            {
                // The second table is a PowerFactorGrid under a PowerAmpGrid first table, and a
                // HarmonicCurrentGrid under any other type.
                SecondarySelectionType secondarySelectionType2 = SecondarySelectionType.HarmonicCurrentGrid;
                if (secondarySelectionType == SecondarySelectionType.PowerAmpGrid)
                {
                    secondarySelectionType2 = SecondarySelectionType.PowerFactorGrid;
                }
                _dataGrid2 = DataGridUtils.GetDataTable(this.Activity, secondarySelectionType2, _isDifferentialCurrentExist, _topology);
                _gridRowList2 = DataGridUtils.AddGridRows(_dataGrid2, _feederID, _isDifferentialCurrentExist, _topology, secondarySelectionType2);
                _msrPrmList2 = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, secondarySelectionType2, PhasorPrmsEnum.PhasorSeperated, HarmonicPrmSelectionType.All);
                _msrPrmSet2 = new HashSet<MeasurementParameterBase>(_msrPrmList2);
            }

        }

        /// <summary>
        /// Inflates the page, finds its two layouts and shows the busy indicator at once, so the
        /// user sees progress before any data arrives. It then attaches whatever tables the fields
        /// currently hold.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _isCreateView = true;
            _view = inflater.Inflate(Resource.Layout.RealTimeGridFragment, container, attachToRoot: false);

            _linearLayout = _view.FindViewById<LinearLayout>(Resource.Id.gridLinearLayout);
            _msgLayout = _view.FindViewById<LinearLayout>(Resource.Id.dataGridMsgLayout);

            _sfBusyIndicator = _view.FindViewById<SfBusyIndicator>(Resource.Id.sfBusyIndicator);
            _sfBusyIndicator.TextColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Activity, Resource.Color.FENROBEXBlueColor));
            _sfBusyIndicator.AnimationType = AnimationTypes.GlobeSpinner;
            _sfBusyIndicator.Visibility = ViewStates.Visible;
            _sfBusyIndicator.IsBusy = true;
            _sfBusyIndicator.Title = "";
            AddGridTablesToLayout();

            return _view;
        }

        /// <summary>
        /// Async void on the UI thread: code after each await resumes on that thread, so the view
        /// changes below need no RunOnUiThread.
        /// </summary>
        public async override void OnStart()
        {
            base.OnStart();

            // Set before the check below, so a loop still running from before the last OnStop
            // keeps going instead of ending.
            _isNeedRefreshScreen = true;
            InvokeOnMainThread.Context = this.Activity;

            if (_isInRefreshScreen == false)
            {
                _isInRefreshScreen = true;

                // When a rebuild is already requested, the first fill is skipped and the loop's
                // first pass handles the rebuild.
                if (_generalConnectionGateway.IsNeedToUpdateGridChart == false)
                {
                    _dataGrid.Visibility = ViewStates.Gone;
                    if (_isDataGrid2Exists)
                    {
                        _dataGrid2.Visibility = ViewStates.Gone;
                    }

                    _sfBusyIndicator.Visibility = ViewStates.Visible;
                    _sfBusyIndicator.IsBusy = true;

                    var status = PQZStatus.OK;
                    // Feeder 0 is not fetched: status stays OK and a snackbar reports
                    // eMSRSingleFeederDataParamNotExist instead.
                    if (_feederID != 0u)
                    {
                        // The fetch runs on the thread pool so the UI thread stays free while the
                        // indicator spins.
                        status = await Task.Run(() =>
                        {                            
                            return RefreshDataGrid();
                        });                        
                    }                    
                    else
                    {
                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, 
                        _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, this.Activity, View, 
                        PQZStatus.eMSRSingleFeederDataParamNotExist);
                    }

                    _sfBusyIndicator.Visibility = ViewStates.Gone;
                    _sfBusyIndicator.IsBusy = false;
                    _dataGrid.Visibility = ViewStates.Visible;
                    if (_isDataGrid2Exists)
                    {
                        _dataGrid2.Visibility = ViewStates.Visible;
                    }               
                    
                            // Only a non-OK result from the first fill reaches the user here.
                            if (status != PQZStatus.OK)
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, 
                                _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, this.Activity, View, status);

                            }
                }

                // Started without awaiting; the loop runs until OnStop clears
                // _isNeedRefreshScreen.
                _ = Task.Run(async () =>
                {
                    await RefreshRealDataPrmsScreenPeriodically();
                });
            }
            else
            {
                // A loop is already running, so instead of starting another one it is asked to
                // rebuild on its next pass, skipping its wait.
                _generalConnectionGateway.IsNeedToUpdateGridChart = true;
            }
        }

        

        

        public override void OnStop()
        {
            base.OnStop();
            // Ends the refresh loop at its next condition check; _isInRefreshScreen stays true
            // until the loop has exited.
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
            
            // Detaches the tables from the layout being destroyed. An Android view can have only
            // one parent, so without this they could not be added to a recreated layout.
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
        /// A Bundle cannot hold views or these lists, so they are parked in GridData's collections
        /// under a fresh Guid, and only the Guid's string goes into the bundle.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutBoolean("gridValidity", _isDataValid);

            // A new key on every save means each call adds new entries instead of reusing an
            // earlier key.
            var guid = Guid.NewGuid();
            var guidStr = guid.ToString();
            savedInstanceState.PutString("gridID", guidStr);
            GridData.DataGrid.Add(guid, _dataGrid);
            GridData.GridRowList.Add(guid, _gridRowList);
            GridData.MsrPrmList.Add(guid, _msrPrmList);
            GridData.MsrPrmSet.Add(guid, _msrPrmSet);

            if (_isDataGrid2Exists)
            {
                GridData.DataGrid2.Add(guid, _dataGrid2);
                GridData.GridRowList2.Add(guid, _gridRowList2);
                GridData.MsrPrmList2.Add(guid, _msrPrmList2);
                GridData.MsrPrmSet2.Add(guid, _msrPrmSet2);
            }

            base.OnSaveInstanceState(savedInstanceState);            
        }

        /// <summary>
        /// Polling loop run on the thread pool. Each pass waits four seconds unless a rebuild is
        /// pending and skips hidden pages. It then either refreshes values or looks up the topology
        /// again and rebuilds. Exceptions only clear the rows, so the loop keeps going.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            // Starts at 0, is set back to 0 after each rebuild, and is incremented at the end of
            // every pass.
            int refreshCounter = 0;
            while (_isNeedRefreshScreen)
            {
                if (_generalConnectionGateway.IsNeedToUpdateGridChart == false)
                {
                    // ConfigureAwait(false) keeps the rest of the pass on the thread pool, so
                    // every view change below goes through RunOnUiThread.
                    await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(continueOnCapturedContext: false);
                    // A hidden page is not refreshed, but the loop keeps waiting; a pending
                    // rebuild skips this check too.
                    if (_userVisibleHint == false)
                    {
                        continue;
                    }
                }

                try
                {
                    // Example: with _numOfCounterToCallBuildLayout at 0, the first pass sees
                    // counter 0 and rebuilds. The counter then goes to 0 and then 1, so later
                    // passes with 1, 2 and so on only refresh values unless the gateway flags a
                    // rebuild.
                    if (refreshCounter != _numOfCounterToCallBuildLayout &&
                        _generalConnectionGateway.IsNeedToUpdateGridChart == false)
                    {
                        var status = await RefreshDataGrid();
                        // Status snackbars for plain refreshes appear only while the gateway asks
                        // for them.
                        if (_generalConnectionGateway.IsNeedToShowGridChartStatus == true)
                        {
                            _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, 
                            _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, this.Activity, View, status);
                        }
                    }
                    else
                    {
                        // Cleared first, so a request that arrives during this rebuild triggers
                        // another rebuild on a later pass.
                        _generalConnectionGateway.IsNeedToUpdateGridChart = false;

                        // Activity is null once the page is detached, and the UI update is then
                        // skipped.
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                _dataGrid.Visibility = ViewStates.Gone;
                                if (_isDataGrid2Exists)
                                {
                                    _dataGrid2.Visibility = ViewStates.Gone;
                                }

                                _sfBusyIndicator.Visibility = ViewStates.Visible;
                                _sfBusyIndicator.IsBusy = true;
                            });
                        }

                        var isFoundToplogy = false;
                        TopologyEnum topologyType;
                        if (_isConnectedToDevice)
                        {                    
                            // Connected mode takes the gateway's current feeder; otherwise the
                            // last known _feederID is looked up.
                            _feederID = _deviceConnectionGateway.CurFeederID;
                            isFoundToplogy = _deviceConnectionGateway.FeederToTopologyMAP.TryGetValue(_feederID, out topologyType);
                        }
                        else
                        {                    
                            isFoundToplogy = FENROBEXApplication.Instance.CurComp.SysElectricalMap.TryGetTopologyByFeeder(_feederID, out topologyType);
                        }

                        if (isFoundToplogy)
                        {
                            _isDataValid = true;       
                            // A new topology needs different tables, so the view tree is rebuilt
                            // on the UI thread. The loop does not wait for that rebuild and goes
                            // on to show the tables.
                            if(_topology != topologyType)
                            {
                                this.Activity.RunOnUiThread(DoWork);
                                // The tables are rebuilt on the UI thread, then the fetch and its
                                // error handling run on the thread pool.
                                async void DoWork()
                                {
                                    RemoveGridTablesFromLayout();
                                    _topology = topologyType;
                                    InitDataGrid(_msrPrmType);
                                    AddGridTablesToLayout();
                                    await Task.Run(async () =>
                                    {
                                        var reconstructStatus = await RefreshDataGrid();
                                        HandleErrGetData(reconstructStatus);
                                    });
                               }
                            }
                            else
                            {
                                // Same topology: the tables stay, but the parameter list is
                                // rebuilt because _feederID may just have been replaced from the
                                // gateway.
                                _msrPrmList = DataGridUtils.GetMsrPrms(_feederID, _topology, _isDifferentialCurrentExist, _msrPrmType, PhasorPrmsEnum.PhasorSeperated, HarmonicPrmSelectionType.All);
                                _msrPrmSet = new HashSet<MeasurementParameterBase>(_msrPrmList);

                                var status = await RefreshDataGrid();

                                HandleErrGetData(status);
                            }                     
                        }
                        else
                        {                    
                            // No topology for this feeder: the rows are emptied and a snackbar
                            // reports either that no feeder is set (0) or that the topology is not
                            // supported.
                            _isDataValid = false;
                            ClearData();
                            var notExistStatus = PQZStatus.eGEOgraphCalcTopologyNotSupported;
                            if (_feederID == 0u)
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, 
                                _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, this.Activity, View, PQZStatus.eMSRSingleFeederDataParamNotExist,
                                -1, ConnectionEnum.DeviceConnected);
                            }
                            else
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, 
                                _generalConnectionGateway, FRAGMENT_SNACK_BAR_NUM, this.Activity, View, notExistStatus,
                                -1, ConnectionEnum.DeviceConnected);
                            }

                        }
                        
                        // Undoes the busy state set at the start of this branch.
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                _dataGrid.Visibility = ViewStates.Visible;
                                if (_isDataGrid2Exists)
                                {
                                    _dataGrid2.Visibility = ViewStates.Visible;
                                }

                                _sfBusyIndicator.Visibility = ViewStates.Gone;
                                _sfBusyIndicator.IsBusy = false;
                            });
                        }
                        
                        // Reset here and incremented below, so the counter is 1 when the next pass
                        // compares it.
                        refreshCounter = 0;
                    }

                    refreshCounter++;
                }
                catch (Exception)
                {                    
                    // Any failure only empties the rows; the loop continues with its next pass.
                    ClearData();
                }
            }
            // Lets the next OnStart start a new loop.
            _isInRefreshScreen = false;
        }

        /// <summary>
        /// A non-OK status marks the data invalid, empties the rows and shows a snackbar tagged
        /// DeviceConnected or ServiceConnected, depending on the connection mode; OK does nothing.
        /// </summary>
        private void HandleErrGetData(PQZStatus status)
        {
            if (status != PQZStatus.OK)
            {
                _isDataValid = false;
                ClearData();

                if (_isConnectedToDevice)
                    _snackbar =
                    FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway,
                        FRAGMENT_SNACK_BAR_NUM, this.Activity, View,
                        status, -1, ConnectionEnum.DeviceConnected);
                else
                    _snackbar =
                        FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, _generalConnectionGateway,
                        FRAGMENT_SNACK_BAR_NUM, this.Activity, View,
                        status, -1, ConnectionEnum.ServiceConnected);         
            }
        }

        private void ClearData()
        {
            // Rows are views, so they are cleared on the UI thread. Nothing happens when the page
            // is detached or before the rows are built, and only the first table's rows are
            // cleared.
            if (this.Activity != null)
            {
                if (_gridRowList != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        foreach (var row in _gridRowList)
                        {
                            row.ClearRowData();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Adds the tables currently held in the fields. Callers must remove the old ones first,
        /// because a view that is already in a layout cannot be added again.
        /// </summary>
        private void AddGridTablesToLayout()
        {
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                                                                 LinearLayout.LayoutParams.MatchParent);
            layoutParams.Gravity = GravityFlags.Center;
            _linearLayout.AddView(_dataGrid, layoutParams);

            if (_isDataGrid2Exists)
            {
                var layoutParams2 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                                                                     LinearLayout.LayoutParams.WrapContent);
                // 40-pixel gap above the second table; SetMargins takes pixels, not dp.
                layoutParams2.SetMargins(0, 40, 0, 0);
                layoutParams2.Gravity = GravityFlags.Center;
                _linearLayout.AddView(_dataGrid2, layoutParams2);
            }            
        }

        private void RemoveGridTablesFromLayout()
        {
            // RemoveView on a view that is not in this layout does nothing, so calling this twice
            // is harmless.
            _linearLayout.RemoveView(_dataGrid);
            if (_isDataGrid2Exists)
            {
                _linearLayout.RemoveView(_dataGrid2);

            }
        }

        /// <summary>
        /// Picks the DataGridUtils refresh by grid type. PowerAmpGrid and THDGrid refresh only the
        /// first table's list, set and rows; any other type goes to the harmonic refresh with both
        /// tables and the topology.
        /// </summary>
        private async Task<PQZStatus> RefreshDataGrid()
        {
            if (_msrPrmType == SecondarySelectionType.PowerAmpGrid ||
                _msrPrmType == SecondarySelectionType.THDGrid)
            {
                return await DataGridUtils.RefreshDataGrid(_compGuid, _msrPrmType, _msrPrmList,
                                                _msrPrmSet, _gridRowList, _isDataValid);
            }
            else if (_msrPrmType == SecondarySelectionType.PowerAmpGrid)
            {
                return await DataGridUtils.RefreshPowerDataGrid(_compGuid, _msrPrmList, _msrPrmList2,
                                                _msrPrmSet, _msrPrmSet2, _gridRowList, _gridRowList2, _isDataValid);
            }
            else
            {
                return await DataGridUtils.RefreshHarmonicDataGrid(_compGuid, _msrPrmType, _msrPrmList, _msrPrmList2,
                                                _msrPrmSet, _msrPrmSet2, _gridRowList, _gridRowList2, _topology, _isDataValid);
            }
        }

        #endregion ---=== Methods ===---
    }
}
