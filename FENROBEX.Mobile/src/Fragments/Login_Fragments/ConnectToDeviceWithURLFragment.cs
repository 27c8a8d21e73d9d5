/*
 * Lets the user enter or confirm a device URL, probes the device over the network to learn its
 * unit type, security mode and HTTPS use, and then replaces itself with the credentials fragment.
 * NewInstance packs the launch flags into Arguments, OnCreate unpacks them, and OnCreateView binds
 * the views and hooks the activity's floating button to OnFABClick. When a device is already
 * current, OnStart runs the probe by itself; otherwise it runs when the button is pressed. Both
 * paths end in LoadCredentialsFragment, which unhooks the button and swaps fragments, while a
 * progress dialog and the button's Enabled state bracket each async probe.
 */
namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    using Activities;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Component.Enum;
    using Data.Devices;
    using Fragment = AndroidX.Fragment.App.Fragment;
    using Object = System.Object;
    using System;
    using System.Threading.Tasks;
    using Core.Communication;
    using Google.Android.Material.TextField;
    using Google.Android.Material.FloatingActionButton;

    public class ConnectToDeviceWithURLFragment : Fragment
    {
        /// <summary>
        /// Set in OnAttach by a direct cast, so a host activity of any other type throws
        /// InvalidCastException there.
        /// </summary>
        private DeviceConnectionActivity                                _baseActivity;
        private TextView                                                _dafaultCredentials;
        private FloatingActionButton                                    _deviceAddFAB;
        private TextInputLayout                                         _ipTxtBox;
        private bool                                                    _isAdminCredentialsLogin;
        private bool                                                    _isDeviceAlreadyLogined;
        private bool                                                    _isUserEditDevice;
        private bool                                                    _isUserAddedDevice;
        private bool                                                    _isUseHttps;
        private ProgressBar                                             _loginProgress;
        private View                                                    _rootView;
        private LinearLayout                                            _URLLinearLayout;
        private View                                                    _view;
        private DeviceInfo                                              _deviceInfo;
        private string                                                  _deviceUrl;
        /// <summary>
        /// Set true before the automatic probe in OnStart awaits and false after it, so a second
        /// OnStart during the await does not start another probe.
        /// </summary>
        private bool                                                    _isGetDataFromDevice;
        LinearLayout _fragRootView;

        /// <summary>
        /// Values go into a Bundle so they survive the fragment being recreated; the keys must
        /// match the ones OnCreate reads.
        /// </summary>
        public static ConnectToDeviceWithURLFragment NewInstance(string url, bool isAdminCredentialsLogin, bool isDeviceAlreadyLogin,  bool isUserAddedDevice, bool isUserEditDevice)
        {
            var fragment = new ConnectToDeviceWithURLFragment();
            var bundle = new Bundle();
            bundle.PutBoolean("isAdminCredentialsLogin", isAdminCredentialsLogin);
            bundle.PutBoolean("isDeviceAlreadyLogin", isDeviceAlreadyLogin);
            bundle.PutBoolean("isUserAddedDevice", isUserAddedDevice);
            bundle.PutBoolean("isUserEditDevice", isUserEditDevice);
            // The URL is stored under the key "IP", which OnCreate reads back into _deviceUrl.
            bundle.PutString("IP", url);
            fragment.Arguments  = bundle;
            return fragment;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            this._baseActivity = (DeviceConnectionActivity)context;
            base.OnAttach(context);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this._isAdminCredentialsLogin = Arguments.GetBoolean("isAdminCredentialsLogin");
            this._isDeviceAlreadyLogined  = Arguments.GetBoolean("isDeviceAlreadyLogin");
            this._isUserAddedDevice       = Arguments.GetBoolean("isUserAddedDevice");
            this._isUserEditDevice        = Arguments.GetBoolean("isUserEditDevice");
            this._deviceUrl               = Arguments.GetString("IP");
            // Cleared on every create so a recreated fragment may probe again in OnStart.
            _isGetDataFromDevice          = false;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this._view = inflater.Inflate(Resource.Layout.device_connection_url_view, container, false);
            // Looked up in the activity's decor view rather than this fragment's layout; it is the
            // anchor for the error snackbars.
            _rootView = Activity.Window.DecorView.FindViewById(Resource.Id.device_connection_rootview);
            _fragRootView = _view.FindViewById<LinearLayout>(Resource.Id.login_with_url_root);
            _URLLinearLayout = this._view.FindViewById<LinearLayout>(Resource.Id.Device_url_view);
            _dafaultCredentials = this._view.FindViewById<TextView>(Resource.Id.DefaultCredentialText);
            this._ipTxtBox = this._view.FindViewById<TextInputLayout>(Resource.Id.fragdevice_connection_url);
            this._loginProgress = this._view.FindViewById<ProgressBar>(Resource.Id.LoginProgressBar);
            // The button belongs to the activity, not this layout, so the handler added below
            // stays attached until LoadCredentialsFragment removes it.
            _deviceAddFAB = this.Activity.FindViewById<FloatingActionButton>(Resource.Id.device_conn_add_fab);
            this._loginProgress.Visibility = ViewStates.Gone;
            // A null CurDevice means a new device, and only then can the prefilled URL be edited.
            _deviceInfo = Core.FENROBEXApplication.Instance.CurDevice;
            _ipTxtBox.EditText.Text = _deviceUrl;
            if (_deviceInfo == null)
                _ipTxtBox.Enabled = true;
            else
                _ipTxtBox.Enabled = false;

           
            this._deviceAddFAB.Click += this.OnFABClick;
            _fragRootView.Click += this.UnFocus;
            // Called with null arguments just to hide the keyboard when the view is shown.
            UnFocus(null,null);
            return this._view;
        }

        public override async void OnStart()
        {
            base.OnStart();
            // The automatic probe runs only when a device is already current and no probe is
            // running.
            if (_deviceInfo != null && !_isGetDataFromDevice)
            {
                _isGetDataFromDevice = true;
                var progress = Android.App.ProgressDialog.Show(Activity, "Please wait...", "Preparing device login view", true);
                PQZStatus status = PQZStatus.OK;
                Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool> deviceNameAndType = null;
                bool isEnhancedSecurity = true;
                // Only an edited device is identified over the network again; otherwise
                // deviceNameAndType stays null and the stored record is used.
                if (_isUserEditDevice)
                {
                   
                    deviceNameAndType = await DeviceConnectionGateway.IdentifyDeviceAsync(_ipTxtBox.EditText.Text);
                    status = deviceNameAndType.Item1;
                }
                if(status == PQZStatus.OK )
                {
                    
                    // Taken from the identification result when there is one, else mapped from the
                    // stored ProductType.
                    ComponentUnitTypeEnum unitType;
                    if (deviceNameAndType == null)
                    {
                        unitType = DeviceInfo.GetUnitType(_deviceInfo.ProductType);
                    }
                    else
                        unitType = deviceNameAndType.Item3;
                    bool isUseHttps = false;
                    // MeterG4 and MeterG41 get a security probe on the thread pool, and its status
                    // replaces the earlier one; on this path isUseHttps stays false for those
                    // types. For a stored MeterG41, isEnhancedSecurity comes from getinfo.Item1
                    // and HTTPS is false.
                    if (unitType == ComponentUnitTypeEnum.MeterG4 || unitType == ComponentUnitTypeEnum.MeterG41)
                    {
                        var getinfo = await Task.Run(() =>
                        {
                            return G4DeviceConnectionGateway.IsEnhancedSecurity(_ipTxtBox.EditText.Text);
                        });
                        isEnhancedSecurity = getinfo.Item1;
                        status = getinfo.Item2;
                    }
                    else if (deviceNameAndType != null)
                    {
                        isUseHttps = deviceNameAndType.Item4;
                    }
                    else
                    {
                        isUseHttps = _deviceInfo.IsUseSSL;
                    }
                    if(status == PQZStatus.OK)
                        LoadCredentialsFragment(_ipTxtBox.EditText.Text, (byte)unitType, isEnhancedSecurity, isUseHttps);

                }
                else
                    _ipTxtBox.Enabled = true;
                // A failure from either identification or the security probe shows a snackbar; if
                // identification failed, the URL box has also been re-enabled so the user can
                // correct it.
                if (status != PQZStatus.OK)
                {
                        Core.FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, status, -1,  ConnectionEnum.DeviceInConfWindow);
                }

                // Flag and dialog are reset after every outcome.
                _isGetDataFromDevice = false;
                progress.Dismiss();
            }
            // Re-enabled even when no automatic probe ran.
            _deviceAddFAB.Enabled = true;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Disables the button while it works so repeated taps cannot start overlapping probes;
        /// each return path enables it again.
        /// </summary>
        private async void OnFABClick(object sender, EventArgs e)
        {
            bool isError = false;
            _deviceAddFAB.Enabled = false;
            string IP = String.Empty;
            IP = _ipTxtBox.EditText.Text;
            // Only null or empty input is rejected; text made of spaces goes on to identification.
            if(String.IsNullOrEmpty(IP))
            {
                _ipTxtBox.ErrorEnabled = true;
                _ipTxtBox.Error = "Please enter Url";
                isError = true;
            }
            else
            {
                _ipTxtBox.Error = null;
                _ipTxtBox.ErrorEnabled = false;
            }
            if(isError)
            {
                _deviceAddFAB.Enabled = true;
                return;
            }
            UnFocus(null, null);
            var progress = Android.App.ProgressDialog.Show(Activity, "Please wait...", "Preparing device login view", true);
            PQZStatus status = PQZStatus.OK;
            bool isEnhancedSecurity = true;
            // A new device, or one being edited, is identified from the entered URL; a known
            // device that is not being edited uses its stored product type.
            if (_deviceInfo == null || _isUserEditDevice)
            {
               // This starting value is replaced by Item3 before any use, because the later use
               // only happens when identification succeeded.
               ComponentUnitTypeEnum unitType = ComponentUnitTypeEnum.MeterG4;
               Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool> deviceNameAndType = await DeviceConnectionGateway.IdentifyDeviceAsync(IP);
               status = deviceNameAndType.Item1;
               if (status == PQZStatus.OK)
               {
                    unitType = deviceNameAndType.Item3;
                   if (unitType == ComponentUnitTypeEnum.MeterG4 || unitType == ComponentUnitTypeEnum.MeterG41)
                   {
                       var getinfo = await Task.Run(() =>
                       {
                           return G4DeviceConnectionGateway.IsEnhancedSecurity(IP);
                       });
                       isEnhancedSecurity = getinfo.Item1;
                       status = getinfo.Item2;
                   }

               }

               if (status == PQZStatus.OK)
               {
                    // On this path the HTTPS flag always comes from the identification result, for
                    // MeterG4 and MeterG41 too.
                    bool isUseHttps = deviceNameAndType.Item4;
                    // When editing, the stored record is updated with the detected product type
                    // and security mode before the credentials step.
                    if (_deviceInfo != null)
                    {
                        _deviceInfo.ProductType = DeviceInfo.GetProductType(unitType);
                        _deviceInfo.IsEnhancedSecurity = isEnhancedSecurity;
                    }
                    LoadCredentialsFragment(_ipTxtBox.EditText.Text, (byte)unitType, isEnhancedSecurity,isUseHttps);
                }
               else
                {

                        Core.FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, status, -1, ConnectionEnum.DeviceInConfWindow);
                }
            }
            else
            {
                // No identification call here: the type comes from ProductType and HTTPS from
                // IsUseSSL, and for types other than MeterG4 or MeterG41 status stays OK, so it
                // goes straight to the credentials step.
                ComponentUnitTypeEnum unitType = DeviceInfo.GetUnitType(_deviceInfo.ProductType);
                if (unitType == ComponentUnitTypeEnum.MeterG4 || unitType == ComponentUnitTypeEnum.MeterG41)
                {
                    var getinfo = await Task.Run(() =>
                    {
                        return G4DeviceConnectionGateway.IsEnhancedSecurity(IP);
                    });
                    isEnhancedSecurity = getinfo.Item1;
                    status = getinfo.Item2;
                }
                if (status == PQZStatus.OK)
                {
                    LoadCredentialsFragment(_ipTxtBox.EditText.Text, (byte)unitType, isEnhancedSecurity,_deviceInfo.IsUseSSL);
                }
                else
                {

                        Core.FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, status, -1, ConnectionEnum.DeviceInConfWindow);
                }
            }
            // Dismissed after both branches, whether or not navigation happened.
            progress.Dismiss();
            _deviceAddFAB.Enabled = true;
        }
        private void LoadCredentialsFragment(string url, byte deviceType, bool isEnhancedSecurity,bool isUseHttps)
        {
            // Activity can be null when the fragment was detached while an await was pending;
            // nothing is done then.
            if (this.Activity == null)
                return;
            // If a fragment tagged "DeviceConnectionFragment" already exists, the call does
            // nothing, so a second completed probe does not navigate again.
            var fragment = this.Activity.SupportFragmentManager.FindFragmentByTag(("DeviceConnectionFragment").ToString());
            if (fragment == null)
            {
                UnFocus(null, null);
                // Unhooked before the replacement so the activity's button stops calling this
                // fragment once it is gone.
                this._deviceAddFAB.Click -= this.OnFABClick;
                var newFragment = ConnectToDeviceWithCredentialsFragment.NewInstance(this._isAdminCredentialsLogin, false, this._isDeviceAlreadyLogined, _isUserAddedDevice, isEnhancedSecurity,deviceType,url,isUseHttps);
                var transaction = this.Activity.SupportFragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.SlideInRight, Resource.Animation.SlideOutLeft);
                transaction.Replace(Resource.Id.device_conn_container, newFragment, "DeviceConnectionFragment");

                // Allowing state loss lets the commit go through after an await even if the
                // activity has already saved its state; the transaction can then be lost on
                // restore.
                transaction.CommitAllowingStateLoss();
            }
        }
        /// <summary>
        /// Hides the soft keyboard using the focused view's window token, or the fragment root's
        /// token when nothing has focus; it also serves as the root layout's click handler.
        /// </summary>
        void UnFocus(object sender, EventArgs e)
        {
            if (Activity != null && Activity.CurrentFocus != null)
            {
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, 0);
            }
            else
            {
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(_fragRootView.WindowToken, 0);

            }
        }
    }

}
