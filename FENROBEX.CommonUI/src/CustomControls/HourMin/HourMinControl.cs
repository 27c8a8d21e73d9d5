/*
 * Time picker control that keeps a TimeSpan SelectedTime, coerced into MinTime..MaxTime, in step
 * with separate SelectedHour and SelectedMinute properties. Typing into the template's text boxes
 * builds a two-character value, checks it against the current limits, writes the hour or minute
 * property and moves the caret or focus on; those property callbacks rebuild SelectedTime through
 * SetNewTime. A change to SelectedTime flows the other way under the isUpdatingTime flag, so the
 * hour and minute callbacks do not write back, and it then raises the bubbling SelectedTimeChanged
 * event. An AM/PM box is wired only when the localized time format uses "hh".
 */
namespace FENROBEX.CommonUI.CustomControls.HourMin
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    [TemplatePart(Name = "PART_Hours", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Minutes", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_AmPm", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_IncreaseTime", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DecrementTime", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "EnablingHourPartGrid", Type = typeof(Grid))]
    public class HourMinTimePicker : Control
    {
        #region Private Fields

        /// <summary>
        /// Hour limits for AM/PM mode. The SelectedHour callback applies them instead of
        /// HourMinValue and HourMaxValue when IsAmPm is true, while typing and stepping first check
        /// against the 24-hour limits.
        /// </summary>
        private int AmPmHourMinValue = 0;
        private int AmPmHourMaxValue = 12;
        /// <summary>
        /// The MinTime/MaxTime callbacks overwrite these limits, and those callbacks fire only when
        /// the property is set. Until then the initializers apply. Only the Hours component is
        /// taken, but a MaxTime of a whole day or more gives the limits 23:59.
        /// </summary>
        private int HourMinValue = 0;
        private int HourMaxValue = 23;
        private int MinuteMinValue = 0;
        private int MinuteMaxValue = 59;
        private int SecondMinValue = 0;
        private int SecondMaxValue = 59;

        private TextBox hours;
        private TextBox minutes;
        private TextBox seconds;
        private TextBox ampm;
        private Grid hoursGrid;
        private Border border;
        /// <summary>
        /// The time box that last got focus or mouse capture. The step buttons and arrow keys act
        /// on it, and nothing clears it when focus leaves.
        /// </summary>
        private TextBox currentlySelectedTextBox;
        /// <summary>
        /// While true, SetNewTime does nothing, so hour and minute changes pushed from SelectedTime
        /// do not rebuild SelectedTime.
        /// </summary>
        private bool isUpdatingTime;

        #endregion

        #region Public Accesors

        public bool IsUpdatingTime
        {
            get { return isUpdatingTime; }
            private set { isUpdatingTime = value; }
        }
        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Defaults to TimeSpan.MinValue, so coercion accepts any time until a minimum is set. The
        /// callback copies the new value's Hours, Minutes and Seconds into the limits and then
        /// re-coerces SelectedTime. For example, MinTime 08:00 with SelectedTime 07:30 gives 08:00,
        /// and the change callback then sets SelectedHour 8 and SelectedMinute 0.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register(
            "MinTime", typeof(TimeSpan), typeof(HourMinTimePicker),
                new UIPropertyMetadata(TimeSpan.MinValue, (sender, e) =>
                {
                    HourMinTimePicker hourMinTimePicker = (HourMinTimePicker)sender;
                    hourMinTimePicker.HourMinValue = hourMinTimePicker.MinTime.Hours;
                    hourMinTimePicker.MinuteMinValue = hourMinTimePicker.MinTime.Minutes;
                    hourMinTimePicker.SecondMinValue = hourMinTimePicker.MinTime.Seconds;
                    hourMinTimePicker.CoerceValue(SelectedTimeProperty);
                }));

        public TimeSpan MinTime
        {
            get { return (TimeSpan)GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }

        /// <summary>
        /// Defaults to TimeSpan.MaxValue. A value under a day gives the limits from its parts, e.g.
        /// 17:45 gives hour 17 and minute 45, and SelectedTime is then coerced to at most 17:45.
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register(
            "MaxTime", typeof(TimeSpan), typeof(HourMinTimePicker),
                new UIPropertyMetadata(TimeSpan.MaxValue, (sender, e) =>
                {
                    HourMinTimePicker hourMinTimePicker = (HourMinTimePicker)sender;
                    hourMinTimePicker.HourMaxValue = hourMinTimePicker.MaxTime.TotalHours >= 24 ? 23 : hourMinTimePicker.MaxTime.Hours;
                    hourMinTimePicker.MinuteMaxValue = hourMinTimePicker.MaxTime.TotalHours >= 24 ? 59 : hourMinTimePicker.MaxTime.Minutes;
                    hourMinTimePicker.SecondMaxValue = hourMinTimePicker.MaxTime.Seconds;
                    hourMinTimePicker.CoerceValue(SelectedTimeProperty);
                }));

        public TimeSpan MaxTime
        {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }

        /// <summary>
        /// Both the default and every later value pass through ForceValidSelectedTime before
        /// SelectedTimePropertyChanged sees them.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register
            ("SelectedTime", typeof(TimeSpan), typeof(HourMinTimePicker),
                new UIPropertyMetadata(new TimeSpan(0, 0, 0), SelectedTimePropertyChanged, ForceValidSelectedTime));

        public TimeSpan SelectedTime
        {
            get { return ((TimeSpan)GetValue(SelectedTimeProperty)); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// Compares whole TimeSpans including seconds, so 17:45:30 against a MaxTime of 17:45
        /// becomes 17:45.
        /// </summary>
        private static object ForceValidSelectedTime(DependencyObject sender, object value)
        {
            var timePicker = (HourMinTimePicker)sender;
            var changingTime = (TimeSpan)value;

            if (changingTime < timePicker.MinTime)
                return timePicker.MinTime;
            else if (changingTime > timePicker.MaxTime)
                return timePicker.MaxTime;
            else
                return changingTime;
        }

        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timePicker = (HourMinTimePicker)sender;
            var newTime = (TimeSpan)e.NewValue;
            var oldTime = (TimeSpan)e.OldValue;

            if (!timePicker.isUpdatingTime)
            {
                // Raising the flag first makes the SelectedHour and SelectedMinute callbacks skip
                // SetNewTime, so SelectedTime keeps its seconds: 14:05:37 gives hour 14 and minute
                // 5 and stays 14:05:37.
                timePicker.BeginUpdateSelectedTime();

                if (timePicker.SelectedHour != newTime.Hours)
                {
                    timePicker.SelectedHour = newTime.Hours;
                }
                if (timePicker.SelectedMinute != newTime.Minutes)
                {
                    timePicker.SelectedMinute = newTime.Minutes;
                }

                // The flag is cleared before the event is raised, so handlers can set the time
                // again; the event carries the current SelectedTime and the previous value.
                timePicker.EndUpdateSelectedTime();
                timePicker.OnTimeSelectedChanged(timePicker.SelectedTime, oldTime);
            }
        }

        /// <summary>
        /// The callback checks the new hour against the AM/PM limits or the 24-hour limits and
        /// writes back any adjusted value. That nested set runs this callback again, which then
        /// finds the value unchanged. SetNewTime afterwards rebuilds SelectedTime from hour, minute
        /// and zero seconds.
        /// </summary>
        public static readonly DependencyProperty SelectedHourProperty = DependencyProperty.Register
            ("SelectedHour", typeof(int), typeof(HourMinTimePicker),
            new UIPropertyMetadata(0, (sender, e) =>
            {
                var timePicker = (HourMinTimePicker)sender;
                int newHours = 0;
                if (HourMinTimePicker.IsAmPm(timePicker))
                {
                    newHours = MathUtil.ValidateNumber(timePicker.SelectedHour, timePicker.AmPmHourMinValue, timePicker.AmPmHourMaxValue);
                }
                else
                {
                    newHours = MathUtil.ValidateNumber(timePicker.SelectedHour, timePicker.HourMinValue, timePicker.HourMaxValue);
                }
                if (newHours != timePicker.SelectedHour)
                {
                    timePicker.SelectedHour = newHours;
                }

                SetNewTime(timePicker);
            }));

        public int SelectedHour
        {
            get { return (int)GetValue(SelectedHourProperty); }
            set { SetValue(SelectedHourProperty, value); }
        }


        /// <summary>
        /// Stored only: its callback does nothing, so an AM/PM choice changes neither SelectedHour
        /// nor SelectedTime.
        /// </summary>
        public static readonly DependencyProperty SelectedAmPmProperty = DependencyProperty.Register
            ("SelectedAmPm", typeof(string), typeof(HourMinTimePicker),
            new UIPropertyMetadata("AM", (sender, e) =>
            {
                var timePicker = (HourMinTimePicker)sender;
            }));

        public string SelectedAmPm
        {
            get { return (string)GetValue(SelectedAmPmProperty); }
            set { SetValue(SelectedAmPmProperty, value); }
        }

        /// <summary>
        /// Reads the localized time format on every call. Returns true only when that format
        /// contains "hh" and IsLocalizedFormat is true.
        /// </summary>
        static bool IsAmPm(HourMinTimePicker timePicker)
        {
            string dateTimeFormatLong = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.TimeOnlyWithoutMilliSecondsMicroseconds, true);
            bool isAmPmTimeFormat = dateTimeFormatLong.Contains("hh");
            if (isAmPmTimeFormat && timePicker.IsLocalizedFormat)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsLocalizedFormat
        {
            get { return (bool)GetValue(IsLocalizedFormatProperty); }
            set { SetValue(IsLocalizedFormatProperty, value); }
        }

        /// <summary>
        /// Defaults to true, and setting it false turns AM/PM mode off. OnApplyTemplate checks it
        /// through IsAmPm, so a change made after the template is applied does not rewire the AM/PM
        /// box.
        /// </summary>
        public static readonly DependencyProperty IsLocalizedFormatProperty = DependencyProperty.Register("IsLocalizedFormat", typeof(bool), typeof(HourMinTimePicker), new PropertyMetadata(true));

        /// <summary>
        /// The minute limits depend on the current hour through CurrentMinuteMinValue and
        /// CurrentMinuteMaxValue. The result can therefore depend on whether hour or minute is set
        /// first; SelectedTimePropertyChanged sets the hour first.
        /// </summary>
        public static readonly DependencyProperty SelectedMinuteProperty = DependencyProperty.Register
            ("SelectedMinute", typeof(int), typeof(HourMinTimePicker),
            new UIPropertyMetadata(0, (sender, e) =>
            {
                var timePicker = (HourMinTimePicker)sender;
                var newMinutes = MathUtil.ValidateNumber(timePicker.SelectedMinute, timePicker.CurrentMinuteMinValue(), timePicker.CurrentMinuteMaxValue());
                if (newMinutes != timePicker.SelectedMinute)
                {
                    timePicker.SelectedMinute = newMinutes;
                }

                SetNewTime(timePicker);
            }));

        public int SelectedMinute
        {
            get { return (int)GetValue(SelectedMinuteProperty); }
            set { SetValue(SelectedMinuteProperty, value); }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Bubbles, so a parent element can handle changes from any picker inside it.
        /// </summary>
        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent
           ("SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(HourMinTimePicker));

        // Provide CLR accessors for the event
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Starts at the current time of day. That value passes through coercion and
        /// SelectedTimePropertyChanged, so the hour and minute are set and SelectedTimeChanged is
        /// raised during construction.
        /// </summary>
        public HourMinTimePicker()
        {
            this.SelectedTime = DateTime.Now.TimeOfDay;
            IsLocalizedFormat = true;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The template must supply PART_Hours, PART_Minutes, PART_Seconds and PART_AmPm as text
        /// boxes, plus TPBorder and ampmColumn outside AM/PM mode, because they are used without
        /// null checks. The two step buttons are optional.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.hours = this.GetTemplateChild("PART_Hours") as TextBox;
            this.hours.PreviewTextInput += HoursTextChanged;
            this.hours.KeyUp += HoursKeyUp;
            this.hours.GotFocus += TextGotFocus;
            this.hours.GotMouseCapture += TextGotFocus;

            this.minutes = this.GetTemplateChild("PART_Minutes") as TextBox;
            this.minutes.PreviewTextInput += MinutesTextChanged;
            this.minutes.KeyUp += MinutesKeyUp;
            this.minutes.GotFocus += TextGotFocus;
            this.minutes.GotMouseCapture += TextGotFocus;

            this.seconds = this.GetTemplateChild("PART_Seconds") as TextBox;
            this.seconds.PreviewTextInput += SecondsTextChanged;
            this.seconds.KeyUp += SecondsKeyUp;
            this.seconds.GotFocus += TextGotFocus;
            this.seconds.GotMouseCapture += TextGotFocus;

            ButtonBase increaseButton = this.GetTemplateChild("PART_IncreaseTime") as ButtonBase;
            if (increaseButton != null)
            {
                increaseButton.Click += IncreaseTime;
            }
            ButtonBase decrementButton = this.GetTemplateChild("PART_DecrementTime") as ButtonBase;
            if (decrementButton != null)
            {
                decrementButton.Click += DecrementTime;
            }

            if (HourMinTimePicker.IsAmPm(this))
            {
                this.ampm = this.GetTemplateChild("PART_AmPm") as TextBox;
                this.ampm.PreviewTextInput += AmPmTextChanged;
                this.ampm.KeyUp += this.Ampm_KeyUp;
                this.ampm.GotFocus += TextGotFocus;
                this.ampm.GotMouseCapture += TextGotFocus;
                this.ampm.PreviewKeyDown += this.Ampm_PreviewKeyDown;
            }
            else
            {
                // Outside AM/PM mode the box is disabled and hidden, the border is narrowed to 60
                // and the AM/PM column width is set to zero.
                this.ampm = this.GetTemplateChild("PART_AmPm") as TextBox;
                this.ampm.IsEnabled = false;
                this.ampm.Visibility = Visibility.Hidden;

                this.border = this.GetTemplateChild("TPBorder") as Border;
                this.border.Width = 60;

                ((this.GetTemplateChild("ampmColumn")) as ColumnDefinition).Width = new GridLength(0);
            }
        }

        private void Ampm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Lets through only the keys that Ampm_KeyUp and caret movement use; every other key
            // is marked handled.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.P && e.Key != Key.A && e.Key != Key.Left && e.Key != Key.Right)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Selecting all the text means the next typed character replaces the value, because
        /// TrimSelectedText removes the selection first.
        /// </summary>
        private void TextGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            currentlySelectedTextBox = textBox;
            textBox.SelectAll();
        }

        private void AmPmTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(this.ampm);
            string newText = AdjustText(this.ampm, e.Text);
            this.ValidateAndSetAmPm(newText);
            AdjustCarretIndexOrMoveToNeighbour(this.ampm, this.hours);

            // Marking the input handled keeps the text box from inserting the character itself;
            // only the checked value reaches the property.
            e.Handled = true;
        }

        private void HoursTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(this.hours);
            string newText = AdjustText(this.hours, e.Text);
            this.ValidateAndSetHour(newText);
            // After the second character of an hour, focus moves to minutes. Seconds have no right
            // neighbour, so focus stays there.
            AdjustCarretIndexOrMoveToNeighbour(this.hours, this.minutes);

            e.Handled = true;
        }

        private void MinutesTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(this.minutes);
            string newText = AdjustText(this.minutes, e.Text);
            this.ValidateAndSetMinute(newText);
            AdjustCarretIndexOrMoveToNeighbour(this.minutes, this.seconds);

            e.Handled = true;
        }

        private void SecondsTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(this.seconds);
            string newText = AdjustText(this.seconds, e.Text);
            this.ValidateAndSetSeconds(newText);
            AdjustCarretIndexOrMoveToNeighbour(this.seconds, null);

            e.Handled = true;
        }

        /// <summary>
        /// Returns true only for Up and Down, after stepping the focused field. On false the KeyUp
        /// handlers re-check the box text instead, e.g. after Backspace.
        /// </summary>
        private bool IncrementDecrementTime(Key selectedKey)
        {
            if (selectedKey == Key.Up)
            {
                this.IncrementDecrementTime(true);
            }
            else if (selectedKey == Key.Down)
            {
                this.IncrementDecrementTime(false);
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Up or P chooses PM, and Down or A chooses AM. Any other key re-assigns the current
        /// value, which leaves the property unchanged.
        /// </summary>
        private void IncrementDecrementAMPM(Key selectedKey)
        {
            switch (selectedKey)
            {
                case Key.Up:
                case Key.P:
                    SelectedAmPm = "PM";
                    break;

                case Key.Down:
                case Key.A:
                    SelectedAmPm = "AM";
                    break;

                default:
                    SelectedAmPm = SelectedAmPm;
                    break;
            }
        }

        /// <summary>
        /// The caret move is checked before the AM/PM choice, so Right at the end of the text jumps
        /// to hours.
        /// </summary>
        private void Ampm_KeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(this.ampm, null, this.hours, e.Key);
            IncrementDecrementAMPM(e.Key);
        }

        /// <summary>
        /// In AM/PM mode, Left at caret 0 moves to the AM/PM box; otherwise hours have no left
        /// neighbour.
        /// </summary>
        private void HoursKeyUp(object sender, KeyEventArgs e)
        {
            if (HourMinTimePicker.IsAmPm(this))
            {
                TryFocusNeighbourControl(this.hours, this.ampm, this.minutes, e.Key);
            }
            else
            {
                TryFocusNeighbourControl(this.hours, null, this.minutes, e.Key);
            }

            if (!IncrementDecrementTime(e.Key))
            {
                this.ValidateAndSetHour(this.hours.Text);
            }
        }

        private void MinutesKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(this.minutes, this.hours, this.seconds, e.Key);

            if (!IncrementDecrementTime(e.Key))
            {
                this.ValidateAndSetMinute(this.minutes.Text);
            }
        }

        private void SecondsKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(this.seconds, this.minutes, null, e.Key);

            if (!IncrementDecrementTime(e.Key))
            {
                this.ValidateAndSetSeconds(this.seconds.Text);
            }
        }

        private void DecrementTime(object sender, RoutedEventArgs e)
        {
            IncrementDecrementTime(false);
        }

        private void IncreaseTime(object sender, RoutedEventArgs e)
        {
            IncrementDecrementTime(true);
        }

        /// <summary>
        /// Acts only when hours or minutes had focus last; the seconds and AM/PM boxes are ignored.
        /// Hours step within the 24-hour limits even in AM/PM mode, and the SelectedHour callback
        /// then applies the AM/PM limits.
        /// </summary>
        private void IncrementDecrementTime(bool increment)
        {
            if (this.hours == this.currentlySelectedTextBox)
            {
                this.SelectedHour = MathUtil.IncrementDecrementNumber(this.hours.Text, this.HourMinValue, this.HourMaxValue, increment);
            }
            else if (this.minutes == this.currentlySelectedTextBox)
            {
                this.SelectedMinute = MathUtil.IncrementDecrementNumber(this.minutes.Text, this.CurrentMinuteMinValue(), this.CurrentMinuteMaxValue(), increment);
            }
        }

        /// <summary>
        /// Runs on every typed character and on every key release other than Up or Down, so the
        /// hour property follows the box text as it is edited.
        /// </summary>
        private int ValidateAndSetHour(string text)
        {
            int newHours = MathUtil.ValidateNumber(text, HourMinValue, HourMaxValue);
            this.SelectedHour = newHours;
            return newHours;
        }

        /// <summary>
        /// Case-insensitive, so "pm" becomes "PM". Any other text, such as a single letter, falls
        /// back to "AM".
        /// </summary>
        private void ValidateAndSetAmPm(string text)
        {
            if (((text.ToUpper() == "AM") || (text.ToUpper() == "PM")))
            {
                this.SelectedAmPm = text.ToUpper();
            }
            else
            {
                this.SelectedAmPm = "AM";
            }
        }

        private int ValidateAndSetMinute(string text)
        {
            int newMinutes = MathUtil.ValidateNumber(text, CurrentMinuteMinValue(), CurrentMinuteMaxValue());
            this.SelectedMinute = newMinutes;
            return newMinutes;
        }

        /// <summary>
        /// The minute floor is MinuteMinValue only on the lowest allowed hour. For example, MinTime
        /// 08:30 allows minutes 30..59 at hour 8 and 0..59 at hour 9.
        /// </summary>
        private int CurrentMinuteMinValue()
        {
            return this.SelectedHour == this.HourMinValue ? this.MinuteMinValue : 0;
        }

        /// <summary>
        /// Likewise, a MaxTime of 17:15 caps minutes at 15 only when the hour is 17.
        /// </summary>
        private int CurrentMinuteMaxValue()
        {
            return this.SelectedHour == this.HourMaxValue ? this.MinuteMaxValue : 59;
        }

        /// <summary>
        /// The checked seconds value is returned but not stored, and SetNewTime always uses zero
        /// seconds.
        /// </summary>
        private int ValidateAndSetSeconds(string text)
        {
            return MathUtil.ValidateNumber(text, SecondMinValue, SecondMaxValue);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Left moves focus only from caret 0 and Right only from the end of the text, so the
        /// arrows still move the caret inside the box. A null neighbour means no move.
        /// </summary>
        private static void TryFocusNeighbourControl(TextBox currentControl, TextBox leftControl, TextBox rightControl, Key keyPressed)
        {
            if (keyPressed == Key.Left && leftControl != null && currentControl.CaretIndex == 0)
            {
                leftControl.Focus();
            }
            else if (keyPressed == Key.Right && rightControl != null && currentControl.CaretIndex == currentControl.Text.Length)
            {
                rightControl.Focus();
            }
        }

        /// <summary>
        /// Builds the candidate text. With two characters, the typed one replaces the digit on the
        /// caret's side: "12" with caret 0 and "3" gives "32", and caret 1 or 2 gives "13". Shorter
        /// text gets the character prepended at caret 0 and appended otherwise, e.g. "5" then "7"
        /// gives "57".
        /// </summary>
        private static string AdjustText(TextBox textBox, string newText)
        {
            if (textBox.Text.Length == 2)
            {
                if (textBox.CaretIndex == 0)
                {
                    return newText + textBox.Text[1];
                }
                else
                {
                    return textBox.Text[0] + newText;
                }
            }
            else
            {
                if (textBox.CaretIndex == 0)
                {
                    return newText + textBox.Text;
                }
                else
                {
                    return textBox.Text + newText;
                }
            }
        }

        /// <summary>
        /// A caret at 1 moves focus to the neighbour; a caret at 0 steps to 1 so the next character
        /// fills the second position.
        /// </summary>
        private static void AdjustCarretIndexOrMoveToNeighbour(TextBox current, TextBox neighbour)
        {
            if (current.CaretIndex == 1 && neighbour != null)
            {
                neighbour.Focus();
            }
            else
            {
                if (current.CaretIndex == 0)
                {
                    current.CaretIndex++;
                }
            }
        }

        /// <summary>
        /// Without this, a fully selected value such as "12" would keep its two characters and
        /// AdjustText would overwrite only one digit.
        /// </summary>
        private static void TrimSelectedText(TextBox textBox)
        {
            if (textBox.SelectionLength > 0)
            {
                textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            }
        }

        /// <summary>
        /// Seconds are always zero here. The equality check skips a set that would change nothing,
        /// and a real set goes through coercion and SelectedTimePropertyChanged, which pushes any
        /// clamped hour or minute back.
        /// </summary>
        private static void SetNewTime(HourMinTimePicker timePicker)
        {
            if (!timePicker.isUpdatingTime)
            {
                TimeSpan newTime = new TimeSpan(timePicker.SelectedHour, timePicker.SelectedMinute, 0);
                if (timePicker.SelectedTime != newTime)
                {
                    timePicker.SelectedTime = newTime;
                }
            }
        }

        /// <summary>
        /// Between this call and EndUpdateSelectedTime, hour and minute changes do not rebuild
        /// SelectedTime, and ending the update does not rebuild it either.
        /// </summary>
        public void BeginUpdateSelectedTime()
        {
            this.isUpdatingTime = true;
        }

        public void EndUpdateSelectedTime()
        {
            this.isUpdatingTime = false;
        }

        /// <summary>
        /// Raises SelectedTimeChanged from this control with both times filled in.
        /// </summary>
        public void OnTimeSelectedChanged(TimeSpan newTime, TimeSpan oldTime)
        {
            TimeSelectedChangedRoutedEventArgs newEventArgs = new TimeSelectedChangedRoutedEventArgs(HourMinTimePicker.SelectedTimeChangedEvent);
            newEventArgs.NewTime = newTime;
            newEventArgs.OldTime = oldTime;
            RaiseEvent(newEventArgs);
        }
        #endregion
    }

    /// <summary>
    /// Event data for SelectedTimeChanged; OnTimeSelectedChanged sets both times before raising the
    /// event.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : System.Windows.RoutedEventArgs
    {
        public TimeSpan NewTime
        {
            get;
            set;
        }
        public TimeSpan OldTime
        {
            get;
            set;
        }
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }
}
