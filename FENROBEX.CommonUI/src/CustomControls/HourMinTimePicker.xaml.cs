/*
 * Edits a time of day as separate hour and minute text boxes, plus an AM/PM box when the
 * application's short time format is 12-hour. SelectedTime is the bound value and is always
 * coerced into the MinTime–MaxTime range. When SelectedTime changes, it is split into
 * SelectedHour, SelectedMinute and SelectedAmPm inside a Begin/EndUpdateSelectedTime bracket, so
 * the parts' callbacks do not rebuild the time halfway through. When a part changes through
 * typing, arrow keys or the increment handlers, SetNewTime joins the parts back into a TimeSpan
 * with zero seconds and assigns SelectedTime. Each such change raises the bubbling
 * SelectedTimeChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FENROBEX.CommonUI.CustomControls.HourMin;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Interaction logic for HourMinTimePicker.xaml
    /// </summary>
    public partial class HourMinTimePicker : UserControl
    {
        /// <summary>
        /// Changing MinTime copies its hour part into the hour lower limit, then re-coerces
        /// SelectedTime so it is clamped into the new range.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty =
            DependencyProperty.Register("MinTime", typeof(TimeSpan), typeof(HourMinTimePicker),
                                        new UIPropertyMetadata(TimeSpan.MinValue, (sender, e) =>
                                        {
                                            var timePicker = (HourMinTimePicker)sender;
                                            // Only the hour part becomes the hour limit, and the
                                            // minute limit resets to 0. With MinTime 08:30,
                                            // entering 08:10 passes the hour check, but coercion
                                            // of SelectedTime then turns it into 08:30.
                                            timePicker.HourMinValue = timePicker.MinTime.Hours;
                                            timePicker.MinuteMinValue = 0;
                                            timePicker.SecondMinValue = 0;
                                            timePicker.CoerceValue(SelectedTimeProperty);
                                        }));

        public static readonly DependencyProperty MaxTimeProperty =
            DependencyProperty.Register("MaxTime", typeof(TimeSpan), typeof(HourMinTimePicker),
                                        new UIPropertyMetadata(TimeSpan.MaxValue, (sender, e) =>
                                        {
                                            var timePicker = (HourMinTimePicker)sender;
                                            // A MaxTime of 23 hours or more, including the default
                                            // TimeSpan.MaxValue and spans over a day (26 total
                                            // hours gives 23), caps the hour at 23. MaxTime 18:45
                                            // gives an hour limit of 18.
                                            timePicker.HourMaxValue = timePicker.MaxTime.TotalHours >= 23 ? 23 : timePicker.MaxTime.Hours;
                                            timePicker.MinuteMaxValue = 59;
                                            timePicker.SecondMaxValue = 59;
                                            timePicker.CoerceValue(SelectedTimeProperty);
                                        }));

        /// <summary>
        /// Hour limits are applied to SelectedHour only in 24-hour mode. AmPmHourMaxValue is the
        /// modulus SetNewTime uses to convert 12-hour input.
        /// </summary>
        private int HourMaxValue = 23;
        private int AmPmHourMaxValue = 12;
        private int HourMinValue;

        private int MinuteMaxValue = 59;
        private int MinuteMinValue;

        private int SecondMaxValue = 59;
        private int SecondMinValue;
        /// <summary>
        /// Binds two-way by default and pushes to the source on every change.
        /// ForceValidSelectedTime coerces each value before SelectedTimePropertyChanged sees it.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
      DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(HourMinTimePicker),
          new FrameworkPropertyMetadata(GetDefaultTime(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedTimePropertyChanged, ForceValidSelectedTime, false, UpdateSourceTrigger.PropertyChanged));

        private int AmPmHourMinValue = 01;
        private TextBox hours;
        private TextBox minutes;
        private TextBox seconds;
        private TextBox ampm;
        private Grid hoursGrid;
        private Border border;
        /// <summary>
        /// Records the last box that received focus, so IncrementDecrementTime knows whether to
        /// step the hour or the minute.
        /// </summary>
        private TextBox currentlySelectedTextBox;
        private bool isUpdatingHour;
        /// <summary>
        /// While true, the part callbacks and SetNewTime leave SelectedTime alone.
        /// </summary>
        private bool isUpdatingTime;

        public HourMinTimePicker()
        {
            InitializeComponent();
        }

        public bool IsUpdatingTime
        {
            get { return isUpdatingTime; }
            private set { isUpdatingTime = value; }
        }

        public bool IsUpdatingHour
        {
            get { return isUpdatingHour; }
            private set { isUpdatingHour = value; }
        }

        public TimeSpan MinTime
        {
            get { return (TimeSpan)GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }

        public TimeSpan MaxTime
        {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private static object GetDefaultTime()
        {
            // The default is one whole day (24 hours).
            return new TimeSpan(1, 0, 0, 0);
        }

        /// <summary>
        /// Returns the value clamped to the limits. With MinTime 08:00 and MaxTime 17:00, 18:30
        /// becomes 17:00 and 07:15 becomes 08:00. It also runs again whenever MinTime or MaxTime
        /// changes.
        /// </summary>
        private static object ForceValidSelectedTime(DependencyObject sender, object value)
        {
            var timePicker = (HourMinTimePicker)sender;
            var valueAsTimeSpan = (TimeSpan)value;
            if (valueAsTimeSpan < timePicker.MinTime)
                return timePicker.MinTime;
            if (valueAsTimeSpan > timePicker.MaxTime)
                return timePicker.MaxTime;
            return valueAsTimeSpan;
        }

        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timePicker = (HourMinTimePicker)sender;
            var newTime = (TimeSpan)e.NewValue;
            var oldTime = (TimeSpan)e.OldValue;

            // The bracket matters because the hour is written before the minute. Without it, the
            // hour callback would rebuild SelectedTime from the new hour and the old minute.
            if (!timePicker.isUpdatingTime)
            {
                timePicker.BeginUpdateSelectedTime();

                //set the hour
                if (IsAmPm(timePicker))
                {
                    // In 12-hour mode midnight shows as 12. Other hours are passed unchanged, and
                    // the SelectedHour callback wraps them, so 15 becomes 3.
                    if (newTime.Hours == 0)
                        timePicker.SelectedHour = 12;
                    else
                        timePicker.SelectedHour = newTime.Hours;
                }
                else
                {
                    timePicker.SelectedHour = newTime.Hours;
                }
                //set the minutes
                if (timePicker.SelectedMinute != newTime.Minutes)
                    timePicker.SelectedMinute = newTime.Minutes;

                //set the am pm
                if (timePicker.SelectedTime.Hours >= 12)
                    timePicker.SelectedAmPm = "PM";
                else
                    timePicker.SelectedAmPm = "AM";

                timePicker.EndUpdateSelectedTime();
                // SetNewTime only assigns SelectedTime when no bracket is open, so this event
                // fires for changes from outside and for changes made through the part editors.
                timePicker.OnTimeSelectedChanged(timePicker.SelectedTime, oldTime);
            }
        }

        public int SelectedHour
        {
            get { return (int)GetValue(SelectedHourProperty); }
            set { SetValue(SelectedHourProperty, value); }
        }

        public static readonly DependencyProperty SelectedHourProperty =
            DependencyProperty.Register("SelectedHour", typeof(int), typeof(HourMinTimePicker),
                                        new FrameworkPropertyMetadata(GetDefaultHour(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (sender, e) =>
                                        {
                                            // 12-hour mode wraps with modulo 12, mapping 0 to 12:
                                            // 13 becomes 1 and 12 stays 12. 24-hour mode validates
                                            // against HourMinValue and HourMaxValue instead.
                                            var timePicker = (HourMinTimePicker)sender;
                                            int validValue;
                                            if (IsAmPm(timePicker))
                                            {
                                                var tempValue = timePicker.SelectedHour % 12;
                                                if (tempValue == 0)
                                                    tempValue = 12;
                                                validValue = tempValue;
                                            }
                                            else
                                            {
                                                validValue = MathUtil.ValidateNumber(timePicker.SelectedHour, timePicker.HourMinValue, timePicker.HourMaxValue);
                                            }


                                            if (validValue != timePicker.SelectedHour)
                                            {
                                                // Reassigning re-enters this callback with the
                                                // corrected value, which then passes unchanged. The
                                                // text is padded afterwards, so 13 in 12-hour mode
                                                // shows as "01".
                                                timePicker.SelectedHour = validValue;

                                                if (timePicker.SelectedHour < 10)
                                                    timePicker.PART_Hours.Text = string.Format("0{0}", validValue);
                                            }

                                            // Runs after any correction. When the nested call has
                                            // already rebuilt the time, this call finds
                                            // SelectedTime equal and assigns nothing.
                                            SetNewTime(timePicker);
                                        }));

        /// <summary>
        /// Runs once, when the property is registered. The default is 12 if the format was 12-hour
        /// at that moment, otherwise 0.
        /// </summary>
        private static object GetDefaultHour()
        {
            int retVal = 0;
            if (IsAmPm(null))
                retVal = 12;
            return retVal;
        }

        /// <summary>
        /// Holds "AM" or "PM". Any change rebuilds the time, although SetNewTime ignores it in
        /// 24-hour mode.
        /// </summary>
        public static readonly DependencyProperty SelectedAmPmProperty =
            DependencyProperty.Register("SelectedAmPm", typeof(string), typeof(HourMinTimePicker), new UIPropertyMetadata("AM", (sender, e) =>
            {
                var timePicker = (HourMinTimePicker)sender;
                SetNewTime(timePicker);
            }));


        public string SelectedAmPm
        {
            get { return (string)GetValue(SelectedAmPmProperty); }
            set { SetValue(SelectedAmPmProperty, value); }
        }

        /// <summary>
        /// The mode comes from the application-wide ShortTimeControl format: a pattern containing
        /// "hh" means 12-hour. Every picker therefore reads the same setting.
        /// </summary>
        private static bool IsAmPm(HourMinTimePicker timePicker)
        {
            if (LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortTimeControl, true).Contains("hh"))
                return true;
            return false;
        }

        public bool IsLocalizedFormat
        {
            get { return (bool)GetValue(IsLocalizedFormatProperty); }
            set { SetValue(IsLocalizedFormatProperty, value); }
        }


        public static readonly DependencyProperty IsLocalizedFormatProperty =
            DependencyProperty.Register("IsLocalizedFormat", typeof(bool), typeof(HourMinTimePicker), new PropertyMetadata(true));

        public int SelectedMinute
        {
            get { return (int)GetValue(SelectedMinuteProperty); }
            set { SetValue(SelectedMinuteProperty, value); }
        }

        public static readonly DependencyProperty SelectedMinuteProperty =
            DependencyProperty.Register("SelectedMinute", typeof(int),
                                        typeof(HourMinTimePicker), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (sender, e) =>
                                        {
                                            var timePicker = (HourMinTimePicker)sender;

                                            // Pads even during a bracketed update, so a minute set
                                            // from SelectedTime still shows two digits.
                                            if (timePicker.SelectedMinute < 10)
                                                timePicker.PART_Minutes.Text = string.Format("0{0}", timePicker.SelectedMinute);

                                            if (!timePicker.isUpdatingTime)
                                                SetNewTime(timePicker);
                                        }));

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A plain flag with no nesting count: any End call clears it, even if an earlier Begin is
        /// still open.
        /// </summary>
        public void BeginUpdateSelectedTime()
        {
            isUpdatingTime = true;
        }

        public void EndUpdateSelectedTime()
        {
            isUpdatingTime = false;
        }

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { this.AddHandler(SelectedTimeChangedEvent, value); }
            remove { this.RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
                                             typeof(TimeSelectedChangedEventHandler), typeof(HourMinTimePicker));

        public void OnTimeSelectedChanged(TimeSpan newTime, TimeSpan oldTime)
        {
            var eventToRaise = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent) { NewTime = newTime, OldTime = oldTime };
            this.RaiseEvent(eventToRaise);
        }

        /// <summary>
        /// PreviewTextInput is intercepted, so the handlers build the box text themselves instead
        /// of letting the TextBox insert characters. In 24-hour mode the AM/PM box gets no handlers
        /// and is hidden, the border narrows to 60 and its column collapses.
        /// </summary>
        public override void OnApplyTemplate()
        {
            hours = PART_Hours;
            hours.PreviewTextInput += HoursTextChanged;
            hours.KeyUp += HoursKeyUp;

            hours.GotFocus += TextGotFocus;
            hours.GotMouseCapture += TextGotFocus;

            minutes = PART_Minutes;
            minutes.PreviewTextInput += MinutesTextChanged;
            minutes.KeyUp += MinutesKeyUp;

            minutes.GotFocus += TextGotFocus;
            minutes.GotMouseCapture += TextGotFocus;

            ampm = PART_AmPm;
            if (IsAmPm(this))
            {
                ampm.PreviewTextInput += AmPmTextChanged;
                ampm.KeyUp += Ampm_KeyUp;
                ampm.GotFocus += TextGotFocus;
                ampm.GotMouseCapture += TextGotFocus;
                ampm.PreviewKeyDown += Ampm_PreviewKeyDown;
            }
            else
            {
                ampm.IsEnabled = false;
                ampm.Visibility = System.Windows.Visibility.Collapsed;
                border = TPBorder;
                border.Width = 60;
                ampmColumn.Width = new GridLength(0);
            }
        }

        private void Ampm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only these keys reach the AM/PM box; all others, such as Backspace or digits, are
            // marked handled and dropped.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.P || e.Key == Key.A || e.Key == Key.Left || e.Key == Key.Right)
            {
                return;
            }
            e.Handled = true;
        }

        private void TextGotFocus(object sender, RoutedEventArgs e)
        {
            var senderTextBox = (TextBox)sender;
            currentlySelectedTextBox = senderTextBox;

            // Selecting all makes the next keystroke replace the whole value, because
            // TrimSelectedText removes the selection first.
            senderTextBox.SelectAll();
        }

        private void AmPmTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(ampm);
            var textBoxText = AdjustText(ampm, e.Text);
            // A single typed letter such as "p" is not "AM" or "PM", so this sets "AM". Ampm_KeyUp
            // then applies the P or A key.
            ValidateAndSetAmPm(textBoxText);
            AdjustCarretIndexOrMoveToNeighbour(ampm, hours);
            e.Handled = true;
        }

        private void HoursTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(hours);
            var textBoxText = AdjustText(hours, e.Text);
            var validHourValue = -1;
            // In 12-hour mode, a two-digit result above 12 keeps only the new digit: "1" followed
            // by "5" makes "15", so the box shows "5". This branch does not set SelectedHour;
            // HoursKeyUp validates the box text afterwards.
            if (IsAmPm(this) && int.TryParse(textBoxText, out validHourValue) && validHourValue > 12)
            {
                if (int.TryParse(e.Text, out validHourValue))
                    hours.Text = validHourValue.ToString();
            }
            else
            {
                validHourValue = ValidateAndSetHour(textBoxText);
            }

            AdjustCarretIndexOrMoveToNeighbour(hours, minutes);
            e.Handled = true;
        }

        private void MinutesTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(minutes);
            var textBoxText = AdjustText(minutes, e.Text);
            // The composed text is validated and written back first. In 12-hour mode, a result
            // above 59 is then replaced in the box by the typed digit alone, and MinutesKeyUp
            // applies that digit on key release.
            var validHourValue = ValidateAndSetMinute(textBoxText);
            if (IsAmPm(this) && int.TryParse(textBoxText, out validHourValue) && validHourValue > 59 && int.TryParse(e.Text, out validHourValue))
            {
                minutes.Text = validHourValue.ToString();
            }

            AdjustCarretIndexOrMoveToNeighbour(minutes, seconds);
            e.Handled = true;
        }

        private bool IncrementDecrementTime(Key selectedKey)
        {
            if (selectedKey == Key.Up)
                IncrementDecrementTime(true);
            else if (selectedKey == Key.Down)
                IncrementDecrementTime(false);
            else
                return false;
            // Returns false for any key other than Up or Down, so the KeyUp handlers validate the
            // typed text only when no step was taken.
            return true;
        }

        private void IncrementDecrementAMPM(Key selectedKey)
        {
            switch (selectedKey)
            {
                case Key.Up:
                    SelectedAmPm = "PM";
                    break;
                case Key.P:
                    SelectedAmPm = "PM";
                    break;

                case Key.Down:
                    SelectedAmPm = "AM";
                    break;
                case Key.A:
                    SelectedAmPm = "AM";
                    break;

                default:
                    // Assigning the unchanged value raises no change callback, so other keys leave
                    // the time as it is.
                    SelectedAmPm = SelectedAmPm;
                    break;
            }
        }

        private void Ampm_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow order places the AM/PM box before hours, so Right moves to hours and Left goes
            // nowhere.
            TryFocusNeighbourControl(ampm, null, hours, e.Key);
            IncrementDecrementAMPM(e.Key);
        }

        private void HoursKeyUp(object sender, KeyEventArgs e)
        {
            if (IsAmPm(this))
                TryFocusNeighbourControl(hours, ampm, minutes, e.Key);
            else
                TryFocusNeighbourControl(hours, null, minutes, e.Key);

            // A key release other than Up or Down re-reads the box and applies it as the hour.
            if (!IncrementDecrementTime(e.Key))
            {
                ValidateAndSetHour(hours.Text);
            }
        }

        private void MinutesKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(minutes, hours, seconds, e.Key);

            if (!IncrementDecrementTime(e.Key))
            {
                ValidateAndSetMinute(minutes.Text);
            }
        }

        private void DecrementTime(object sender, RoutedEventArgs e)
        {
            this.IncrementDecrementTime(false);
        }

        private void IncreaseTime(object sender, RoutedEventArgs e)
        {
            this.IncrementDecrementTime(true);
        }

        /// <summary>
        /// Steps whichever box was last focused. If the hour box is empty or neither box was
        /// focused, nothing changes.
        /// </summary>
        private void IncrementDecrementTime(bool increment)
        {
            var prevValue = SelectedHour;
            var factor = increment ? +1 : -1;
            if (hours == currentlySelectedTextBox)
            {
                var validHourValue = 0;
                if (!int.TryParse(hours.Text, out validHourValue))
                    return;

                SelectedHour += factor;
            }
            else if (minutes == currentlySelectedTextBox)
            {
                var minute = SelectedMinute;
                minute += factor;
                // Minutes wrap with a carry: 59 plus one becomes 0 with the hour one higher, and 0
                // minus one becomes 59 with the hour one lower.
                if (minute >= 60)
                {
                    minute = 0;
                    SelectedHour++;
                }
                else if (minute < 0)
                {
                    minute = 59;
                    SelectedHour--;
                }

                SelectedMinute = minute;
            }

            if (SelectedHour != prevValue)
            {
                // Toggles AM/PM only when the hour moves onto or off 12 from a neighbour above 1.
                // So 11→12 and 12→11 toggle, while 12→1 (13 wrapped) and 1→12 (0 wrapped) do not.
                // In 24-hour mode the toggle has no effect on the time.
                if ((SelectedHour == 12 && prevValue > 1) || (prevValue == 12 && SelectedHour > 1))
                {
                    SelectedAmPm = SelectedAmPm == "PM" ? "AM" : "PM";
                }
            }
        }

        private int ValidateAndSetHour(string text)
        {
            var validNumber = 0;
            // Text that is not a number sets hour 0 and returns 0. The SelectedHour callback then
            // maps 0 to 12 in 12-hour mode.
            if (int.TryParse(text, out validNumber))
                SelectedHour = validNumber;
            else
                SelectedHour = 0;
            return validNumber;
        }

        private void ValidateAndSetAmPm(string text)
        {
            // Case-insensitive; anything else becomes "AM".
            if (text.ToUpper() == "AM" || text.ToUpper() == "PM")
                SelectedAmPm = text.ToUpper();
            else
                SelectedAmPm = "AM";
        }

        private int ValidateAndSetMinute(string text)
        {
            var validNumber = MathUtil.ValidateNumber(text, MinuteMinValue, MinuteMaxValue);
            // The plain text is written before SelectedMinute. If the minute actually changes, its
            // callback can then overwrite the text with the zero-padded form.
            PART_Minutes.Text = validNumber.ToString();
            SelectedMinute = validNumber;
            return validNumber;
        }

        private int ValidateAndSetSeconds(string text)
        {
            return MathUtil.ValidateNumber(text, SecondMinValue, SecondMaxValue);
        }

        private static void TryFocusNeighbourControl(TextBox currentControl, TextBox leftControl, TextBox rightControl, Key keyPressed)
        {
            // Focus moves left only from caret position 0 and right only from the end of the text.
            // A null neighbour blocks that direction.
            if (keyPressed == Key.Left && leftControl != null && currentControl.CaretIndex == 0)
                leftControl.Focus();
            else if (keyPressed == Key.Right && rightControl != null && currentControl.CaretIndex == currentControl.Text.Length)
                rightControl.Focus();
        }

        /// <summary>
        /// Builds the text the box would hold after the keystroke, at most two characters. With two
        /// characters, the new one replaces the first at caret 0, otherwise the second: "45" plus
        /// "1" gives "15" at caret 0 and "41" elsewhere. With fewer characters it is prepended at
        /// caret 0, otherwise appended.
        /// </summary>
        private static string AdjustText(TextBox textBox, string newText)
        {
            if (textBox.Text.Length == 2)
            {
                if (textBox.CaretIndex == 0)
                    return newText + textBox.Text[1];
                else
                    return textBox.Text[0] + newText;
            }
            else
            {
                if (textBox.CaretIndex == 0)
                    return newText + textBox.Text;
                else
                    return textBox.Text + newText;
            }
        }

        private static void AdjustCarretIndexOrMoveToNeighbour(TextBox current, TextBox neighbour)
        {
            // Caret 1 means a second digit has just been entered, so focus jumps to the neighbour.
            // Caret 0 moves one step right so the next digit lands second.
            if (current.CaretIndex == 1 && neighbour != null)
                neighbour.Focus();
            else if (current.CaretIndex == 0)
                current.CaretIndex += 1;
        }

        private static void TrimSelectedText(TextBox textBox)
        {
            if (textBox.SelectionLength > 0)
                textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
        }

        /// <summary>
        /// Converts 12-hour input with modulo 12: 12 AM becomes 0, 3 AM becomes 3, 12 PM becomes 12
        /// and 3 PM becomes 15. In 24-hour mode the hour is used as is. Seconds are always 0.
        /// </summary>
        private static void SetNewTime(HourMinTimePicker timePicker)
        {
            if (!timePicker.isUpdatingTime)
            {
                var hour = timePicker.SelectedHour;

                if (IsAmPm(timePicker))
                {
                    if (timePicker.SelectedAmPm == "AM")
                        hour = hour % timePicker.AmPmHourMaxValue;

                    if (timePicker.SelectedAmPm == "PM")
                        hour = (hour % timePicker.AmPmHourMaxValue) + timePicker.AmPmHourMaxValue;
                }

                var newTime = new TimeSpan(hour, timePicker.SelectedMinute, 0);
                // Assigns only on a real change. The new value still passes through
                // ForceValidSelectedTime, so it may be clamped.
                if (timePicker.SelectedTime != newTime)
                    timePicker.SelectedTime = newTime;
            }
        }
    }
}
