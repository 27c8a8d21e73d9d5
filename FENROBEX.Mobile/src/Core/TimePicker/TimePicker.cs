/*
 * A FrameLayout that inflates three NumberPickers and an AM/PM button and keeps the time in one
 * shared TimeInfo. The public setters write TimeInfo and then refresh the pickers. The three
 * picker listener objects hold the same TimeInfo instance and write user scrolls straight into it.
 * The code treats CurrentHour as 0–23 in both modes. In 12-hour mode the hour picker shows 1–12,
 * so UpdateHourDisplay converts the stored hour for display and HourNumberPickerListener converts
 * it back. Each change is reported to an IOnTimeChangedListener, and SavedState carries the time
 * through a Parcel across save and restore.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Util;
using Java.Text;
using Java.Lang;
using System;



namespace FENROBEX.Mobile.Core.TimePicker
{
    /// <summary>
    /// TimePicker object
    /// </summary>
    public class TimePicker : FrameLayout
    {
        //Hold information about the time in th eproperties
        TimeInfo _timeInfo;

        
        /// <summary>
        /// Its range is set by ConfigurePickerRanges: 1–12 in 12-hour mode, 0–23 in 24-hour mode.
        /// </summary>
        NumberPicker mHourPicker;
        NumberPicker mMinutePicker;
        NumberPicker mSecondPicker;
        Button mAmPmButton;


        /// <summary>
        /// Starts as a TimeChangedListener that does nothing, until SetTimeChangedListener replaces
        /// it.
        /// </summary>
        IOnTimeChangedListener _timeChangedListener;

        /// <summary>
        /// Used when hour information is changed
        /// </summary>
        HourNumberPickerListener _hourPickerListener;
        /// <summary>
        /// Used when minute information is changed
        /// </summary>
        MinuteNumberPickerListener _minutePickerListener;
        /// <summary>
        /// Used when second information is changed
        /// </summary>
        SecondsNumberPickerListener _secondsPickerListener;
        /// <summary>
        /// Set the formatting for the hours and minutes
        /// </summary>
        NumberPickerFormatter _numberPickerFormatter;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="context"></param>
        public TimePicker(Context context) :
            this(context, null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        public TimePicker(Context context, IAttributeSet attrs) :
            this(context, attrs, 0)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        /// <param name="defStyle"></param>
        public TimePicker(
                Context context,
                IAttributeSet attrs,
                int defStyle
            ) : base(context, attrs, defStyle)
        {
            /*
             * Allocation
             */

            _timeInfo = new TimeInfo();
            // Created before the picker listeners, because each of them captures this reference in
            // its constructor.
            _timeChangedListener = new TimeChangedListener();
            _numberPickerFormatter = new NumberPickerFormatter();

            /*
             * Inflate UI
             */

            LayoutInflater inflater = (LayoutInflater)Context
                    .GetSystemService(Context.LayoutInflaterService);
            // Passing true attaches the inflated views as children of this layout, so the
            // FindViewById calls below can find them.
            inflater.Inflate(Resource.Layout.time_picker_custom, this, true);

            /*
             * Hour
             */

            mHourPicker = (NumberPicker)FindViewById(Resource.Id.hour_numberpicker);
            // The listener gets the same _timeInfo instance, so its writes change this picker's
            // state directly.
            _hourPickerListener = new HourNumberPickerListener(_timeChangedListener, _timeInfo);
            mHourPicker.SetOnValueChangedListener(_hourPickerListener);

            /*
             * Minute
             */

            mMinutePicker = (NumberPicker)FindViewById(Resource.Id.minute_numberpicker);
            // Minutes run 0–59, and the formatter pads them to two digits, so 5 shows as "05".
            mMinutePicker.MaxValue = 59;
            mMinutePicker.MinValue = 0;
            mMinutePicker.SetFormatter(_numberPickerFormatter);
            _minutePickerListener = new MinuteNumberPickerListener(_timeChangedListener, _timeInfo);
            mMinutePicker.SetOnValueChangedListener(_minutePickerListener);

            /*
             * seconds
             */

            mSecondPicker = (NumberPicker)FindViewById(Resource.Id.second_numberpicker);
            // Seconds use the same 0–59 range and two-digit padding as minutes.
            mSecondPicker.MaxValue = 59;
            mSecondPicker.MinValue = 0;
            mSecondPicker.SetFormatter(_numberPickerFormatter);
            _secondsPickerListener = new SecondsNumberPickerListener(_timeChangedListener, _timeInfo);
            mSecondPicker.SetOnValueChangedListener(_secondsPickerListener);

            /*
             * AM/PM button
             */

            mAmPmButton = (Button)FindViewById(Resource.Id.AmPm_Button);

            /*
             * Time information
             */

            ConfigurePickerRanges();

            // The starting time comes from the device clock. The ranges were already configured
            // for 12-hour mode because Is24HourView starts false. So an hour of 15 is stored as 15
            // and shown as 3.
            Calendar cal = Calendar.Instance;
            SetCurrentHour(cal.Get(CalendarField.HourOfDay));
            SetCurrentMinute(cal.Get(CalendarField.Minute));
            SetCurrentSecond(cal.Get(CalendarField.Second));
            // Derives the AM flag from the 0–23 hour: hours 0–11 are AM and 12–23 are PM.
            _timeInfo.IsAm = (_timeInfo.CurrentHour < 12);
            // The AM/PM labels come from the default locale's date format symbols: index 0 is the
            // AM text and index 1 the PM text.
            DateFormatSymbols dfs = new DateFormatSymbols();
            string[] amPmString = dfs.GetAmPmStrings();
            _timeInfo.AmText = amPmString[0];
            _timeInfo.PmText = amPmString[1];

            // The button shows the label of the current half of the day.
            mAmPmButton.Text = _timeInfo.IsAm ? _timeInfo.AmText : _timeInfo.PmText;
            // Toggling AM/PM moves the stored hour by 12 and leaves the hour picker untouched, so
            // the displayed 1–12 value stays the same. For example, 9 AM stored as 9 becomes 21 (9
            // PM).
            mAmPmButton.Click += (object sender, EventArgs ea) =>
            {
                // Request focus so it gets the proper validation
                RequestFocus();

                // The hour checks keep the stored hour inside 0–23. Twelve is only added to an
                // hour below 12, and only subtracted from an hour of 12 or more.
                if (_timeInfo.IsAm)
                {
                    // Currently am, change to PM
                    if (_timeInfo.CurrentHour < 12)
                    {
                        _timeInfo.CurrentHour += 12;
                    }
                }
                else
                {
                    // Currently pm, change to AM
                    if (_timeInfo.CurrentHour >= 12)
                    {
                        _timeInfo.CurrentHour -= 12;
                    }
                }

                // The flag flips after the hour has been adjusted. The listener is then told the
                // new hour.
                _timeInfo.IsAm = !_timeInfo.IsAm;
                mAmPmButton.Text = (_timeInfo.IsAm) ? _timeInfo.AmText : _timeInfo.PmText;
                OnTimeChanged();
            };
        }
        /// <summary>
        /// Used to set the hour information
        /// </summary>
        /// <param name="currentHour"></param>
        public void SetCurrentHour(int currentHour)
        {
            // No range check is made; the value is stored as given and UpdateHourDisplay maps it
            // for the picker.
            _timeInfo.CurrentHour = currentHour;
            UpdateHourDisplay();
        }
        /// <summary>
        /// Set minute
        /// </summary>
        /// <param name="currentMinute"></param>
        public void SetCurrentMinute(int currentMinute)
        {
            _timeInfo.CurrentMinute = currentMinute;
            UpdateMinuteDisplay();
        }
        /// <summary>
        /// Set seconds
        /// </summary>
        /// <param name="currentSecond"></param>
        public void SetCurrentSecond(int currentSecond)
        {
            _timeInfo.CurrentSeconds = currentSecond;
            UpdateSecondsDisplay();
        }
        /// <summary>
        /// Change to 24 hour view
        /// </summary>
        /// <param name="is24HourView"></param>
        public void SetIs24HourView(bool is24HourView)
        {
            // Do nothing if the mode is the same
            if (_timeInfo.Is24HourView != is24HourView)
            {
                // ConfigurePickerRanges runs before UpdateHourDisplay so that the value shown next
                // falls inside the new range. For example, when switching to 24-hour mode with
                // hour 15, the range becomes 0–23 and 15 is then shown as is.
                _timeInfo.Is24HourView = is24HourView;
                ConfigurePickerRanges();

                //refresh
                UpdateHourDisplay();
            }
        }
        /// <summary>
        /// Get hour
        /// </summary>
        /// <returns></returns>
        public int GetCurrentHour()
        {
            return _timeInfo.CurrentHour;
        }
        /// <summary>
        /// Get minute
        /// </summary>
        /// <returns></returns>
        public int GetCurrentMinute()
        {
            return _timeInfo.CurrentMinute;
        }
        /// <summary>
        /// Get seconds
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSecond()
        {
            return _timeInfo.CurrentSeconds;
        }
        /// <summary>
        /// Get 24 hour view
        /// </summary>
        /// <returns></returns>
        public bool GetIs24HourView()
        {
            return _timeInfo.Is24HourView;
        }
        /// <summary>
        /// Update the hours on the stored time information stored 
        /// </summary>
        void UpdateHourDisplay()
        {
            // Works on a local copy so that the stored 0–23 hour is not changed by the 12-hour
            // mapping.
            int currentHour = _timeInfo.CurrentHour;

            // To allow the scrolling magic to properly work in 12 hour format, the hours have to be set to 1-12
            if (!_timeInfo.Is24HourView)
            {
                // The 12-hour mapping turns 13–23 into 1–11 and 0 into 12, and leaves 1–12 as they
                // are. So midnight (0) shows 12 with AM, and noon (12) shows 12 with PM.
                if (currentHour > 12)
                {
                    currentHour -= 12;
                }
                else if (currentHour == 0)
                {
                    currentHour = 12;
                }
            }

            mHourPicker.Value = currentHour;
            // IsAm is recomputed from the stored hour each time, so the flag and the button text
            // follow whatever hour was set.
            _timeInfo.IsAm = _timeInfo.CurrentHour < 12;
            mAmPmButton.SetText((_timeInfo.IsAm) ? _timeInfo.AmText : _timeInfo.PmText, TextView.BufferType.Normal);
            // Every display update notifies the listener. This includes the setter calls made
            // during construction, which reach the default listener that does nothing.
            OnTimeChanged();
        }
        /// <summary>
        /// Update the minutes on the stored time information stored 
        /// </summary>
        void UpdateMinuteDisplay()
        {
            mMinutePicker.Value = _timeInfo.CurrentMinute;
            OnTimeChanged();
        }
        /// <summary>
        /// Update the seconds on the stored time information stored 
        /// </summary>
        void UpdateSecondsDisplay()
        {
            mSecondPicker.Value = _timeInfo.CurrentSeconds;
            OnTimeChanged();
        }
        /// <summary>
        /// Send time changed information privately
        /// </summary>
        void OnTimeChanged()
        {
            // Passes this picker as the view; the picker listener objects pass null instead.
            _timeChangedListener.OnTimeChanged(this, _timeInfo.CurrentHour, _timeInfo.CurrentMinute, _timeInfo.CurrentSeconds);
        }
        /// <summary>
        /// Set the time changed listener
        /// </summary>
        /// <param name="timeChangedListener"></param>
        public void SetTimeChangedListener(IOnTimeChangedListener timeChangedListener)
        {
            // Each of the three picker listeners captured the previous listener, so each one has
            // to be given the new listener as well.
            _timeChangedListener = timeChangedListener;
            _hourPickerListener.SetTimeChangedListener(_timeChangedListener);
            _minutePickerListener.SetTimeChangedListener(_timeChangedListener);
            _secondsPickerListener.SetTimeChangedListener(_timeChangedListener);
        }
        /// <summary>
        /// Change the number pickers accoringly to the 24-hour stringSet
        /// </summary>
        void ConfigurePickerRanges()
        {
            // 24-hour mode shows 0–23 with two-digit padding and hides the AM/PM button. 12-hour
            // mode shows 1–12 without padding and shows the button.
            if (_timeInfo.Is24HourView)
            {
                mHourPicker.MaxValue = 23;
                mHourPicker.MinValue = 0;
                mHourPicker.SetFormatter(_numberPickerFormatter);
                mAmPmButton.Visibility = ViewStates.Gone;
            }
            else
            {
                mHourPicker.MaxValue = 12;
                mHourPicker.MinValue = 1;
                mHourPicker.SetFormatter(null);
                mAmPmButton.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Save the state
        /// </summary>
        /// <returns></returns>
        protected override IParcelable OnSaveInstanceState()
        {
            // The base class state is kept so it can be restored first in OnRestoreInstanceState.
            IParcelable superState = base.OnSaveInstanceState();

            // SavedState copies the time fields, so later edits to _timeInfo do not change the
            // saved snapshot.
            return new SavedState(superState, _timeInfo);
        }
        /// <summary>
        /// Restore the state
        /// </summary>
        /// <param name="state"></param>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            // The cast expects the state object that OnSaveInstanceState produced.
            SavedState ss = (SavedState)state;
            base.OnRestoreInstanceState(ss.SuperState);
            // Restores hour, minute and seconds through the setters, so the pickers and the
            // listener are updated. IsAm is then recomputed from the hour by UpdateHourDisplay,
            // and the 24-hour mode stays as the picker currently has it.
            if (_timeInfo != null)
            {
                TimeInfo info = ss.GetTimeInfo();
                SetCurrentHour(info.CurrentHour);
                SetCurrentMinute(info.CurrentMinute);            
                SetCurrentSecond(info.CurrentSeconds);
            }
        }
        /// <summary>
        /// Standard time changed listener
        /// </summary>
        public class TimeChangedListener : IOnTimeChangedListener
        {
            /// <summary>
            /// Default listener body; it ignores every change.
            /// </summary>
            public void OnTimeChanged(TimePicker view, int hourOfDay, int minute, int seconds) { }
        }
        /// <summary>
        /// Hour listener
        /// </summary>
        public class HourNumberPickerListener : Java.Lang.Object, NumberPicker.IOnValueChangeListener
        {
            TimeInfo _timeInfo;
            IOnTimeChangedListener _timeChangedListener;
            public HourNumberPickerListener(IOnTimeChangedListener timeChangedListener, TimeInfo timeInfo)
            {
                _timeInfo = timeInfo;
                _timeChangedListener = timeChangedListener;
            }

            public void SetTimeChangedListener(IOnTimeChangedListener timeChangedListener)
            {
                _timeChangedListener = timeChangedListener;
            }

            /// <summary>
            /// In 12-hour mode the picker value 1–12 is turned back into 0–23. First 12 becomes 0,
            /// then 12 is added if it is PM. So 12 AM gives 0, 12 PM gives 12, and 3 PM gives 15.
            /// In 24-hour mode the value is stored as is.
            /// </summary>
            public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
            {
                _timeInfo.CurrentHour = newVal;
                if (!_timeInfo.Is24HourView)
                {
                    if (_timeInfo.CurrentHour == 12)
                    {
                        _timeInfo.CurrentHour = 0;
                    }

                    if (!_timeInfo.IsAm)
                    {
                        _timeInfo.CurrentHour += 12;
                    }
                }

                // Reports the view as null, unlike the owning picker's OnTimeChanged, which passes
                // itself.
                _timeChangedListener.OnTimeChanged(null, _timeInfo.CurrentHour, _timeInfo.CurrentMinute, _timeInfo.CurrentSeconds);
            }
        }
        /// <summary>
        /// Minute listener
        /// </summary>
        public class MinuteNumberPickerListener : Java.Lang.Object, NumberPicker.IOnValueChangeListener
        {
            TimeInfo _timeInfo;
            IOnTimeChangedListener _timeChangedListener;
            public int mCurrentMinute { get; private set; }
            public MinuteNumberPickerListener(IOnTimeChangedListener timeChangedListener, TimeInfo timeInfo)
            {
                _timeInfo = timeInfo;
                _timeChangedListener = timeChangedListener;
            }


            public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
            {
                // Writes the shared TimeInfo directly, so GetCurrentMinute reflects the scroll at
                // once.
                _timeInfo.CurrentMinute = newVal;    
                _timeChangedListener.OnTimeChanged(null, _timeInfo.CurrentHour, _timeInfo.CurrentMinute, _timeInfo.CurrentSeconds);
            }

            public void SetTimeChangedListener(IOnTimeChangedListener timeChangedListener)
            {
                _timeChangedListener = timeChangedListener;
            }
        }
        /// <summary>
        /// Seconds listener
        /// </summary>
        public class SecondsNumberPickerListener : Java.Lang.Object, NumberPicker.IOnValueChangeListener
        { 
            TimeInfo _timeInfo;
            IOnTimeChangedListener _timeChangedListener;

            public int mCurrentSeconds { get; private set; }
            public SecondsNumberPickerListener(IOnTimeChangedListener timeChangedListener, TimeInfo timeInfo)
            {
                _timeInfo = timeInfo;
                _timeChangedListener = timeChangedListener;
            }

            public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
            { 
                // Writes the shared TimeInfo directly, like the minute listener does.
                _timeInfo.CurrentSeconds = newVal;         
                _timeChangedListener.OnTimeChanged(null, _timeInfo.CurrentHour, _timeInfo.CurrentMinute, _timeInfo.CurrentSeconds);
            }

            public void SetTimeChangedListener(IOnTimeChangedListener timeChangedListener)
            {
                _timeChangedListener = timeChangedListener;
            }
        }
        /// <summary>
        /// Number picker format
        /// </summary>
        public class NumberPickerFormatter : Java.Lang.Object, NumberPicker.IFormatter
        {
            public string Format(int value)
            {
                // The "00" format pads single digits, so 7 shows as "07" while 23 stays "23".
                return value.ToString("00");
            }
        }
        /// <summary>
        /// Save state
        /// </summary>
        public sealed class SavedState : BaseSavedState
        {
            TimeInfo _timeInfo;

            public SavedState(IParcelable superState, TimeInfo timeInfo)
                : base(superState)
            {
                // Copies the fields into a new TimeInfo, so the snapshot is independent of the
                // live picker state. The AM/PM labels are not copied.
                _timeInfo = new TimeInfo();
                _timeInfo.CurrentHour = timeInfo.CurrentHour;
                _timeInfo.CurrentMinute = timeInfo.CurrentMinute;
                _timeInfo.CurrentSeconds = timeInfo.CurrentSeconds;
                _timeInfo.IsAm = timeInfo.IsAm;
                _timeInfo.Is24HourView = timeInfo.Is24HourView;
            }

            /// <summary>
            /// The read order must match WriteToParcel: three ints (hour, minute, seconds), then
            /// two bytes (IsAm, Is24HourView).
            /// </summary>
            private SavedState(Parcel parcel) : base(parcel) 
            {
                _timeInfo = new TimeInfo();
                _timeInfo.CurrentHour = parcel.ReadInt();
                _timeInfo.CurrentMinute = parcel.ReadInt();
                _timeInfo.CurrentSeconds = parcel.ReadInt();
                // A byte of 1 means true; any other value reads as false.
                sbyte IsAm = parcel.ReadByte();
                if(IsAm == 1)
                {
                    _timeInfo.IsAm = true;
                }
                else
                {
                    _timeInfo.IsAm = false;
                }
                sbyte Is24Hour = parcel.ReadByte();
                if (Is24Hour == 1)
                {
                    _timeInfo.Is24HourView = true;
                }
                else
                {
                    _timeInfo.Is24HourView = false;
                }
            }

            /// <summary>
            /// The base state is written first, then hour, minute, seconds, IsAm and Is24HourView,
            /// in the order the parcel constructor reads them back.
            /// </summary>
            public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);
                dest.WriteInt(_timeInfo.CurrentHour);
                dest.WriteInt(_timeInfo.CurrentMinute);
                dest.WriteInt(_timeInfo.CurrentSeconds);
                dest.WriteByte(_timeInfo.IsAm ? (sbyte)1 : (sbyte)0);
                dest.WriteByte(_timeInfo.Is24HourView ? (sbyte)1 : (sbyte)0);
            }

            /// <summary>
            /// Get Time Info
            /// </summary>
            /// <returns></returns>
            public TimeInfo GetTimeInfo() 
            {
                return _timeInfo;
            }
            /// <summary>
            /// Get creator
            /// </summary>
            /// <returns></returns>
            [Java.Interop.ExportField("CREATOR")]
            public static GenericParcelableCreator<SavedState> GetCreator()
            {
                // Android looks up a static CREATOR field to rebuild a SavedState from a Parcel.
                // The ExportField attribute exposes this method's result under that name.
                return _creator;
            }

            /// <summary>
            /// The creator calls the private Parcel constructor, which is the only way a SavedState
            /// is rebuilt from a parcel.
            /// </summary>
            static readonly GenericParcelableCreator<SavedState> _creator
                = new GenericParcelableCreator<SavedState>(
                        (parcel) => { return new SavedState(parcel); }
                    );
        }
    }
}
