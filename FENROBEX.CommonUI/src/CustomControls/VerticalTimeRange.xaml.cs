/*
 * Holds a start and end time as dependency properties and checks after each change to either that
 * the start lies strictly before the end. Both change callbacks route to Validate, which sets
 * IsTimeRangeValid, shows or hides the error sign, marks or unmarks both time pickers and
 * refreshes the translated tooltip. A context menu copies the pair into the shared TimeRangeCache
 * and pastes it back. The paste entry is enabled only while the cache holds a range.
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
    /// Interaction logic for VerticalTimeRange.xaml
    /// </summary>
    public partial class VerticalTimeRange : UserControl
    {
        #region Constructors

        public VerticalTimeRange()
        {
            this.InitializeComponent();
            // The tooltip text is looked up at construction, with the English string passed as the
            // default, so it is already filled before any invalid range shows the error sign.
            this.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_TimeRangeControl_ErrorMessage", "The start time should be less the end time");
        }
        #endregion

        #region Properties

        public DateTime StartTime
        {
            get
            {
                return (DateTime)this.GetValue(StartTimeProperty);
            }
            set
            {
                this.SetValue(StartTimeProperty, value);
            }
        }

        /// <summary>
        /// WPF calls this only when the stored value actually changes, not for the registered
        /// default. A control that keeps both defaults therefore never runs Validate and relies on
        /// IsTimeRangeValid defaulting to true.
        /// </summary>
        private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VerticalTimeRange timeControl = d as VerticalTimeRange;
            if (timeControl != null)
            {
                timeControl.Validate();
            }
        }

        /// <summary>
        /// Each named part is checked for null, so the validity flag is still updated when a part
        /// is not present. Any exception raised while updating the parts is caught and dropped,
        /// leaving whatever updates already happened in place.
        /// </summary>
        private void Validate()
        {
            try
            {
                if (this.IsDateTimeRangeValid())
                {
                    this.IsTimeRangeValid = true;
                    if (this.ErrorSign != null)
                    {
                        this.ErrorSign.Visibility = Visibility.Hidden;
                    }
                    if (this.StartTimeControl != null)
                    {
                        this.StartTimeControl.UnmarkAsInvalidWithiTimeRange();
                    }
                    if (this.EndTimeControl != null)
                    {
                        this.EndTimeControl.UnmarkAsInvalidWithiTimeRange();
                    }
                }
                else
                {
                    this.IsTimeRangeValid = false;
                    if (this.ErrorSign != null)
                    {
                        this.ErrorSign.Visibility = Visibility.Visible;
                    }
                    if (this.StartTimeControl != null)
                    {
                        this.StartTimeControl.MarkAsInvalidWithiTimeRange();
                    }
                    if (this.EndTimeControl != null)
                    {
                        this.EndTimeControl.MarkAsInvalidWithiTimeRange();
                    }
                    // Only the invalid branch refreshes the tooltip text; the valid branch leaves
                    // it unchanged.
                    this.SetErrorToolTip();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The comparison is strict, so equal times count as invalid. For example, start 09:00 with
        /// end 09:00 returns false, as does start 10:00 with end 09:30.
        /// </summary>
        private bool IsDateTimeRangeValid()
        {
            return (this.StartTime < this.EndTime);
        }

        private void SetErrorToolTip()
        {
            this.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_TimeRangeControl_ErrorMessage", "The start time should be less the end time");
        }

        /// <summary>
        /// The default is computed once, when the class is initialized, as one day before that
        /// moment. Every later instance shares that fixed value, and because it sits about a day
        /// before EndTime's default, the default range is valid.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(DateTime), typeof(VerticalTimeRange), new PropertyMetadata(DateTime.Now - TimeSpan.FromDays(1)
                                                                                                                       , OnStartTimeChanged));

        public DateTime EndTime
        {
            get
            {
                return (DateTime)this.GetValue(EndTimeProperty);
            }
            set
            {
                this.SetValue(EndTimeProperty, value);
            }
        }

        private static void OnEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VerticalTimeRange timeControl = d as VerticalTimeRange;
            if (timeControl != null)
            {
                timeControl.Validate();
            }
        }

        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(DateTime), typeof(VerticalTimeRange)
                                        , new PropertyMetadata(DateTime.Now, OnEndTimeChanged));

        public float Distance
        {
            get
            {
                return (float)this.GetValue(DistanceProperty);
            }
            set
            {
                this.SetValue(DistanceProperty, value);
            }
        }

        /// <summary>
        /// The 10.0f default keeps the float type the metadata requires.
        /// </summary>
        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register("Distance", typeof(float), typeof(VerticalTimeRange), new PropertyMetadata(10.0f));

        public bool IsTimeRangeValid
        {
            get
            {
                return (bool)this.GetValue(IsTimeRangeValidProperty);
            }
            set
            {
                this.SetValue(IsTimeRangeValidProperty, value);
            }
        }

        public static readonly DependencyProperty IsTimeRangeValidProperty =
            DependencyProperty.Register("IsTimeRangeValid", typeof(bool), typeof(VerticalTimeRange), new PropertyMetadata(true));

        public string ErrorToolTip
        {
            get
            {
                return (string)this.GetValue(ErrorToolTipProperty);
            }
            set
            {
                this.SetValue(ErrorToolTipProperty, value);
            }
        }

        public static readonly DependencyProperty ErrorToolTipProperty =
            DependencyProperty.Register("ErrorToolTip", typeof(string), typeof(VerticalTimeRange), new PropertyMetadata(""));

        #endregion

        public DateTimeFormatOptionEnum DateTimeFormatOption
        {
            get
            {
                return (DateTimeFormatOptionEnum)this.GetValue(DateTimeFormatOptionProperty);
            }
            set
            {
                this.SetValue(DateTimeFormatOptionProperty, value);
            }
        }

        public static readonly DependencyProperty DateTimeFormatOptionProperty =
            DependencyProperty.Register("DateTimeFormatOption", typeof(DateTimeFormatOptionEnum), typeof(VerticalTimeRange), new PropertyMetadata(DateTimeFormatOptionEnum.EnglishDate));


        #region Event Handerls

        private void OnCopyTimeRange(object sender, RoutedEventArgs e)
        {
            // No validity check is made here, so a range whose start is not before its end can be
            // copied and later pasted.
            TimeRangeCache.Instace.SetRange(new Range<DateTime>(this.StartTime, this.EndTime));
        }

        private void OnPasteTimeRange(object sender, RoutedEventArgs e)
        {
            if (TimeRangeCache.Instace.HasValue())
            {
                var pasteRange =  TimeRangeCache.Instace.GetRange();
                // Start is assigned before End, and each assignment triggers Validate, so the
                // control can pass through an invalid state. For example, with 10:00–12:00 shown
                // and 13:00–14:00 pasted, setting Start to 13:00 marks the range invalid, and
                // setting End to 14:00 unmarks it again.
                this.StartTime = pasteRange.Start;
                this.EndTime = pasteRange.End;
            }
        }

        private void OnOpenMenue(object sender, RoutedEventArgs e)
        {
            ContextMenu menu =  sender as ContextMenu;
            if (menu != null)
            {
                // The paste entry is taken to be the second item in the menu. If item 1 is not a
                // MenuItem, nothing is changed.
                MenuItem pasteItem = menu.Items.GetItemAt(1) as MenuItem;
                if (pasteItem != null)
                {
                    pasteItem.IsEnabled = TimeRangeCache.Instace.HasValue();
                }
            }            
        }
        #endregion
    }
}
