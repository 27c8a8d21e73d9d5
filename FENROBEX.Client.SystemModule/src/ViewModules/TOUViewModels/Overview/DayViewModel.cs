/*
 * Represents one cell of a month grid: either a real day showing small day-part items and its day
 * number, or a disabled blank filler. Blank cells reuse the shared EmptyGroup and EmptyTariff
 * instances, and every setter is private, so one instance can safely appear in many grids.
 */
using System.Collections.ObjectModel;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Data.TOU.Calendar;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    /// <summary>
    /// The view model used for each Day
    /// </summary>
    public class DayViewModel : ViewModelBase
    {
        public DayData DayData
        {
            get;
            private set;
        }
        public CalendarMode CalendarMode
        {
            get;
            private set;
        }
        public ObservableCollection<DayPartViewModel> Items
        { 
            get;
            private set; 
        }
        public string DayNumber
        {
            get;
            private set;
        }
        public bool IsEnabled
        {
            get; 
            private set;
        }
        /// <summary>
        /// Ctor used by the EmptyTariff and EmptyGroup
        /// </summary>
        public DayViewModel(CalendarMode calendarMode)
        {
            // A blank cell has no DayData, no parts and an empty label, and IsEnabled false lets
            // the view dim or ignore it.
            IsEnabled = false;
            Items = new ObservableCollection<DayPartViewModel>();
            DayNumber = string.Empty;
            CalendarMode = calendarMode;
        }
        /// <summary>
        /// Ctor specific to calendar preview
        /// </summary>
        public DayViewModel(DayData dayData, CalendarMode calendarMode)
        {
            DayData = dayData;
            CalendarMode = calendarMode;
            Items = new ObservableCollection<DayPartViewModel>();

            // Same mode rule as the tooltip: Tariff reads the tariff parts and any other mode
            // reads the plan parts.
            if (CalendarMode == CalendarMode.Tariff)
            {
                foreach (DayPartData item in dayData.TariffDayPartsCollection.Items)
                {
                    var tmp = new DayPartViewModel(item, CalendarPreviewType.SmallDayItem);
                    Items.Add(tmp);
                }
            }
            else
            {
                foreach (DayPartData item in dayData.PlanDayPartsCollection.Items)
                {
                    var tmp = new DayPartViewModel(item, CalendarPreviewType.SmallDayItem);
                    Items.Add(tmp);
                }
            } 
            // Day of month with no padding, for example "7" for the 7th.
            DayNumber = dayData.Date.Day.ToString();
            IsEnabled = true;
        }
        /// <summary>
        /// These single instances are added many times to each month's grid rather than creating a
        /// new blank cell per slot.
        /// </summary>
        public static readonly DayViewModel EmptyGroup = new DayViewModel(CalendarMode.Group);
        public static readonly DayViewModel EmptyTariff = new DayViewModel(CalendarMode.Tariff);
    }
}
