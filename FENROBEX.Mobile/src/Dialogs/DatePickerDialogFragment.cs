/*
 * Three dialog fragments that each pass their inputs through an arguments Bundle, so the values
 * are read again when Android recreates the fragment. The date and time pickers report the chosen
 * value through a C# event. The file dialog asks whether to open an already downloaded attachment
 * or fetch it again, and reports to its host activity. Each fragment casts its host in OnAttach,
 * so attaching it to a different activity type throws InvalidCastException.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Mobile.Activities.Devices;
using SharedApp.Data;
using System;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace FENROBEX.Mobile.Dialogs
{
    public class DatePickerDialogFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public event EventHandler<DateInfoEventArgs> DateInfoUpdate;

        private int _year;
        private int _month;
        private int _day;

        private DeviceSettingConfBaseActivity _baseActivity;

        /// <summary>
        /// The month value goes unchanged to DatePickerDialog, which expects a zero-based month.
        /// </summary>
        public static DatePickerDialogFragment NewInstance(int year, int month, int day)
        {
            var frag = new DatePickerDialogFragment();
            Bundle args = new Bundle();
            args.PutInt("year", year);
            args.PutInt("month", month);
            args.PutInt("day", day);
            frag.Arguments = args;
            return frag;
        }

        public override void OnAttach(Context context)
        {
            // The cast requires the host to be a DeviceSettingConfBaseActivity.
            _baseActivity = (DeviceSettingConfBaseActivity)context;

            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The defaults apply only when a key is missing from the arguments, for example a
            // fragment created without NewInstance, which would throw here since Arguments is
            // null.
            _year = Arguments.GetInt("year", 1900);
            _month = Arguments.GetInt("month", 1);
            _day = Arguments.GetInt("day", 1);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Passing this as the listener routes the user's choice to OnDateSet.
            return new DatePickerDialog(Activity, this, _year, _month, _day);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // The picker month is zero-based, so month 0 becomes January. Nothing is raised if
            // nobody subscribed to DateInfoUpdate.
            this.DateInfoUpdate?.Invoke(this, new DateInfoEventArgs(new DateTime(year, month + 1, dayOfMonth)));
        }
    }

    /// <summary>
    /// Offers to open a local copy of an attachment or delete it and download it again. It must be
    /// hosted by a PQEventActivity.
    /// </summary>
    public class OpenOrDownloadAgainFragment : DialogFragment
    {
        private PQEventActivity _baseActivity;

        String _fileName;
        string _filePath;
        string _fileSuffix;

        /// <summary>
        /// The name and the path are stored under separate keys. Only the name is used to find the
        /// local copy.
        /// </summary>
        public static OpenOrDownloadAgainFragment NewInstance(string fileName, string filePath)
        {
            var frag = new OpenOrDownloadAgainFragment();
            Bundle args = new Bundle();
            args.PutString("attachmentFilePath", filePath);
            args.PutString("attachmentFileName", fileName);
            frag.Arguments = args;
            return frag;
        }

        public override void OnAttach(Context context)
        {
            _baseActivity = (PQEventActivity)context;

            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _fileName = Arguments.GetString("attachmentFileName");
            _filePath = Arguments.GetString("attachmentFilePath");

            // The suffix is the text after the last dot. "report.pdf" gives ".pdf", "a.b.csv"
            // gives ".csv", and a name with no dot, such as "report", gives ".report".
            var split = _fileName.Split('.');
            _fileSuffix = "." + split[split.Length - 1];
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder Dialog = new AlertDialog.Builder(Activity);
            Dialog.SetMessage(Resource.String.common_file_already_downloaded);
            Dialog.SetPositiveButton(Resource.String.dialogButton_OPEN, (senderAlert, args) =>
            {
             
                // OpenFile returns a status string, which is compared with the text of
                // PQZStatus.OK. Any other value goes to the host's error handler.
                string pqz_status = FENROBEX.Mobile.Fragments.LoadAttachmentsDialogFragment.OpenFile(Activity, _fileName, _fileSuffix);
               
                if (!FENROBEX.Data.Common.PQZStatus.OK.ToString().Equals(pqz_status))
                {
                    _baseActivity.HandleErrorInOpenningFile(pqz_status);
                }
                Dismiss();
     
            });
            Dialog.SetNegativeButton(Resource.String.common_download_again, delegate
            {
                // The local copy is deleted before the new download starts, and the download is
                // fetched from the stored remote path.
                DeleteFile();
                _baseActivity.DownloadFile(_filePath, _fileName);
                Dismiss();
            });

            AlertDialog alert = Dialog.Create();

            return alert;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        private void DeleteFile()
        {
            string dir = FENROBEX.Mobile.Fragments.LoadAttachmentsDialogFragment.DIRECTORY;
            // The local path is the attachment directory joined with the bare file name.
            string filePath = dir + Java.IO.File.Separator + _fileName;
            // File.Delete does not throw when the file does not exist.
            System.IO.File.Delete(filePath);
        }
    }

    /// <summary>
    /// Wraps the custom seconds-capable time picker dialog in a fragment and raises TimeInfoUpdate
    /// when the user confirms.
    /// </summary>
    public class TimePickerDialogFragment : DialogFragment, IOnTimeSetListener
    {
        public event EventHandler<TimeInfoEventArgs> TimeInfoUpdate;

        private int _hour;
        private int _minute;
        private int _second;

        private bool _is24View;

        private DeviceSettingConfBaseActivity _baseActivity;

        public static TimePickerDialogFragment NewInstance(int hour, int minute, int second, bool is24View)
        {
            var frag = new TimePickerDialogFragment();
            Bundle args = new Bundle();
            args.PutInt("hour", hour);
            args.PutInt("minute", minute);
            args.PutInt("second", second);
            args.PutBoolean("is24View", is24View);
            frag.Arguments = args;
            return frag;
        }

        public override void OnAttach(Context context)
        {
            _baseActivity = (DeviceSettingConfBaseActivity)context;

            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _hour = Arguments.GetInt("hour", 0);
            _minute = Arguments.GetInt("minute", 0);
            _second = Arguments.GetInt("second", 0);
            // If is24View is missing, the picker defaults to 24-hour display.
            _is24View = Arguments.GetBoolean("is24View", true);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Passing this as the listener means the dialog's set button calls OnTimeSet below.
            var timePicker = new MyTimePickerWithAlertDialog(Activity, this, _hour, _minute, _second, _is24View);
            return timePicker;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }


        public void OnTimeSet(FENROBEX.Mobile.Core.TimePicker.TimePicker view, int hourOfDay, int minute,int seconds)
        {
            // The values are read back from the picker itself rather than taken from the callback
            // arguments. Nothing is raised if nobody subscribed to TimeInfoUpdate.
            this.TimeInfoUpdate?.Invoke(this, new TimeInfoEventArgs(new Core.TimePicker.TimeInfo(view.GetCurrentHour(), view.GetCurrentMinute(), view.GetCurrentSecond(), view.GetIs24HourView())));
        }
    }
}
