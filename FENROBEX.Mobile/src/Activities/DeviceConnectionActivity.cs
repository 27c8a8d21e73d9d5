/*
 * Opens the device connection screen and picks which form to show: a URL form for a device not yet
 * logged in, or a credentials form for an admin login or a device already logged in. The choice
 * and the form's arguments come from boolean intent extras and from the application's current
 * device, which supplies the IP address, the SSL setting, the security flag and the unit type.
 * Going back clears the current device unless it was already logged in, and reports Canceled to
 * the caller for admin logins. A second activity shows the privacy policy page in a WebView.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Fragments.Device;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using static Android.Resource;
using Android.App;
using Android.OS;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextField;
using System;
using FENROBEX.Data.Common;

namespace FENROBEX.Mobile.Activities
{

    /// <summary>
    /// AdjustPan pans the window instead of resizing it when the keyboard opens, and StateHidden
    /// keeps the keyboard closed when the screen starts.
    /// </summary>
    [Activity(Label = "Device Connection",
         Theme = "@style/Theme.SapphireApp",
         ParentActivity = typeof(MainActivity),
         WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]


    public class DeviceConnectionActivity : BaseActivity
    {
        FloatingActionButton _deviceAddFAB;
        TextInputLayout _ipTxtBox;
        /// <summary>
        /// True when the intent says so or, failing that, when the current device was added by the
        /// user.
        /// </summary>
        bool _isUserAddedDevice;
        ProgressBar _loginProgress;
        TextInputLayout _passwordTxtBox;
        CheckBox _saveDeviceConnectionCheckBox;
        Spinner _spinnerDeviceType;
        TextInputLayout _userNameTxtBox;
        /// <summary>
        /// True between OnStart and OnStop; static, so other code can check whether this screen is
        /// visible.
        /// </summary>
        public static bool IsRunning { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_deviceconnection);
            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // May be null when no device is selected, and the null checks below then skip reading
            // from it.
            _deviceInfo = FENROBEXApplication.Instance.CurDevice;
            // Every extra falls back to false when the intent does not carry it.
            _isUserAddedDevice = Intent.GetBooleanExtra("isUserAddedDevice", false);

            // The device's own flag is consulted only when the intent did not supply true.
            if (!_isUserAddedDevice && _deviceInfo != null)
            {
                _isUserAddedDevice = _deviceInfo.IsAddedByUser;
            }


            _isAdminCredentialsLogin = Intent.GetBooleanExtra("isAdminCredentialsLogin", false);
            _isDeviceAlreadyLogined = Intent.GetBooleanExtra("isDeviceAlreadyLogin", false);
            _isUserEditDevice = Intent.GetBooleanExtra("isUserEditDevice", false);

            _isRebootDeviceRequest = Intent.GetBooleanExtra("isRebootDeviceRequest", false);

            _coordinatorLayout = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
            _URLLinearLayout = FindViewById<LinearLayout>(Resource.Id.URLLinearLayout);
            _userNameLinearLayout = FindViewById<LinearLayout>(Resource.Id.userNameLinearLayout);
            _passwordLinearLayout = FindViewById<LinearLayout>(Resource.Id.passwordLinearLayout);
            _dafaultCredentials = FindViewById<TextView>(Resource.Id.dafaultCredentials);

            _ipTxtBox = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.ipTxtBox);
            _userNameTxtBox = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.userNameTxtBox);
            _passwordTxtBox = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.passwordTxtBox);
            _spinnerDeviceType = FindViewById<Spinner>(Resource.Id.spinnerDeviceType);
            _saveDeviceConnectionCheckBox = FindViewById<CheckBox>(Resource.Id.saveDeviceConnectionCheckBox);
            _deviceAddFAB = FindViewById<FloatingActionButton>(Resource.Id.deviceAddFAB);
            // Tapping the background hides the soft keyboard; the direct call with null arguments
            // does the same once at startup.
            _coordinatorLayout.Click += UnFocus;
            UnFocus(null, null);
            //Device Connection string
            string ip = null;
            // ip stays null and SSL stays off when no current device is set.
            bool isUseSSL = false;
            var deviceInfo = FENROBEXApplication.Instance.CurDevice;
            if (deviceInfo != null)
            {
                ip = deviceInfo.IPAddress;
                isUseSSL = deviceInfo.IsUseSSL;
            }

            // Neither already logged in nor an admin login means the user must first enter the
            // device address.
            if (!_isDeviceAlreadyLogined && !_isAdminCredentialsLogin)
            {
                AndroidX.Fragment.App.Fragment urlConnectionForm =
                    SupportFragmentManager.FindFragmentByTag("DeviceUrlConnectionFragment");
                // FindFragmentByTag returns the form the fragment manager restored after
                // recreation, so a second copy is not stacked on it.
                if (urlConnectionForm == null)
                {
                    var fragment = ConnectToDeviceWithURLFragment.NewInstance(ip,
                         _isAdminCredentialsLogin,
                       _isDeviceAlreadyLogined,
                        _isUserAddedDevice,
                        _isUserEditDevice
                        );

                    var transaction = SupportFragmentManager.BeginTransaction();
                    // The form slides in from the bottom and slides out to the top.
                    transaction.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_top);
                    transaction.Replace(Resource.Id.contentFrame, fragment, "DeviceUrlConnectionFragment");
                    transaction.Commit();
                }
            }
            else
            {
                AndroidX.Fragment.App.Fragment credentialForm =
                    SupportFragmentManager.FindFragmentByTag("DeviceConnectionFragment");
                if (credentialForm == null)
                {
                    // Besides the flags and address, the form gets the device's enhanced-security
                    // flag and its unit type, cast to a byte from DeviceInfo.GetUnitType of the
                    // product type.
                    var fragment = ConnectToDeviceWithCredentialsFragment.NewInstance(
                         _isAdminCredentialsLogin,
                         _isRebootDeviceRequest,
                        _isDeviceAlreadyLogined,
                        _isUserAddedDevice,
                        deviceInfo.IsEnhancedSecurity,
                        (byte)DeviceInfo.GetUnitType(deviceInfo.ProductType),
                        ip,
                        isUseSSL);

                    var transaction = SupportFragmentManager.BeginTransaction();
                    transaction.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_top);
                    transaction.Replace(Resource.Id.contentFrame, fragment, "DeviceConnectionFragment");
                    transaction.Commit();
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            IsRunning = true;
        }

        protected override void OnStop()
        {
            base.OnStop();

            IsRunning = false;
        }

        /// <summary>
        /// Parameterless constructor, the form Android uses to create the activity.
        /// </summary>
        public DeviceConnectionActivity()
        {
        }

        /// <summary>
        /// Leaving a device that was not yet logged in drops it as the current device; an admin
        /// login also sets Canceled before base.OnBackPressed finishes the screen, so the starting
        /// activity sees no success.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!_isDeviceAlreadyLogined)
            {
                FENROBEXApplication.Instance.CurDevice = null;
            }

            if (_isAdminCredentialsLogin)
            {
                SetResult(Android.App.Result.Canceled, null);
            }

            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's Up arrow runs the same Back logic, including clearing the device
                // and setting the result.
                case Android.Resource.Id.Home:

                    //will clode that window - and back to the previous page.
                    OnBackPressed();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Hides the soft keyboard from whichever view has focus; with no focused view it does
        /// nothing, and it reads neither argument, so it can be called with nulls.
        /// </summary>
        public void UnFocus(object sender, EventArgs e)
        {
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            if (CurrentFocus != null)
            {
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }
        #region Members
        /// <summary>
        /// Layout views and intent flags filled in OnCreate and read by the Back handling.
        /// </summary>
        private CoordinatorLayout _coordinatorLayout;
        private DeviceInfo _deviceInfo;
        private bool _isAdminCredentialsLogin;
        private bool _isDeviceAlreadyLogined;
        private TextView _dafaultCredentials;
        private LinearLayout _URLLinearLayout;
        private LinearLayout _userNameLinearLayout;
        private LinearLayout _passwordLinearLayout;
        private bool _isUserEditDevice;
        private bool _isRebootDeviceRequest;
        #endregion
    }

    /// <summary>
    /// Portrait screen that shows the privacy policy web page, with Up returning to MainActivity.
    /// </summary>
    [Activity(Label = "Privacy Policy",
        MainLauncher = false,
        Theme = "@style/Theme.SapphireApp",
        ParentActivity = typeof(MainActivity)
        )]
    public class PrivacyPolicyActivity : BaseActivity
    {
        WebView web;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_privacypolicy);
            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // The title is set on the toolbar after it has become the support action bar.
            toolbar.Title = "Privacy Policy";

            var ab = SupportActionBar;
            if (ab != null)
            {
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            web = FindViewById<WebView>(Resource.Id.webView);
            // Loads the fixed policy address into the WebView.
            web.LoadUrl("https://www.vendor-site.example/privacy-policy/");
        }
    }
}
