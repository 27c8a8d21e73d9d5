/*
 * Carries a TimeInfo value as event data. The value is set once in the constructor and exposed
 * read-only.
 */
using FENROBEX.Mobile.Core.TimePicker;
using System;

namespace SharedApp.Data
{
    public class TimeInfoEventArgs: EventArgs
    {
        public TimeInfo CurTimeInfo { get; private set; }
        public TimeInfoEventArgs(TimeInfo timeInfo) 
        {
            CurTimeInfo = timeInfo;
        }
    }
}
