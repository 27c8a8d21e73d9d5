/*
 * Holds the time picker's state: hour, minute and seconds, the 12/24-hour mode, an AM flag and the
 * AM/PM labels. The four-argument constructor leaves IsAm and both labels at their defaults.
 */
namespace FENROBEX.Mobile.Core.TimePicker
{
    /// <summary>
    /// Local Time Information storage
    /// </summary>
    public class TimeInfo
    {
        public int CurrentHour { get; set; }
        public int CurrentMinute { get; set; }
        public int CurrentSeconds { get; set; }
        public bool Is24HourView { get; set; }
        public bool IsAm;
        public string AmText { get; set; }
        public string PmText { get; set; }

        public TimeInfo()
        {
        }
        public TimeInfo(int hour, int minute, int seconds, bool is24View)
        {
            CurrentHour = hour;
            CurrentMinute = minute;
            CurrentSeconds = seconds;
            Is24HourView = is24View;
        }
    }
}
