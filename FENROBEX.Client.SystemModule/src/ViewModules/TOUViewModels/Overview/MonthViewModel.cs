/*
 * Lays out one month as a fixed 42-cell grid. Blank cells come first, so the first day falls under
 * the configured billing week start. Next comes one DayViewModel per entry in monthData.Items, and
 * then blank cells fill the rest. Both kinds of blank cell are the shared DayViewModel instances
 * that match the calendar mode. The week start is read from the data model's configuration, and
 * the month label comes from the MonthNames enum.
 */
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Data.TOU.Calendar;
using FENROBEX.Data.TOU.Enums;
using System;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    /// <summary>
    /// The view model used for each Month
    /// </summary>
    public class MonthViewModel : ViewModelBase
    {
        private readonly DataModel _DataModel;
        public ObservableCollection<DayViewModel> Items
        { 
            get;
            private set; 
        }
        public string Month
        {
            get;
            private set;
        }
        /// <summary>
        /// A reference to the monthData from the data model
        /// </summary>
        public MonthData MonthData
        {
            get;
            private set;
        }
        /// <summary>
        /// The day the week starts at
        /// </summary>
        public DayType WeekStartsAt
        {
            get;
            private set;
        }
        public CalendarMode CalendarMode
        { 
            get;
            private set;
        }
        public MonthViewModel(DataModel dataModel, MonthData monthData, CalendarMode calendarMode)
        {
            _DataModel = dataModel;
            // Exposed for the view; NumEmptyDaysInStart reads the same configuration again rather
            // than using this property.
            WeekStartsAt = _DataModel.Configuration.GetBillingWeekStartDay();
            MonthData = monthData;
            CalendarMode = calendarMode;
            Items = new ObservableCollection<DayViewModel>();


            ///--------------------------------------------------------------------------------------------------------
            int numEmptyStart = NumEmptyDaysInStart(_DataModel, MonthData.Date);

            for (int i = 0; i < numEmptyStart; i++)
            {
                // Group mode gets EmptyGroup; every other mode gets EmptyTariff.
                if(calendarMode == CalendarMode.Group)
                {
                    Items.Add(DayViewModel.EmptyGroup);
                }
                else
                {
                    Items.Add(DayViewModel.EmptyTariff);
                }
            }
            
            ///--------------------------------------------------------------------------------------------------------
            foreach (DayData item in monthData.Items)
            {
                Items.Add(new DayViewModel(item, calendarMode));
            }

            ///--------------------------------------------------------------------------------------------------------
            int numEmptyEnd = GRID_SIZE - monthData.Items.Count - numEmptyStart;
            
            for (int i = 0; i < numEmptyEnd; i++)
            {
                if (calendarMode == CalendarMode.Group)
                {
                    Items.Add(DayViewModel.EmptyGroup);
                }
                else
                {
                    Items.Add(DayViewModel.EmptyTariff);
                }
            }
           ////--------------------------------------------------------------------------------------------------------
            Month = ((MonthNames)monthData.Date.Month).ToString();
        }

        #region Helper functions
        ////--------------------------------------------------------------------------------------------------------
        private static int NumDaysInMonth(DateTime dateTime)
        {
            // Goes to the 1st, adds one month and steps back a day to reach this month's last day.
            // For example, February 2024 gives 1 March, then 29 February, which returns 29.
            DateTime startOfNextMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
            startOfNextMonth = startOfNextMonth.AddMonths(1);
            startOfNextMonth = startOfNextMonth.AddDays(-1);
            return startOfNextMonth.Day;
        }
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The number of empty cells before the first day, depending on the billing week start day.
        /// </summary>
        private static int NumEmptyDaysInStart(DataModel dataContainer,DateTime dateTime)
        {
            // The cast reuses DayOfWeek's numbers, from Sunday = 0 to Saturday = 6, so the DayType
            // cases below match only if DayType uses the same numbers.
            DayType indexDayOfWeek = (DayType)dateTime.DayOfWeek;
            // With a Sunday start, the offset equals the weekday number. Any other configured
            // start day is treated as a Monday start.
            if(dataContainer.Configuration.GetBillingWeekStartDay() == DayType.Sunday)
            { 
                switch (indexDayOfWeek)
                {
                    case DayType.Sunday:
                        return 0;
                    case DayType.Monday:
                        return 1;
                    case DayType.Tuesday:
                        return 2;
                    case DayType.Wednesday:
                        return 3;
                    case DayType.Thursday:
                        return 4;
                    case DayType.Friday:
                        return 5;
                    case DayType.Saturday:
                        return 6;
                }
            }
            else
            {
                // With a Monday start, weekdays shift down by one and Sunday moves to the end,
                // with offset 6.
                switch (indexDayOfWeek)
                {
                    case DayType.Monday:
                        return 0;
                    case DayType.Tuesday:
                        return 1;
                    case DayType.Wednesday:
                        return 2;
                    case DayType.Thursday:
                        return 3;
                    case DayType.Friday:
                        return 4;
                    case DayType.Saturday:
                        return 5;
                    case DayType.Sunday:
                        return 6;
                }
            }
            // Reached only when the cast value matches no case, and the grid then starts with no
            // blanks.
            return 0;
        }
        #endregion

        /// <summary>
        /// Six weeks of seven cells, enough for any month with up to 6 leading blanks.
        /// </summary>
        private static readonly int GRID_SIZE = 42;
    }
}
