using System;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls.HourMin;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Interaction logic for CustomDateTimePicker.xaml
    /// </summary>
    public partial class CustomDateTimePicker : UserControl
    {
        // Constant value declaration.
        private const int MAX_HOUR_VALUE = 23;
        private const int MIN_VALUE = 0;
        private const int MAX_MINUTE_SEC_VALUE = 59;

        /// <summary>
        /// Guard between the whole time and its parts. While set, SetNewTime does nothing, so the
        /// part setters inside SelectedTimePropertyChanged cannot write a half-updated time back
        /// into CDTSelectedTime.
        /// </summary>
        private bool isUpdatingTime;

        /// <summary>
        /// Valid range is 00:00:00 to 23:59:59. ForceValidSelectedTime clamps to it.
        /// </summary>
        private static readonly TimeSpan MIN_TIME = new TimeSpan(MIN_VALUE, MIN_VALUE, MIN_VALUE);
        private static readonly TimeSpan MAX_TIME = new TimeSpan(MAX_HOUR_VALUE, MAX_MINUTE_SEC_VALUE, MAX_MINUTE_SEC_VALUE);

        // Routed Event
        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedTimeChanged),
            RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler),
            typeof(CustomDateTimePicker));

        public CustomDateTimePicker()
        {
            InitializeComponent();
        }
        private void SelectedTime_SelectedTimeChanged(object sender,
            TimeSelectedChangedRoutedEventArgs e)
        {
            // The inner picker's new time goes through coercion and is then copied into the hour,
            // minute and second parts.
            CDTSelectedTime = e.NewTime;
        }
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { this.AddHandler(SelectedTimeChangedEvent, value); }
            remove { this.RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        #region Date&Time Property

        /*
        * 개별 변수 해당 dependenycy property 
        * 시, 분, 초 개별 변수 dependency property 
        * -> CDT(Custom DateTime) 각각의 변수의 벨리데이션 체크한 후 최종 전체 CDT ( CDTSelectedTiem(Timespan)값 변경 -> 업데이트 
        */
        // 관련 변수 CDT 전체의 Dependency Property
        public static readonly DependencyProperty CDTSelectedDateProperty =
            DependencyProperty.Register("CDTSelectedDate",
                typeof(DateTime), typeof(CustomDateTimePicker),
                new UIPropertyMetadata(new DateTime(DateTime.Now.Ticks),
                    (sender, e) =>
                    {
                        CustomDateTimePicker control = (CustomDateTimePicker)sender;
                    }));
        /// <summary>
        /// The default is read once, when the type's static fields are set up, so every instance
        /// starts with that same moment.
        /// </summary>
        public DateTime CDTSelectedDate
        {
            get { return (DateTime)GetValue(CDTSelectedDateProperty); }
            set { SetValue(CDTSelectedDateProperty, value); }
        }

        // 선택된 시간 (기본값 1시간)
        public static readonly DependencyProperty CDTSelectedTimeProperty =
            DependencyProperty.Register("CDTSelectedTime",
                typeof(TimeSpan), typeof(CustomDateTimePicker),
                new UIPropertyMetadata(new TimeSpan(1, 0, 0),
                new PropertyChangedCallback(SelectedTimePropertyChanged),
                new CoerceValueCallback(ForceValidSelectedTime)));

        // Custom time control에서 시간을 표시하는 변수와 선택된 CDTSelectedTime 간의
        //개별 property 연동시키는 부분
        public static readonly DependencyProperty CDTSelectedHourProperty =
            DependencyProperty.Register("CDTSelectedHour", typeof(int),
                typeof(CustomDateTimePicker), new UIPropertyMetadata(0,
                    (sender, e) =>
                    {
                        var control = (CustomDateTimePicker)sender;
                        // If the value is corrected, setting it runs this callback again with the
                        // new value. SetNewTime may then run twice, which does no harm because it
                        // assigns only on a difference.
                        int newValue = MathUtil.ValidateNumber(control.CDTSelectedHour, MIN_VALUE, MAX_HOUR_VALUE);
                        if (newValue != control.CDTSelectedHour)
                        {
                            control.CDTSelectedHour = newValue;
                        }
                        SetNewTime(control);
                    }));

        public static readonly DependencyProperty CDTSelectedMinuteProperty =
            DependencyProperty.Register("CDTSelectedMinute", typeof(int),
                typeof(CustomDateTimePicker), new UIPropertyMetadata(0,
                    (sender, e) =>
                    {
                        var control = (CustomDateTimePicker)sender;
                        int newValue = MathUtil.ValidateNumber(control.CDTSelectedMinute, MIN_VALUE, MAX_MINUTE_SEC_VALUE);

                        if (newValue != control.CDTSelectedMinute)
                        {
                            control.CDTSelectedMinute = newValue;
                        }
                        SetNewTime(control);
                    }));

        public static readonly DependencyProperty CDTSelectedSecondProperty =
            DependencyProperty.Register("CDTSelectedSecond", typeof(int),
                typeof(CustomDateTimePicker), new UIPropertyMetadata(0,
                    (sender, e) =>
                    {
                        var control = (CustomDateTimePicker)sender;
                        int newValue = MathUtil.ValidateNumber(control.CDTSelectedSecond, MIN_VALUE, MAX_MINUTE_SEC_VALUE);
                        if (newValue != control.CDTSelectedSecond)
                        {
                            control.CDTSelectedSecond = newValue;
                        }
                        SetNewTime(control);
                    }));

        public TimeSpan CDTSelectedTime
        {
            get { return (TimeSpan)GetValue(CDTSelectedTimeProperty); }
            set { SetValue(CDTSelectedTimeProperty, value); }
        }
        /// <summary>
        /// The parts default to 0. Because they are only synced when CDTSelectedTime changes, they
        /// show 0:0:0 rather than its 01:00:00 default until then.
        /// </summary>
        public int CDTSelectedHour
        {
            get { return (int)GetValue(CDTSelectedHourProperty); }
            set { SetValue(CDTSelectedHourProperty, value); }
        }
        public int CDTSelectedMinute
        {
            get { return (int)GetValue(CDTSelectedMinuteProperty); }
            set { SetValue(CDTSelectedMinuteProperty, value); }
        }
        public int CDTSelectedSecond
        {
            get { return (int)GetValue(CDTSelectedSecondProperty); }
            set { SetValue(CDTSelectedSecondProperty, value); }
        }

        #endregion

        /// <summary>
        /// 사용자가 입력한 시간이 기존 설정된 시간이랑 다른지 확인
        /// Timespan으로 생성하여 CSTSelectedTime  = value시킨다 -> update method 호출
        /// </summary>
        /// <param name="timePicker"></param>
        private static void SetNewTime(CustomDateTimePicker timePicker)
        {
            // 현재 시간 변경이 이루어지지 않는 상태라면
            if (!timePicker.isUpdatingTime)
            {
                // The parts are already kept within 0-23 and 0-59 by their callbacks, so this
                // value lies inside the valid range.
                TimeSpan newTime = new TimeSpan(timePicker.CDTSelectedHour, timePicker.CDTSelectedMinute, timePicker.CDTSelectedSecond);

                if (timePicker.CDTSelectedTime != newTime) // 시간이 다른 경우
                {
                    timePicker.CDTSelectedTime = newTime;
                }
            }
        }

        // 시간 값을 하한(0:0:0)과 상한(23:59:59) 사이로 보정하는 기능
        private static object ForceValidSelectedTime(DependencyObject sender, object value)
        {
            // Example: 25:00:00 becomes 23:59:59 and -00:00:05 becomes 00:00:00. The changed
            // callback then sees the clamped value.
            var control = (CustomDateTimePicker)sender;
            TimeSpan time = (TimeSpan)value;

            // 시간이 하한(0:0:0)보다 작게 설정한 경우, 시간을 하한값으로 설정
            if (time < MIN_TIME) return MIN_TIME;

            // 시간이 상한(23:59:59 초과일 경우), 시간을 상한값으로 설정
            if (time > MAX_TIME) return MAX_TIME;
            return time;
        }

        /// <summary>
        /// CDTSelectedTime 변경 시 시, 분, 초 개별 값에 반영
        /// 변경 후 시간 변경 이벤트 발생
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (CustomDateTimePicker)sender;
            var newTime = (TimeSpan)e.NewValue;
            var oldTime = (TimeSpan)e.OldValue;

            // Order matters. Set the flag, push the parts, clear the flag, then raise the event.
            // Handlers therefore see consistent parts, and any change they make to a part rebuilds
            // the time normally. The event reports the coerced new value together with the
            // previous one.
            if (!control.isUpdatingTime)
            {
                // 시간 정보 갱신 시작
                control.BeginUpdateSelectedTime(); // 시간 갱신 체크 FALSE -> TRUE

                // 시간 정보가 전체 시간 정보와 다르다면
                if (control.CDTSelectedHour != newTime.Hours)
                    control.CDTSelectedHour = newTime.Hours;

                if (control.CDTSelectedMinute != newTime.Minutes)
                    control.CDTSelectedMinute = newTime.Minutes;

                if (control.CDTSelectedSecond != newTime.Seconds)
                    control.CDTSelectedSecond = newTime.Seconds;

                // 시간 정보 갱신 처리 완료
                control.EndUpdateSelectedTime();

                // 시간 변경 이벤트 발생
                control.OnTimeSelectedChanged(control.CDTSelectedTime, oldTime);
            }
        }

        /// <summary>
        /// 시간 정보가 갱신되고 있는 경우,
        /// </summary>
        public void BeginUpdateSelectedTime()
        {
            // Public, unlike EndUpdateSelectedTime. While the flag is set, changing a part does
            // not rebuild the time, and changing the time neither updates the parts nor raises
            // SelectedTimeChanged.
            isUpdatingTime = true;
        }

        /// <summary>
        /// 시간 정보 갱신 완료
        /// </summary>
        private void EndUpdateSelectedTime()
        {
            isUpdatingTime = false;
        }

        /// <summary>
        /// 시간 정보 갱신 이벤트 처리
        /// </summary>
        /// <param name="newTime"></param>
        /// <param name="oldTime"></param>
        private void OnTimeSelectedChanged(TimeSpan newTime, TimeSpan oldTime)
        {
            // Bubbles, so ancestors can handle it through SelectedTimeChangedEvent without
            // subscribing to this control directly.
            TimeSelectedChangedRoutedEventArgs args = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent);
            args.NewTime = newTime;
            args.OldTime = oldTime;
            RaiseEvent(args);
        }

        private void SelectedTime_SelectedTimeChanged_1(object sender, TimeSelectedChangedRoutedEventArgs e)
        {
            CDTSelectedTime = e.NewTime;
        }
    }
}
