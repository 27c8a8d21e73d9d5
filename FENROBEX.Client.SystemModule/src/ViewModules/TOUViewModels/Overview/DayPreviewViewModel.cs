/*
 * Builds the tooltip contents for one calendar day: the day's parts, drawn as large items, and a
 * legend of coloured entries. CalendarMode decides the source. Tariff reads the tariff collections
 * of DayData, and every other mode reads the plan collections. All values are set once in the
 * constructor and never change afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Data.TOU.Calendar;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    /// <summary>
    /// This is used to display the Day tooltip
    /// </summary>
    public class DayPreviewViewModel : ViewModelBase
    {
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The source data for a single day
        /// </summary>
        public DayData DayData
        {
            get;
            private set;
        }
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The name of the day
        /// </summary>
        public string Name
        {
            get;
            private set;
        }
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The actual date of the day
        /// </summary>
        public DateTime Date
        {
            get;
            private set;
        }
        /// <summary>
        /// The calendar mode
        /// </summary>
        public CalendarMode CalendarMode
        {
            get;
            private set;
        }
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The legend title
        /// </summary>
        public string LegendName
        {
            get;
            private set;
        }

        ////--------------------------------------------------------------------------------------------------------
        public ObservableCollection<DayPartViewModel> DayPartItems
        { 
            get;
            private set; 
        }
       ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Contains a list of Tariff or Groups
        /// </summary>
        public ObservableCollection<DayPreviewLegendInfoViewModel> LegendItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Ctor specific to calendar preview
        /// </summary>
        /// <param name="dayData">The source data for a single day</param>
        public DayPreviewViewModel(DayData dayData, CalendarMode calendarMode)
        {
            DayData = dayData;
            // The text comes from the DayOfWeek enum member, for example "Monday", not from a
            // culture's day names.
            Name = dayData.Date.DayOfWeek.ToString();
            Date = dayData.Date;
            CalendarMode = calendarMode;
            // Only Group gets "Group Legend"; Tariff and any other value get "Tariffs Legend".
            LegendName = CalendarMode == CalendarMode.Group ? "Group Legend" : "Tariffs Legend";

            ////--------------------------------------------------------------------------------------------------------
            DayPartItems = new ObservableCollection<DayPartViewModel>();

            // Tariff uses the tariff parts. Group, and any other mode value, falls through to the
            // plan parts.
            if (CalendarMode == CalendarMode.Tariff)
            {
                foreach (DayPartData item in dayData.TariffDayPartsCollection.Items)
                {
                    // LargeDayItem is the tooltip size; the calendar cells in DayViewModel use
                    // SmallDayItem for the same parts.
                    var tmp = new DayPartViewModel(item, CalendarPreviewType.LargeDayItem);
                    DayPartItems.Add(tmp);
                }
            }
            else
            {
                foreach (DayPartData item in dayData.PlanDayPartsCollection.Items)
                {
                    var tmp = new DayPartViewModel(item, CalendarPreviewType.LargeDayItem);
                    DayPartItems.Add(tmp);
                }
            }

            ////--------------------------------------------------------------------------------------------------------
            LegendItems = new ObservableCollection<DayPreviewLegendInfoViewModel>();

            if (CalendarMode == CalendarMode.Tariff)
            {
                foreach (TariffData item in dayData.TariffDataCollection.Items)
                {
                    // item.Color is a string parsed by the WPF ColorConverter, for example
                    // "#FF00FF00" or "Green". A string it cannot parse makes the whole constructor
                    // throw.
                    var tmp = new DayPreviewLegendInfoViewModel(item.Name, new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.Color)));
                    LegendItems.Add(tmp);
                }
            }
            else
            {
                // Outside Tariff mode, the legend is built from the plan's tariff list, matching
                // the plan day parts above.
                foreach (TariffData item in dayData.PlanTariffDataCollection.Items)
                {
                    var tmp = new DayPreviewLegendInfoViewModel(item.Name, new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.Color)));
                    LegendItems.Add(tmp);
                }
            }

        }
    }
}
