/*
 * An AlertDialog that hosts a custom hour/minute/second TimePicker, plus a fragment that asks the
 * user to log in with admin credentials. The time dialog pushes its initial values into the
 * picker, then listens to it so the title always shows the current time as HH:mm:ss. Its set
 * button hands the picker's values to the IOnTimeSetListener. Its state is saved to and restored
 * from a Bundle under fixed keys. The admin fragment either launches the connection activity for a
 * result or asks its host to reset.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

using Java.Lang;
using Java.Text;
using Java.Util;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using FENROBEX.Mobile.Core.TimePicker;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Activities.Devices;
using SharedApp.Data;

namespace FENROBEX.Mobile.Dialogs
{
    public class MyTimePickerWithAlertDialog : AlertDialog, FENROBEX.Mobile.Core.TimePicker.IOnTimeChangedListener
    {
        /// <summary>
        /// Chains to the main constructor with theme 0, which uses the default dialog theme.
        /// </summary>
        public MyTimePickerWithAlertDialog(Context context, IOnTimeSetListener timeSetListener, int hourOfDay, int minute, int seconds, bool is24HourView)
          : this(context, timeSetListener, 0, hourOfDay, minute, seconds, is24HourView)
        {

        }

        public MyTimePickerWithAlertDialog(Context context, IOnTimeSetListener timeSetListener, int theme, int hourOfDay, int minute, int seconds, bool is24HourView) : base(context, theme)
        {
            mInitialHourOfDay = hourOfDay;
            mInitialMinute = minute;
            mInitialSeconds = seconds;
            mIs24HourView = is24HourView;
            mTimeSetListener = timeSetListener;

            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // The layout must contain a TimePicker of the custom type with id timePicker, or
            // FindViewById returns null and the next calls throw.
            View view = inflater.Inflate(Resource.Layout.time_picker_dialog, null);
            SetView(view);
            mTimePicker = view.FindViewById<FENROBEX.Mobile.Core.TimePicker.TimePicker>(Resource.Id.timePicker);

            // initialize state
            mTimePicker.SetCurrentHour(mInitialHourOfDay);
            // The picker is set before this dialog registers as its listener, so these calls do
            // not reach OnTimeChanged. The title is set explicitly just after.
            mTimePicker.SetCurrentMinute(mInitialMinute);
            mTimePicker.SetCurrentSecond(mInitialSeconds);
            mTimePicker.SetIs24HourView(mIs24HourView);

            mTimePicker.SetTimeChangedListener(this);
            UpdateTitle(mInitialHourOfDay, mInitialMinute, mInitialSeconds);


            // The listener gets the picker's current values, not the initial ones.
            SetButton((int)DialogButtonType.Positive, context.GetText(Resource.String.date_time_set), (senderAlert, args) =>
            {
              
                mTimeSetListener.OnTimeSet(mTimePicker, mTimePicker.GetCurrentHour(),
                        mTimePicker.GetCurrentMinute(), mTimePicker.GetCurrentSecond());

                Dismiss();
            });


            // SetButton2 attaches the negative button. Cancel only closes the dialog, and the
            // listener is not called.
            SetButton2(context.GetText(Resource.String.cancel), (senderAlert, args) =>
            {
                Dismiss();
            });
        }

        void UpdateTitle(int hour, int minute, int seconds)
        {
            // The "00" format pads to two digits. Hour 9, minute 5 and second 7 give the title
            // "09:05:07".
            string _hour = hour.ToString("00");
            string _min = minute.ToString("00");
            string _sec = seconds.ToString("00");
            SetTitle(_hour + ":" + _min + ":" + _sec);
        }

        /// <summary>
        /// These keys are shared by OnSaveInstanceState and OnRestoreInstanceState and must match
        /// in both.
        /// </summary>
        private const string HOUR = "hour";
        private const string MINUTE = "minute";

        private const string SECONDS = "seconds";

        private const string IS_24_HOUR = "is24hour";

        private FENROBEX.Mobile.Core.TimePicker.TimePicker mTimePicker;
        private Calendar mCalendar;
        private DateFormat mDateFormat;

        private int mInitialHourOfDay;
        private int mInitialMinute;
        private int mInitialSeconds;


        private bool mIs24HourView;

        private IOnTimeSetListener mTimeSetListener;

        public override Bundle OnSaveInstanceState()
        {
            Bundle state = base.OnSaveInstanceState();
            // Saves what the picker shows now, not the initial values, so the user's edits survive
            // recreation.
            state.PutInt(HOUR, mTimePicker.GetCurrentHour());
            state.PutInt(MINUTE, mTimePicker.GetCurrentMinute());
            state.PutInt(SECONDS, mTimePicker.GetCurrentSecond());
            state.PutBoolean(IS_24_HOUR, mTimePicker.GetIs24HourView());
            return state;
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            int hour = savedInstanceState.GetInt(HOUR);
            int minute = savedInstanceState.GetInt(MINUTE);
            int seconds = savedInstanceState.GetInt(SECONDS);
            // GetInt returns 0 for a missing key, so a bundle without these keys resets the picker
            // to 00:00:00.
            mTimePicker.SetCurrentHour(hour);
            mTimePicker.SetCurrentMinute(minute);
            mTimePicker.SetCurrentSecond(seconds);
            mTimePicker.SetIs24HourView(savedInstanceState.GetBoolean(IS_24_HOUR));
        }

        /// <summary>
        /// Keeps the title in step with each change the picker reports.
        /// </summary>
        public void OnTimeChanged(FENROBEX.Mobile.Core.TimePicker.TimePicker view, int hourOfDay, int minute, int seconds)
        {
             UpdateTitle(hourOfDay, minute, seconds);

        }
    }

    /// <summary>
    /// Asks whether to configure the current device. Confirming opens the connection activity in
    /// admin-login mode, and cancelling resets the host window. It must be hosted by a
    /// DeviceSettingConfBaseActivity.
    /// </summary>
    public class AdminCredentialsDialogFragment : DialogFragment
    {
        private DeviceSettingConfBaseActivity _baseActivity;

        public override void OnAttach(Context context)
        {
            _baseActivity = (DeviceSettingConfBaseActivity)context;
            base.OnAttach(context);
        }

        public static AdminCredentialsDialogFragment NewInstance(bool isRebootDeviceReq)
        {
            var frag = new AdminCredentialsDialogFragment();
            Bundle args = new Bundle();
            
            // The flag is stored only when true. A missing key reads as false in OnCreateDialog.
            if (isRebootDeviceReq)
            {
                args.PutBoolean("isRebootDeviceRequest", true);
            }

            frag.Arguments = args;
            return frag;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            bool isRebootDeviceRequest = false;

            // Arguments is null when the fragment is created without NewInstance. In that case the
            // request is treated as not a reboot.
            if (Arguments != null)
            {
                isRebootDeviceRequest = Arguments.GetBoolean("isRebootDeviceRequest", false);
            }

            AlertDialog.Builder Dialog = new AlertDialog.Builder(Activity);
            Dialog.SetMessage(Resource.String.configure_current_device);
            Dialog.SetPositiveButton(Resource.String.configure_device, (senderAlert, args) =>
            {
                Intent intent = new Intent(_baseActivity, typeof(DeviceConnectionActivity));
                intent.PutExtra("isAdminCredentialsLogin", true);
                // Both login extras are always true here. Only the reboot flag varies, and it is
                // always written explicitly, true or false.
                intent.PutExtra("isDeviceAlreadyLogin", true);

                if (isRebootDeviceRequest)
                {
                    intent.PutExtra("isRebootDeviceRequest", true);
                }
                else
                {
                    intent.PutExtra("isRebootDeviceRequest", false);
                }

                // The request is started from the host activity with request code 100, so the
                // result reaches that activity's OnActivityResult, not this fragment.
                Activity.StartActivityForResult(intent, 100);

                Dismiss();

            });

            Dialog.SetNegativeButton(Resource.String.dialog_cancel, delegate
            {
                _baseActivity.ResetWindow();
                Dismiss();
            });

           

            AlertDialog alert = Dialog.Create();
            return alert;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
