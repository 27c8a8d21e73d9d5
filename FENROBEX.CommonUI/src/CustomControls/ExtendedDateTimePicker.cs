using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Date and time box of the time range controls. Value is shown in the user's date-time format
    /// for DateTimeFormatOption (the culture's general format when none is set or it can't be
    /// used) and read back from the typed text when the box loses focus.
    /// </summary>
    public class ExtendedDateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime), typeof(ExtendedDateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDisplayChanged));

        public static readonly DependencyProperty DateTimeFormatOptionProperty = DependencyProperty.Register(
            "DateTimeFormatOption", typeof(DateTimeFormatOptionEnum), typeof(ExtendedDateTimePicker),
            new PropertyMetadata(DateTimeFormatOptionEnum.WithoutMilliSecondsMicroseconds, OnDisplayChanged));

        public ExtendedDateTimePicker()
        {
            ShowValue();
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DateTimeFormatOptionEnum DateTimeFormatOption
        {
            get { return (DateTimeFormatOptionEnum)GetValue(DateTimeFormatOptionProperty); }
            set { SetValue(DateTimeFormatOptionProperty, value); }
        }

        public void ClearSelection()
        {
            Select(0, 0);
        }

        public void MarkAsInvalidWithiTimeRange()
        {
            BorderBrush = Brushes.Red;
        }

        public void UnmarkAsInvalidWithiTimeRange()
        {
            ClearValue(BorderBrushProperty);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            DateTime value;
            string format = GetFormat();
            if ((format != null && DateTime.TryParseExact(Text, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                || DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
            {
                Value = value;
            }
            ShowValue();
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExtendedDateTimePicker)d).ShowValue();
        }

        private void ShowValue()
        {
            string format = GetFormat();
            Text = format != null ? Value.ToString(format, CultureInfo.CurrentCulture) : Value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The user's format for the option, or null when there is no format provider or its
        /// format can't be applied to a DateTime.
        /// </summary>
        private string GetFormat()
        {
            IDateTimeFormat provider = LocalizationSettings.Instance.TimeFormatProvider;
            if (provider == null)
                return null;

            try
            {
                string format = provider.GetDateTimeFormat(DateTimeFormatOption);
                DateTime.Now.ToString(format, CultureInfo.CurrentCulture);
                return format;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
