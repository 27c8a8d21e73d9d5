/*
 * Lets the user choose the active feeder from a spinner, reboot the device and refresh settings
 * with a swipe. Feeder names and IDs come from the gateway's FeederNameToFeederID mapping. A
 * user's choice is only stored as the gateway's TempFeederID, a pending value, and
 * UpdateDeviceConfs later sends the main window configuration. A static flag, set by the touch
 * listener, lets the selection listener tell a real user pick from the selection the code makes
 * while loading. A refresh reloads from the device only when no feeder pick is pending; otherwise
 * it opens a dialog fragment.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Fragments.Device
{
    public class G5DeviceSettingsFragment : DeviceMainSettingsFragment
    {
        private TextView _feederSelectionTxtView;
        private Spinner _feederSpinner;
        private Button _rebootBtn;
        private ColorStateList _originalColors;
        private View _rootLayout;
        private SwipeRefreshLayout _swipeRefreshLayout;
        /// <summary>
        /// Static so both nested listener classes can reach it. Any touch on the spinner sets it,
        /// and the next selection event uses it up.
        /// </summary>
        private static bool _isUserClickedSpinner;
        private G5DeviceConnectionGateway _deviceConnectionGateway;
        private G5PQOnItemSelectedListener _feederSelectionListener;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Cleared so that a touch left over from an earlier instance does not count as a pick.
            _isUserClickedSpinner = false;
            _deviceConnectionGateway = (FENROBEXApplication.Instance.GeneralConnectionGateway as G5DeviceConnectionGateway);
            // The same gateway is also stored in the inherited _generalDeviceTypeConnectionGateway
            // field.
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootLayout = inflater.Inflate(Resource.Layout.fragment_g5_device_settings, container, false);
            _swipeRefreshLayout = _rootLayout.FindViewById<SwipeRefreshLayout>(Resource.Id.refresh_layout);
            _swipeRefreshLayout.SetOnRefreshListener(this);

            _feederSelectionTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.feederIDLabel);
            _feederSpinner = _rootLayout.FindViewById<Spinner>(Resource.Id.feederIDSpinner);
            _rebootBtn = _rootLayout.FindViewById<Button>(Resource.Id.SettingsRebootBtn);
            // Unsubscribed in OnDestroyView so the handler does not outlive the view.
            _rebootBtn.Click += RebootDevice;

            _originalColors = _feederSelectionTxtView.TextColors;
            G5PQOnTouchListener onTouchListener = new G5PQOnTouchListener();
            _feederSpinner.SetOnTouchListener(onTouchListener);
            
            LoadConfigurationIntoUI(false);
            return _rootLayout;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _rebootBtn.Click -= RebootDevice;
        }

        public override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            uint curFeederID = _deviceConnectionGateway.CurFeederID;
            // A copy of the mapping, so this loop does not depend on the gateway's dictionary
            // staying unchanged.
            Dictionary<string, uint> feederNameToFeederIDMapping = new Dictionary<string, uint>(_deviceConnectionGateway.FeederNameToFeederID);
            List<string> strFeederList = new List<string>(feederNameToFeederIDMapping.Count);
            List<uint> feedeIDList = new List<uint>(feederNameToFeederIDMapping.Count);

            // index is the spinner position of the current feeder; -1 means it is not in the
            // mapping.
            int i = 0, index = -1;
            // Names and IDs are added in the same order, so a spinner position also indexes
            // feedeIDList.
            foreach (KeyValuePair<string, uint> item in feederNameToFeederIDMapping)
            {
                string name = item.Key;
                uint id = item.Value;
                strFeederList.Add(name);
                feedeIDList.Add(id);
                if (curFeederID == id)
                {
                    index = i;
                }
                i++;
            }
            // If the current feeder is missing, the first one is used. For example, with mapping
            // {A:3, B:7} and CurFeederID 5, index becomes 0 and CurFeederID becomes 3. An empty
            // mapping sets it to 1. The charts are refreshed because the feeder changed.
            if (index == -1)
            {
                index = 0;
                if (index < feedeIDList.Count)
                {
                    _deviceConnectionGateway.CurFeederID = feedeIDList[0];
                }
                else
                {
                    _deviceConnectionGateway.CurFeederID = 1; //When the hash is empty!
                }
                _deviceConnectionGateway.RefreshRealTimeCharts();
            }

            // With one feeder or none there is nothing to choose, so the spinner is disabled.
            if (feedeIDList.Count <= 1)
            {
                _feederSpinner.Enabled = false;
            }
            else
            {
                _feederSpinner.Enabled = true;
            }

            // A new listener is made on each load, tied to this load's ID list.
            _feederSelectionListener = new G5PQOnItemSelectedListener(feedeIDList, _feederSelectionTxtView);
            
            _feederSpinner.OnItemSelectedListener = _feederSelectionListener;
            // Set spinner adapter
            var adapter = new ArrayAdapter<String>(Activity, Android.Resource.Layout.SimpleSpinnerItem, strFeederList);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _feederSpinner.Adapter = adapter;

            // The selection event this can raise is ignored unless a touch has set
            // _isUserClickedSpinner.
            _feederSpinner.SetSelection(index);

            // Clears TempFeederID and the label colour, so the reloaded view starts with no
            // pending pick.
            ResetWindowState();
        }

        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            ProgressDialog progress = ProgressDialog.Show(Activity,
                                                          "Please wait...",
                                                          "Refreshing Configurations", true, false);
            // A TempFeederID of 0 means no feeder pick is pending.
            if (_deviceConnectionGateway.TempFeederID == 0)
            {
                PQZStatus status = await _deviceConnectionGateway.RefreshConfMap(true);
                if (status == PQZStatus.OK)
                {
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, status, 0, ConnectionEnum.DeviceConnected);
            }
            else
            {
                // With a pick pending, the choice is handed to SetOrRefreshDialogFragment, with
                // this fragment as its target. The refresh spinner and the progress dialog are
                // cleared without waiting for the dialog.
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                SetOrRefreshDialogFragment fs = SetOrRefreshDialogFragment.NewInstance(true);
                fs.SetTargetFragment(this, 0);
                fs.Show(transaction, "loadSetOrRefreshDialogFragment");
            }
            _swipeRefreshLayout.Refreshing = false;
            progress.Dismiss();
        }

        public override void ResetWindow()
        {
            // Dropping the pending pick before the reload makes the spinner show the gateway's
            // current feeder.
            _deviceConnectionGateway.TempFeederID = 0;
            LoadConfigurationIntoUI(true);
        }

        public override void ResetWindowState()
        {
            _deviceConnectionGateway.TempFeederID = 0;
            ResetMandatoryTextViewColors();
        }

        private void ResetMandatoryTextViewColors()
        {
            _feederSelectionTxtView.SetTextColor(_originalColors);
        }

        public override async Task<PQZStatus> UpdateDeviceConfs(bool isRefresh)
        {
            // The configuration is always sent first. When isRefresh is true, the status from the
            // reload replaces this one as the return value.
            PQZStatus status = await _deviceConnectionGateway.SetMainWindowConfs(true);
            if (isRefresh)
            {
                ProgressDialog progress = ProgressDialog.Show(Activity,
                                                              "Please wait...",
                                                              "Refreshing Configurations", true, false);
                status = await _deviceConnectionGateway.RefreshConfMap(true);
                if (status == PQZStatus.OK)
                {
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, status, 0, ConnectionEnum.DeviceConnected);
                progress.Dismiss();
            }
            else
            {
                ResetWindowState();
            }

            return status;
        }

        /// <summary>
        /// Turns a user's spinner pick into a pending feeder ID, using the position as an index
        /// into the ID list.
        /// </summary>
        public class G5PQOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            TextView _txtView;
            private List<uint> _feederIDList;
            public G5PQOnItemSelectedListener(List<uint> feederIDList, TextView view)
            {
                _txtView = view;
                _feederIDList = feederIDList;
            }


            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                //Only respond if the user has actually chosen a new feederID
                if (_isUserClickedSpinner)
                {
                    // Cleared at once, so one touch counts for only one selection.
                    _isUserClickedSpinner = false;
                    _txtView.SetTextColor(Color.Orange);

                    G5DeviceConnectionGateway g5DeviceConnectionGateway = (FENROBEXApplication.Instance.GeneralConnectionGateway as G5DeviceConnectionGateway);
                    // Only the pending TempFeederID changes; CurFeederID stays as it is until the
                    // configuration is applied.
                    g5DeviceConnectionGateway.TempFeederID = _feederIDList[position];
                }
            }

            public void OnNothingSelected(AdapterView parent)
            {
            }
        }

        public class G5PQOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;
                // Returning false leaves the touch unconsumed, so the spinner still opens as
                // usual.
                return false;
            }
        }
    }
}
