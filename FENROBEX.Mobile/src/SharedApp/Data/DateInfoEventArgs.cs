/*
 * Carries a DateTime as event data, set once at construction through a private setter.
 */
using System;

namespace SharedApp.Data
{
    public class DateInfoEventArgs : EventArgs
    {
        public DateTime CurDateTime { get; private set; }
        public DateInfoEventArgs(DateTime dateTime)
        {
            CurDateTime = dateTime;
        }
    }
}
