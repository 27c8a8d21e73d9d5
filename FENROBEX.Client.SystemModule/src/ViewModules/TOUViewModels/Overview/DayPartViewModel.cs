/*
 * Turns one tariff day part into a drawable bar: Ratio is the part's share of a 1440-minute day,
 * and Fill is a brush made from the tariff's colour string.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using System;
using System.Windows.Media;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    public class DayPartViewModel : ViewModelBase

    {
        private DayPartData _DayPartData;
        private readonly double MINUTES_IN_DAY = 1440;

        public double Ratio { get; private set; }

        public Brush Fill { get; private set; }

        public string StartTime { get; private set; }

        public string EndTime { get; private set; }

        public DayPartViewModel(DayPartData dayPartData, CalendarPreviewType calendarPreviewType)
        {
            _DayPartData = dayPartData;

            TimeSpan start = new TimeSpan(_DayPartData.Start.Hours, _DayPartData.Start.Minutes, 0);
            TimeSpan end = new TimeSpan(_DayPartData.End.Hours, _DayPartData.End.Minutes, 0);

            // For example, 06:00 to 18:00 gives 720 / 1440 = 0.5. An end earlier than the start
            // gives a negative ratio.
            Ratio = (end - start).TotalMinutes / MINUTES_IN_DAY;
            Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_DayPartData.Tariff.Color));

            // Time labels are only built for the day preview's large items; in other views they
            // stay null.
            if (calendarPreviewType == CalendarPreviewType.LargeDayItem)
            {
                StartTime = BuildTimingString(start.Hours, start.Minutes);
                EndTime = BuildTimingString(end.Hours, end.Minutes);
            }
        }

        /// <summary>
        /// Zero-pads hours and minutes to two digits each, so 7 and 5 give "07:05".
        /// </summary>
        private string BuildTimingString(int hours, int minutes)
        {
            string strHours = hours.ToString();
            if (hours < 10)
                strHours = "0" + strHours;

            string strMinutes = minutes.ToString();
            if (minutes < 10)
                strMinutes = "0" + strMinutes;

            return strHours + ":" + strMinutes;
        }
    }
}
