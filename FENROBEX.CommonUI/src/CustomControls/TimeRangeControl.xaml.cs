/*
 * Holds a start and end DateTime and revalidates whenever either changes; the range counts as
 * valid only when the start is strictly earlier than the end. Validation sets IsTimeRangeValid,
 * shows or hides the ErrorSign element, marks or unmarks both child time controls and refreshes
 * the translated error tooltip. A context menu copies the range into the shared TimeRangeCache and
 * pastes it back, and the paste item is enabled only while the cache holds a range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Interaction logic for TimeRangeControl.xaml
    /// </summary>
    public partial class TimeRangeControl : UserControl
    {
        /// <summary>
        /// Both defaults are computed once, at registration, so every instance starts from the same
        /// moments: the start one day before the end, which makes the default range valid.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(DateTime), typeof(TimeRangeControl), new PropertyMetadata(DateTime.Now - TimeSpan.FromDays(1), OnStartTimeChanged));


        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(DateTime), typeof(TimeRangeControl), new PropertyMetadata(DateTime.Now, OnEndTimeChanged));

        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register("Distance", typeof(float), typeof(TimeRangeControl), new PropertyMetadata(10f));

        public static readonly DependencyProperty IsTimeRangeValidProperty =
            DependencyProperty.Register("IsTimeRangeValid", typeof(bool), typeof(TimeRangeControl), new PropertyMetadata(true));


        public static readonly DependencyProperty ErrorToolTipProperty =
            DependencyProperty.Register("ErrorToolTip", typeof(string), typeof(TimeRangeControl), new PropertyMetadata(""));

        public static readonly DependencyProperty DateTimeFormatOptionProperty =
            DependencyProperty.Register("DateTimeFormatOption", typeof(DateTimeFormatOptionEnum), typeof(TimeRangeControl), new PropertyMetadata(DateTimeFormatOptionEnum.Year));


        public TimeRangeControl()
        {
            InitializeComponent();

            // The translation key falls back to the given English text when no translation exists.
            ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_TimeRangeControl_ErrorMessage", "The start time should be less the end time");
        }

        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (d as TimeRangeControl);

            if (p != null)
                p.Validate();
        }

        public void ClearSelection()
        {
            // Any exception from the child controls is swallowed, so clearing never fails the
            // caller.
            try
            {
                this.StartTimeControl.ClearSelection();
                this.EndTimeControl.ClearSelection();
            }
            catch (Exception)
            {
            }
        }

        private void Validate()
        {
            try
            {
                // Exceptions anywhere in validation are swallowed, leaving the flag and markers
                // however far the update got.
                if (this.IsDateTimeRangeValid())
                {
                    this.IsTimeRangeValid = true;

                    if (ErrorSign != null)
                        ErrorSign.Visibility = System.Windows.Visibility.Hidden;

                    if (StartTimeControl != null)
                        StartTimeControl.UnmarkAsInvalidWithiTimeRange();

                    if (EndTimeControl != null)
                        EndTimeControl.UnmarkAsInvalidWithiTimeRange();
                }
                else
                {

                    this.IsTimeRangeValid = false;

                    if (ErrorSign != null)
                        ErrorSign.Visibility = System.Windows.Visibility.Visible;

                    if (StartTimeControl != null)
                        StartTimeControl.MarkAsInvalidWithiTimeRange();

                    if (EndTimeControl != null)
                        EndTimeControl.MarkAsInvalidWithiTimeRange();

                    this.SetErrorToolTip();
                }
            }
            catch (Exception )
            {
            }
        }

        private void SetErrorToolTip()
        {
            ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_TimeRangeControl_ErrorMessage", "The start time should be less the end time");
        }

        private bool IsDateTimeRangeValid()
        {
            // Strict comparison, so equal start and end count as invalid.
            return StartTime < EndTime;
        }


        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        private static void OnEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (d as TimeRangeControl);

            if (p != null)
                p.Validate();
        }

        public float Distance
        {
            get { return (float)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }

        public bool IsTimeRangeValid
        {
            get { return (bool)GetValue(IsTimeRangeValidProperty); }
            set { SetValue(IsTimeRangeValidProperty, value); }
        }


        public string ErrorToolTip
        {
            get { return (string)GetValue(ErrorToolTipProperty); }
            set { SetValue(ErrorToolTipProperty, value); }
        }

        public DateTimeFormatOptionEnum DateTimeFormatOption
        {
            get { return (DateTimeFormatOptionEnum)GetValue(DateTimeFormatOptionProperty); }
            set { SetValue(DateTimeFormatOptionProperty, value); }
        }

        private void OnCopyTimeRange(object sender, RoutedEventArgs e)
        {
            // Stores the current pair in the shared cache, so another TimeRangeControl can paste
            // it.
            TimeRangeCache.Instace.SetRange(new Range<DateTime>(StartTime, EndTime));
        }

        private void OnPasteTimeRange(object sender, RoutedEventArgs e)
        {
            if (TimeRangeCache.Instace.HasValue())
            {
                var range = TimeRangeCache.Instace.GetRange();
                // Start is set before end, and each assignment revalidates. Pasting 03:00–04:00
                // over 01:00–02:00 flags the range invalid after the start is set (03:00 is not
                // before 02:00), then valid again after the end.
                StartTime = range.Start;
                EndTime = range.End;
            }
        }

        private void OnOpenMenue(object sender, RoutedEventArgs e)
        {
            var menue = sender as ContextMenu;
            // Expects the paste item at index 1. A menu with a single item is left untouched.
            if (menue != null && menue.Items.Count > 1)
            {
                var pasteMenueItem = menue.Items.GetItemAt(1) as MenuItem;

                if (pasteMenueItem != null)
                    pasteMenueItem.IsEnabled = TimeRangeCache.Instace.HasValue();
            }
        }
    }
}
