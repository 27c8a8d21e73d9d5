/*
 * Login page inside a ViewPager2 that collects a server address, user name and password, checks
 * them with a server and saves them once accepted. OnCreateView inflates the layout and fills the
 * inputs from default shared preferences, decrypting the stored TripleDES user name and password.
 * OnPressButton validates the three inputs and waits for any disconnect in progress. It then finds
 * the server from the typed address and connects with encrypted credentials. On an accepted status
 * it starts the background service, saves the values and tells MainActivity the connection state
 * changed. Setting UserVisibleHint and OnStart both push the page's visibility into the
 * application's toolbar behaviour.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Translator;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.AppBar;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using FENROBEX.Mobile.Helpers;
using Android.Content.Res;
using FENROBEX.Mobile.Helpers.Connection;

namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    public class ServerLoginFragment : PageFragment
    {
        #region Fields

        TextInputLayout _urlWrapper;
        TextInputLayout _userWrapper;
        TextInputLayout _passwordWrapper;
        ProgressBar _loginProgress;
        TextView _infoMessage;

        Button _connectButton;
        LinearLayout _layout;
        View _view;


        MainActivity _myContext;
        ISharedPreferences _prefs;
        ViewPager2 _mViewPager;

        /// <summary>
        /// Backing field for the UserVisibleHint override.
        /// </summary>
        bool _userVisibleHint;

        Snackbar _snackbar;

        #endregion
        #region Properties
        /// <summary>
        /// Static and so shared by every instance. It is true from OnStart until OnStop.
        /// </summary>
        public static bool IsRunning { get; set; }

        public override bool UserVisibleHint
        {
            get
            {
                return _userVisibleHint;
            }
            set
            {
                this._userVisibleHint = value;

                // Leaving the page dismisses any snackbar still showing so it does not linger over
                // another page.
                if (!_userVisibleHint)
                {
                    if (_snackbar is not null)
                    {
                        _snackbar.Dismiss();
                    }
                }

                // Runs for both true and false, so the toolbar follows visibility in each
                // direction. It does nothing before the fragment is added.
                UpdateToolbarBehaviour();
            }
        }


        #endregion
        #region overrides

        public override void OnAttach(Context context)
        {
            // The cast throws InvalidCastException if the host activity is not MainActivity.
            // _myContext is later used to report the connection state.
            _myContext = (MainActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);

            var myArgs = Arguments;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            _view = inflater.Inflate(Resource.Layout.ServerLoginFragment, container, false);

            _layout = _view.FindViewById<LinearLayout>(Resource.Id.main);
            
            _urlWrapper = _view.FindViewById<TextInputLayout>(Resource.Id.urlTextInputLayout);
            _userWrapper = _view.FindViewById<TextInputLayout>(Resource.Id.textInputLayout);
            _passwordWrapper = _view.FindViewById<TextInputLayout>(Resource.Id.passwordTextInputLayout);
            _loginProgress = _view.FindViewById<ProgressBar>(Resource.Id.progressBarDefinite);
            _infoMessage = _view.FindViewById<TextView>(Resource.Id.loginMessage);

            // The progress bar is tinted through a multiply color filter and stays hidden until a
            // login attempt starts.
            _loginProgress.IndeterminateDrawable.SetColorFilter(Color.ParseColor("#FF8000"), PorterDuff.Mode.Multiply);
            _loginProgress.Visibility = ViewStates.Gone;

            _prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            // Tapping empty space hides the keyboard. The direct call makes the page open with
            // focus on the container instead of a text field.
            _layout.Click += UnFocus;
            UnFocus(null, null);

            // "IP" holds the address as typed, "url" the full server address from the last
            // accepted login, and "user" and "password" the encrypted credentials. All are null
            // before the first successful login.
            string IP = _prefs.GetString("IP", null);
            string url = _prefs.GetString("url", null);
            string encryptedUserName = _prefs.GetString("user", null);
            string encryptedPassword = _prefs.GetString("password", null);

            string userName = null;
            string decryptedPassword = null;
            // If decryption throws, any value not yet decrypted stays null and its field is shown
            // empty.
            try
            {
                if (encryptedPassword is not null)
                {
                    decryptedPassword = FENROBEX.Security.Encryption.DecryptWithTripleDES(encryptedPassword);
                }
                if (encryptedUserName is not null)
                {
                    userName = Security.Encryption.DecryptWithTripleDES(encryptedUserName);
                }
            }
            catch (System.Exception ex)
            {
                if (_connectButton != null)
                {
                    _connectButton.Enabled = true;
                }
            }
            

            _urlWrapper.EditText.Text = IP;
            _userWrapper.EditText.Text = userName;
            _passwordWrapper.EditText.Text = decryptedPassword;
            // Restores the last resolved server address application-wide. OnPressButton copies it
            // into the new connection gateway.
            FENROBEXApplication.Instance.ServiceURL = url;

            _connectButton = _view.FindViewById<Button>(Resource.Id.buttConnect);
            _connectButton.Click += OnPressButton;
            _connectButton.Enabled = true;

            // The pager is in the host activity's layout rather than this fragment's view, so it
            // is looked up from the decor view.
            _mViewPager = Activity.Window.DecorView.FindViewById<ViewPager2>(Resource.Id.pager);
            
            return _view;
        }




        /// <summary>
        /// Hides the keyboard using the focused view's window token, or the container's if nothing
        /// has focus. It then gives focus to the container. The arguments are unused, so it is also
        /// called directly with nulls.
        /// </summary>
        private void UnFocus(object sender, EventArgs e)
        {
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);


            if (Activity.CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, 0);
            }
            else
            {
                inputMethodManager.HideSoftInputFromWindow(_layout.WindowToken, 0);
            }
            

            _layout.RequestFocus();
        }

        /// <summary>
        /// GetRunningServices(int.MaxValue) asks for every running service. Any service whose short
        /// class name contains the text counts as a match.
        /// </summary>
        private bool IsServiceRunning()
        {
            var manager = (ActivityManager)Activity.GetSystemService(Context.ActivityService);
            var services = manager.GetRunningServices(int.MaxValue).ToList();
            foreach (var service in services)
            {
                if (service.Service.ShortClassName.Contains(".FENROBEXMobileService"))
                    return true;
            }
            return false;
        }

        public void UpdateToolbarBehaviour()
        {
            // Activity is only reliable while the fragment is added, so the lookups are skipped
            // otherwise.
            if (this.IsAdded)
            {
                var toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
                var appBarLayout = Activity.FindViewById<AppBarLayout>(Resource.Id.appbarLayout);


                // Passes the current visibility with the host's toolbar and app bar to the
                // application-wide helper.
                FENROBEXApplication.Instance.TurnOffToolbarScrollingAndExpandActionBarLayout(this.UserVisibleHint, toolbar, appBarLayout);
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            UpdateToolbarBehaviour();
            IsRunning = true;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
            IsRunning = false;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }


        #endregion
        #region events handlers

        /// <summary>
        /// An async void click handler that catches its own exceptions. While it runs, pager
        /// swiping and the button are disabled so neither another page nor a second attempt can
        /// start.
        /// </summary>
        private async void OnPressButton(object sender, EventArgs e)
        {
            try
            {
                _mViewPager.UserInputEnabled = false;
                _connectButton.Enabled = false;

                bool isError = false;
                bool isErrorURL = false;
                bool isErrorUserName = false;
                bool isErrorPassword = false;

                UnFocus(null, null);

                string IP = string.Empty;

                IP = _urlWrapper.EditText.Text;

                var userName = "admin";

                userName = _userWrapper.EditText.Text;


                var txtPassword = _passwordWrapper.EditText.Text;

                // Each input is checked separately, so all missing fields show their inline errors
                // at once.
                if (string.IsNullOrEmpty(IP))
                {
                    _urlWrapper.ErrorEnabled = true;
                    _urlWrapper.Error = "Please enter URL";
                    isError = true;
                    isErrorURL = true;
                }
                else
                {
                    _urlWrapper.Error = null;
                    _urlWrapper.ErrorEnabled = false;
                }

                if (string.IsNullOrEmpty(userName))
                {
                    _userWrapper.ErrorEnabled = true;
                    _userWrapper.Error = "Please enter username";
                    isError = true;
                    isErrorUserName = true;
                }
                else
                {
                    _userWrapper.Error = null;
                    _userWrapper.ErrorEnabled = false;
                }

                if (string.IsNullOrEmpty(txtPassword))
                {
                    _passwordWrapper.ErrorEnabled = true;
                    _passwordWrapper.Error = "Please enter password";
                    isError = true;
                    isErrorPassword = true;
                }
                else
                {
                    _passwordWrapper.Error = null;
                    _passwordWrapper.ErrorEnabled = false;
                }

                if (isError)
                {
                    string displayInfoMessage = "Please enter ";


                    if (isErrorURL)
                    {
                        displayInfoMessage += "url, ";
                    }

                    if (isErrorUserName)
                    {
                        displayInfoMessage += "username, ";
                    }

                    if (isErrorPassword)
                    {
                        displayInfoMessage += "password, ";
                    }

                    // Removes the trailing ", ". Example: with the URL and password missing,
                    // "Please enter url, password, " becomes "Please enter url, password".
                    displayInfoMessage = displayInfoMessage.Remove(displayInfoMessage.Length - 2);
                    _infoMessage.Text = displayInfoMessage;
                    _mViewPager.UserInputEnabled = true;
                    _connectButton.Enabled = true;
                    // This early return restores the pager and button itself because the common
                    // reset at the end is skipped. The progress bar has not been shown yet.
                    return;
                }
                _loginProgress.Visibility = ViewStates.Visible;
                _infoMessage.Text = "";

                if (FENROBEXApplication.IsOnline())
                {


                    // Polls every two seconds until a disconnect in progress ends. There is no
                    // timeout, so the button stays disabled until then.
                    while (FENROBEXApplication.Instance.IsDisconnecting)
                    {
                        await Task.Delay(2000);
                    }

                    // Each attempt gets a fresh gateway seeded with the current session ID and
                    // ServiceURL.
                    FENROBEXApplication.Instance.GeneralConnectionGateway = new ServiceConnectionGateway();
                    FENROBEXApplication.Instance.GeneralConnectionGateway.SessionID = FENROBEXApplication.Instance.ServiceSessionID;
                    FENROBEXApplication.Instance.GeneralConnectionGateway.URL = FENROBEXApplication.Instance.ServiceURL;

                    Tuple<string, string, PQZStatus> pingResult = null;

                    // Task.Run moves the server lookup off the UI thread. Awaiting it in this
                    // handler resumes on the UI thread, so the view updates below are made there.
                    await Task.Run(async () =>
                    {
                        pingResult = await FENROBEXApplication.Instance.FindScadaServerSocket(IP);
                    });


                    // Item3 is the lookup status and Item2 the full server address. That address
                    // is used for the login and saved under "url".
                    if (pingResult.Item3 == PQZStatus.OK)//scada server is online and we could connect to it
                    {

                        // The credentials are encrypted once. The same ciphertext is sent to the
                        // server and stored, and OnCreateView decrypts it on the next start.
                        var encryptedUsername = Security.Encryption.EncryptWithTripleDES(userName);
                        var encryptedPassword = Security.Encryption.EncryptWithTripleDES(txtPassword);
                        string fullSreverIP = pingResult.Item2;

                        PQZStatus statButton = PQZStatus.OK;
                        await Task.Run(async () =>
                        {
                            statButton = await FENROBEXApplication.Instance.ConnectToServer(encryptedUsername, encryptedPassword, fullSreverIP);
                        });


                        if (IsStatusOKForLogin(statButton))
                        {
                            FENROBEXApplication.Instance.ServiceURL = fullSreverIP;
                            FENROBEXApplication.Instance.UserName = userName;
                            // ServiceURL and UserName are set before the service starts, so the
                            // service can read them.
                            FENROBEXApplication.Instance.StartFENROBEXService();

                            ISharedPreferencesEditor editor = _prefs.Edit();
                            editor.PutString("IP", IP);
                            editor.PutString("url", fullSreverIP);
                            editor.PutString("user", encryptedUsername);
                            editor.PutString("password", encryptedPassword);
                            // Apply commits the edits to disk asynchronously. "IP" keeps the typed
                            // text so the field shows it next time.
                            editor.Apply();

                            _mViewPager.UserInputEnabled = true;
                            _myContext.UpdateUIServiceConnectionState(true);
                        }
                        else
                        {
                            _infoMessage.Text = FENROBEXApplication.Instance.GetErrorDescription(statButton);
                        }
                    }
                    else
                    {
                        _infoMessage.Text = FENROBEXApplication.Instance.GetErrorDescription(pingResult.Item3);
                    }

                }
                else
                {
                    _infoMessage.Text = Application.Context.GetString(Resource.String.text_intertNotConnected);
                }
            }
            catch (Exception ex)
            {
                // Any exception during lookup or login shows the generic Failure description in
                // place of a specific error.
                _infoMessage.Text = EnumHelper.Description(PQZStatus.Failure);
            }


            // Reached after success, a rejected status or an exception, but not after the
            // validation return above.
            _mViewPager.UserInputEnabled = true;
            _connectButton.Enabled = true;
            _loginProgress.Visibility = ViewStates.Gone;
        }


        /// <summary>
        /// StatusOK: Success, Success_Admin, Success_Read_Only
        /// </summary>
        private bool IsStatusOKForLogin(PQZStatus status)
        {
            // Only these three statuses allow a login. Every other value makes OnPressButton show
            // that status's error description.
            switch (status)
            {
                case PQZStatus.OK:
                case PQZStatus.Success_Admin:
                case PQZStatus.Success_Read_Only:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }

}
