using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls.HourMin;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Time of day picker: the time is typed as hours, minutes and seconds (HH:mm:ss). A text that
    /// is not such a time puts the last valid time back; a new time raises SelectedTimeChanged.
    /// </summary>
    public class TimePicker : TextBox
    {
        private const string TIME_FORMAT = @"hh\:mm\:ss";

        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register(
            "SelectedTime", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

        public TimePicker()
        {
            Text = SelectedTime.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            TimeSpan time;
            if (TimeSpan.TryParseExact(Text, TIME_FORMAT, CultureInfo.InvariantCulture, out time))
            {
                SelectedTime = time;
            }
            Text = SelectedTime.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker picker = (TimePicker)d;
            picker.Text = ((TimeSpan)e.NewValue).ToString(TIME_FORMAT, CultureInfo.InvariantCulture);

            TimeSelectedChangedRoutedEventArgs args = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent);
            args.NewTime = (TimeSpan)e.NewValue;
            args.OldTime = (TimeSpan)e.OldValue;
            picker.RaiseEvent(args);
        }
    }
}
