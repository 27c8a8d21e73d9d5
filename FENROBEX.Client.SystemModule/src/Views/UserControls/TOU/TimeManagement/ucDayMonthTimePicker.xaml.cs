/*
 * Provides a WPF picker in which a date is chosen either as a calendar day of a month or as a day
 * type, weekday and month combination, with hour and minute properties exposed alongside. Each
 * choice is stored in a dependency property, and the constructor binds the named controls two-way
 * to those properties, so outside bindings and the controls share one state. The day list is an
 * observable collection of two-digit strings that starts with 31 entries.
 * SetDaysInMonthPickerValues refills it whenever a month is assigned through SelectedMonth or
 * picked in the month combo box, and clamps SelectedDay to the new length.
 */
using FENROBEX.CommonUI.Converters;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.TimeManagement
{
    // DAY/MONTH

    /// <summary>
    /// Interaction logic for ucDayMonthTimePicker.xaml
    /// </summary>
    public partial class ucDayMonthTimePicker : UserControl
    {
        /// <summary>
        /// Sizes of the day list. February always gets 29 entries, because the control holds no
        /// year to tell leap years from common years.
        /// </summary>
        private const int DAYS_IN_SHORT_MONTH = 29;
        private const int DAYS_IN_MEDIUM_MONTH = 30;
        private const int DAYS_IN_LONG_MONTH = 31;

        // Using a DependencyProperty as the backing store for SelectedMonth.
        public static readonly DependencyProperty SelectedMonthProperty = DependencyProperty.Register("SelectedMonth", typeof(int), typeof(ucDayMonthTimePicker));

        // Using a DependencyProperty as the backing store for Day.
        public static readonly DependencyProperty SelectedDayProperty = DependencyProperty.Register("SelectedDay", typeof(int), typeof(ucDayMonthTimePicker), new PropertyMetadata(0, null));

        /// <summary>
        /// The extra setter code runs only when code assigns this CLR property. WPF bindings,
        /// including the two-way month combo box binding, write through the dependency property
        /// directly and skip this setter, so they do not rebuild the day list here.
        /// </summary>
        public int SelectedMonth
        {
            get { return (int)GetValue(SelectedMonthProperty); }
            set
            {
                SetValue(SelectedMonthProperty, value);
                // SetValue runs first, so a month that SetDaysInMonthPickerValues rejects with
                // ArgumentException is still stored.
                SetDaysInMonthPickerValues((MonthNames)value);
            }
        }

        /// <summary>
        /// 0, the default, counts as no day chosen and is replaced by the first day the next time
        /// the day list is rebuilt.
        /// </summary>
        public int SelectedDay
        {
            get { return (int)GetValue(SelectedDayProperty); }
            set { SetValue(SelectedDayProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedHour.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedHourProperty = DependencyProperty.Register("SelectedHour", typeof(int), typeof(ucDayMonthTimePicker), new PropertyMetadata(0, null));

        public int SelectedHour
        {
            get { return (int)GetValue(SelectedHourProperty); }
            set { SetValue(SelectedHourProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedMinute.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedMinuteProperty = DependencyProperty.Register("SelectedMinute", typeof(int), typeof(ucDayMonthTimePicker), new PropertyMetadata(0, null));

        public int SelectedMinute
        {
            get { return (int)GetValue(SelectedMinuteProperty); }
            set { SetValue(SelectedMinuteProperty, value); }
        }



        // Using a DependencyProperty as the backing store for SelectedWeekDayName.
        public static readonly DependencyProperty SelectedWeekDayNameProperty = DependencyProperty.Register("SelectedWeekDayName", typeof(DaysOfWeek), typeof(ucDayMonthTimePicker));

        public DaysOfWeek SelectedWeekDayName
        {
            get { return (DaysOfWeek)GetValue(SelectedWeekDayNameProperty); }
            set { SetValue(SelectedWeekDayNameProperty, value); }
        }

        //Using a DependencyProperty as the backing store for SelectedMonthName.
        public static readonly DependencyProperty SelectedMonthNameProperty = DependencyProperty.Register("SelectedMonthName", typeof(MonthNames), typeof(ucDayMonthTimePicker));

        public MonthNames SelectedMonthName
        {
            get { return (MonthNames)GetValue(SelectedMonthNameProperty); }
            set { SetValue(SelectedMonthNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DateTypeEnum.
        public static readonly DependencyProperty SelectedDateTypeProperty = DependencyProperty.Register("SelectedDateType", typeof(DateTypeEnum), typeof(ucDayMonthTimePicker));

        /// <summary>
        /// Set by the two radio buttons bound in the constructor, each standing for one
        /// DateTypeEnum member.
        /// </summary>
        public DateTypeEnum SelectedDateType
        {
            get { return (DateTypeEnum)GetValue(SelectedDateTypeProperty); }
            set { SetValue(SelectedDateTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedDayType.
        public static readonly DependencyProperty SelectedDayTypeProperty = DependencyProperty.Register("SelectedDayType", typeof(DayAppearance), typeof(ucDayMonthTimePicker));

        public DayAppearance SelectedDayType
        {
            get { return (DayAppearance)GetValue(SelectedDayTypeProperty); }
            set { SetValue(SelectedDayTypeProperty, value); }
        }

        public ucDayMonthTimePicker()
        {
            InitializeComponent();
            // The collection must exist before FillDaysInMonthPicker adds to it. Starting with 31
            // days offers every day before any month has been chosen.
            DaysInMonthPicker = new ObservableCollection<string>();
            FillDaysInMonthPicker(DAYS_IN_LONG_MONTH);

            this.daysComboBox.SetBinding(ComboBox.SelectedValueProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedDay"), Mode = BindingMode.TwoWay });

            this.monthComboBox.SetBinding(ComboBox.SelectedValueProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedMonth"), Mode = BindingMode.TwoWay });


            // Both radio buttons bind to the same SelectedDateType, and each passes a different
            // DateTypeEnum member name as the converter parameter, so the converter decides per
            // button which value it stands for.
            this.RadioButtonCalendarDate.SetBinding(RadioButton.IsCheckedProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedDateType"), Mode = BindingMode.TwoWay, Converter = new EnumBooleanConverter(), ConverterParameter = DateTypeEnum.CalendarDate.ToString() });

            this.RadioButtonFirstLastDay.SetBinding(RadioButton.IsCheckedProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedDateType"), Mode = BindingMode.TwoWay, Converter = new EnumBooleanConverter(), ConverterParameter = DateTypeEnum.DayAndMonth.ToString() });

            this.FirstLastComboBox.SetBinding(ComboBox.SelectedValueProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedDayType"), Mode = BindingMode.TwoWay });

            this.DayComboBox.SetBinding(ComboBox.SelectedValueProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedWeekDayName"), Mode = BindingMode.TwoWay });

            this.MonthComboBox.SetBinding(ComboBox.SelectedValueProperty,
                new Binding() { Source = this, Path = new PropertyPath("SelectedMonthName"), Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Items run from "01" up to the month's length. Because the collection is observable,
        /// Clear and Add reach any bound list without replacing the instance.
        /// </summary>
        public ObservableCollection<string> DaysInMonthPicker { get; set; }

        /// <summary>
        /// This getter and the two below build a fresh value and description sequence from
        /// EnumHelper on every read; nothing is cached.
        /// </summary>
        public IEnumerable<ValueAndDescription> DayTypeCollection
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<DayAppearance>();
            }
        }

        public IEnumerable<ValueAndDescription> WeekDaysNameCollection
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<DaysOfWeek>();
            }
        }

        public IEnumerable<ValueAndDescription> MonthNameCollection
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<MonthNames>();
            }
        }

        /// <summary>
        /// Rebuilds the day list for a month and keeps SelectedDay inside it. For example, with
        /// SelectedDay 31 and February, the list becomes "01" to "29", SelectedDay is lowered to
        /// 29, and the combo box selects "29".
        /// </summary>
        private void SetDaysInMonthPickerValues(MonthNames _selectedMonth)
        {
            // The list is cleared before the switch, so a value outside the twelve month names
            // leaves it empty when the default case throws.
            DaysInMonthPicker.Clear();
            switch (_selectedMonth)
            {
                case MonthNames.February:
                    FillDaysInMonthPicker(DAYS_IN_SHORT_MONTH);
                    break;
                case MonthNames.January:
                case MonthNames.March:
                case MonthNames.May:
                case MonthNames.July:
                case MonthNames.August:
                case MonthNames.October:
                case MonthNames.December:
                    FillDaysInMonthPicker(DAYS_IN_LONG_MONTH);
                    break;
                case MonthNames.April:
                case MonthNames.June:
                case MonthNames.September:
                case MonthNames.November:
                    FillDaysInMonthPicker(DAYS_IN_MEDIUM_MONTH);
                    break;
                default:
                    throw new ArgumentException("Not a valid month name");
            }

            //Adjust day to avoid overflow
            if (this.SelectedDay == 0)
            {
                int intD;
                // Every case fills at least 29 entries, so First and Last always find an item
                // here. Parsing "01" gives 1.
                if (int.TryParse(DaysInMonthPicker.First(), out intD))
                {
                    this.SelectedDay = intD;
                }
            }
            else if (this.SelectedDay > DaysInMonthPicker.Count)
            {
                int intD;
                // Parsing the last entry gives the month length, for example 30 for April.
                if (int.TryParse(DaysInMonthPicker.Last(), out intD))
                {
                    this.SelectedDay = intD;
                }
            }

            // The item is selected by its formatted string because the items are strings: 7
            // becomes "07".
            daysComboBox.SelectedItem = this.SelectedDay.ToString("00");
        }



        /// <summary>
        /// Appends entries from "01" upward without clearing, so SetDaysInMonthPickerValues clears
        /// first, and the constructor relies on the list starting empty.
        /// </summary>
        private void FillDaysInMonthPicker(int numOfDaysInMonth)
        {
            for (int i = 0; i < numOfDaysInMonth; i++)
            {
                DaysInMonthPicker.Add((i + 1).ToString("00"));
            }
        }

        /// <summary>
        /// Rebuilds the day list from the month combo box. It acts only when the added item is a
        /// ComboBoxItem whose string Content parses as an int, for example Content "4" becomes
        /// (MonthNames)4. Any other item returns with nothing changed.
        /// </summary>
        private void monthComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count == 0 || !(e.AddedItems[0] is ComboBoxItem))
                {
                    return;
                }

                int selectedMonth;
                if (!int.TryParse((e.AddedItems[0] as ComboBoxItem).Content as string, out selectedMonth))
                {
                    return;
                }

                SetDaysInMonthPickerValues((MonthNames)selectedMonth);
                return;
            }
            catch (Exception)
            {
                // Any exception is swallowed here, including the ArgumentException for an unknown
                // month, and the day list stays as the failed call left it.
                return;
            }

        }
    }
}
