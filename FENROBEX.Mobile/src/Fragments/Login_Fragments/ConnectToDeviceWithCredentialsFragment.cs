/*
 * Drives a device login form. The host passes connection flags, a device-type code and an address
 * through NewInstance; OnCreate reads them back and takes the application's current device, and
 * OnCreateView wires the views. UpdateViewsBySpinnerSelection, UpdateViewsState and
 * SetInitialDeviceInfo form one chain. It locks or unlocks fields, prefills type, address and
 * stored credentials, and picks a credential hint, both at first render and on each spinner
 * change. The activity's floating button runs OnFABClick, which checks the input, connects through
 * DeviceConnectionGateway, saves or removes the stored connection record, then navigates away or
 * shows a snackbar. These steps share the fields and application-wide state (current device,
 * added-device list, data source, gateway), so they rely on the lifecycle order OnAttach,
 * OnCreate, OnCreateView.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextField;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data.Devices;

namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    /// <summary>
    /// Also serves as the device-type spinner's selection listener, so each user pick of a type
    /// reruns the view update with isInit false.
    /// </summary>
    public class ConnectToDeviceWithCredentialsFragment : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemSelectedListener
    {
        private TextView _dafaultCredentials;
        /// <summary>
        /// Belongs to the host activity's layout, not this fragment's, so it is looked up through
        /// Activity and its Click handler is attached in OnCreateView.
        /// </summary>
        private FloatingActionButton _deviceAddFAB;
        private TextInputLayout _ipTxtBox;
        private bool _isEditBoxEnabled;
        private ProgressBar _loginProgress;
        private LinearLayout _passwordLinearLayout;
        private TextInputLayout _passwordTxtBox;
        private CheckBox _saveDeviceConnectionCheckBox;
        private Spinner _spinnerDeviceType;
        private LinearLayout _URLLinearLayout;
        private LinearLayout _userNameLinearLayout;
        private TextInputLayout _userNameTxtBox;
        private View _view;
        /// <summary>
        /// Set in OnCreate to the application's current device, which may be null. OnFABClick
        /// changes this object in place, so the changes show wherever CurDevice is read.
        /// </summary>
        private DeviceInfo _deviceInfo;
        private DeviceConnectionActivity _baseActivity;
        private bool _isUserAddedDevice;
        /// <summary>
        /// True only when the device was added by the user and a current device already exists.
        /// While true, choosing GROUND fills the credentials without connecting on its own.
        /// </summary>
        private bool _isDeviceInEditMode;
        private bool _isDeviceAlreadyLogined;
        private bool _isAdminCredentialsLogin;
        /// <summary>
        /// The toolbar in the activity's decor view, used as the anchor for every snackbar shown
        /// here.
        /// </summary>
        private View _rootView;
        private bool _isDeviceEnhancedSecurity;
        /// <summary>
        /// Device-type code from the arguments, cast to ComponentUnitTypeEnum when there is no
        /// current device to read a type from.
        /// </summary>
        private byte _deviceType;
        /// <summary>
        /// Address from the arguments; fills the address box only when there is no current device.
        /// </summary>
        private string _url;
        private bool _isUseSSL;
        private LinearLayout _fragRootView;
        private bool _isRebootDevice;

        /// <summary>
        /// Builds the fragment with all its inputs in an arguments Bundle, so OnCreate can read
        /// them back whenever the fragment is created. The address goes under the key "IP".
        /// </summary>
        public static ConnectToDeviceWithCredentialsFragment NewInstance(bool isAdminCredentialsLogin,
            bool isRebootDeviceRequest, bool isDeviceAlreadyLogin, bool isUserAddedDevice,
            bool isDeviceEnhancedSecurity, byte deviceType, string url, bool isUseSSL)
        {
            ConnectToDeviceWithCredentialsFragment frag = new ConnectToDeviceWithCredentialsFragment();
            Bundle bundle = new Bundle();
            bundle.PutBoolean("isAdminCredentialsLogin", isAdminCredentialsLogin);
            bundle.PutBoolean("isRebootDeviceRequest", isRebootDeviceRequest);
            bundle.PutBoolean("isDeviceAlreadyLogin", isDeviceAlreadyLogin);
            bundle.PutBoolean("isUserAddedDevice", isUserAddedDevice);
            bundle.PutBoolean("isDeviceEnhancedSecurity", isDeviceEnhancedSecurity);
            // Bundle.PutByte takes a signed byte here, so the value is cast. The cast back in
            // OnCreate restores it, for example 200 becomes -56 and then 200 again.
            bundle.PutByte("deviceType", (sbyte)deviceType);
            bundle.PutString("IP", url);
            bundle.PutBoolean("isUseSSL", isUseSSL);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnAttach(Context context)
        {
            // The cast throws if the fragment is attached to any other activity type.
            _baseActivity = (DeviceConnectionActivity) context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Every flag is read from Arguments without a null check, so the fragment has to be
            // built through NewInstance.
            _isAdminCredentialsLogin = Arguments.GetBoolean("isAdminCredentialsLogin");
            _isRebootDevice = Arguments.GetBoolean("isRebootDeviceRequest");
            _isDeviceAlreadyLogined = Arguments.GetBoolean("isDeviceAlreadyLogin");
            _isUserAddedDevice = Arguments.GetBoolean("isUserAddedDevice");
            _isDeviceEnhancedSecurity = Arguments.GetBoolean("isDeviceEnhancedSecurity");
            _deviceType = (byte)Arguments.GetByte("deviceType", 0);
            _url = Arguments.GetString("IP", "");
            _isUseSSL = Arguments.GetBoolean("isUseSSL", false);
            _isDeviceInEditMode = false;
            _deviceInfo = FENROBEXApplication.Instance.CurDevice;

            // Edit mode means changing a device the user added earlier. A user-added flag with no
            // current device is treated as adding a new one.
            if (_isUserAddedDevice && _deviceInfo != null)
            {
                _isDeviceInEditMode = true;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Get views from the fragment
            _view = inflater.Inflate(Resource.Layout.login_fragment_layout, container, false);
            // Looked up on the activity window rather than in the inflated layout, because the
            // toolbar lives in the host activity.
            _rootView = Activity.Window.DecorView.FindViewById(Resource.Id.toolBar);
            _fragRootView = _view.FindViewById<LinearLayout>(Resource.Id.root);
            _URLLinearLayout = _view.FindViewById<LinearLayout>(Resource.Id.URLTxtBoxLL);
            _userNameLinearLayout = _view.FindViewById<LinearLayout>(Resource.Id.userNameLinearLayout);
            _passwordLinearLayout = _view.FindViewById<LinearLayout>(Resource.Id.passwordLinearLayout);
            _dafaultCredentials = _view.FindViewById<TextView>(Resource.Id.default_credentials_txtview);
            _ipTxtBox = _view.FindViewById<TextInputLayout>(Resource.Id.ipTxtBox);
            _userNameTxtBox = _view.FindViewById<TextInputLayout>(Resource.Id.userNameTxtBox);
            _passwordTxtBox = _view.FindViewById<TextInputLayout>(Resource.Id.passwordTxtBox);
            _spinnerDeviceType = _view.FindViewById<Spinner>(Resource.Id.deviceTypeSpinner);
            _saveDeviceConnectionCheckBox = _view.FindViewById<CheckBox>(Resource.Id.saveConnection);
            _loginProgress = _view.FindViewById<ProgressBar>(Resource.Id.login_progress_bar);
            _deviceAddFAB = Activity.FindViewById<FloatingActionButton>(Resource.Id.contextAddFAB);
            // Re-enabled here because the selection update below and earlier clicks may have left
            // the shared button disabled.
            _deviceAddFAB.Enabled = true;

            _loginProgress.Visibility = ViewStates.Gone;

            _isEditBoxEnabled = true;
            // The handler is added each time a view is created, and the button belongs to the
            // activity, not to this view.
            _deviceAddFAB.Click += OnFABClick;
            // The first pass runs with isInit true before the listener is set, so prefill and
            // field locking happen once here. Later spinner events go through OnItemSelected with
            // isInit false.
            UpdateViewsBySpinnerSelection(_userNameLinearLayout, _dafaultCredentials,
                _spinnerDeviceType.SelectedItemPosition, _isAdminCredentialsLogin, true);
            _spinnerDeviceType.OnItemSelectedListener = this;
            // A tap on empty form space hides the keyboard and clears focus from the text boxes.
            _fragRootView.Click += UnFocus;
            UnFocus(null, null);
            return _view;
        }

        #region Update state of view according to states

        /// <summary>
        /// Sets the save checkbox and field locks from the login mode. With isInItState true it
        /// also fills from the current device and returns the spinner position chosen there;
        /// otherwise it returns -1, which callers read as no position resolved.
        /// </summary>
        private int UpdateViewsState(bool isInItState)
        {
            // A user-added device that is not yet logged in always keeps its save box checked and
            // its type and address locked, whatever isInItState is.
            if (_isUserAddedDevice && !_isDeviceAlreadyLogined)
            {
                _saveDeviceConnectionCheckBox.Enabled = false;
                _saveDeviceConnectionCheckBox.Checked = true;
                _isEditBoxEnabled = false;
                _spinnerDeviceType.Enabled = false;
                _ipTxtBox.Enabled = false;

                if (isInItState)
                {
                    return SetInitialDeviceInfo(_deviceInfo);
                }
            }
            else
            {
                // An admin login keeps the connection saved by locking the box checked. A normal
                // login leaves the box free to change but checks it by default.
                if (_isAdminCredentialsLogin)
                {
                    _saveDeviceConnectionCheckBox.Enabled = false;
                    _saveDeviceConnectionCheckBox.Checked = true;
                    _isEditBoxEnabled = false;
                }
                else
                {
                    _saveDeviceConnectionCheckBox.Enabled = true;
                    _saveDeviceConnectionCheckBox.Checked = true;
                }

                // At first render the type and address come from the stored device or the
                // arguments, so both are locked before filling.
                if (isInItState)
                {
                    _spinnerDeviceType.Enabled = false;
                    _ipTxtBox.Enabled = false;

                    return SetInitialDeviceInfo(_deviceInfo);
                }
            }

            return -1;
        }

        #endregion

        #region Set initial view

        /// <summary>
        /// Fills type, address and credentials, and returns the spinner position it selected. A
        /// return of 0 makes the caller hide the form.
        /// </summary>
        private int SetInitialDeviceInfo(DeviceInfo deviceInfo)
        {
            // With no current device, the type and address come from the NewInstance arguments,
            // and the credential boxes are left as they are.
            if (deviceInfo == null)
            {
                ComponentUnitTypeEnum productType = (ComponentUnitTypeEnum)_deviceType;
                int position = FENROBEXApplication.GetProductTypePosition(productType);
                // The second argument animates the change. The selection may also raise
                // OnItemSelected, which runs the update again with isInit false.
                _spinnerDeviceType.SetSelection(position, true);
                _ipTxtBox.EditText.Text = _url;

                return position;
            }

            ComponentUnitTypeEnum productType2 = DeviceInfo.GetUnitType(deviceInfo.ProductType);
            int position2 = FENROBEXApplication.GetProductTypePosition(productType2);
            _spinnerDeviceType.SetSelection(position2, true);
            _ipTxtBox.EditText.Text = deviceInfo.IPAddress;

            // Saved user credentials are filled only when a password is stored, so a username
            // without a password is not shown.
            if (!_isAdminCredentialsLogin)
            {
                if (!string.IsNullOrEmpty(deviceInfo.Password))
                {
                    _userNameTxtBox.EditText.Text = deviceInfo.UserName;
                    _passwordTxtBox.EditText.Text = deviceInfo.Password;
                }
            }
            else
            {
                // Admin credentials come from the gateway, and only when it is a
                // G4DeviceConnectionGateway; for any other gateway the boxes stay empty.
                if (FENROBEXApplication.Instance.GeneralConnectionGateway is G4DeviceConnectionGateway)
                {
                    G4DeviceConnectionGateway gateway =
                        FENROBEXApplication.Instance.GeneralConnectionGateway as G4DeviceConnectionGateway;
                    gateway.GetAdminCredentials(out string userName, out string password);
                    if (!string.IsNullOrEmpty(password))
                    {
                        _userNameTxtBox.EditText.Text = userName;
                        _passwordTxtBox.EditText.Text = password;
                    }
                }
            }
            return position2;
        }

        #endregion Set initial view

        #region Update view by selecting dropdown.

        /// <summary>
        /// Shows or hides the form for a spinner position and sets the credential hint by unit
        /// type. The view argument is the username row from both callers, and its visibility
        /// depends only on enhanced security.
        /// </summary>
        void UpdateViewsBySpinnerSelection(View view, TextView defaultCredentialsTxtView, int position,
            bool isAdminCredentialsLogin, bool isInit)
        {
            // Position 0 is treated as no type chosen. At first render the position resolved from
            // the stored device replaces it. For example, a stored type mapping to 2 gives count
            // 2, the form stays, and the hint is chosen for position 2.
            if (position == 0)
            {
                int count = position;
                if (isInit)
                {
                    count = UpdateViewsState(true);
                }

                // Reached when the user picks position 0, or when first-render resolution gives 0
                // or less. The form is hidden and the button disabled until a real type is picked.
                if (count <= 0)
                {
                    _ipTxtBox.Enabled = false;
                    _userNameTxtBox.Enabled = false;
                    _passwordTxtBox.Enabled = false;
                    _saveDeviceConnectionCheckBox.Enabled = false;
                    _URLLinearLayout.Visibility = ViewStates.Gone;
                    _userNameLinearLayout.Visibility = ViewStates.Gone;
                    _passwordLinearLayout.Visibility = ViewStates.Gone;
                    _saveDeviceConnectionCheckBox.Visibility = ViewStates.Gone;
                    _deviceAddFAB.Enabled = false;
                    defaultCredentialsTxtView.Text = "";

                    return;
                }

                // When first render resolves a nonzero position, the visibility and enabled states
                // here are left as the layout and UpdateViewsState set them.
                if (count > 0)
                {
                    position = count;
                }
            }
            else
            {
                // Everything is unlocked first. UpdateViewsState runs afterwards so its locks for
                // added devices and first render take precedence.
                _ipTxtBox.Enabled = true;
                _userNameTxtBox.Enabled = true;
                _passwordTxtBox.Enabled = true;
                _saveDeviceConnectionCheckBox.Enabled = true;
                _URLLinearLayout.Visibility = ViewStates.Visible;
                _userNameLinearLayout.Visibility = ViewStates.Visible;
                _passwordLinearLayout.Visibility = ViewStates.Visible;
                _saveDeviceConnectionCheckBox.Visibility = ViewStates.Visible;
                _deviceAddFAB.Enabled = true;
                UpdateViewsState(isInit);
            }

            string productType = FENROBEXApplication.GetProductType(position);
            ComponentUnitTypeEnum unitType = DeviceInfo.GetUnitType(productType);

            // The username row appears only for enhanced-security devices. This matches
            // OnFABClick, which requires a username only in that case.
            if (!_isDeviceEnhancedSecurity)
            {
                view.Visibility = ViewStates.Gone;
            }
            else
            {
                view.Visibility = ViewStates.Visible;
            }

            // FENROBEX350 gets no hint. A login attempt on it only shows a snackbar.
            if (unitType == ComponentUnitTypeEnum.FENROBEX350)
            {
                defaultCredentialsTxtView.Text = "";
                return;
            }

            // For 400 and 450 units only the hint changes, and the text boxes keep whatever the
            // user typed.
            if (unitType == ComponentUnitTypeEnum.FENROBEX400 || unitType == ComponentUnitTypeEnum.FENROBEX450)
            {
                if (!isAdminCredentialsLogin)
                {
                    defaultCredentialsTxtView.Text = "Default viewer password: 123";
                }
                else
                {
                    defaultCredentialsTxtView.Text = "Default admin password: 12345";
                }

                return;
            }

            // GROUND fills its fixed credentials. Outside edit mode, and before any login, it
            // clicks the button at once, so choosing this type starts a connection attempt without
            // more input.
            if (unitType == ComponentUnitTypeEnum.GROUND)
            {
                _userNameTxtBox.EditText.Text = "user0";
                _passwordTxtBox.EditText.Text = "aA123123";
                if (!_isDeviceInEditMode && !_isDeviceAlreadyLogined)
                {
                    _deviceAddFAB.PerformClick();
                }
            }

            // GROUND and every type not named above fall through to this hint.
            defaultCredentialsTxtView.Text = "Default username and password\nUsername: user0\nPassword: aA123123";
        }

        #endregion

        #region FAB Device connection action button

        /// <summary>
        /// Runs the whole connect-and-save flow. The button is disabled at entry to block repeat
        /// taps, and it is re-enabled on the 350 path, after failed checks and after the dialog
        /// closes.
        /// </summary>
        private async void OnFABClick(object sender, EventArgs e)
        {
            bool setEmptyEditTextColor = false;
            _deviceAddFAB.Enabled = false;
            string url = string.Empty;
            url = _ipTxtBox.EditText.Text;
            string userName = _userNameTxtBox.EditText.Text;
            string password = _passwordTxtBox.EditText.Text;
            int position = _spinnerDeviceType.SelectedItemPosition;
            string productType = FENROBEXApplication.GetProductType(position);
            ComponentUnitTypeEnum unitType = DeviceInfo.GetUnitType(productType);
            // FENROBEX350 units are never connected from here; the snackbar is the only result.
            if (unitType == ComponentUnitTypeEnum.FENROBEX350)
            {
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, PQZStatus.DeviceInConflineMode, -1,
                    ConnectionEnum.DeviceInConfWindow);
                _deviceAddFAB.Enabled = true;
            }
            else
            {
                // All three checks run before returning, so every missing field shows its error in
                // one pass.
                if (string.IsNullOrEmpty(url))
                {
                    _ipTxtBox.ErrorEnabled = true;
                    _ipTxtBox.Error = "Please enter Url";
                    setEmptyEditTextColor = true;
                }
                else
                {
                    _ipTxtBox.Error = null;
                    _ipTxtBox.ErrorEnabled = false;
                }

                if (_isDeviceEnhancedSecurity)
                {
                    if (string.IsNullOrEmpty(userName))
                    {
                        _userNameTxtBox.ErrorEnabled = true;
                        _userNameTxtBox.Error = "Please enter username";
                        setEmptyEditTextColor = true;
                    }
                    else
                    {
                        _userNameTxtBox.Error = null;
                        _userNameTxtBox.ErrorEnabled = false;
                    }
                }
                else
                {
                    _userNameTxtBox.Error = null;
                    _userNameTxtBox.ErrorEnabled = false;
                }

                // A password is always required, with or without enhanced security.
                if (string.IsNullOrEmpty(password))
                {
                    _passwordTxtBox.ErrorEnabled = true;
                    _passwordTxtBox.Error = "Please enter password";
                    setEmptyEditTextColor = true;
                }
                else
                {
                    _passwordTxtBox.Error = null;
                    _passwordTxtBox.ErrorEnabled = false;
                }

                if (setEmptyEditTextColor)
                {
                    _deviceAddFAB.Enabled = true;
                    return;
                }

                UnFocus(null, null);
                // The dialog is indeterminate and cannot be cancelled, so it stays up until the
                // awaits below finish and Dismiss is called.
                var dialog = ProgressDialog.Show(Activity, "Please wait...", "Connecting to device", true, false);
                // Both statuses start as OK. dbStatus only changes when a database call runs and
                // reports a result, so a skipped save counts as success.
                PQZStatus mainStatus = PQZStatus.OK;
                PQZStatus dbStatus = PQZStatus.OK;
                // A user-added device is created or edited through its own table. A searched
                // device goes to the else branch and follows the save checkbox.
                if (_isUserAddedDevice)
                {
                    DeviceInfo tempDeviceInfo = _deviceInfo;
                    string serialNumber = "";
                    string unitDescription = "";
                    // New device: serial and description start empty and are filled from the
                    // device after it connects.
                    if (tempDeviceInfo == null)
                    {
                        tempDeviceInfo = new DeviceInfo(userName, password, url, serialNumber, unitDescription,
                            productType);
                        tempDeviceInfo.IsAddedByUser = true;
                        tempDeviceInfo.IsEnhancedSecurity = _isDeviceEnhancedSecurity;
                        tempDeviceInfo.IsUseSSL = _isUseSSL;
                        mainStatus = await DeviceConnectionGateway.TryConnectAndConfRefresh(tempDeviceInfo,
                            _isDeviceAlreadyLogined, _isAdminCredentialsLogin, true);
                        if (mainStatus == PQZStatus.OK)
                        {
                            var deviceNameAndSerialNum =
                                await FENROBEXApplication.Instance.GeneralConnectionGateway.GetDeviceNameAndSerial();
                            mainStatus = deviceNameAndSerialNum.Item1;
                            if (mainStatus == PQZStatus.OK)
                            {
                                // A match is by serial only. A second address for a device that is
                                // already listed is turned down as TryToAddExistDevice and nothing
                                // is stored.
                                bool existDevice = FENROBEXApplication.Instance.AddedDeviceList.Exists(oldDeviceInfo =>
                                    oldDeviceInfo.SerialNumber == deviceNameAndSerialNum.Item3);
                                if (!existDevice)
                                {
                                    // CurDevice is set before the insert, so the new device is
                                    // current even if the database write fails. It joins
                                    // AddedDeviceList only after a successful insert that returned
                                    // its ID.
                                    FENROBEXApplication.Instance.CurDevice = tempDeviceInfo;
                                    tempDeviceInfo.UnitDescription = deviceNameAndSerialNum.Item2;
                                    tempDeviceInfo.SerialNumber = deviceNameAndSerialNum.Item3;
                                    var insertResult = await Task.Run(() =>
                                        FENROBEXApplication.Instance.DataSource.InsertNewDeviceConnection(tempDeviceInfo));
                                    dbStatus = insertResult.Item1;
                                    if (dbStatus == PQZStatus.OK)
                                    {
                                        tempDeviceInfo.ID = insertResult.Item2;
                                        FENROBEXApplication.Instance.AddedDeviceList.Add(tempDeviceInfo);
                                    }
                                }
                                else
                                {
                                    mainStatus = PQZStatus.TryToAddExistDevice;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Admin and user logins keep separate credential pairs, and only the pair
                        // for this login mode is replaced.
                        if (_isAdminCredentialsLogin)
                        {
                            tempDeviceInfo.AdminUserName = userName;
                            tempDeviceInfo.AdminPassword = password;
                        }
                        else
                        {
                            tempDeviceInfo.UserName = userName;
                            tempDeviceInfo.Password = password;
                        }

                        tempDeviceInfo.IPAddress = url;
                        // Serial and description are cleared before connecting. On the non-admin
                        // path they are filled again from the device.
                        tempDeviceInfo.SerialNumber = serialNumber;
                        tempDeviceInfo.UnitDescription = unitDescription;
                        tempDeviceInfo.ProductType = productType;
                        tempDeviceInfo.IsEnhancedSecurity = _isDeviceEnhancedSecurity;
                        tempDeviceInfo.IsUseSSL = _isUseSSL;
                        mainStatus = await DeviceConnectionGateway.TryConnectAndConfRefresh(tempDeviceInfo,
                            _isDeviceAlreadyLogined, _isAdminCredentialsLogin, true);
                        if (!_isAdminCredentialsLogin)
                        {
                            if (mainStatus == PQZStatus.OK)
                            {
                                var deviceNameAndSerialNum =
                                    await FENROBEXApplication.Instance.GeneralConnectionGateway.GetDeviceNameAndSerial();
                                mainStatus = deviceNameAndSerialNum.Item1;
                                if (mainStatus == PQZStatus.OK)
                                {
                                    // The check covers the whole list. If any entry, including
                                    // this device, already has the returned serial, the update is
                                    // skipped and the status becomes TryToAddExistDevice.
                                    bool existDevice = FENROBEXApplication.Instance.AddedDeviceList.Exists(oldDeviceInfo =>
                                        oldDeviceInfo.SerialNumber == deviceNameAndSerialNum.Item3);
                                    if (!existDevice)
                                    {
                                        tempDeviceInfo.UnitDescription = deviceNameAndSerialNum.Item2;
                                        tempDeviceInfo.SerialNumber = deviceNameAndSerialNum.Item3;
                                        dbStatus = await Task.Run(() =>
                                            FENROBEXApplication.Instance.DataSource.UpdateUserDevice(tempDeviceInfo));
                                    }
                                    else
                                    {
                                        mainStatus = PQZStatus.TryToAddExistDevice;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the admin path the record is updated whatever the connect status
                            // was, and its result is not kept, so dbStatus stays OK.
                            await Task.Run(() =>
                                FENROBEXApplication.Instance.DataSource.UpdateUserDevice(tempDeviceInfo));
                        }
                    }
                }
                else
                {
                    // This is the same object as _deviceInfo, so the credentials set here are also
                    // the ones later written to the database.
                    var tempCurDeviceInfo = _deviceInfo;
                    if (_isAdminCredentialsLogin)
                    {
                        tempCurDeviceInfo.AdminUserName = userName;
                        tempCurDeviceInfo.AdminPassword = password;
                    }
                    else
                    {
                        tempCurDeviceInfo.UserName = userName;
                        tempCurDeviceInfo.Password = password;
                    }

                    _deviceInfo.IsEnhancedSecurity = _isDeviceEnhancedSecurity;
                    _deviceInfo.IsUseSSL = _isUseSSL;
                    mainStatus = await DeviceConnectionGateway.TryConnectAndConfRefresh(tempCurDeviceInfo,
                        _isDeviceAlreadyLogined, _isAdminCredentialsLogin, true);
                    if (mainStatus == PQZStatus.OK)
                    {
                        // When checked, the connection is saved. An ID of 0 means no known row, so
                        // the ID is looked up by serial and the record is updated if found or
                        // inserted if not.
                        if (_saveDeviceConnectionCheckBox.Checked)
                        {
                            if (_deviceInfo.ID != 0)
                            {
                                dbStatus = await Task.Run(() =>
                                    FENROBEXApplication.Instance.DataSource.UpdateSearchedDevice(_deviceInfo,
                                        _isAdminCredentialsLogin));
                            }
                            else
                            {
                                long savedDeviceID = await Task.Run(() =>
                                    FENROBEXApplication.Instance.DataSource.GetDeviceIDForConnection(_deviceInfo.SerialNumber));
                                if (savedDeviceID != 0)
                                {
                                    _deviceInfo.ID = savedDeviceID;
                                    dbStatus = await Task.Run(() =>
                                        FENROBEXApplication.Instance.DataSource.UpdateSearchedDevice(_deviceInfo,
                                            _isAdminCredentialsLogin));
                                }
                                else
                                {
                                    var insertResult = await Task.Run(() =>
                                        FENROBEXApplication.Instance.DataSource.InsertDeviceConnection(_deviceInfo,
                                            _isAdminCredentialsLogin));
                                    dbStatus = insertResult.Item1;
                                    if (dbStatus == PQZStatus.OK)
                                    {
                                        _deviceInfo.ID = insertResult.Item2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When unchecked, any saved row with this serial is deleted, and the
                            // ID is reset to 0 only if the delete succeeds or no row existed.
                            long deviceID = await Task.Run(() =>
                                FENROBEXApplication.Instance.DataSource.GetDeviceIDForConnection(_deviceInfo.SerialNumber));
                            if (deviceID != 0)
                            {
                                PQZStatus deleteStatus = await Task.Run(() =>
                                    FENROBEXApplication.Instance.DataSource.DeleteSearchedDevice(deviceID));
                                if (deleteStatus == PQZStatus.OK)
                                {
                                    _deviceInfo.ID = 0;
                                }
                            }
                            else
                            {
                                _deviceInfo.ID = 0;
                            }
                        }

                        ((DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway).DeviceID =
                            _deviceInfo.ID;
                    }
                }

                // The database status matters only after a successful connection, and a database
                // error still lets navigation go on.
                if (mainStatus == PQZStatus.OK)
                {
                    if (dbStatus != PQZStatus.OK)
                    {
                        // Error while trying to update db
                        FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, dbStatus, -1,
                            ConnectionEnum.DeviceInConfWindow);
                        await Task.Delay(640); // Show snackbar
                    }
                    
                    // On a first login the host activity is replaced by DeviceConfDataActivity.
                    // After that, admin logins return a result and normal logins go back.
                    if (!_isDeviceAlreadyLogined)
                    {
                        Activity.Finish();
                        Intent intent = new Intent(Activity, typeof(DeviceConfDataActivity));
                        StartActivity(intent);
                    }
                    else
                    {
                        if (_isAdminCredentialsLogin)
                        {
                            Intent result = new Intent();
                            // The reboot flag goes back to the caller under the same key it
                            // arrived with.
                            result.PutExtra("isRebootDeviceRequest", _isRebootDevice);

                            Activity.SetResult(Result.Ok, result);
                            Activity.Finish();

                            // When a reboot was requested, every edited configuration entry has
                            // its IsUpdated flag cleared, even though the activity is already
                            // finishing.
                            if (_isRebootDevice && GenericTextWatcher.ConfEditedMap != null)
                            {
                                foreach (var conf in GenericTextWatcher.ConfEditedMap)
                                {
                                    conf.Value.IsUpdated = false;
                                }
                            }
                        }
                        else
                        {
                            Activity.OnBackPressed();
                        }
                    }
                }
                else
                {
                    // A failed normal login clears the user credentials on the shared device
                    // object. A failed admin login keeps the admin pair that was just entered.
                    if (_deviceInfo != null && !_isAdminCredentialsLogin)
                    {
                        _deviceInfo.UserName = String.Empty;
                        _deviceInfo.Password = String.Empty;
                    }

                    // Error while trying to connet to device
                    FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootView, mainStatus, -1,
                        ConnectionEnum.DeviceInConfWindow);
                }

                // This also runs after Finish or OnBackPressed on the success path, closing the
                // dialog and freeing the button.
                dialog.Dismiss();
                _deviceAddFAB.Enabled = true;
            }
        }
       #endregion

        #region Update type of unit spinner

        /// <summary>
        /// Maps a product-type string to a spinner position: the three G44x0 codes map to 1, G4500
        /// to 2, G5 to 3, and anything else, including null, to 0, the no-type position.
        /// </summary>
        private static int GetProductTypePosition(string productType)
        {
            int thePos;
            switch (productType)
            {
                case "G4410":
                case "G4420":
                case "G4430":
                    thePos = 1;
                    break;
                case "G4500":
                    thePos = 2;
                    break;
                case "G5":
                    thePos = 3;
                    break;
                default:
                    thePos = 0;
                    break;
            }

            return thePos;
        }

       #endregion

        /// <summary>
        /// User picks pass isInit false, so nothing is reloaded from the stored device; only
        /// visibility, locks and the hint change.
        /// </summary>
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            UpdateViewsBySpinnerSelection(_userNameLinearLayout, _dafaultCredentials, position,
                _isAdminCredentialsLogin, false);
        }

        /// <summary>
        /// Clearing the selection changes nothing on the form.
        /// </summary>
        public void OnNothingSelected(AdapterView parent)
        {
        }

        /// <summary>
        /// Hides the soft keyboard through whichever view holds focus, or through the root view if
        /// none does, then moves focus to the root.
        /// </summary>
        private void UnFocus(object sender, EventArgs e)
        {
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
            if (Activity.CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken,
                    Android.Views.InputMethods.HideSoftInputFlags.None);
            }
            else
            {
                inputMethodManager.HideSoftInputFromWindow(_fragRootView.WindowToken,
                    Android.Views.InputMethods.HideSoftInputFlags.None);
            }

            // Moving focus to the root takes it away from the text boxes; under Android rules this
            // only works when the layout makes the root focusable.
            _fragRootView.RequestFocus();
        }
    }
}
