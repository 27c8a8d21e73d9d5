/*
 * Shows a two-column table of real-time measurement parameter names and values for one component,
 * read from the lists shared in FENROBEXApplication.Instance under RealDataLock. OnCreateView and
 * OnStart fill the table. OnStart also starts a background loop that wakes every four seconds. On
 * most cycles the loop fetches instant values and rewrites only the value cells; when its counter
 * reaches a set count, it reloads the parameter list and rebuilds every row. UI work is posted to
 * the activity's UI thread because the loop resumes on pool threads, and rows are matched to
 * parameters by index, so the build order is what the value update relies on.
 */
using AndroidX.Fragment.App;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data;

using Color = Android.Graphics.Color;

namespace FENROBEX.Mobile.Fragments
{
    public class CompMapLocationRealTimeDataFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Each loop cycle waits this long before it fetches anything, so the first refreshed
        /// values appear about four seconds after the loop starts.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(4);
        private readonly TimeSpan PRMS_REFRESH_TIME_CYCLE = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Component whose parameters and instant values are requested on every refresh cycle.
        /// </summary>
        private Guid _compGuid;

        /// <summary>
        /// Run condition of the refresh loop, checked only at the top of each cycle; clearing it
        /// lets the current cycle finish its delay and fetch before the loop exits.
        /// </summary>
        private bool _isNeedRefreshScreen = false;
        /// <summary>
        /// True while the background loop is alive; OnStart reads it so that a stop followed
        /// quickly by a start reuses the still-running loop instead of launching a second one.
        /// </summary>
        private bool _isInRefreshScreen = false;

        private View _view;
        private TableLayout _tableLayout;
        private FragmentActivity _myContext;

        /// <summary>
        /// Height in pixels that OnCreateView applies to the outer layout.
        /// </summary>
        private int _curFragmentHeight;

        /// <summary>
        /// Counter value at which a cycle does a full parameter reload and table rebuild instead of
        /// an instant-value update.
        /// </summary>
        private int _numOfCounterToCallBuildLayout;

        private SystemElectricalMap _systemElectricalMap;

        /// <summary>
        /// When set, BuildUITable passes _systemElectricalMap to the name translator; otherwise
        /// names are translated from the parameter alone.
        /// </summary>
        private bool _isNeedToAddChFeederNames = false;

        /// <summary>
        /// Snackbar container in the activity window, used as the anchor for status messages raised
        /// by the loop.
        /// </summary>
        private View _rootView;

        /// <summary>
        /// Packs the component id string and the screen height into the fragment's Arguments bundle
        /// under the keys "compID" and "screenHeight".
        /// </summary>
        public static CompMapLocationRealTimeDataFragment NewInstance(string compID, int screenHeight)
        {
            var compDataFrag = new CompMapLocationRealTimeDataFragment();

            var args = new Bundle();
            args.PutString("compID", compID);
            args.PutInt("screenHeight", screenHeight);

            compDataFrag.Arguments = args;

            return compDataFrag;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            // The cast throws if the host is not a FragmentActivity; the stored activity is later
            // used for RunOnUiThread and for snackbars.
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            _view = inflater.Inflate(Resource.Layout.comps_map_location_rltm_data_fragment_layout, container, false);

            _rootView = Activity.Window.DecorView.FindViewById(Resource.Id.snackbarContainer);

            var compsGwMapRealTimeData = _view.FindViewById<LinearLayout>(Resource.Id.compsGwMapRealTimeData);
            var layoutParams = compsGwMapRealTimeData.LayoutParameters;
            // Fixes the outer layout height to _curFragmentHeight before any rows are added.
            layoutParams.Height = _curFragmentHeight;
            compsGwMapRealTimeData.LayoutParameters = layoutParams;

            _tableLayout = _view.FindViewById<TableLayout>(Resource.Id.compGwMapRealTimeDataContainer);

            _isNeedRefreshScreen = true;
            // Fills rows right away from the cached parameter and value lists, so the table is not
            // empty during the first four-second wait.
            BuildUITable();

            return _view;
        }

        public override void OnStart()
        {
            base.OnStart();

            _isNeedRefreshScreen = true;
            // A live loop means stop and start happened within one delay: that loop sees the flag
            // set again and keeps running, so only the table that OnStop emptied needs rebuilding
            // here; otherwise a new loop is started on the thread pool.
            if (!_isInRefreshScreen)
            {
                Task.Run(() => RefreshRealDataPrmsScreenPeriodically());
            }
            else
            {
                BuildUITable();
            }
        }

        public override void OnStop()
        {
            base.OnStop();

            // Ends the loop after its current cycle and empties the table; the next OnStart brings
            // the rows back.
            _isNeedRefreshScreen = false;

            _tableLayout.RemoveAllViewsInLayout();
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

        /// <summary>
        /// Runs until _isNeedRefreshScreen is cleared. refreshCounter starts at 0 and rises by one
        /// per cycle. When it equals _numOfCounterToCallBuildLayout, the cycle reloads parameters
        /// and rebuilds the table, and the counter restarts; otherwise only values are refreshed.
        /// For example, with the field at 3, counters 0, 1 and 2 update values, the fourth cycle
        /// reloads, and the counter then resumes at 1, so later reloads come every third cycle.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            int refreshCounter = 0;

            while (_isNeedRefreshScreen)
            {
                // Set on every pass so that OnStart can tell a live loop from one that has exited.
                _isInRefreshScreen = true;
                // ConfigureAwait(false) lets the rest of the cycle continue on a pool thread,
                // which is why every UI change below goes through RunOnUiThread.
                await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(false);

                if (refreshCounter != _numOfCounterToCallBuildLayout)
                {
                    await RefreshInstantData();
                }
                else
                {
                    // Reloads both the parameter list and its values for the component. On success
                    // the whole table is rebuilt on the UI thread; on failure the status goes to a
                    // snackbar and the old rows stay.
                    var status = await FENROBEXApplication.Instance.LoadRealTimePrmsAndData(_compGuid);

                    if (status == PQZStatus.OK)
                    {
                        BuildTableLayout();
                    }
                    else
                    {
                        FENROBEXApplication.Instance.ShowSnackbar(_myContext, _rootView, status);
                    }

                    // Reset here and incremented below, so counting resumes from 1 on the next
                    // cycle.
                    refreshCounter = 0;
                }

                refreshCounter++;
            }

            // Reached only after the flag is cleared; a later OnStart then starts a fresh loop.
            _isInRefreshScreen = false;
        }

        /// <summary>
        /// Stops the loop without a lifecycle change; it ends after the cycle in progress.
        /// </summary>
        public void StopCompRealDataRefresh()
        {
            _isNeedRefreshScreen = false;
        }

        private void BuildTableLayout()
        {
            // Moves the rebuild onto the UI thread, since the caller is the background loop.
            _myContext.RunOnUiThread(() => BuildUITable());
        }

        /// <summary>
        /// Rebuilds every row from MsrPrmCollectionRealTime, pairing parameter i with
        /// MsrPrmValCollectionRealTime[i]. The lock keeps both lists from changing mid-build while
        /// RefreshInstantData clears values. Any exception ends the build with the rows added so
        /// far.
        /// </summary>
        private void BuildUITable()
        {
            if (_tableLayout != null)
            {
                lock (FENROBEXApplication.Instance.RealDataLock)
                {
                    try
                    {
                        int realDataSize = FENROBEXApplication.Instance.MsrPrmCollectionRealTime.Count;

                        // Old rows are dropped so each build starts from an empty table.
                        _tableLayout.RemoveAllViewsInLayout();

                        TableRow row;
                        TableRow.LayoutParams trLayoutParams;

                        TextView realDataPrmName;
                        TextView realDataPrmValue;

                        for (int i = 0; i < realDataSize; i++)
                        {
                            MeasurementParameterBase msrPrm = FENROBEXApplication.Instance.MsrPrmCollectionRealTime[i];
                            var msrPrmName = "";
                            if (_isNeedToAddChFeederNames)
                            {
                                msrPrmName = MsrPrmTranslator.GetMsrPrmNameForMapRealTime(msrPrm, _systemElectricalMap);
                            }
                            else
                            {
                                msrPrmName = MsrPrmTranslator.GetMsrPrmNameForMapRealTime(msrPrm);
                            }

                            // Context is null once the fragment is detached; every row is then
                            // skipped and the table stays empty.
                            if (Context != null)
                            {
                                row = new TableRow(Context);
                                trLayoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent);
                                row.LayoutParameters = trLayoutParams;
                                row.SetPadding(10, 10, 10, 10);

                                realDataPrmName = new TextView(Context);

                                realDataPrmName.SetPadding(4, 4, 30, 0);
                                realDataPrmName.SetTypeface(realDataPrmName.Typeface, Android.Graphics.TypefaceStyle.Bold);
                                realDataPrmName.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
                                realDataPrmName.SetTextColor(Android.Graphics.Color.ParseColor("#0E4B64"));

                                realDataPrmName.Text = msrPrmName;

                                row.AddView(realDataPrmName);

                                realDataPrmValue = new TextView(Context);
                                // RefreshInstantData finds each row's value cell through this id,
                                // so it must stay on the value view and on no other view in the
                                // row.
                                realDataPrmValue.Id = Resource.Id.deviceStatusPrmName;

                                realDataPrmValue.SetTypeface(realDataPrmName.Typeface, Android.Graphics.TypefaceStyle.Bold);
                                realDataPrmValue.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
                                realDataPrmValue.SetTextColor(Android.Graphics.Color.ParseColor("#0E4B64"));
                                // Unit comes from the channel-type mapping and is passed with the
                                // raw value to GetFormatedPrmValue to build the displayed text.
                                var origUnitPrm = MsrPrmTranslator.GetMsrPrmUnits(msrPrm, FENROBEXApplication.Instance.CompChannelTypeMapping);
                                string prmValue;

                                // Covers a value list shorter than the parameter list: for
                                // example, 0 values after a clear against 6 parameters gives 6
                                // rows whose value cells are empty, as do NaN values.
                                if (i < FENROBEXApplication.Instance.MsrPrmValCollectionRealTime.Count)
                                {
                                    if (!Single.IsNaN(FENROBEXApplication.Instance.MsrPrmValCollectionRealTime[i]))
                                    {
                                        var prmInstantData = FENROBEXApplication.Instance.MsrPrmValCollectionRealTime[i];
                                        prmValue = FENROBEXApplication.Instance.GetFormatedPrmValue(origUnitPrm, prmInstantData);
                                    }
                                    else
                                    {
                                        prmValue = GetNanValTranslation();
                                    }
                                }
                                else
                                {
                                    prmValue = GetNanValTranslation();
                                }

                                realDataPrmValue.Text = prmValue;

                                row.AddView(realDataPrmValue);

                                if (_tableLayout != null)
                                {
                                    _tableLayout.AddView(row);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current parameter list into a set under the lock, clears the cached values,
        /// then requests instant values for that set over the binary connection. On OK, the UI
        /// thread rewrites each row's value cell: row i is matched to parameter i and looked up in
        /// the returned container. A non-OK status leaves the screen unchanged.
        /// </summary>
        private async Task RefreshInstantData()
        {
            HashSet<MeasurementParameterBase> msrPrmHashSet = null;
            lock (FENROBEXApplication.Instance.RealDataLock)
            {
                msrPrmHashSet = new HashSet<MeasurementParameterBase>(FENROBEXApplication.Instance.MsrPrmCollectionRealTime);
                // Once cleared, a BuildUITable run shows empty value cells until the value list is
                // reloaded.
                FENROBEXApplication.Instance.MsrPrmValCollectionRealTime.Clear();
            }

            var dataAndCode = await FENROBEXApplication.Instance.GetInstantData(_compGuid, msrPrmHashSet, GatewayConnectionTypeEnum.Binary);
            if (dataAndCode.Item2 == PQZStatus.OK)
            {
                var msrPrmAndValContainer = dataAndCode.Item1;
                _myContext.RunOnUiThread(new Action(() =>
                {
                    if (_tableLayout != null)
                    {
                        lock (FENROBEXApplication.Instance.RealDataLock)
                        {
                            try
                            {
                                // Iterates rows, not parameters; a row past the end of the
                                // parameter list gets an empty value.
                                var realDataSize = _tableLayout.ChildCount;

                                for (var i = 0; i < realDataSize; i++)
                                {
                                    var retrievedRow = (TableRow)_tableLayout.GetChildAt(i);
                                    var realDataPrmValue = (TextView)retrievedRow.FindViewById(Resource.Id.deviceStatusPrmName);
                                    MeasurementParameterAndValue msrPrmAndVal;

                                    if (i < FENROBEXApplication.Instance.MsrPrmCollectionRealTime.Count)
                                    {
                                        // Parameters missing from the response, with a null value,
                                        // or with a NaN value all show the empty placeholder.
                                        if (msrPrmAndValContainer.TryGetValue(FENROBEXApplication.Instance.MsrPrmCollectionRealTime[i], out msrPrmAndVal))
                                        {
                                            if (msrPrmAndVal.MeasurementValue != null)
                                            {
                                                // Values are expected as FENROBEXValue<float>; any
                                                // other type throws here, and the catch ends the
                                                // pass, leaving later rows unchanged.
                                                var temp = (FENROBEX.Data.Common.Values.FENROBEXValue<float>)msrPrmAndVal.MeasurementValue;
                                                var prmInstantDataNumFormat = temp.Value;

                                                if (!Single.IsNaN(prmInstantDataNumFormat))
                                                {
                                                    var msrPar = (StandardMeasurementParameter)msrPrmAndVal.MeasurementParameter;
                                                    float origUnitValue;
                                                    string origUnitPrm;
                                                    // Power-factor groups go through CalcPowerFactor,
                                                    // which supplies both the displayed value and its
                                                    // unit; all other groups keep the raw value with the
                                                    // unit from the channel-type mapping.
                                                    if (msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PF_Actual
                                                        || msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PF_Demand
                                                        || msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PF_MeanActual
                                                        || msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PowerFactorMinimum_Actual
                                                        || msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PowerFactorMinimum_Demand
                                                        || msrPar.Group == FENROBEX.Data.Measurements.Enums.Group.PowerFactorMinimum_MeanActual)
                                                    {
                                                        DataGridUtils.CalcPowerFactor(prmInstantDataNumFormat, out origUnitValue, out origUnitPrm);
                                                    }
                                                    else
                                                    {
                                                        origUnitPrm = MsrPrmTranslator.GetMsrPrmUnits(msrPrmAndVal.MeasurementParameter, FENROBEXApplication.Instance.CompChannelTypeMapping);
                                                        origUnitValue = prmInstantDataNumFormat;
                                                    }

                                                    realDataPrmValue.Text = FENROBEXApplication.Instance.GetFormatedPrmValue(origUnitPrm, origUnitValue);
                                                }
                                                else
                                                {
                                                    realDataPrmValue.Text = GetNanValTranslation();
                                                }
                                            }
                                            else
                                            {
                                                realDataPrmValue.Text = GetNanValTranslation();
                                            }
                                        }
                                        else
                                        {
                                            realDataPrmValue.Text = GetNanValTranslation();
                                        }
                                    }
                                    else
                                    {
                                        realDataPrmValue.Text = GetNanValTranslation();
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// Shared placeholder for every missing, null or NaN value in both the build path and the
        /// update path.
        /// </summary>
        private string GetNanValTranslation()
        {
            return "";
        }
    }
}
